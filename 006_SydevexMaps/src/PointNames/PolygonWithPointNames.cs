/*
 * A polygon whose shell and holes are labelled rings. The typed accessors cast the base members.
 * ComposeName and ComposeZippedName return the shell's name alone when there are no holes.
 */
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;

namespace Sydevex.Maps.PointNames
{
	public partial class PolygonWithPointNames : Polygon
	{
		public new LinearRingWithPointNames Shell => (LinearRingWithPointNames)base.Shell;

		public new LinearRingWithPointNames[] Holes => base.Holes.Cast<LinearRingWithPointNames>().ToArray();

		public new CoordinateWithLabel[] Coordinates => base.Coordinates.Cast<CoordinateWithLabel>().ToArray();

		public new CoordinateWithLabel Coordinate => (CoordinateWithLabel)base.Coordinate;

		public PolygonWithPointNames(LinearRingWithPointNames shell)
			: base(shell)
		{
		}

		public string ComposeName(string separator = "-")
		{
			if (!this.Holes.Any())
			{
				return this.Shell.ComposeName(separator);
			}
			// With holes, the shell name follows a fixed Greek prefix, and the hole names follow a
			// second one, separated by spaces.
			return "Εξωτερικό: " + this.Shell.ComposeName(separator) + " Εσωτερικά: " + string.Join(" ", from x in this.Holes
				select x.ComposeName(separator));
		}

		public string ComposeZippedName(string separator = "-")
		{
			if (!this.Holes.Any())
			{
				return this.Shell.ComposeZippedName(separator);
			}
			return "Εξωτερικό: " + this.Shell.ComposeZippedName(separator) + " Εσωτερικά: " + string.Join(" ", from x in this.Holes
				select x.ComposeZippedName(separator));
		}
	}
}
