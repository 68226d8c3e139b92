using System;
using System.Collections.Generic;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;

namespace KtimaDGM
{
    /// <summary>
    /// Drawing entities to geometries, in the plane (elevations are dropped).
    /// </summary>
    public class LowConverter
    {
        private readonly GeometryFactory _factory;

        public LowConverter(GeometryFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// A polyline or line gives a line string (a closed polyline ends on its first vertex), a
        /// point a point; any other entity throws NotSupportedException.
        /// </summary>
        public IGeometry GetGeometry(Entity entity)
        {
            switch (entity)
            {
                case Polyline polyline:
                    var coordinates = new List<Coordinate>();
                    for (int i = 0; i < polyline.NumberOfVertices; i++)
                    {
                        coordinates.Add(new Coordinate(polyline.GetPoint2dAt(i).X, polyline.GetPoint2dAt(i).Y));
                    }
                    if (polyline.Closed && coordinates.Count > 0)
                    {
                        coordinates.Add(coordinates[0].Copy());
                    }
                    return _factory.CreateLineString(coordinates.ToArray());
                case Line line:
                    return _factory.CreateLineString(new[] { new Coordinate(line.StartPoint.X, line.StartPoint.Y), new Coordinate(line.EndPoint.X, line.EndPoint.Y) });
                case DBPoint point:
                    return _factory.CreatePoint(new Coordinate(point.Position.X, point.Position.Y));
                default:
                    throw new NotSupportedException(entity.GetRXClass().Name + " is not converted to a geometry");
            }
        }

        /// <summary>
        /// The text and its insertion point.
        /// </summary>
        public (string Text, IGeometry Geometry) GetText(DBText text)
        {
            return (text.TextString, _factory.CreatePoint(new Coordinate(text.Position.X, text.Position.Y)));
        }

        public (string Text, IGeometry Geometry) GetText(MText text)
        {
            return (text.Text, _factory.CreatePoint(new Coordinate(text.Location.X, text.Location.Y)));
        }
    }

    /// <summary>
    /// Geometries to drawing entities, not yet added to the drawing.
    /// </summary>
    public class LowReverseConverter
    {
        public Polyline GetPolyline(ILineString line)
        {
            var polyline = new Polyline();
            var coordinates = line.Coordinates;
            for (int i = 0; i < coordinates.Length; i++)
            {
                polyline.AddVertexAt(i, new Point2d(coordinates[i].X, coordinates[i].Y), 0, 0, 0);
            }
            return polyline;
        }

        public DBPoint GetDbPoint(IPoint point)
        {
            return new DBPoint(new Point3d(point.X, point.Y, 0));
        }
    }
}
