/*
 * Tests ShapefileReader's handling of text encoding and spatial queries. It picks the encoding of
 * a shapefile's attributes from an explicit codepage or from the .cpg file. It suggests one when
 * neither is available, and it returns only the features that intersect a polygon.
 * WriteGreekShapefile writes two points with Greek names in windows-1253 and deletes the .cpg, so
 * the encoding has to come from somewhere else. Read opens a provider, queries a box holding both
 * points and closes it again.
 */
using System;
using System.IO;
using System.Text;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using SharpMap.Data;
using Sydevex.Maps.Extensions;
using Xunit;

namespace Tests.SydevexMapsTests
{
    public class ShapefileReaderTests
    {
        private static string NewFile(string name) => Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, name);

        private static string WriteGreekShapefile()
        {
            var file = NewFile("parcels.shp");
            var features = new[]
            {
                new Feature(new Point(1, 1), new AttributesTable { { "NAME", "Αγροτεμάχιο Ένα" }, { "AREA", 12.5 } }),
                new Feature(new Point(2, 2), new AttributesTable { { "NAME", "Οικόπεδο" }, { "AREA", 30.0 } })
            };
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, file, encoding: Encoding.GetEncoding("windows-1253"));
            // With the .cpg gone, nothing in the file set states the encoding.
            File.Delete(Path.ChangeExtension(file, ".cpg"));
            return file;
        }

        private static FeatureDataTable Read(SharpMap.Data.Providers.ShapeFile shp)
        {
            var ds = new FeatureDataSet();
            shp.Open();
            // The box from 0 to 10 holds both points, at (1, 1) and (2, 2).
            shp.ExecuteIntersectionQuery(new Envelope(0, 10, 0, 10), ds);
            shp.Close();
            return ds.Tables[0];
        }

        [Fact]
        public void GetShapeFileTakesTheGivenCodepageOrTheCpgFile()
        {
            var file = WriteGreekShapefile();

            var given = ShapefileReader.GetShapeFile(file, "windows-1253");
            Assert.Equal("windows-1253", given.Encoding.WebName);
            var table = Read(given);
            Assert.Equal("Αγροτεμάχιο Ένα", table[0]["NAME"]);
            Assert.Equal(new Point(2, 2), table[1].Geometry);

            // The .cpg may hold a bare codepage number, or a name with spaces, mixed case and a
            // line break; both resolve to windows-1253.
            File.WriteAllText(Path.ChangeExtension(file, ".cpg"), "1253");
            Assert.Equal("windows-1253", ShapefileReader.GetShapeFile(file).Encoding.WebName);
            File.WriteAllText(Path.ChangeExtension(file, ".cpg"), " WINDOWS-1253\r\n");
            Assert.Equal("windows-1253", ShapefileReader.GetShapeFile(file).Encoding.WebName);

            // An unknown name throws a plain Exception with this message.
            Assert.Equal("codepage not recognized", Assert.Throws<Exception>(() => ShapefileReader.GetShapeFile(file, "no-such-codepage")).Message);
        }

        [Fact]
        public void GetDataSetWithAPolygonReturnsOnlyTheFeaturesThatIntersectIt()
        {
            var file = NewFile("lines.shp");
            Feature Line(string name, double x1, double y1, double x2, double y2) =>
                new Feature(new LineString(new[] { new Coordinate(x1, y1), new Coordinate(x2, y2) }), new AttributesTable { { "NAME", name } });
            // Inside, crossing the edge, beside a corner (its box overlaps the polygon's), far off.
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { Line("in", 1, 1, 2, 2), Line("across", 5, 5, 15, 5), Line("corner", 9, 12, 12, 9), Line("off", 20, 20, 30, 30) }, file);
            // ToGeometry on the envelope gives the square polygon from 0 to 10.
            var polygon = (Polygon)new GeometryFactory().ToGeometry(new Envelope(0, 10, 0, 10));

            var table = ShapefileReader.GetDataSet(ShapefileReader.GetShapeFile(file), polygon).Tables[0];

            // The corner line's bounding box overlaps the square, but every point on it has x + y
            // = 21, beyond the square's maximum of 20 at (10, 10). An exact intersection test
            // therefore drops it along with the far line.
            Assert.Equal(new object[] { "in", "across" }, new[] { table[0]["NAME"], table[1]["NAME"] });
            Assert.Equal(2, table.Rows.Count);
        }

        [Fact]
        public void SuggestCodePageFindsTheFirstEncodingThatReadsValidText()
        {
            // SuggestCodePage tries encodings in turn, and windows-1253 is the first under which
            // these names read as valid text.
            Assert.Equal("windows-1253", ShapefileReader.SuggestCodePage(WriteGreekShapefile()));
        }
    }
}
