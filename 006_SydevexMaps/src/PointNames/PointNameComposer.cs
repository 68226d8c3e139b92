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
		/// Corners closer than this in both X and Y share one label.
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
			PointNameType.InitIndexes();
			SortedDictionary<IPolygon, PolygonWithPointNames> sortedDictionary = new SortedDictionary<IPolygon, PolygonWithPointNames>();
			// Coordinates named beforehand are loaded first, so matching corners reuse their
			// labels instead of getting new ones.
			this.NamedCoordinates?.ForEach(delegate(CoordinateWithLabel x)
			{
				this.kdTree.Insert(x, x);
			});
			this.polygons.Select(((IPolygon, PointNameType) x) => x.Item2).Distinct().ToDictionary((PointNameType x) => x, (PointNameType x) => x);
			// All shells and holes are obstacles from the start, so early labels avoid rings not
			// yet processed.
			this.ExistingGeometries.AddRange(from x in this.polygons
				select x.Item1.Shell);
			this.ExistingGeometries.AddRange(from x in this.polygons
				from hole in x.Item1.Holes
				select hole);
			foreach (var poly in this.polygons)
			{
				LinearRingWithPointNames linearRingWithPointNames = this.ProcessRing(poly.Item1.Shell, poly.Item2);
				LinearRingWithPointNames[] holes = (from x in poly.Item1.Holes
					select this.ProcessRing(x, poly.Item2)).ToArray();
				// A polygon listed twice keeps only its first result, though its rings are
				// processed again.
				if (!sortedDictionary.ContainsKey(poly.Item1))
				{
					sortedDictionary.Add(poly.Item1, new PolygonWithPointNames(linearRingWithPointNames, holes));
				}
			}
			return sortedDictionary;
		}

		private LinearRingWithPointNames ProcessRing(ILinearRing linearRing, PointNameType pointNameType)
		{
			LinearRingWithPointNames linearRingWithPointNames = new LinearRingWithPointNames((from x in linearRing.Coordinates
				select this.GetCoordinate(x, pointNameType)).ToArray());
			// The plain ring is swapped for its labelled version so a ring does not block its own
			// labels.
			this.ExistingGeometries.Remove(linearRing);
			// Labels may move out to two label sizes from their corner.
			linearRingWithPointNames.CalculateLabelCenters(pointNameType.TextHeight, 2, this.ExistingGeometries);
			this.ExistingGeometries.Add(linearRingWithPointNames);
			return linearRingWithPointNames;
		}

		private CoordinateWithLabel GetCoordinate(Coordinate coo, PointNameType pointNameType)
		{
			Envelope envelope = new Envelope(coo, coo);
			envelope.ExpandBy(tolerance);
			ICollection<KdNode<CoordinateWithLabel>> collection = this.kdTree.Query(envelope);
			if (collection == null || !collection.Any())
			{
				CoordinateWithLabel coordinateWithLabel = new CoordinateWithLabel(coo, pointNameType);
				// The counter advances only when a new corner is named, so shared corners do not
				// use up numbers.
				pointNameType.SetCurrentIndex(pointNameType.GetCurrentIndex() + 1);
				this.kdTree.Insert(coo, coordinateWithLabel);
				return coordinateWithLabel;
			}
			// With several matches within tolerance the nearest existing corner is reused.
			return collection.OrderBy((KdNode<CoordinateWithLabel> x) => x.Coordinate.Distance(coo)).First().Data;
		}
	}
}
