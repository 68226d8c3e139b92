/*
 * Reads a JSON document with fields, features and spatialReference sections from disk and turns it
 * into a FeatureDataTable. Each declared field becomes a typed column, and each feature becomes a
 * row holding its attribute values and, when it has rings, a polygon geometry. Ring coordinates
 * are converted through ConvertToDouble. Parse errors are recorded in DeserializationErrors
 * instead of being thrown, and a missing fields or features section gives a null result.
 */
using GeoAPI.Geometries;
using NetTopologySuite.Geometries;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SharpMap.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydevex.Maps.JsonOperations
{
    /// <summary>
    /// Class converting input json type into internal type FeatureDataTable
    /// </summary>
    public class KtimaJson
    {
        /// <summary>
        /// Nothing in this class clears the list, so messages from several calls on one instance
        /// accumulate.
        /// </summary>
        public List<string> DeserializationErrors { get; } = new List<string>();

        /// <summary>
        /// Json function converting input json type into internal type FeatureDataTable
        /// </summary>
        /// <param name="jsonFile">File json source</param>
        public FeatureDataTable KtimaJsonToFDT(string jsonFile)
        {
            if (!File.Exists(jsonFile) )
                throw new FileNotFoundException(String.Format(@"File {0} was not found.", Path.GetFileName(jsonFile)));
            string json = File.ReadAllText(jsonFile);

            // Every deserialization error is marked handled, so malformed JSON does not throw
            // here; its message is recorded and data may come back null, which the next check
            // turns into a null result.
            var settings = new JsonSerializerSettings
            {
                Error = (sender, args) =>
                {
                    DeserializationErrors.Add(args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }
            };
            dynamic data = JsonConvert.DeserializeObject(json, settings);
            if (data?.fields == null)
                return null;

            List<string> fieldNames = new List<string>();
            FeatureDataTable fdt = new FeatureDataTable();

            foreach (var field in data.fields)
            {
                // Column names come straight from the field list, so two fields with the same name
                // make Columns.Add throw.
                string fieldName = field.name.Value;
                fieldNames.Add(fieldName);
                // Both integer kinds become int; any type not listed, including unknown ones,
                // falls back to a string column.
                switch (field.type.Value as string)
                {
                    case "esriFieldTypeInteger":
                        fdt.Columns.Add(fieldName, typeof(int));
                        break;
                    case "esriFieldTypeSmallInteger":
                        fdt.Columns.Add(fieldName, typeof(int));
                        break;
                    case "esriFieldTypeDouble":
                        fdt.Columns.Add(fieldName, typeof(double));
                        break;
                    case "esriFieldTypeDate":
                        fdt.Columns.Add(fieldName, typeof(DateTime));
                        break;
                    default:
                        fdt.Columns.Add(fieldName, typeof(string));
                        break;
                }
            }

            // A document with fields but no features also returns null rather than an empty table.
            if (data?.features == null)
                return null;

            foreach (var feature in data.features)
            {
                FeatureDataRow newRow = fdt.NewRow();
                newRow.BeginEdit();

                foreach (var fieldName in fieldNames)
                {
                    // An attribute missing from a feature gives a null token, which the ?. and ??
                    // turn into DBNull.
                    var attributeRow = feature.attributes[fieldName];
                    newRow[fieldName] = attributeRow?.Value ?? DBNull.Value;
                }

                var geom = feature.geometry;
                // Features without rings are still added, with no geometry set.
                if (geom?.rings != null)
                {
                    List<Polygon> polygons = new List<Polygon>();
                    foreach (var jsonRing in feature.geometry.rings)
                    {
                        CoordinateList coords = new CoordinateList();
                        foreach (var point in jsonRing)
                        {
                            // Only the first two values of a point are read as x and y; any
                            // further values are ignored.
                            double x = ConvertToDouble(point[0]);
                            double y = ConvertToDouble(point[1]);
                            coords.Add(new Coordinate(x, y));
                        }

                        // Closing the ring repeats the first coordinate at the end, which
                        // LinearRing requires.
                        coords.CloseRing();
                        // A ring lying inside an earlier outer ring is a hole of that polygon;
                        // any other ring starts a polygon of its own.
                        LinearRing ring = new LinearRing(coords.ToCoordinateArray());
                        // Example: ring A, then ring B inside A, then ring C outside A gives
                        // polygon A with hole B, plus polygon C; a hole listed before its shell
                        // becomes a polygon of its own.
                        int outer = polygons.FindIndex(p => p.Contains(ring));
                        if (outer >= 0)
                            polygons[outer] = new Polygon((LinearRing)polygons[outer].Shell, polygons[outer].Holes.Append(ring).ToArray());
                        else
                            polygons.Add(new Polygon(ring));
                    }

                    IGeometry polyGeom;
                    // A rings array with no entries still gives the row an empty polygon.
                    if (polygons.Count == 0)
                    {
                        polyGeom = new Polygon(new LinearRing(new Coordinate[] { }));
                    }
                    else if (polygons.Count == 1)
                    {
                        polyGeom = polygons.First();
                    }
                    else
                    {
                        // Two or more outer rings give a MultiPolygon.
                        polyGeom = new MultiPolygon(polygons.ToArray());
                    }
                    newRow.Geometry = polyGeom;
                    // The SRID comes from the document-level wkid and is applied to every
                    // feature's geometry.
                    newRow.Geometry.SRID = (int)data.spatialReference.wkid.Value;
                }

                fdt.Rows.Add(newRow);
                newRow.EndEdit();
            }

            return fdt;
        }

        /// <summary>
        /// Function converting double
        /// </summary>
        /// <param name="value">value to convert; 0 when it cannot be converted</param>
        private double ConvertToDouble(dynamic value)
        {
            try
            {
                // Strings are parsed with the current culture; any failure, such as "abc", returns
                // 0.
                if (value is string)
                    return double.Parse(value);

                return (double)value;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
