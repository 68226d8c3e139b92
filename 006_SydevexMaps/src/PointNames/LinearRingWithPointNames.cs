/*
 * A linear ring whose vertices are labelled coordinates. CalculateLabelCenters places each
 * vertex's label box outside the ring's corner. It tries the corner's bisector first, then rotated
 * directions, then larger distances, and avoids nearby geometry and labels already placed.
 * ComposeName and ComposeZippedName join vertex labels into a ring name, the zipped form
 * shortening runs of consecutive indexes. The typed accessors cast the base coordinates, so the
 * ring must be built from CoordinateWithLabel instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Index.Strtree;
using NetTopologySuite.Geometries;
using Sydevex.Maps.Extensions;

namespace Sydevex.Maps.PointNames
{
	public partial class LinearRingWithPointNames : LinearRing
	{
		public new CoordinateWithLabel[] Coordinates => base.Coordinates.Cast<CoordinateWithLabel>().ToArray();

		public new CoordinateWithLabel Coordinate => (CoordinateWithLabel)base.Coordinate;

		public new CoordinateWithLabel GetCoordinateN(int n)
		{
			return (CoordinateWithLabel)base.GetCoordinateN(n);
		}

		public void CalculateLabelCenters(double labelheight, int distancescale = 1, List<IGeometry> geoms = null)
		{
			// The caller's list is copied, so adding this ring and label boxes does not change it.
			List<IGeometry> obstacles = geoms?.ToList();
			if (obstacles == null)
			{
				obstacles = new List<IGeometry> { this };
			}
			else
			{
				obstacles.Add(this);
			}
			// Label boxes already placed on any obstacle's vertices count as obstacles too. Only
			// exact CoordinateWithLabel instances with a non-null box qualify.
			List<IGeometry> labelEnvelopes = obstacles.SelectMany((IGeometry x) => x.Coordinates).Where((Coordinate x) => x.GetType() == typeof(CoordinateWithLabel)).Select((Coordinate x) => ((CoordinateWithLabel)x).Envelope)
				.Where((IGeometry x) => x != null)
				.ToList();
			obstacles.AddRange(labelEnvelopes);
			STRtree<IGeometry> rTree = obstacles.GetRTree();
			List<IGeometry> placedLabels = new List<IGeometry>();
			// 16 parts yields 15 offsets: ±π/8, ±π/4 and so on, alternating sides, up to -π.
			double[] angles = this.GetAngles(16);
			for (int i = 0; i < this.Coordinates.Length; i++)
			{
				CoordinateWithLabel coordinateWithLabel = this.Coordinates[i];
				// A vertex with a center already is skipped, for example one shared with an
				// earlier ring or repeated as the closing point.
				if (coordinateWithLabel.LabelCenter != null)
				{
					continue;
				}
				coordinateWithLabel.Height = labelheight;
				List<Coordinate> sequence = this.GetSequence(i);
				bool collides;
				int distanceStep = 1;
				Coordinate defaultCenter;
				do
				{
					// Each distance step pushes the label further out by whole multiples of its
					// own size.
					double distancex = distanceStep * this.Coordinates[i].Width;
					double distancey = distanceStep * this.Coordinates[i].Height;
					defaultCenter = this.GetDefaultCenter(sequence, distancex, distancey);
					coordinateWithLabel.LabelCenter = new Coordinate(defaultCenter);
					coordinateWithLabel.Collides = false;
					double bisectrix = GetBisectrix(sequence).Value;
					int angleIndex = 0;
					do
					{
						// The tree query only narrows candidates by bounding box. Intersects then
						// tests the real shapes.
						collides = rTree.Query(coordinateWithLabel.EnvelopeInternal).Any((IGeometry g) => g.Intersects(coordinateWithLabel.Envelope));
						collides = collides || placedLabels.Any((IGeometry x) => x.Intersects(coordinateWithLabel.Envelope));
						// On a collision, the next rotated direction is tried. Y uses cos,
						// matching GetDefaultCenter.
						if (collides && angleIndex < angles.Length)
						{
							double cos = Math.Cos(bisectrix + angles[angleIndex]);
							double sin = Math.Sin(bisectrix + angles[angleIndex]);
							coordinateWithLabel.LabelCenter = new Coordinate
							{
								X = sin * distancex + sequence[1].X,
								Y = cos * distancey + sequence[1].Y
							};
						}
						angleIndex++;
					}
					while (collides && angleIndex <= angles.Length);
					distanceStep++;
				}
				while (collides && distanceStep <= distancescale);
				// When every try collides, the label falls back to the bisector position of the
				// last distance step and is flagged.
				if (collides)
				{
					coordinateWithLabel.LabelCenter = defaultCenter;
					coordinateWithLabel.Collides = true;
				}
				// Added whether or not it collides, so later vertices of this ring avoid it.
				placedLabels.Add(coordinateWithLabel.Envelope);
			}
		}

		public string ComposeName(string separator = "-")
		{
			CoordinateWithLabel previous = null;
			List<CoordinateWithLabel> named = new List<CoordinateWithLabel>();
			CoordinateWithLabel[] coordinates = this.Coordinates;
			foreach (CoordinateWithLabel current in coordinates)
			{
				// Only consecutive equal labels collapse. For example, labels 1,1,2,3,1 give
				// "1-2-3-1".
				if (previous == null || previous.Label != current.Label)
				{
					named.Add(current);
				}
				previous = current;
			}
			return string.Join(separator, named.Select((CoordinateWithLabel x) => x.Label));
		}

		public string ComposeZippedName(string partsseparator = "-")
		{
			List<string> parts = new List<string>();
			List<CoordinateWithLabel> coordinates = this.Coordinates.ToList();
			if (coordinates.Any())
			{
				int index = 0;
				CoordinateWithLabel runFirst = coordinates.First();
				CoordinateWithLabel runLast = null;
				int runLength = 1;
				while (index < coordinates.Count - 1)
				{
					CoordinateWithLabel current = coordinates[index];
					CoordinateWithLabel next = coordinates[++index];
					// A run continues while the same PointNameType instance holds and the indexes
					// step by one in either direction.
					if (current.PointNameType == next.PointNameType && (next.Index - current.Index == 1 || current.Index - next.Index == 1))
					{
						runLast = next;
						runLength++;
						continue;
					}
					parts.Add(this.FormPart(runFirst?.Label, runLast?.Label, partsseparator, runLength));
					runFirst = next;
					runLast = null;
					runLength = 1;
				}
				// Example: labels 1,2,3,4,1 with indexes 0,1,2,3,0 form runs of four and one,
				// giving "1-...-4-1".
				parts.Add(this.FormPart(runFirst?.Label, runLast?.Label, partsseparator, runLength));
				return string.Join(partsseparator, parts);
			}
			return string.Join(partsseparator, parts);
		}

		private double[] GetAngles(int parts)
		{
			if (parts % 2 != 0)
			{
				// Offsets come in ± pairs, so the part count must be even.
				throw new Exception("only even parts accepted");
			}
			double fullCircle = Math.PI * 2.0;
			List<double> angles = new List<double>();
			for (int i = 0; i < parts / 2; i++)
			{
				angles.Add(-1.0 * (i + 1) / parts * fullCircle);
				angles.Add(1.0 * (i + 1) / parts * fullCircle);
			}
			// The last element, +π, points the same way as -π and is dropped.
			return angles.Take(parts - 1).ToArray();
		}

		private Coordinate GetDefaultCenter(List<Coordinate> sequence, double distancex, double distancey)
		{
			Angle angle = GetBisectrix(sequence);
			// The larger of the two distances is used, so the first try clears the label's longer
			// side.
			double distance = Math.Max(distancex, distancey);
			return new Coordinate(sequence[1].X + Math.Sin(angle.RadValue) * distance, sequence[1].Y + Math.Cos(angle.RadValue) * distance);
		}

		private static Angle GetBisectrix(List<Coordinate> sequence)
		{
			Angle angle = new Angle(sequence[0], sequence[1]);
			Angle rightAngle = new Angle(sequence[1], sequence[2]) + Math.PI;
			// Halfway between the incoming edge's direction and the reversed outgoing edge's
			// direction.
			return rightAngle + (angle - rightAngle) / 2.0;
		}

		/// <summary>
		/// Previous, current and next corner, wrapping at both ends of the ring past the closing
		/// point, which repeats the first.
		/// </summary>
		private List<Coordinate> GetSequence(int i)
		{
			List<Coordinate> list = new List<Coordinate>();
			if (i == 0)
			{
				// Length-2 skips the closing point. For five coordinates (four corners), i=0 gives
				// indexes 3, 0, 1.
				list.Add(this.Coordinates[this.Coordinates.Length - 2]);
			}
			else
			{
				list.Add(this.Coordinates[i - 1]);
			}
			list.Add(this.Coordinates[i]);
			if (i == this.Coordinates.Length - 1)
			{
				list.Add(this.Coordinates[1]);
			}
			else
			{
				list.Add(this.Coordinates[i + 1]);
			}
			return list;
		}

		private string FormPart(string first, string last, string partsseparator, int elementsInSequence)
		{
			string text;
			// A single element yields just the first label, because last is null. Two join with
			// the separator. Three or more insert "...". Counts of zero or less throw.
			if (elementsInSequence == 1 || string.IsNullOrEmpty(first))
			{
				text = string.Empty;
			}
			else if (elementsInSequence == 2)
			{
				text = partsseparator;
			}
			else
			{
				if (elementsInSequence <= 2)
				{
					throw new ArgumentException("Number of elements in string sequence is invalid");
				}
				text = partsseparator + "..." + partsseparator;
			}
			return first + text + last;
		}
	}
}
