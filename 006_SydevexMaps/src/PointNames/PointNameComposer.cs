/*
 * Names polygon vertices and places their labels. GetPolygonsWithLabels resets the per-type
 * counters and seeds a KD-tree with coordinates already named. It then rebuilds each shell and
 * hole as a labelled ring. A vertex found in the tree within tolerance reuses the existing
 * labelled coordinate, so shared corners get one name. Each processed ring replaces its source in
 * ExistingGeometries, so later rings treat its labels as obstacles.
 */
using System.Collections.Generic;
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Index.KdTree;
using NetTopologySuite.Geometries;

namespace Sydevex.Maps.PointNames
{
	public class PointNameComposer
	{
		/// <summary>
		/// Half-size of the square search box around a vertex when looking for an existing name.
		/// </summary>
		public static double tolerance = 0.001;

		private KdTree<CoordinateWithLabel> kdTree = new KdTree<CoordinateWithLabel>();

		private List<(IPolygon, PointNameType)> polygons;

		public List<IGeometry> ExistingGeometries { get; set; } = new List<IGeometry>();

		public List<CoordinateWithLabel> NamedCoordinates { get; set; } = new List<CoordinateWithLabel>();

		public PointNameComposer(List<(IPolygon, PointNameType)> polygons)
		{
			this.polygons = polygons;
			this.kdTree = new KdTree<CoordinateWithLabel>();
		}

		public SortedDictionary<IPolygon, PolygonWithPointNames> GetPolygonsWithLabels()
		{
			// Naming restarts from each type's first index on every call.
			PointNameType.InitIndexes();
			SortedDictionary<IPolygon, PolygonWithPointNames> sortedDictionary = new SortedDictionary<IPolygon, PolygonWithPointNames>();
			this.NamedCoordinates?.ForEach(delegate(CoordinateWithLabel x)
			{
				this.kdTree.Insert(x, x);
			});
			this.ExistingGeometries.AddRange(from x in this.polygons
				select x.Item1.Shell);
			this.ExistingGeometries.AddRange(from x in this.polygons
				from hole in x.Item1.Holes
				select hole);
			foreach (var poly in this.polygons)
			{
				LinearRingWithPointNames shell = this.ProcessRing(poly.Item1.Shell, poly.Item2);
				LinearRingWithPointNames[] holes = (from x in poly.Item1.Holes
					select this.ProcessRing(x, poly.Item2)).ToArray();
				// If a polygon key repeats, the first entry is kept, but the later rings are still
				// processed and take names.
				if (!sortedDictionary.ContainsKey(poly.Item1))
				{
					sortedDictionary.Add(poly.Item1, new PolygonWithPointNames(shell, holes));
				}
			}
			return sortedDictionary;
		}

		private LinearRingWithPointNames ProcessRing(ILinearRing linearRing, PointNameType pointNameType)
		{
			LinearRingWithPointNames linearRingWithPointNames = new LinearRingWithPointNames((from x in linearRing.Coordinates
				select this.GetCoordinate(x, pointNameType)).ToArray());
			// The unlabelled original is removed so the ring is not its own obstacle. The labelled
			// ring is added after placement.
			this.ExistingGeometries.Remove(linearRing);
			linearRingWithPointNames.CalculateLabelCenters(pointNameType.TextHeight, 2, this.ExistingGeometries);
			this.ExistingGeometries.Add(linearRingWithPointNames);
			return linearRingWithPointNames;
		}

		private CoordinateWithLabel GetCoordinate(Coordinate coordinate, PointNameType pointNameType)
		{
			Envelope envelope = new Envelope(coordinate, coordinate);
			envelope.ExpandBy(tolerance);
			ICollection<KdNode<CoordinateWithLabel>> matches = this.kdTree.Query(envelope);
			if (matches == null || !matches.Any())
			{
				CoordinateWithLabel coordinateWithLabel = new CoordinateWithLabel(coordinate, pointNameType);
				// The counter advances only when a new name is created. Reused vertices keep their
				// number.
				pointNameType.SetCurrentIndex(pointNameType.GetCurrentIndex() + 1);
				this.kdTree.Insert(coordinate, coordinateWithLabel);
				return coordinateWithLabel;
			}
			// Among several matches, the one nearest the vertex wins.
			return matches.OrderBy((KdNode<CoordinateWithLabel> x) => x.Coordinate.Distance(coordinate)).First().Data;
		}
	}
}
