/*
 * Checks two behaviours of Error. Its entities can be moved to the Marks layer only once. Through
 * EqualityComparer, errors are expected to match by message alone, whatever their entities or
 * third argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using KtimaDGM;
using Xunit;
using static Tests.KtimaDGMTests.Drawing;

namespace Tests.KtimaDGMTests
{
    public class ErrorTests
    {
        [Fact]
        public void ToMarkLayerCirclesLabelledPointsMovesOtherEntitiesAndMarksOnce()
        {
            New();
            Add(Text("123", 10, 10), "PST_KAEK");
            // The text 123 stands at (10, 10), like the first point, so that point is expected to
            // become a circle centred there. The marks are that circle and the polyline only, so
            // the point at (50, 50) leaves nothing on Marks.
            var error = new Error("Διπλή κορυφή", new List<Entity> { new DBPoint(new Point3d(10, 10, 0)), new DBPoint(new Point3d(50, 50, 0)), Polyline(false, 0, 0, 5, 0) }, 0.01);

            error.ToMarkLayer();

            var marks = EntitiesOn("Marks");
            var circle = Assert.IsType<Circle>(marks[0]);
            Assert.Equal(new Point3d(10, 10, 0), circle.Center);
            Assert.Equal(7.5, circle.Radius);
            Assert.IsType<Polyline>(marks[1]);
            Assert.Equal(2, marks.Length);
            Assert.True(error.IsMarked);
            // Marking a second time must throw with exactly this message.
            Assert.Equal("Already Marked", Assert.Throws<Exception>(() => error.ToMarkLayer()).Message);
        }

        [Fact]
        public void ErrorsAreEqualByTheirMessage()
        {
            var comparer = new EqualityComparer();
            var error = new Error("Επικάλυψη", new List<Entity>(), 0.01);
            var sameMessage = new Error("Επικάλυψη", new List<Entity> { new DBPoint() }, 0.5);

            Assert.True(comparer.Equals(error, sameMessage));
            Assert.Equal(comparer.GetHashCode(error), comparer.GetHashCode(sameMessage));
            Assert.False(comparer.Equals(error, new Error("Κενό")));
            // Two nulls compare equal and an error against null does not. Distinct keeps only one
            // of the two errors that share a message.
            Assert.True(comparer.Equals(null, null));
            Assert.False(comparer.Equals(error, null));
            Assert.Single(new[] { error, sameMessage }.Distinct(comparer));
        }
    }
}
