/*
 * Gives static access to the CAD's current document, database and editor, and holds shared
 * converters between drawing entities and NetTopologySuite geometries. The three document
 * properties are read again on every access, so code that keeps no reference always works on
 * whichever drawing is active at that moment. CreateLayer and AppendEntity each start, commit and
 * dispose their own transaction rather than joining a caller's.
 */
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.Colors;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using NetTopologySuite.Geometries;

namespace KtimaDGM
{
    /// <summary>
    /// The active drawing, with the helpers that add to it and convert between its entities and
    /// geometries.
    /// </summary>
    public static class Active
    {
        public static Document Document => Application.DocumentManager.MdiActiveDocument;

        public static Database Database => Document.Database;

        public static Editor Editor => Document.Editor;

        /// <summary>
        /// This single default factory is the one LowConverter is built with. Geometries it creates
        /// therefore share one precision model and SRID.
        /// </summary>
        public static GeometryFactory LowGeometryFactory { get; } = new GeometryFactory();

        public static LowConverter LowConverter { get; } = new LowConverter(LowGeometryFactory);

        public static LowReverseConverter LowReverseConverter { get; } = new LowReverseConverter();

        /// <summary>
        /// Adds the layer unless the drawing already has it.
        /// </summary>
        public static void CreateLayer(string name, Color color, LineWeight lineWeight)
        {
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(Database.LayerTableId, OpenMode.ForWrite);
                // The existing layer is left untouched, so the colour and line weight passed in
                // are ignored when the name is already present.
                if (!layers.Has(name))
                {
                    var layer = new LayerTableRecord { Name = name, Color = color, LineWeight = lineWeight };
                    layers.Add(layer);
                    tr.AddNewlyCreatedDBObject(layer, true);
                }
                // Commit runs even when nothing was added, so the transaction always ends
                // committed rather than aborted.
                tr.Commit();
            }
        }

        public static ObjectId AppendEntity(Entity entity)
        {
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)tr.GetObject(Database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var id = modelSpace.AppendEntity(entity);
                // The new entity is registered with the transaction after model space has given it
                // an id and before the commit.
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }
    }
}
