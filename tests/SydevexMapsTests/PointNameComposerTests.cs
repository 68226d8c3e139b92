/*
 * Tests that PointNameComposer names each polygon corner once across all polygons and places every
 * label clear of all rings. Each polygon comes with a PointNameType that sets the naming scheme,
 * prefix, skip and text height. Types listed together in the static PointNameTypeGroups share one
 * counter. Square builds a 10 by 10 square whose lower-left corner is at (x, 0).
 */
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using Sydevex.Maps.PointNames;
using Xunit;

namespace Tests.SydevexMapsTests
{
    public class PointNameComposerTests
    {
        private static Polygon Square(double x)
        {
            return new Polygon(new LinearRing(new[] { new Coordinate(x, 0), new Coordinate(x, 10), new Coordinate(x + 10, 10), new Coordinate(x + 10, 0), new Coordinate(x, 0) }));
        }

        [Fact]
        public void CornersAreNamedOnceAcrossParcelsByTypePrefixSkipAndGroup()
        {
            var numbers = new PointNameType { Type = PointNameTypeEnum.Number, Prefix = "Κ", TextHeight = 1 };
            var greek = new PointNameType { Type = PointNameTypeEnum.Greek, TextHeight = 1 };
            var alpha = new PointNameType { Type = PointNameTypeEnum.alpha, SkipIndex = 2, TextHeight = 1 };
            // The static groups are reset in finally so other tests see an empty list.
            PointNameType.PointNameTypeGroups = new List<List<PointNameType>> { new List<PointNameType> { numbers, alpha } };
            try
            {
                var a = Square(0);
                var b = Square(10);
                var c = Square(40);
                // Squares a and b share the edge at x = 10, while c stands apart.
                var named = new PointNameComposer(new List<(Polygon, PointNameType)> { (a, numbers), (b, greek), (c, alpha) }).GetPolygonsWithLabels();

                Assert.Equal("Κ1-Κ2-Κ3-Κ4-Κ1", named[a].ComposeName());
                // b starts at (10, 0) and (10, 10), which a already named Κ4 and Κ3, so only b's
                // two new corners get Greek letters, starting at Α.
                Assert.Equal("Κ4-Κ3-Α-Β-Κ4", named[b].ComposeName());
                // alpha shares a group with numbers, so its count continues after the four
                // numbered corners, and SkipIndex 2 moves it two more. That makes 4 + 2 = 6, so
                // the first corner gets the seventh letter, η.
                Assert.Equal("η-θ-ι-κ-η", named[c].ComposeName());
                // The zipped name collapses a run of consecutive numbered corners into
                // first-...-last, while b's mixed names stay as they are.
                Assert.Equal("Κ1-...-Κ4-Κ1", named[a].ComposeZippedName());
                Assert.Equal("Κ4-Κ3-Α-Β-Κ4", named[b].ComposeZippedName());
                // A shared corner is the same coordinate object in both rings, which is how its
                // name is kept once.
                Assert.Same(named[a].Shell.GetCoordinateN(3), named[b].Shell.GetCoordinateN(0));

                var rings = new Geometry[] { a.Shell, b.Shell, c.Shell };
                var corners = named.Values.SelectMany(p => p.Coordinates).Distinct().ToList();
                // a's 4 corners, b's 2 new ones and c's 4 give 10 distinct corners.
                Assert.Equal(10, corners.Count);
                Assert.All(corners, corner =>
                {
                    Assert.NotNull(corner.LabelCenter);
                    Assert.Equal(false, corner.Collides);
                    Assert.DoesNotContain(rings, ring => ring.Intersects(corner.Envelope));
                });
            }
            finally
            {
                PointNameType.PointNameTypeGroups = new List<List<PointNameType>>();
            }
        }

        [Fact]
        public void TheFirstCornerLabelLiesOnTheBisectorOfItsCorner()
        {
            var type = new PointNameType { Type = PointNameTypeEnum.Number, TextHeight = 1 };
            var square = new Polygon(new LinearRing(new[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(10, 10), new Coordinate(0, 10), new Coordinate(0, 0) }));

            var first = new PointNameComposer(new List<(Polygon, PointNameType)> { (square, type) }).GetPolygonsWithLabels()[square].Shell.GetCoordinateN(0);

            // The ring runs counterclockwise, so the corner at (0, 0) opens to the south-west.
            Assert.Equal(false, first.Collides);
            // Equal X and Y, to nine places, put the label on the diagonal through the corner, and
            // a negative X puts it outside the square.
            Assert.Equal(first.LabelCenter.X, first.LabelCenter.Y, 9);
            Assert.True(first.LabelCenter.X < 0);
        }
    }
}
