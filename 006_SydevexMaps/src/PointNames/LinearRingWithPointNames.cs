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
			List<IGeometry> list = geoms?.ToList();
			if (list == null)
			{
				list = new List<IGeometry> { this };
			}
			else
			{
				list.Add(this);
			}
			// Label rectangles already placed on any ring count as obstacles too, so new labels
			// avoid old ones.
			List<IGeometry> list2 = list.SelectMany((IGeometry x) => x.Coordinates).Where((Coordinate x) => x.GetType() == typeof(CoordinateWithLabel)).Select((Coordinate x) => ((CoordinateWithLabel)x).Envelope)
				.Where((IGeometry x) => x != null)
				.ToList();
			list.AddRange(list2);
			STRtree<IGeometry> rTree = list.GetRTree();
			List<IGeometry> list3 = new List<IGeometry>();
			// Sixteen parts give fifteen offsets alternating around the bisector, about 22.5
			// degrees apart, nearest first.
			double[] angles = this.GetAngles(16);
			for (int i = 0; i < this.Coordinates.Length; i++)
			{
				CoordinateWithLabel coordinateWithLabel = this.Coordinates[i];
				// Shared corners already placed on an earlier ring keep their label where it is.
				if (coordinateWithLabel.LabelCenter != null)
				{
					continue;
				}
				coordinateWithLabel.Height = labelheight;
				List<Coordinate> sequence = this.GetSequence(i);
				bool flag;
				int num = 1;
				Coordinate coordinate;
				// Each outer pass moves the label one label size further out, up to distancescale
				// times.
				do
				{
					double distancex = (double)num * this.Coordinates[i].Width;
					double distancey = (double)num * this.Coordinates[i].Height;
					coordinate = this.GetDefaultCenter(sequence, distancex, distancey);
					coordinateWithLabel.LabelCenter = new Coordinate(coordinate);
					coordinateWithLabel.Collides = false;
					// GetBisectrix returns an Angle; Value is the raw angle used with the offsets
					// below.
					double bisectrix = GetBisectrix(sequence).Value;
					int num2 = 0;
					do
					{
						// The tree is queried by bounding box first, then each hit is tested
						// against the real rectangle.
						flag = rTree.Query(coordinateWithLabel.EnvelopeInternal).Any((IGeometry g) => g.Intersects(coordinateWithLabel.Envelope));
						flag = flag || list3.Any((IGeometry x) => x.Intersects(coordinateWithLabel.Envelope));
						if (flag && num2 < angles.Length)
						{
							double value = Math.Cos(bisectrix + angles[num2]);
							double value2 = Math.Sin(bisectrix + angles[num2]);
							coordinateWithLabel.LabelCenter = new Coordinate
							{
								X = value2 * distancex + sequence[1].X,
								Y = value * distancey + sequence[1].Y
							};
						}
						num2++;
					}
					while (flag && num2 <= angles.Length);
					num++;
				}
				while (flag && num <= distancescale);
				// When every try collides, the label goes back to the default spot of the last
				// distance and is marked as colliding.
				if (flag)
				{
					coordinateWithLabel.LabelCenter = coordinate;
					coordinateWithLabel.Collides = true;
				}
				// Placed labels of this ring are checked directly because the tree was built
				// before they existed.
				list3.Add(coordinateWithLabel.Envelope);
			}
		}

		public string ComposeName(string separator = "-")
		{
			CoordinateWithLabel coordinateWithLabel = null;
			List<CoordinateWithLabel> list = new List<CoordinateWithLabel>();
			CoordinateWithLabel[] coordinates = this.Coordinates;
			foreach (CoordinateWithLabel coordinateWithLabel2 in coordinates)
			{
				// Consecutive corners with the same label appear once, so a closing point equal to
				// the first is not repeated.
				if (coordinateWithLabel == null || coordinateWithLabel.Label != coordinateWithLabel2.Label)
				{
					list.Add(coordinateWithLabel2);
				}
				coordinateWithLabel = coordinateWithLabel2;
			}
			return string.Join(separator, list.Select((CoordinateWithLabel x) => x.Label));
		}

		public string ComposeZippedName(string partsseparator = "-")
		{
			List<string> list = new List<string>();
			List<CoordinateWithLabel> sorted = this.Coordinates.ToList();
			if (sorted.Any())
			{
				list = new List<string>();
				int num = 0;
				CoordinateWithLabel coordinateWithLabel = sorted.First();
				CoordinateWithLabel coordinateWithLabel2 = null;
				int num2 = 1;
				while (num < sorted.Count - 1)
				{
					CoordinateWithLabel coordinateWithLabel3 = sorted[num];
					CoordinateWithLabel coordinateWithLabel4 = sorted[++num];
					// Neighbours of the same type whose indexes differ by one, either way, join
					// one run, e.g. 3,4,5,6 becomes "3-...-6".
					if (coordinateWithLabel3.PointNameType == coordinateWithLabel4.PointNameType && (coordinateWithLabel4.Index - coordinateWithLabel3.Index == 1 || coordinateWithLabel3.Index - coordinateWithLabel4.Index == 1))
					{
						coordinateWithLabel2 = coordinateWithLabel4;
						num2++;
						continue;
					}
					// Only the first and last labels of a finished run are written; the middle
					// ones are dropped.
					list.Add(this.FormPart(coordinateWithLabel?.Label, coordinateWithLabel2?.Label, partsseparator, num2));
					coordinateWithLabel = coordinateWithLabel4;
					coordinateWithLabel2 = null;
					num2 = 1;
				}
				list.Add(this.FormPart(coordinateWithLabel?.Label, coordinateWithLabel2?.Label, partsseparator, num2));
				return string.Join(partsseparator, list);
			}
			return string.Join(partsseparator, list);
		}

		private double[] GetAngles(int parts)
		{
			if (parts % 2 != 0)
			{
				throw new Exception("only even parts accepted");
			}
			double num = Math.PI * 2.0;
			List<double> list = new List<double>();
			for (int i = 0; i < parts / 2; i++)
			{
				list.Add(-1.0 * (double)(i + 1) / (double)parts * num);
				list.Add(1.0 * (double)(i + 1) / (double)parts * num);
			}
			// The last offset is dropped because +pi and -pi point the same way.
			return list.Take(parts - 1).ToArray();
		}

		private Coordinate GetDefaultCenter(List<Coordinate> sequence, double distancex, double distancey)
		{
			Angle angle = GetBisectrix(sequence);
			double num = Math.Max(distancex, distancey);
			// Sine drives X and cosine drives Y, so angles are measured from the Y axis.
			return new Coordinate(sequence[1].X + Math.Sin(angle.RadValue) * num, sequence[1].Y + Math.Cos(angle.RadValue) * num);
		}

		private static Angle GetBisectrix(List<Coordinate> sequence)
		{
			Angle angle = new Angle(sequence[0], sequence[1]);
			Angle rightAngle = new Angle(sequence[1], sequence[2]) + Math.PI;
			// Halfway between the incoming direction and the reversed outgoing direction, the line
			// splitting the corner.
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
			// A single element, or one with no first label, prints only the last label as is.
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
