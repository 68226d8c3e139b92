/*
 * Extension helpers for SharpMap layers, NetTopologySuite geometries, envelopes and feature
 * tables. AssignTransformationToMapCS connects a layer to a map coordinate system and falls back
 * to GreekGrid and WebMercator when a system is not given. GetProfile turns a line with Z values
 * into distance/height pieces, splitting wherever Z is NaN. Explode flattens nested geometry
 * collections into single parts, and Explode<T> and GetLineStrings build on it. The methods keep
 * no state of their own.
 */
using GeoAPI.CoordinateSystems;
using GeoAPI.CoordinateSystems.Transformations;
using GeoAPI.Geometries;

using NetTopologySuite;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevex.Maps.Extensions
{
    /// <summary>
    /// Extension methods class for General purposes.
    /// </summary>
    public static class GeneralExtensions
    {
        /// <summary>
        /// Vector and label layers get both a forward and a reverse transformation. GDAL raster
        /// layers are instead given the layer system's WKT and reprojected. Any other layer type
        /// throws NotImplementedException, but SRID has already been set by then, so the layer is
        /// still changed.
        /// </summary>
        public static void AssignTransformationToMapCS(this SharpMap.Layers.Layer layer, ICoordinateSystem layerCoordinateSystem = null, ICoordinateSystem mapCoordinateSystem = null)
        {
            if (layerCoordinateSystem == null)
            {
                // default cs is Greek grid. A case of not defined cs could happen when we have an empty shape file, thus we cannot get anything. 
                layerCoordinateSystem = Transforms.Predefined.GreekGrid;
            }
            // default map system is web mercator
            if (mapCoordinateSystem == null)
            {
                mapCoordinateSystem = ProjNet.CoordinateSystems.ProjectedCoordinateSystem.WebMercator;
            }

            ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory ctfac = new ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory();
            // Transformations are built in both directions: layer to map for drawing, and map to
            // layer for the reverse mapping.
            ICoordinateTransformation trans_toMap = ctfac.CreateFromCoordinateSystems(layerCoordinateSystem, mapCoordinateSystem);
            ICoordinateTransformation trans_fromMap = ctfac.CreateFromCoordinateSystems(mapCoordinateSystem, layerCoordinateSystem);
            layer.SRID = (int)layerCoordinateSystem.AuthorityCode;

            if (layer is SharpMap.Layers.VectorLayer || layer is SharpMap.Layers.LabelLayer)
            {
                layer.CoordinateTransformation = trans_toMap;
                layer.ReverseCoordinateTransformation = trans_fromMap;
            }
            else if (layer is SharpMap.Layers.GdalRasterLayer)
            {
                SharpMap.Layers.GdalRasterLayer rstlayer = (SharpMap.Layers.GdalRasterLayer)layer;
                // The raster's own projection is assigned before it is reprojected to the map
                // system.
                rstlayer.Projection = layerCoordinateSystem.WKT;
                rstlayer.ReprojectToCoordinateSystem(mapCoordinateSystem);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each output coordinate has X equal to the planar distance along the line from its first
        /// vertex and Y equal to that vertex's Z. Example: vertices at x=0,10,20,30 with Z
        /// 5,NaN,7,8 give one piece (20,7),(30,8); the lone (0,5) is dropped.
        /// </summary>
        public static List<ILineString> GetProfile(this ILineString line)
        {
            List<ILineString> profiles = new List<ILineString>();
            
            double distance = 0;

            int i = 0;
            // Each pass skips a run of NaN-Z vertices and then collects a run of valued ones.
            // While i < NumPoints one of the two runs always advances i, so the loop ends.
            while (i < line.NumPoints)
            {
                while(i < line.NumPoints && double.IsNaN(line.Coordinates[i].Z))
                {
                    i++;
                    // Distance keeps growing across NaN gaps, so later pieces keep their true
                    // station along the line.
                    if (i<line.NumPoints)
                    distance = distance + line.Coordinates[i].Distance(line.Coordinates[i - 1]);
                }

                List<Coordinate> coors = new List<Coordinate>();
                while(i < line.NumPoints && !double.IsNaN(line.Coordinates[i].Z))
                {
                    coors.Add(new Coordinate(distance, line.Coordinates[i].Z));
                    i++;
                    // The segment from i-1 to i is added only after stepping onto a vertex that
                    // exists.
                    if (i < line.NumPoints)
                        distance = distance + line.Coordinates[i].Distance(line.Coordinates[i - 1]);
                }

                // A run with a single valued vertex cannot form a LineString and is discarded.
                if (coors.Count > 1)
                {
                    profiles.Add(new LineString(coors.ToArray()));
                }
            }
            return profiles;
        }

        /// <summary>
        /// Transforms the four corners of a rectangle envelope and returns the envelope that bounds the transformed corners.
        /// </summary>
        /// <param name="envelope"></param>
        /// <param name="mathTransform"></param>
        /// <returns></returns>
        public static Envelope Transform(this Envelope envelope, IMathTransform mathTransform)
        {
            // Only the four corners are transformed, and the result bounds the transformed
            // corners.
            var pts = new Coordinate[] { new Coordinate(envelope.MinX, envelope.MinY), new Coordinate(envelope.MaxX, envelope.MinY), new Coordinate(envelope.MaxX, envelope.MaxY), new Coordinate(envelope.MinX, envelope.MaxY) }.Select(x => mathTransform.Transform(x)).ToArray();
            double minx = pts.Min(x => x.X);
            double miny = pts.Min(x => x.Y);
            double maxx = pts.Max(x => x.X);
            double maxy = pts.Max(x=> x.Y);
            return new Envelope(minx, maxx, miny, maxy);
        }

        public static IPolygon ToPolygon(this Envelope env)
        {
            // The ring goes from (MinX,MinY) up, across and down, then repeats the first point,
            // because a LinearRing must be closed.
            return new Polygon(new LinearRing(new Coordinate[] { new Coordinate(env.MinX, env.MinY), new Coordinate(env.MinX, env.MaxY), new Coordinate(env.MaxX, env.MaxY), new Coordinate(env.MaxX, env.MinY), new Coordinate(env.MinX, env.MinY) }));
        }

        /// <summary>
        /// Skips the square root, which is enough for comparing distances. For example, (0,0) and
        /// (3,4) give 25.
        /// </summary>
        public static double DistanceSquare(this Coordinate coordinate, Coordinate other)
        {
            double vx = coordinate.X - other.X;
            double vy = coordinate.Y - other.Y;
            return (vx * vx) + (vy * vy);
        }

        /// <summary>
        /// Give unioned geometry from a <c>geometries</c> collection.
        /// </summary>
        /// <param name="geometries"></param>
        /// <returns></returns>
        public static IGeometry Union(this IEnumerable<IGeometry> geometries)
        {
            // Two or more geometries are unioned through a GeometryCollection. A single one is
            // returned as it is, without a union. An empty sequence gives null.
            if (geometries.Count() > 1)
            {
                GeometryCollection geoColl = new GeometryCollection(geometries.ToArray());
                return geoColl.Union();
            }
            else if (geometries.Count() == 1)
            {
                return geometries.First();
            }
            else
            {
                return null;
            }
        }

        public static List<SharpMap.Data.FeatureDataRow> ToList(this SharpMap.Data.FeatureDataTable table)
        {
            List<SharpMap.Data.FeatureDataRow> rows = new List<SharpMap.Data.FeatureDataRow>();
            for (int i = 0; i < table.Count; i++)
            {
                rows.Add(table[i]);
            }
            return rows;
        }

        public static List<IGeometry> ToGeometryList(this SharpMap.Data.FeatureDataTable table)
        {
            List<IGeometry> geoms = new List<IGeometry>();
            for (int i = 0; i < table.Count; i++)
            {
                geoms.Add(table[i].Geometry);
            }
            return geoms;
        }

        /// <summary>
        /// A plain geometry has NumGeometries 1 and GetGeometryN(0) returns the geometry itself, so
        /// it comes back as a one-item list. Null input gives null.
        /// </summary>
        public static List<IGeometry> Explode(this IGeometry geom, OgcGeometryType? oftype = null)
        {
            if (geom == null) return null;

            List<IGeometry> geoms = new List<IGeometry>();

            for (int i = 0; i <= geom.NumGeometries - 1; i++)
            {
                IGeometry part = geom.GetGeometryN(i);

                // Parts with more than one member are recursed into. A nested multi-geometry
                // holding exactly one member is not recursed into; it is kept whole and must match
                // oftype as that multi type.
                if (part.NumGeometries > 1)
                {
                    //if child geometries are nested
                    geoms.AddRange(Explode(part, oftype));
                }
                else
                {
                    if (oftype.HasValue)
                    {
                        //select only geoms of type oftype
                        if (oftype != part.OgcGeometryType)
                        {
                            continue;
                        }
                    }

                    if (!part.IsEmpty)
                    {
                        // Each kept part takes the UserData of its immediate parent at that level
                        // of recursion.
                        part.UserData = geom.UserData;
                        geoms.Add(part);
                    }
                }
            }

            return geoms;
        }

        /// <summary>
        /// Explode multi-geometries into list of single-geometries.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="geom"></param>
        /// <returns></returns>
        public static List<T> Explode<T>(this IGeometry geom) where T : IGeometry
        {
            // Explodes without a type filter and keeps only the parts assignable to T.
            return Explode(geom).OfType<T>().ToList();
        }

        public static List<ILineString> GetLineStrings(this IGeometry geometry)
        {
            if (geometry == null) return null;
            List<ILineString> linestrings = new List<ILineString>();
            // Polygons contribute their exterior ring and every interior ring. The second pass
            // adds line strings found directly, which never overlap with the polygon parts.
            foreach (IPolygon poly in geometry.Explode(OgcGeometryType.Polygon).Cast<IPolygon>())
            {
                linestrings.Add(poly.ExteriorRing);
                linestrings.AddRange(poly.InteriorRings);
            }
            foreach (ILineString line in geometry.Explode().OfType<ILineString>())
            {
                linestrings.Add(line);
            }
            return linestrings;
        }
    }
}
