using System.Collections.Generic;
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;

namespace Sydevex.Maps.Topology
{
    public static class CleanupOperations
    {
        /// <summary>
        /// Nodes the lines at every crossing (overlapping parts are merged) and breaks the result
        /// into its single segments.
        /// </summary>
        public static List<LineSegment> BreakCrossing(List<ILineString> lines)
        {
            var noded = new GeometryCollection(lines.ToArray<IGeometry>()).Union();
            var segments = new List<LineSegment>();
            for (int i = 0; i < noded.NumGeometries; i++)
            {
                var coordinates = noded.GetGeometryN(i).Coordinates;
                for (int j = 1; j < coordinates.Length; j++)
                {
                    segments.Add(new LineSegment(coordinates[j - 1], coordinates[j]));
                }
            }
            return segments;
        }
    }
}
