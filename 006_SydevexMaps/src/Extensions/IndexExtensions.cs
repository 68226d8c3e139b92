/*
 * Builds NetTopologySuite spatial indexes (KdTree, STRtree) from coordinates, geometries or
 * feature table rows, and reads them back out as lists. Each item is inserted under its envelope,
 * and a coordinate gets a zero-size envelope. GetRTreeOfAllGeometryCoordinates gathers every
 * vertex and then reuses the coordinate overload. The ToList methods query with an envelope
 * spanning the full double range to get every stored item back.
 */
using GeoAPI.Geometries;

using NetTopologySuite.Index.KdTree;
using NetTopologySuite.Index.Strtree;

using System;
using System.Collections.Generic;
using System.Linq;

using SharpMap.Data;

namespace Sydevex.Maps.Extensions
{
    /// <summary>
    /// Extension methods to Spatial Index trees.
    /// </summary>
    public static class IndexExtensions
    {
        /// <summary>
        /// With a positive toler, a point within toler of an existing node is merged into that node
        /// instead of making a new one, so the tree can hold fewer entries than the input.
        /// </summary>
        public static KdTree<Coordinate> GetKDTree(this IEnumerable<Coordinate> points, double toler)
        {
            KdTree<Coordinate> kdtree = new KdTree<Coordinate>(toler);
            foreach (Coordinate p in points)
            {
                //they are coordinates, nothing pointing them, we want them to be their destination, so keep.
                kdtree.Insert(p, p);
            }
            return kdtree;
        }
        public static STRtree<Coordinate> GetRTree(this IEnumerable<Coordinate> coordinates)
        {
            STRtree<Coordinate> rtree = new STRtree<Coordinate>();
            foreach (Coordinate c in coordinates)
            {
                // A point is indexed by the degenerate envelope whose min and max are both the
                // point itself.
                rtree.Insert(new Envelope(c, c), c);
            }
            return rtree;
        }
        public static STRtree<IGeometry> GetRTree(this IEnumerable<IGeometry> geometries)
        {
            STRtree<IGeometry> rtree = new STRtree<IGeometry>();
            foreach (IGeometry geom in geometries)
            {
                rtree.Insert(geom.EnvelopeInternal, geom);
            }
            return rtree;
        }
        public static STRtree<FeatureDataRow> GetRTree(this FeatureDataTable featuredatatable)
        {
            STRtree<FeatureDataRow> rtree = new STRtree<FeatureDataRow>();
            foreach (FeatureDataRow featuredatarow in featuredatatable.Rows)
            {
                // Every row must have a non-null Geometry, because its EnvelopeInternal is read.
                rtree.Insert(featuredatarow.Geometry.EnvelopeInternal, featuredatarow);
            }
            return rtree;
        }
        public static STRtree<Coordinate> GetRTreeOfAllGeometryCoordinates(this IEnumerable<IGeometry> geometries)
        {
            List<Coordinate> allCoordinates = new List<Coordinate>();
            foreach (IGeometry geom in geometries)
            {
                // Vertices shared by several geometries, and a ring's repeated closing point, are
                // each inserted once per occurrence.
                allCoordinates.AddRange(geom.Coordinates);
            }
            STRtree<Coordinate> rtree = allCoordinates.GetRTree();
            return rtree;
        }

        public static List<Coordinate> ToList(this KdTree<Coordinate> tree)
        {
            // The envelope spans the whole double range, so it contains every finite coordinate.
            Envelope env = new Envelope(double.MinValue, double.MaxValue, double.MinValue, double.MaxValue);
            return tree.Query(env).Select(x => x.Data).ToList();
        }
        /// <summary>
        /// Querying an STRtree builds it, and NetTopologySuite then rejects further inserts into
        /// that tree.
        /// </summary>
        public static List<IGeometry> ToList(this STRtree<IGeometry> tree)
        {
            Envelope env = new Envelope(double.MinValue, double.MaxValue, double.MinValue, double.MaxValue);
            return tree.Query(env).ToList();
        }
    }
}
