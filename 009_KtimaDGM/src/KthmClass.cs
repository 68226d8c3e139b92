/*
 * Checks the drawing entities on one group of layers against acceptance flags and topology rules,
 * and draws marker entities for the problems it finds on layers whose names start with Marksfor.
 * Create, or FromString, which parses a semicolon-separated rule string into Create's arguments,
 * stores the layer list and flags. It then runs CheckObjects and, only when that returns true,
 * CheckTopo, and keeps the combined result in IsOk. CheckObjects erases blank texts and marks
 * entity types the flags reject. CheckTopo converts entities into NetTopologySuite geometries,
 * subtracts contained polygons for some groups through FixGeometries, tests pairs for overlaps,
 * line contacts and duplicate texts, and looks for dangling edges through getDangles. Both checks
 * select with the same comma-joined layer filter and draw their marks through ToMarkNamedLayer.
 */
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using GeoAPI.Geometries;
using Sydevex.Maps.Topology;
using Sydevex.Maps.Transforms;
using GcScg = Gssoft.Gscad.Geometry;
using System.Windows;

namespace KtimaDGM
{
    /// <summary>
    /// Instances get their layer list and flags only through Create, since every flag setter is
    /// private; the public geometry lists are filled as a side effect of CheckTopo.
    /// </summary>
    public class KthmClass
    {
        /// <summary>
        /// Carries the message built by TryCreatePolygons, which lists the rejected coordinates;
        /// nothing in this class catches it, so it leaves CheckTopo and Create.
        /// </summary>
        public class MyException : Exception
        {
            public MyException(string message) : base(message) { }
        }

        public enum EntosEktosSxediouEnum
        {
            eNtos,
            eKtos
        }


        /// <summary>
        /// Sets how lightweight polylines are treated: DoNotAccept leaves them to the
        /// AcceptOtherEntities rule, AcceptPolyline lets any pass, and AcceptOnlyClosedPolyline
        /// requires Closed with more than two vertices and turns them into polygons in CheckTopo.
        /// </summary>
        public enum PolylineAcceptEnum
        {
            DoNotAccept,
            AcceptPolyline,
            AcceptOnlyClosedPolyline
        }


        /// <summary>
        /// Filled by CheckTopo with the geometry of each non-text, non-hatch entity; entries are
        /// appended on every call and never cleared, and FixGeometries may replace entries in place
        /// with differences.
        /// </summary>
        public List<IGeometry> Geometries = new List<IGeometry>();
        /// <summary>
        /// Text and MText geometries, collected only when AcceptText is set; each carries the
        /// entity's ObjectId in UserData.
        /// </summary>
        public List<IGeometry> TxtGeometries = new List<IGeometry> ();

        /// <summary>
        /// The array is taken at call time, so geometries added to Geometries afterwards are not in
        /// the returned collection.
        /// </summary>
        public IGeometryCollection GetGeometriesCollection()
        {
            return new NetTopologySuite.Geometries.GeometryCollection(Geometries.ToArray());
        }

        /// <summary>
        /// Read-only view over the list passed to Create; that list is stored by reference, so
        /// later changes by the caller show through.
        /// </summary>
        public ReadOnlyCollection<string> Layers
        {
            get
            {
                return layers.AsReadOnly();
            }
        }
        public KthmClass.PolylineAcceptEnum AcceptPolyline { get; private set; }
        public bool AcceptText { get; private set; }
        public bool AcceptOtherEntities { get; private set; }

        /// <summary>
        /// Number of entities the layer filter selected in the last CheckObjects run, including
        /// blank texts that run erased.
        /// </summary>
        public int Count { get; internal set; }

        public bool AcceptPoint { get; private set; }
        public bool IsOk { get; private set; }
        public bool MustFormPolygon { get; private set; }

        const string markedLayer = "Marks";

        /// <summary>
        /// Group layer names; joined with commas they form both the selection filter and the key
        /// the special-case checks compare against, e.g. ["AREA_A", "AREA_A-labels"] becomes
        /// "AREA_A,AREA_A-labels".
        /// </summary>
        private List<string> layers;

        /// <summary>
        /// Returns false when at least one selected entity breaks the acceptance flags, after
        /// cloning each such entity onto Marksfor plus its own layer; returns true when nothing is
        /// selected. When AcceptText is set, texts with empty or whitespace-only content are
        /// erased, and the commit keeps those erasures.
        /// </summary>
        public bool CheckObjects()
        {
            // A comma-separated name in a layer filter matches any of the listed layers, so one
            // SelectAll covers the whole group.
            var layer = string.Join(",", layers);
            var fil = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.LayerName, layer)
            });
            var filTopo = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.LayerName, "TOPO_PROP")
            });

            // resTopo is selected for every group but is only looked at below when the group
            // contains TOPO_PROP.
            var res = Active.Editor.SelectAll(fil);
            var resTopo = Active.Editor.SelectAll(filTopo);

            if (res.Status == PromptStatus.OK)
            {

                using (Active.Document.LockDocument())
                using (var tr = Active.Database.TransactionManager.StartTransaction())
                {



                    var bt = (BlockTable)Active.Database.BlockTableId.GetObject(OpenMode.ForRead);
                    var btr = (BlockTableRecord)bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);


                    bool isOk = true;
                    Count = res.Value.GetObjectIds().Count();

                    // Branches are tried in order and the first match decides: with AcceptText off
                    // a text falls through to the AcceptOtherEntities test, and with DoNotAccept a
                    // polyline does the same. For example, a circle with every flag off reaches
                    // the last branch and is marked.
                    foreach (var item in res.Value.GetObjectIds())
                    {
                        if (AcceptText && item.ObjectClass.Name == "AcDbText")
                        {
                            // Opened for write because a blank text is erased rather than marked;
                            // a text with any visible character passes.
                            var tx = item.GetObject(OpenMode.ForWrite, true) as DBText;
                            if (string.IsNullOrEmpty(tx.TextString) || string.IsNullOrWhiteSpace(tx.TextString))
                            {
                                tx.Erase(true);
                            }

                        }
                        else if (AcceptText && item.ObjectClass.Name == "AcDbMText")
                        {
                            // MText is judged by its Text property, its content without formatting
                            // codes.
                            var tx = item.GetObject(OpenMode.ForWrite, true) as MText;
                            if (string.IsNullOrEmpty(tx.Text) || string.IsNullOrWhiteSpace(tx.Text))
                            {
                                tx.Erase(true);
                            }
                        }
                        else if (item.ObjectClass.Name == "AcDbPolyline" && this.AcceptPolyline == PolylineAcceptEnum.AcceptPolyline)
                        {
                            continue;
                        }
                        else if (item.ObjectClass.Name == "AcDbPolyline" && this.AcceptPolyline == PolylineAcceptEnum.AcceptOnlyClosedPolyline)
                        {

                            // A closed polyline needs at least three vertices to enclose an area;
                            // an open one, or one with fewer vertices, is cloned onto the marker
                            // layer, e.g. a closed two-vertex polyline on layer L becomes a mark
                            // on MarksforL.
                            var pl = item.GetObject(OpenMode.ForRead) as Polyline;
                            if (pl.Closed && pl.NumberOfVertices > 2)
                            {
                                continue;

                            }
                            else
                            {
                                // The clone is marked, not the original, so the checked entity
                                // keeps its layer.
                                var plClone = (Entity)pl.Clone();

                                ToMarkNamedLayer(plClone, $"Marksfor{pl.Layer}");
                                isOk = false;

                            }




                        }
                        else if (this.AcceptOtherEntities)
                        {
                            // Any remaining entity passes here, so the AcceptPoint test below only
                            // matters when AcceptOtherEntities is off.
                            continue;
                        }
                        else if (this.AcceptPoint && item.ObjectClass.Name == "AcDbPoint")
                        {
                            continue;
                        }
                        else
                        {
                            var ent = item.GetObject(OpenMode.ForRead) as Entity;
                            var clone = (Entity)ent.Clone();


                            ToMarkNamedLayer(clone, $"Marksfor{ent.Layer}");
                            isOk = false;
                        }

                    }

                    // The TOPO_PROP selection is empty when only the group's other layers hold
                    // entities.
                    if (layers.Contains("TOPO_PROP") && resTopo.Status == PromptStatus.OK)
                    {

                        List<Polyline> topoProp = new List<Polyline>();
                        foreach (var item2 in resTopo.Value.GetObjectIds())
                        {
                            var topoPropPolyline = item2.GetObject(OpenMode.ForRead) as Polyline;
                            topoProp.Add(topoPropPolyline);

                        }


                    }
                    tr.Commit();
                    return isOk;
                }
            }
            else
            {
                // A failed selection, for example no entity on these layers, counts as a pass.
                return true;
            }
        }


        /// <summary>
        /// Converts each selected entity into a geometry and returns false when FixGeometries
        /// fails, when polygons overlap or lines meet polygons in the ways tested below, when two
        /// equal texts share a point, or, with MustFormPolygon, when the linework has dangling ends
        /// or edges the polygonizer rejects. Marks go to Marksfor plus the joined layer names with
        /// commas turned into hyphens, e.g. layers L1 and L2 give MarksforL1-L2. Returns true when
        /// nothing is selected.
        /// </summary>
        public bool CheckTopo()
        {
            // entityTol sets the sliver size ignored in overlaps (a tenth of it is used as a
            // buffer) and the minimum length of dangles that are drawn.
            var entityTol = Properties.Settings.Default.ToleranceValueLib;
            var toGeom = Active.LowConverter;
            var toDwg = Active.LowReverseConverter;
            List<IGeometry> geometryList = new List<IGeometry>();
            var layer = string.Join(",", layers);
            var fil = new SelectionFilter(new TypedValue[]
           {
                new TypedValue((int)DxfCode.LayerName, layer)
           });

            var res = Active.Editor.SelectAll(fil);
            if (res.Status == PromptStatus.OK)
            {
                using (Active.Document.LockDocument())
                using (var tr = Active.Database.TransactionManager.StartTransaction())
                {
                    var bt = (BlockTable)Active.Database.BlockTableId.GetObject(OpenMode.ForRead);
                    var btr = (BlockTableRecord)bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);
                    foreach (var item in res.Value.GetObjectIds())
                    {
                        IGeometry geometry = null;

                        // Hatches are skipped entirely and never reach geometryList.
                        if (item.ObjectClass.Name == "AcDbHatch")
                        {
                            continue;
                        }
                        else if (item.ObjectClass.Name == "AcDbText")
                        {

                            // Text geometry goes into geometryList whatever AcceptText says; only
                            // TxtGeometries depends on the flag. The ObjectId in UserData is what
                            // identifies it as text in the pairwise checks.
                            geometry = toGeom.GetText(item.GetObject(OpenMode.ForRead) as DBText).Geometry;
                            geometry.UserData = item;
                            if (AcceptText)
                            {
                                TxtGeometries.Add(geometry);
                            }


                        }
                        else if (item.ObjectClass.Name == "AcDbMText")
                        {

                            geometry = toGeom.GetText(item.GetObject(OpenMode.ForRead) as MText).Geometry;
                            geometry.UserData = item;
                            if (AcceptText)
                            {
                                TxtGeometries.Add(geometry);
                            }
                        }
                        else if (item.ObjectClass.Name.Contains("Polyline") && AcceptPolyline == PolylineAcceptEnum.AcceptOnlyClosedPolyline && (item.GetObject(OpenMode.ForRead) as Polyline)?.NumberOfVertices > 2)
                        {
                            var ent = (Entity)item.GetObject(OpenMode.ForRead);

                            geometry = toGeom.GetGeometry(ent);
                            var coos = geometry.Coordinates;
                            // Drops a repeated final vertex: coordinates A,B,C,A,A become A,B,C,A.
                            // Skip(Length - 2).FirstOrDefault() is the second-to-last coordinate.
                            if (coos.Last().Equals2D(coos.Skip(coos.Length - 2).FirstOrDefault()))
                                coos = coos.Take(coos.Length - 1).ToArray();

                            // Coordinates that do not form a valid ring make TryCreatePolygons
                            // throw MyException, which is not caught here; when reached through
                            // Create, CheckObjects has already required every polyline to be
                            // closed.
                            geometry = TryCreatePolygons(coos);
                            Geometries.Add(geometry);
                        }

                        else
                        {
                            // An entity the converter cannot handle is replaced by the closed
                            // outline of its bounding box, e.g. extents (0,0)-(4,2) give
                            // (0,0),(0,2),(4,2),(4,0),(0,0).
                            var be = (Entity)item.GetObject(OpenMode.ForRead);
                            try
                            {
                                geometry = toGeom.GetGeometry(be);
                            }
                            catch (Exception)
                            {
                                geometry = new NetTopologySuite.Geometries.LineString(new Coordinate[]
                                {
                                    new Coordinate(be.GeometricExtents.MinPoint.X,be.GeometricExtents.MinPoint.Y),
                                    new Coordinate(be.GeometricExtents.MinPoint.X,be.GeometricExtents.MaxPoint.Y),
                                    new Coordinate(be.GeometricExtents.MaxPoint.X,be.GeometricExtents.MaxPoint.Y),
                                    new Coordinate(be.GeometricExtents.MaxPoint.X,be.GeometricExtents.MinPoint.Y),
                                    new Coordinate(be.GeometricExtents.MinPoint.X,be.GeometricExtents.MinPoint.Y)
                                 }
                                    );
                            }
                            Geometries.Add(geometry);
                        }

                        if (geometry != null)
                        {
                            geometryList.Add(geometry);
                        }
                    }
                    // A TopologyException inside FixGeometries ends the check here with false;
                    // returning inside the using block disposes the transaction without Commit.
                    var fixOk = FixGeometries();
                    if (!fixOk) return false;

                    bool isOk = true;
                    // The pairwise checks are skipped for the groups DGM_PROP_FINAL,PST_KAEK,
                    // AREA_A,AREA_A-labels and AREA_D,AREA_D-labels, matched exactly, and for any
                    // joined name containing BOUND_IMPL,BOUND_UNIMPL.
                    if (!layer.Equals("DGM_PROP_FINAL,PST_KAEK") && !layer.Equals("AREA_A,AREA_A-labels") && !layer.Equals("AREA_D,AREA_D-labels") && !layer.Contains("BOUND_IMPL,BOUND_UNIMPL"))
                    {
                        // Texts, whose points carry their ObjectId, are compared with each other.
                        foreach (var geom1 in geometryList.Where(x => x.OgcGeometryType == OgcGeometryType.Polygon || x.OgcGeometryType == OgcGeometryType.MultiPolygon || x.UserData is ObjectId))
                        {
                            // A pair can be visited from both sides when both are polygons or
                            // texts, and the first matching branch below decides for each visit.
                            foreach (var geom2 in geometryList)
                            {
                                if (ReferenceEquals(geom2, geom1)) continue;
                                // For a line against anything but a point, point contacts count
                                // only with MustFormPolygon, and a point on the boundary of both
                                // shapes passes. A line ending on a polygon edge passes, but one
                                // grazing a polygon vertex mid-line is marked. Shared line parts,
                                // such as a line crossing into a polygon, are marked whatever the
                                // flag says.
                                if (geom2.OgcGeometryType == OgcGeometryType.LineString && geom1.OgcGeometryType != OgcGeometryType.Point)
                                {
                                    var intersection = geom1.Intersection(geom2);
                                    // The points or line parts that a line shares with a polygon.
                                    if (!intersection.IsEmpty)
                                    {
                                        if ((intersection.OgcGeometryType == OgcGeometryType.Point || intersection.OgcGeometryType == OgcGeometryType.MultiPoint))
                                        {
                                            if (MustFormPolygon && (intersection.Touches(geom1) && intersection.Touches(geom2)))

                                            {
                                                // Allowed: nothing is marked.
                                            }
                                            else if (MustFormPolygon)
                                            {
                                                for (int i = 0; i < intersection.NumGeometries; i++)
                                                {
                                                    var pt1 = toDwg.GetDbPoint((IPoint)intersection.GetGeometryN(i));
                                                    ToMarkNamedLayer(pt1, $"Marksfor{layer.Replace(",", "-")}");
                                                    isOk = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int i = 0; i < intersection.NumGeometries; i++)
                                            {
                                                if (intersection.GetGeometryN(i).OgcGeometryType == OgcGeometryType.LineString)
                                                {
                                                    var pl1 = toDwg.GetPolyline((ILineString)intersection.GetGeometryN(i));
                                                    ToMarkNamedLayer(pl1, $"Marksfor{layer.Replace(",", "-")}");
                                                    isOk = false;
                                                }
                                            }
                                        }


                                    }
                                    continue;
                                }

                                else if (geom1.OgcGeometryType == OgcGeometryType.Polygon && geom2.OgcGeometryType == OgcGeometryType.Polygon)
                                {
                                    var intersection = geom1.Intersection(geom2);
                                    // Shrinking the overlap by a tenth of the tolerance ignores
                                    // slivers: with entityTol 0.05 the buffer is -0.005, so an
                                    // overlap narrower than 0.01 vanishes and is not reported.
                                    if (!intersection.Buffer(-(entityTol / 10)).IsEmpty)
                                    {
                                        // Groups outside this list, matched on the joined name,
                                        // may not overlap at all, while listed groups may nest one
                                        // polygon inside another but may not overlap partly. Only
                                        // polygon parts of the overlap are drawn, as their outer
                                        // rings.
                                        if (!(layer.Equals("DGM_PROP_FINAL") || layer.Equals("PST_KAEK") || layer.Equals("TOPO_PROP") || layer.Equals("TOPO_PROP_NEW") || layer.Contains("BOUND_IMPL,BOUND_UNIMPL") || layer.Equals("DBOUND_FOR") || layer.Contains("FOREST_FINAL") || layer.Contains("AREA_A") || layer.Contains("AREA_D")))
                                        {
                                            for (int i = 0; i < intersection.NumGeometries; i++)
                                            {
                                                var geom = intersection.GetGeometryN(i);
                                                if (geom.OgcGeometryType == OgcGeometryType.Polygon)
                                                {
                                                    var ln = toDwg.GetPolyline(((IPolygon)geom).ExteriorRing);
                                                    ToMarkNamedLayer(ln, $"Marksfor{layer.Replace(",", "-")}");
                                                    isOk = false;
                                                }

                                            }

                                        }
                                        else if (!(geom1.Contains(geom2) || geom2.Contains(geom1)))
                                        {
                                            for (int i = 0; i < intersection.NumGeometries; i++)
                                            {
                                                var geom = intersection.GetGeometryN(i);
                                                if (geom.OgcGeometryType == OgcGeometryType.Polygon)
                                                {
                                                    var ln = toDwg.GetPolyline(((IPolygon)geom).ExteriorRing);
                                                    ToMarkNamedLayer(ln, $"Marksfor{layer.Replace(",", "-")}");
                                                    isOk = false;
                                                }

                                            }
                                        }



                                    }
                                }

                                else if (geom2.UserData is ObjectId && geom1.UserData is ObjectId)
                                {
                                    // Two texts count as duplicates when their geometries meet in
                                    // exactly one point and their strings are equal; this clears
                                    // isOk but draws no mark.
                                    var intersection = geom1.Intersection(geom2);
                                    if (intersection.IsEmpty)
                                    {
                                        continue;
                                    }
                                    if (intersection.OgcGeometryType != OgcGeometryType.Point)
                                    {
                                        continue;
                                    }

                                    var text1 = createText(geom1);
                                    var text2 = createText(geom2);
                                    if (text1 == text2)
                                    {
                                        isOk = false;
                                    }

                                }
                                else if (!(geom1.OgcGeometryType == OgcGeometryType.LineString || geom1.OgcGeometryType == OgcGeometryType.Point || geom1.OgcGeometryType == OgcGeometryType.Polygon) || !(geom2.OgcGeometryType == OgcGeometryType.LineString || geom2.OgcGeometryType == OgcGeometryType.Point || geom2.OgcGeometryType == OgcGeometryType.Polygon))
                                {
                                    throw new NotImplementedException("unexpected objects");
                                }
                                else
                                {
                                    // Remaining pairs, such as a polygon against a point, are not
                                    // compared.
                                    continue;
                                }

                            }

                        }


                    }



                    // Non-empty lines and the outer rings of non-empty polygons are split where
                    // they cross through CleanupOperations.BreakCrossing, then passed to the
                    // polygonizer.
                    if (MustFormPolygon)
                    {
                        if (!layer.Equals("DGM_PROP_FINAL,PST_KAEK") && !layer.Equals("AREA_A,AREA_A-labels") && !layer.Equals("AREA_D,AREA_D-labels"))
                        {
                            var danglesLn = geometryList.Where(x => x.OgcGeometryType == OgcGeometryType.LineString && x.Length > 0).Select(x => (ILineString)x).ToList();
                            foreach (var poly in geometryList.Where(x => x.OgcGeometryType == OgcGeometryType.Polygon && x.Length > 0))
                            {
                                danglesLn.Add(((IPolygon)poly).ExteriorRing);
                            }
                            var danglesInit = CleanupOperations.BreakCrossing(danglesLn);
                            var (danglesResult, errors) = getDangles(danglesInit.Select(x => x.ToGeometry(Active.LowGeometryFactory)).ToList());
                            // getDangles returns (null, null) for an empty input, so testing
                            // danglesResult first keeps errors.Count from being read on null.
                            if (danglesResult != null && errors.Count > 0)
                            {
                                // Lists the coordinates of each line the polygonizer refused.
                                System.Windows.MessageBox.Show("Υπάρχει πρόβλημα στις κορυφές : \n" + string.Join("\n", errors));
                                isOk = false;

                            }
                            if (danglesResult != null)
                            {


                                // Any dangle fails the check, but only those longer than entityTol
                                // are drawn: with entityTol 0.05, a 0.03 dangle clears isOk
                                // without a mark.
                                if (danglesResult.Any())
                                {
                                    foreach (var line in danglesResult)
                                    {
                                        if (line.Length > entityTol)
                                        {
                                            var pl = toDwg.GetPolyline(line);
                                            ToMarkNamedLayer(pl, $"Marksfor{layer.Replace(",", "-")}");
                                        }
                                    }
                                    isOk = false;
                                }
                            }



                        }
                    }


                    // Without braces, this if governs only the nested if below. Polygons are
                    // merged one by one; a failed Union is written to the command line, the loop
                    // goes on with the union built so far, and isOk is not changed.
                    if (this.AcceptPolyline == PolylineAcceptEnum.AcceptOnlyClosedPolyline)

                        if (!layer.Equals("DGM_PROP_FINAL,PST_KAEK") && !layer.Equals("AREA_A,AREA_A-labels") && !layer.Equals("AREA_D,AREA_D-labels"))
                        {
                            IGeometry union = null;
                            foreach (var poly in geometryList.Where(x => x.OgcGeometryType == OgcGeometryType.Polygon))
                            {

                                if (union == null)
                                {
                                    union = poly;
                                }
                                else
                                {
                                    try
                                    {
                                        union = union.Union(poly);
                                    }
                                    catch (Exception e)
                                    {
                                        Active.Editor.WriteMessage("\n" + layer + ":" + e.Message);
                                    }

                                }
                            }



                        }

                    tr.Commit();
                    return isOk;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a polygon without holes from one ring. The ring constructor rejects coordinates
        /// that are not closed or are too few, and that error is rethrown as MyException with its
        /// message and each coordinate as an x,y line.
        /// </summary>
        private static IGeometry TryCreatePolygons(Coordinate[] coos)
        {
            IGeometry geometry = null;
            try
            {
                geometry = new NetTopologySuite.Geometries.Polygon(new NetTopologySuite.Geometries.LinearRing(coos));
            }
            catch (Exception ex)
            {
                var str = string.Join("\n", coos.Select(x => x.X.ToString() + ',' + x.Y.ToString()));
                throw new MyException("Εμφανίζονται τα παρακάτω σφάλματα \n" + ex.Message + " \nγια το αντικείμενο με συντεταγμένες \n" + str);

            }
            return geometry;
        }

        /// <summary>
        /// CheckTopo runs only when CheckObjects returns true, because &amp;&amp; short-circuits,
        /// so a group failing CheckObjects gets no topology checks in that run. Exceptions from
        /// CheckTopo, such as MyException or NotImplementedException, reach the caller.
        /// </summary>
        public static KthmClass Create(List<string> layerNames, KthmClass.PolylineAcceptEnum polylineAccept, bool acceptText, bool acceptOtherEntities, bool mustFormPolygon, bool acceptPoint)
        {
            KthmClass kthm = new KthmClass();
            kthm.layers = layerNames;
            kthm.AcceptOtherEntities = acceptOtherEntities;
            kthm.AcceptPolyline = polylineAccept;
            kthm.AcceptText = acceptText;
            kthm.MustFormPolygon = mustFormPolygon;
            kthm.AcceptPoint = acceptPoint;

            kthm.IsOk = kthm.CheckObjects() && kthm.CheckTopo();
            return kthm;
        }



        /// <summary>
        /// Passes layerName, ACI colour 1 and a 1.00 mm line weight to Active.CreateLayer on every
        /// call, then hands the entity to Active.AppendEntity and returns it. Only an exact
        /// Polyline gets a 0.2 constant width. Callers pass clones or newly converted entities,
        /// never the checked entities themselves.
        /// </summary>
        private Entity ToMarkNamedLayer(Entity ent, string layerName)
        {
            using (Active.Document.LockDocument())
            {

                Active.CreateLayer(layerName, Gssoft.Gscad.Colors.Color.FromColorIndex(Gssoft.Gscad.Colors.ColorMethod.ByAci, 1), LineWeight.LineWeight100);
                if (ent.GetType() == typeof(Polyline))
                {
                    ((Polyline)ent).ConstantWidth = 0.2;
                }

                ent.Layer = layerName;
                Active.AppendEntity(ent);
                return ent;
            }


        }


        /// <summary>
        /// Reads, in its own transaction, the string of the text entity whose ObjectId is in
        /// UserData. The cast throws unless UserData holds an ObjectId, which CheckTopo tests
        /// before calling. DBText gives TextString, MText gives Contents with any formatting codes,
        /// and any other class gives null.
        /// </summary>
        public string createText(IGeometry geom)
        {
            using (var tr = Active.Database.TransactionManager.StartTransaction())
            {
                string text = null;
                var objId = (ObjectId)geom.UserData;

                if (objId.ObjectClass.Name == "AcDbText")
                {
                    text = (tr.GetObject(objId, OpenMode.ForRead) as DBText).TextString;
                }
                else if (objId.ObjectClass.Name == "AcDbMText")
                {
                    text = (tr.GetObject(objId, OpenMode.ForRead) as MText).Contents;
                }
                tr.Commit();
                return text;
            }
        }


        /// <summary>
        /// Returns (null, null) for an empty list. Otherwise it returns the dangles
        /// NetTopologySuite's Polygonizer finds, edges with an end that touches no other edge, plus
        /// the coordinates of each line Add rejected. Each line is converted to a drawing polyline
        /// and back before it is added.
        /// </summary>
        public (List<ILineString>, List<string>) getDangles(List<ILineString> geometries)
        {

            var polygonizer = new NetTopologySuite.Operation.Polygonize.Polygonizer();
            var errors = new List<string>();

            if (geometries.Count() == 0) return (null, null);
            foreach (var geom in geometries)
            {
                var g = Active.LowConverter.GetGeometry(Active.LowReverseConverter.GetPolyline(geom));

                try
                {
                    polygonizer.Add(g);
                }
                catch (Exception)
                {
                    errors.Add(string.Join(" ", (object[])g.Coordinates));
                }



            }
            return (polygonizer.GetDangles().ToList(), errors);


        }






        /// <summary>
        /// Turns each part of a geometry into a new entity: a polygon into a polyline along its
        /// outer ring with holes dropped, a line into a polyline and a point into a DBPoint. Other
        /// part types, such as nested collections, are skipped. A single geometry has NumGeometries
        /// 1 and yields one entity. The entities are returned, not added to the drawing.
        /// </summary>
        public static List<Entity> GetEntity(IGeometry geometry)
        {

            var toDwg = Active.LowReverseConverter;
            List<Entity> entities = new List<Entity>();
            for (int i = 0; i < geometry.NumGeometries; i++)
            {
                var geom = geometry.GetGeometryN(i);
                if (geom.OgcGeometryType == OgcGeometryType.Polygon)
                {
                    var poly = (IPolygon)geom;
                    var pl = toDwg.GetPolyline(poly.ExteriorRing);
                    entities.Add(pl);

                }
                else if (geom.OgcGeometryType == OgcGeometryType.LineString)
                {
                    var pl = toDwg.GetPolyline((ILineString)geom);
                    entities.Add(pl);
                }
                else if (geom.OgcGeometryType == OgcGeometryType.Point)
                {
                    var pt = toDwg.GetDbPoint((IPoint)geom);
                    entities.Add(pt);
                }


            }
            return entities;


        }


        /// <summary>
        /// Acts only for groups whose joined name is exactly DGM_PROP_FINAL, PST_KAEK, TOPO_PROP or
        /// TOPO_PROP_NEW. Each polygon has every other original polygon it contains subtracted from
        /// it, e.g. a parcel around a building becomes a parcel with a hole, and the result
        /// replaces it in Geometries. Returns false after a message with the coordinate on a
        /// TopologyException; other exceptions are ignored and the next pair is tried.
        /// </summary>
        private bool FixGeometries()
        {
            // Candidates come from this snapshot of the originals, so replacements written to
            // Geometries never become candidates themselves.
            var geometriesCopy = new List<IGeometry>();
            geometriesCopy.AddRange(Geometries);

            var layer = string.Join(",", layers);


            if (layer.Equals("DGM_PROP_FINAL") || layer.Equals("PST_KAEK") || layer.Equals("TOPO_PROP") || layer.Equals("TOPO_PROP_NEW"))
            {

                for (int i = 0; i < geometriesCopy.Count; i++)
                {

                    var geometry = Geometries[i];
                    foreach (var geom in geometriesCopy.Where(x => x != null))
                    {
                        try
                        {
                            // Once a difference splits a polygon into a MultiPolygon, the type
                            // test fails and nothing more is subtracted from it.
                            if (geometry.OgcGeometryType == OgcGeometryType.Polygon && geom.OgcGeometryType == OgcGeometryType.Polygon && !geometry.Equals(geom))
                            {
                                if (geometry.Contains(geom))
                                {
                                    geometry = geometry.Difference(geom);
                                }
                            }


                        }
                        catch (Exception e)
                        {

                            // Matched by type name, and the cast below assumes it is
                            // NetTopologySuite's TopologyException.
                            if (e.GetType().Name == "TopologyException")
                            {
                                var ex = (NetTopologySuite.Geometries.TopologyException)e;
                                var x = ex.Coordinate.X;
                                var y = ex.Coordinate.Y;
                                var str =  $"Υπάρχει σφάλμα στo πολύγωνo στο σημείο με συντεταγμένες : \nX = {x}\n Y = {y}";
                                MessageBox.Show(str);
                                return false;
                            }

                        }
                    }
                    Geometries[i] = geometry;
                }

            }
            return true;
        }

        /// <summary>
        /// Parses "layers;polylineAccept;acceptText;acceptOther;mustFormPolygon;acceptPoint", e.g.
        /// "L1,L2;AcceptOnlyClosedPolyline;true;false;true;false", and builds through Create, which
        /// also runs both checks. Unparsable flags become false, and an unparsable or wrongly cased
        /// mode becomes DoNotAccept, the zero value; a number such as 2 parses as
        /// AcceptOnlyClosedPolyline. Fewer than six fields throw IndexOutOfRangeException.
        /// </summary>
        public static KthmClass FromString(string str)
        {

            var fields = str.Split(new char[] { ';' });
            var layers = fields[0].Split(new char[] { ',' }).ToList();
            KthmClass.PolylineAcceptEnum polylineAccept;
            Enum.TryParse(fields[1], out polylineAccept);
            bool acceptText = false;
            bool.TryParse(fields[2], out acceptText);
            bool acceptOtherEntities = false;
            bool.TryParse(fields[3], out acceptOtherEntities);
            bool mustFormPolygon = false;
            bool.TryParse(fields[4], out mustFormPolygon);
            bool acceptPoint = false;
            bool.TryParse(fields[5], out acceptPoint);
            return KthmClass.Create(layers, polylineAccept, acceptText, acceptOtherEntities, mustFormPolygon, acceptPoint);


        }
    }


}
