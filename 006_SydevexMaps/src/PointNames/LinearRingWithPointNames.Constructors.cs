using NetTopologySuite.Geometries;

namespace Sydevex.Maps.PointNames
{
	public partial class LinearRingWithPointNames : LinearRing
	{
		/// <summary>
		/// The ring keeps the labelled coordinates themselves, so Coordinates casts them back.
		/// </summary>
		public LinearRingWithPointNames(CoordinateWithLabel[] coordinates)
			: base(coordinates)
		{
		}
	}
}
