/*
 * Tests the map extension methods on NetTopologySuite geometries, SharpMap layers and GDAL
 * datasets. They cover splitting a height profile at gaps and taking geometry collections apart.
 * They also cover assigning a Greek Grid to Web Mercator transformation to a layer, and reading
 * cells, sections and world files from a small ASCII grid written to a temp folder.
 */
using System;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using OSGeo.GDAL;
using Sydevex.Maps.Extensions;
using Sydevex.Maps.Grids;
using Xunit;

namespace Tests.SydevexMapsTests
{
    public class GeometryTests
    {
        [Fact]
        public void GetProfileSplitsAtNaNAndKeepsTheDistanceAlongTheLine()
        {
            // The vertices sit 10 apart on x. In the profile, each z value becomes y and x becomes
            // the distance along the line.
            var zs = new[] { 5, double.NaN, 7, 8, double.NaN, 9, 10 };
            var line = new LineString(zs.Select((z, i) => (Coordinate)new CoordinateZ(i * 10, 0, z)).ToArray());

            // A NaN ends the current run. Index 0 stands alone and is dropped, and indices 2–3 and
            // 5–6 form the two profiles, at distances 20, 30 and 50, 60.
            var profiles = line.GetProfile();

            Assert.Equal(2, profiles.Count);
            Assert.Equal(new[] { new Coordinate(20, 7), new Coordinate(30, 8) }, profiles[0].Coordinates);
            Assert.Equal(new[] { new Coordinate(50, 9), new Coordinate(60, 10) }, profiles[1].Coordinates);
        }

        [Fact]
        public void ExplodeAndGetLineStringsTakeCollectionsApart()
        {
            var shell = new LinearRing(new[] { new Coordinate(0, 0), new Coordinate(0, 10), new Coordinate(10, 10), new Coordinate(10, 0), new Coordinate(0, 0) });
            var hole = new LinearRing(new[] { new Coordinate(2, 2), new Coordinate(2, 4), new Coordinate(4, 4), new Coordinate(4, 2), new Coordinate(2, 2) });
            var polygon = new Polygon(shell, new[] { hole });
            var lines = new MultiLineString(new[] { new LineString(new[] { new Coordinate(20, 0), new Coordinate(30, 0) }), new LineString(new[] { new Coordinate(20, 5), new Coordinate(30, 5) }) });
            var collection = new GeometryCollection(new Geometry[] { polygon, lines, new Point(50, 50) }) { UserData = "parcel" };

            var parts = collection.Explode();

            // Explode flattens nested collections, so the MultiLineString yields two LineStrings.
            // UserData is copied only to parts taken straight from the outer collection.
            Assert.Equal(new[] { "Polygon", "LineString", "LineString", "Point" }, parts.Select(p => p.GeometryType));
            Assert.Equal(new object[] { "parcel", null, null, "parcel" }, parts.Select(p => p.UserData));
            // Given a type, Explode returns only the parts of that type.
            Assert.Equal(new Geometry[] { polygon }, collection.Explode(OgcGeometryType.Polygon));
            // GetLineStrings takes a polygon's shell and then its holes, followed by the lines.
            Assert.Equal(new Geometry[] { shell, hole, lines[0], lines[1] }, collection.GetLineStrings());
            // A null geometry gives null rather than an exception.
            Assert.Null(((Geometry)null).Explode());
        }

        [Fact]
        public void AssignTransformationToMapCsTransformsVectorLayersFromGreekGridToWebMercator()
        {
            var layer = new SharpMap.Layers.VectorLayer();

            // The vector layer gets SRID 2100, Greek Grid, and transformations to and from EPSG
            // 3857, Web Mercator.
            layer.AssignTransformationToMapCS();

            Assert.Equal(2100, layer.SRID);
            // A 1 km square maps to about 2.64e6, 4.57e6 in Web Mercator metres, and the reverse
            // transformation brings it back to within 10 m.
            var athens = new Envelope(476000, 477000, 4205000, 4206000).Transform(layer.CoordinateTransformation.MathTransform);
            Assert.InRange(athens.MinX, 2.63e6, 2.65e6);
            Assert.InRange(athens.MinY, 4.56e6, 4.59e6);
            var back = athens.Transform(layer.ReverseCoordinateTransformation.MathTransform);
            Assert.InRange(back.MinX, 475990, 476001);

            var raster = new SharpMap.Layers.GdalRasterLayer();
            // A raster layer gets a projection string and a target coordinate system instead of a
            // transformation pair.
            raster.AssignTransformationToMapCS();
            Assert.Contains("Greek Grid", raster.Projection);
            Assert.Equal(3857, raster.TargetCoordinateSystem.AuthorityCode);

            // Layer types other than vector and GDAL raster are not supported.
            Assert.Throws<NotImplementedException>(() => new OtherLayer().AssignTransformationToMapCS());
        }

        private class OtherLayer : SharpMap.Layers.Layer
        {
        }

        [Fact]
        public void GdalDatasetExtensionsReadCellsSectionsAndWorldFiles()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var grid = Path.Combine(folder, "dem.asc");
            // The grid has 5 columns and 3 rows of 10-unit cells from the corner (1000, 2000), so
            // it spans x 1000–1050 and y 2000–2030. The value -9999 marks no data.
            File.WriteAllText(grid, "ncols 5\nnrows 3\nxllcorner 1000\nyllcorner 2000\ncellsize 10\nNODATA_value -9999\n1 2 3 4 5\n5 6 -9999 8 9\n9 10 11 12 13\n");
            Gdal.AllRegister();
            using (var dataset = Gdal.Open(grid, Access.GA_ReadOnly))
            {
                Assert.Equal(new Envelope(1000, 1050, 2000, 2030), dataset.Envelope());
                // Rows run from north to south, so (1015, 2025) lands in the top row, second
                // column, which holds 2. The west edge at x 1000 still counts as inside the first
                // column.
                Assert.Equal(2, dataset.GetDoubleValue(1, new Coordinate(1015, 2025)));
                Assert.Equal(1, dataset.GetDoubleValue(1, new Coordinate(1000, 2025)));
                // A point west of the grid gives null.
                Assert.Null(dataset.GetDoubleValue(1, new Coordinate(900, 2025)));

                var line = new LineString(new[] { new Coordinate(1005, 2015), new Coordinate(1045, 2015) });
                // The line at y 2015 crosses the middle row 5 6 -9999 8 9. The no-data cell splits
                // the section into two parts carrying those z values.
                var parts = SimpleValueGrid.FromGdalDataset(dataset, line.EnvelopeInternal).GetSection(line);
                Assert.Equal(2, parts.Count);
                Assert.Equal(new[] { 5.0, 6.0 }, parts[0].Coordinates.Select(c => c.Z));
                Assert.Equal(new[] { 8.0, 9.0 }, parts[1].Coordinates.Select(c => c.Z));
                // The dataset's own GetSection returns a single line that skips the no-data cell
                // at x 1025 instead of splitting there.
                Assert.Equal(new[] { 1005.0, 1015.0, 1035.0, 1045.0 }, dataset.GetSection(line).Coordinates.Select(c => c.X));
            }

            // The six affine coefficients are written one per line, in the given order, to a .tfw
            // file beside the .tif.
            GdalDatasetExtensions.SaveWorldFile(Path.Combine(folder, "map.tif"), new[] { 0.5, 0, 0, -0.5, 1000.25, 2030 });
            Assert.Equal(new[] { "0.5", "0", "0", "-0.5", "1000.25", "2030" }, File.ReadAllLines(Path.Combine(folder, "map.tfw")));
        }
    }
}
