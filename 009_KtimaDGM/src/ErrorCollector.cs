/*
 * Records a validation error as a message, the entities that show where it is and a tolerance
 * value, and can draw those entities into the active drawing on a layer named Marks, created with
 * ACI color 1. Point entities are not added themselves; a circle is drawn around each point that
 * has a text from HelpingTools.GetTxtEntities for PST_KAEK or DBOUND_FOR within 0.001 of it in 2D.
 * Any other entity is put on the Marks layer and appended. The comparer treats errors with the
 * same message as equal.
 */
using Gssoft.Gscad.Colors;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.Geometry;
using GeoAPI.Geometries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace KtimaDGM
{
    public class Error
    {
        const string markedLayer = "Marks";
        public string Message { get; internal set; }
        public List<Entity> MarkEntities { get; internal set; }
        public double ToleranceValue { get; internal set; }
        /// <summary>
        /// Leaves ToleranceValue at 0 and starts with an empty entity list, so marking such an
        /// error only creates the layer.
        /// </summary>
        public Error(string message)
        {
            Message = message;
            MarkEntities = new List<Entity>();
        }
        public Error(string message, List<Entity> entities, double toleranceValue)
        {
            Message = message;
            MarkEntities = entities;
            ToleranceValue = toleranceValue;
        }
        public bool IsMarked { get; private set; }
        /// <summary>
        /// Guarded by IsMarked so entities are not appended to the drawing a second time; the flag
        /// is set only after the loop, so an exception partway leaves it false.
        /// </summary>
        public void ToMarkLayer()
        {
            if (IsMarked)
            {
                throw new Exception("Already Marked");
            }
            using (Active.Document.LockDocument())
            {
                Active.CreateLayer(markedLayer, Color.FromColorIndex(ColorMethod.ByAci, 1), LineWeight.LineWeight100);


                foreach (var item in MarkEntities)
                {
                    if (item.Drawable.GetRXClass().Name == "AcDbPoint")
                    {
                        List<DBText> dbTexts = new List<DBText>();

                        using (var tr = Active.Database.TransactionManager.StartTransaction())
                        {
                            // Each point opens its own transaction and reads the texts again.
                            var ObjIds = HelpingTools.GetTxtEntities("PST_KAEK");
                            ObjIds.AddRange(HelpingTools.GetTxtEntities("DBOUND_FOR"));

                            foreach (var objid in ObjIds)
                            {
                                dbTexts.Add((DBText)objid.GetObject(OpenMode.ForRead));
                            }

                            if (dbTexts.Any(x => new Coordinate(x.Position.X, x.Position.Y).Equals2D(new Coordinate(((DBPoint)item).Position.X, ((DBPoint)item).Position.Y), 0.001)))
                            {
                                // Any has already confirmed a match, so text is not null here.
                                var text = dbTexts.Where(x => new Coordinate(x.Position.X, x.Position.Y).Equals2D(new Coordinate(((DBPoint)item).Position.X, ((DBPoint)item).Position.Y), 0.001))
                                    .FirstOrDefault();

                                Circle circle = new Circle();
                                circle.SetDatabaseDefaults();
                                circle.Center = ((DBPoint)item).Position;
                                // The radius equals the text's width, e.g. a text spanning X 10 to
                                // 14 gives a radius of 4.
                                circle.Radius = text.GeometricExtents.MaxPoint.X - text.GeometricExtents.MinPoint.X;
                                circle.Layer = markedLayer;
                                Active.AppendEntity(circle);
                            }

                            tr.Commit();
                        }                           
                    }
                    else
                    {
                        item.Layer = markedLayer;
                        Active.AppendEntity(item);
                    }
                }
                IsMarked = true;
                Active.Editor.UpdateScreen();
            }
        }
    }
    public class EqualityComparer : IEqualityComparer<Error>
    {
        public bool Equals(Error x, Error y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }

            if (x.Message == y.Message && x.ToleranceValue == y.ToleranceValue && x.MarkEntities == y.MarkEntities)
            {
                return true;
            }

            // Two errors with the same message compare equal whatever their tolerance or entities,
            // matching the message-only hash.
            return x.Message == y.Message;
        }
        public int GetHashCode(Error obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.Message.GetHashCode();
        }
    }
}
