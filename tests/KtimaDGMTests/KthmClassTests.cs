/*
 * Tests KthmClass, a check of one or more layers read from a rule separated by semicolons. The
 * rule holds the layers separated by commas, then a polyline rule, then four true or false flags.
 * The flags are read in the order AcceptText, AcceptOtherEntities, MustFormPolygon and
 * AcceptPoint. FromString runs the check straight away: the tests read IsOk, Count, erased
 * entities and the marks right after the call. Faults are drawn on a layer named Marksfor followed
 * by the layer name. Each test builds its drawing with New first, so marks from an earlier check
 * do not carry over.
 */
using System;
using System.Linq;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using KtimaDGM;
using Xunit;
using static Tests.KtimaDGMTests.Drawing;

namespace Tests.KtimaDGMTests
{
    public class KthmClassTests
    {
        /// <summary>
        /// PARCELS accepts only closed polylines and accepts text. It refuses other entities, must
        /// form polygons and refuses points.
        /// </summary>
        private const string Rule = "PARCELS;AcceptOnlyClosedPolyline;true;false;true;false";

        [Fact]
        public void TheCheckCommandMarksFaultsOnMarksforTheLayerAndPassesACleanDrawing()
        {
            New();
            // The open polyline and the lone point are the faults. The two closed squares each
            // hold one text.
            Add(Polyline(false, 30, 0, 35, 0, 35, 5), "PARCELS");
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "PARCELS");
            Add(Polyline(true, 5, 5, 15, 5, 15, 15, 5, 15), "PARCELS");
            Add(new DBPoint(new Point3d(20, 20, 0)), "PARCELS");
            Add(Text("1", 2, 2), "PARCELS");
            Add(Text("2", 12, 12), "PARCELS");

            var output = Run(new Commands().CheckLayers, Rule);

            // The summary ends with the layer, whether faults were found (βρέθηκαν σφάλματα) or
            // not (χωρίς σφάλματα), and the number of entities checked, six here.
            Assert.EndsWith("PARCELS: βρέθηκαν σφάλματα. Οντότητες που ελέγχθηκαν: 6", output);
            // The expected marks are a polyline and then a point. The six checked entities all
            // stay on PARCELS.
            Assert.Equal(new[] { "AcDbPolyline", "AcDbPoint" }, EntitiesOn("MarksforPARCELS").Select(e => e.GetRXClass().Name));
            Assert.Equal(6, EntitiesOn("PARCELS").Length);

            New();
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "PARCELS");
            Add(Text("1", 2, 2), "PARCELS");
            Assert.EndsWith("PARCELS: χωρίς σφάλματα. Οντότητες που ελέγχθηκαν: 2", Run(new Commands().CheckLayers, Rule));
            Assert.Empty(EntitiesOn("MarksforPARCELS"));

        }

        [Fact]
        public void CheckObjectsErasesBlankTextsAndMarksPointsUnlessAccepted()
        {
            New();
            // A text of a single space counts as blank.
            var blank = Add(Text(" ", 0, 0), "L");
            Add(Text("Κ1", 1, 1), "L");
            Add(new DBPoint(new Point3d(5, 5, 0)), "L");

            // Points are accepted through the last flag. The check passes and counts all three
            // entities, and the blank text ends up erased, though it can still be opened.
            var check = KthmClass.FromString("L;AcceptPolyline;true;false;false;true");

            Assert.True(check.IsOk);
            Assert.Equal(3, check.Count);
            Assert.True(blank.GetObject(OpenMode.ForRead, true).IsErased);
            Assert.Empty(EntitiesOn("MarksforL"));

            // With points refused, the same drawing fails and the point is the only mark.
            Assert.False(KthmClass.FromString("L;AcceptPolyline;true;false;false;false").IsOk);
            Assert.IsType<DBPoint>(Assert.Single(EntitiesOn("MarksforL")));

            // A group with TOPO_PROP whose entities all lie on its other layers.
            Assert.True(KthmClass.FromString("TOPO_PROP,L;AcceptPolyline;true;false;false;true").IsOk);
        }

        [Fact]
        public void CheckTopoMarksOverlapsButCutsHolesOnPstKaek()
        {
            New();
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "PARCELS");
            Add(Polyline(true, 5, 5, 15, 5, 15, 15, 5, 15), "PARCELS");

            // The two 10 by 10 squares overlap from (5, 5) to (10, 10), so the check fails.
            Assert.False(KthmClass.FromString("PARCELS;AcceptOnlyClosedPolyline;false;false;false;false").IsOk);
            // Each polygon of the pair marks the overlap.
            Assert.Equal(2, EntitiesOn("MarksforPARCELS").Length);
            // Both marks are the 5 by 5 overlap square.
            Assert.All(EntitiesOn("MarksforPARCELS"), overlap => Assert.Equal(new Extents3d(new Point3d(5, 5, 0), new Point3d(10, 10, 0)), overlap.GeometricExtents));

            New();
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "PST_KAEK");
            Add(Polyline(true, 4, 4, 6, 4, 6, 6, 4, 6), "PST_KAEK");

            // On PST_KAEK the inner square is taken as a hole rather than an overlap. The outer
            // polygon's area is 100 minus the inner 2 by 2, giving 96, and the inner polygon keeps
            // its area of 4.
            var kaek = KthmClass.FromString("PST_KAEK;AcceptOnlyClosedPolyline;false;false;false;false");

            Assert.True(kaek.IsOk);
            Assert.Equal(new[] { 96.0, 4.0 }, kaek.Geometries.Select(g => g.Area));
        }

        [Fact]
        public void CheckTopoMarksLinesOverPolygonsAndFailsEqualTextsAtOnePlace()
        {
            New();
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "PARCELS");
            Add(new Line { StartPoint = new Point3d(5, 5, 0), EndPoint = new Point3d(15, 5, 0) }, "PARCELS");

            // Other entities are accepted here, so the Line itself is allowed. The check still
            // fails and marks the part of the line inside the square, from (5, 5) to (10, 5).
            Assert.False(KthmClass.FromString("PARCELS;AcceptOnlyClosedPolyline;false;true;false;false").IsOk);
            var shared = Assert.Single(EntitiesOn("MarksforPARCELS"));
            Assert.Equal(new Extents3d(new Point3d(5, 5, 0), new Point3d(10, 5, 0)), shared.GeometricExtents);

            New();
            // Two different texts and a point at one place pass. Adding a second Κ1 at (2, 2) puts
            // two equal texts there, and the check then fails.
            Add(Text("Κ1", 2, 2), "PARCELS");
            Add(Text("Κ2", 2, 2), "PARCELS");
            Add(new DBPoint(new Point3d(2, 2, 0)), "PARCELS");
            const string texts = "PARCELS;AcceptOnlyClosedPolyline;true;false;false;true";
            Assert.True(KthmClass.FromString(texts).IsOk);
            Add(Text("Κ1", 2, 2), "PARCELS");
            Assert.False(KthmClass.FromString(texts).IsOk);
        }

        [Fact]
        public void CheckTopoMarksDanglingLinesWhenLinesMustFormPolygons()
        {
            New();
            Add(Polyline(true, 0, 0, 10, 0, 10, 10, 0, 10), "LINES");
            Add(Polyline(false, 10, 5, 15, 5), "LINES");

            // The open line from (10, 5) to (15, 5) touches the square at one end only. With
            // MustFormPolygon set it is marked as dangling. With that flag cleared, the same
            // drawing passes.
            Assert.False(KthmClass.FromString("LINES;AcceptPolyline;false;false;true;false").IsOk);
            var dangle = (Polyline)Assert.Single(EntitiesOn("MarksforLINES"));
            Assert.Equal(new Extents3d(new Point3d(10, 5, 0), new Point3d(15, 5, 0)), dangle.GeometricExtents);

            Assert.True(KthmClass.FromString("LINES;AcceptPolyline;false;false;false;false").IsOk);
        }

        [Fact]
        public void FromStringReadsLayersRuleAndFlagsInOrder()
        {
            New();

            var check = KthmClass.FromString("A,B;AcceptPolyline;true;false;true;false");

            Assert.Equal(new[] { "A", "B" }, check.Layers);
            Assert.Equal(KthmClass.PolylineAcceptEnum.AcceptPolyline, check.AcceptPolyline);
            Assert.Equal(new[] { true, false, true, false }, new[] { check.AcceptText, check.AcceptOtherEntities, check.MustFormPolygon, check.AcceptPoint });
            Assert.True(check.IsOk);

            // The flags read yes, 1, 0 and no all come out false, and the lower-case rule name
            // gives DoNotAccept.
            var unreadable = KthmClass.FromString("A;acceptpolyline;yes;1;0;no");
            Assert.Equal(KthmClass.PolylineAcceptEnum.DoNotAccept, unreadable.AcceptPolyline);
            Assert.False(unreadable.AcceptText || unreadable.AcceptOtherEntities || unreadable.MustFormPolygon || unreadable.AcceptPoint);

            // A rule with fewer than six fields throws IndexOutOfRangeException rather than
            // falling back to defaults.
            Assert.Throws<IndexOutOfRangeException>(() => KthmClass.FromString("A;AcceptPolyline;true"));
        }
    }
}
