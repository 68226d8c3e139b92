/*
 * Checks that KtimaJson reads an Esri-style JSON export into a feature table. Field definitions
 * become typed columns, attributes become row values, and rings become polygon geometry tagged
 * with the spatial reference's wkid. Write saves each test's JSON to a new temp file.
 */
using System;
using System.IO;
using NetTopologySuite.Geometries;
using Sydevex.Maps.JsonOperations;
using Xunit;

namespace Tests.SydevexMapsTests
{
    public class KtimaJsonTests
    {
        private static string Write(string json)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, json);
            return file;
        }

        [Fact]
        public void KtimaJsonToFdtReadsParcelsWithTheirRingsAndAttributes()
        {
            // In the second feature, the first ring gives its first point as strings and is left
            // open. The reader parses those strings and closes the ring.
            var file = Write(@"{""spatialReference"":{""wkid"":2100},
                ""fields"":[{""name"":""KAEK"",""type"":""esriFieldTypeString""},{""name"":""AREA"",""type"":""esriFieldTypeDouble""},{""name"":""FLOORS"",""type"":""esriFieldTypeInteger""}],
                ""features"":[
                  {""attributes"":{""KAEK"":""050011234001"",""AREA"":100.5,""FLOORS"":2},""geometry"":{""rings"":[[[0,0],[0,10],[10,10],[10,0],[0,0]]]}},
                  {""attributes"":{""KAEK"":""050011234002"",""AREA"":null,""FLOORS"":1},""geometry"":{""rings"":[[[""20"",""0""],[20,10],[30,10],[30,0]],[[22,2],[24,2],[24,4],[22,4],[22,2]],[[40,0],[40,10],[50,10],[50,0],[40,0]]]}}]}");

            // Integer fields become int columns, and a null attribute becomes DBNull.
            var table = new KtimaJson().KtimaJsonToFDT(file);

            Assert.Equal(2, table.Count);
            Assert.Equal(typeof(int), table.Columns["FLOORS"].DataType);
            Assert.Equal("050011234001", table[0]["KAEK"]);
            Assert.Equal(100.5, table[0]["AREA"]);
            Assert.Equal(2, table[0]["FLOORS"]);
            Assert.IsType<Polygon>(table[0].Geometry);
            Assert.Equal(100, table[0].Geometry.Area);
            Assert.Equal(2100, table[0].Geometry.SRID);
            Assert.Equal(DBNull.Value, table[1]["AREA"]);
            // Three rings give two polygons: the second ring becomes the first polygon's hole, and
            // the third forms a polygon of its own.
            var multi = Assert.IsType<MultiPolygon>(table[1].Geometry);
            Assert.Equal(2, multi.NumGeometries);
            Assert.Equal(new Coordinate(20, 0), multi.GetGeometryN(0).Coordinates[0]);
            Assert.True(((Polygon)multi.GetGeometryN(0)).Shell.IsClosed);
            // The second ring lies inside the first, so it is the first polygon's hole.
            Assert.Equal(1, ((Polygon)multi.GetGeometryN(0)).NumInteriorRings);
            // The first square's 100 minus the 2 by 2 hole's 4, plus the second square's 100,
            // gives 196.
            Assert.Equal(196, multi.Area);
            Assert.True(multi.IsValid);
        }

        [Fact]
        public void AJsonWithoutFieldsGivesNoTable()
        {
            // Without a fields array the reader returns null rather than an empty table, and a
            // missing file throws.
            Assert.Null(new KtimaJson().KtimaJsonToFDT(Write(@"{""features"":[]}")));
            Assert.Throws<FileNotFoundException>(() => new KtimaJson().KtimaJsonToFDT("missing.json"));
        }
    }
}
