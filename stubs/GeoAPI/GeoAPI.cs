// Stand-in for GeoAPI 1.x, which is not served: its interfaces are NetTopologySuite 2's and
// ProjNET 2's classes under other names. This file is compiled into each project whose files
// import GeoAPI.
global using IGeometry = NetTopologySuite.Geometries.Geometry;
global using ILineString = NetTopologySuite.Geometries.LineString;
global using ILinearRing = NetTopologySuite.Geometries.LinearRing;
global using IPolygon = NetTopologySuite.Geometries.Polygon;
global using IPoint = NetTopologySuite.Geometries.Point;
global using IGeometryCollection = NetTopologySuite.Geometries.GeometryCollection;
global using Coordinate = NetTopologySuite.Geometries.Coordinate;
global using Envelope = NetTopologySuite.Geometries.Envelope;
global using OgcGeometryType = NetTopologySuite.Geometries.OgcGeometryType;
global using ICoordinateSystem = ProjNet.CoordinateSystems.CoordinateSystem;
global using ICoordinateTransformation = ProjNet.CoordinateSystems.Transformations.ICoordinateTransformation;
global using IMathTransform = ProjNet.CoordinateSystems.Transformations.MathTransform;

namespace GeoAPI.Geometries
{
}

namespace GeoAPI.CoordinateSystems
{
}

namespace GeoAPI.CoordinateSystems.Transformations
{
    internal static class MathTransformExtensions
    {
        /// <summary>
        /// GeoAPI's IMathTransform.Transform(Coordinate), which ProjNET 2 has only for x and y.
        /// </summary>
        public static Coordinate Transform(this IMathTransform transform, Coordinate coordinate)
        {
            var (x, y) = transform.Transform(coordinate.X, coordinate.Y);
            return new Coordinate(x, y);
        }
    }
}
