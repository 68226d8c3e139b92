/*
 * Holds the command handlers that the CAD finds through CommandMethod attributes. Both write to
 * the active editor through Active. KTIMACHECK turns one typed rule string into a KthmClass and
 * reports its layers, verdict and count. KTIMAIMPORTSETTINGS first reads a shapefile or cadastral
 * JSON into a table. From that table it derives the geometry kind, column lists and code page, and
 * adds the drawing's layer names from a read-only transaction. It then opens the settings dialog
 * and, only on OK, echoes the options chosen there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.Runtime;
using GeoAPI.Geometries;
using KtimaDGM.Classes;
using KtimaDGM.UI;
using Sydevex.Maps.Extensions;
using Sydevex.Maps.JsonOperations;
using TaldaLor;

namespace KtimaDGM
{
    /// <summary>
    /// The plug-in's commands, which the CAD runs from its command line.
    /// </summary>
    [CadCommandContainer]
    public class Commands
    {
        /// <summary>
        /// Checks the layers of a rule in KthmClass.FromString's form; faults are marked on the
        /// Marksfor layers.
        /// </summary>
        [CommandMethod("KTIMACHECK")]
        public void CheckLayers()
        {
            var rule = Active.Editor.GetString("\nΚανόνας ελέγχου (LAYER1,LAYER2;AcceptOnlyClosedPolyline;true;false;true;false): ");
            // A cancelled or empty prompt ends the command without a message.
            if (rule.Status != PromptStatus.OK)
            {
                return;
            }
            try
            {
                var check = KthmClass.FromString(rule.StringResult);
                Active.Editor.WriteMessage($"\n{string.Join(",", check.Layers)}: {(check.IsOk ? "χωρίς σφάλματα" : "βρέθηκαν σφάλματα")}. Οντότητες που ελέγχθηκαν: {check.Count}");
            }
            catch (KthmClass.MyException ex)
            {
                Active.Editor.WriteMessage("\n" + ex.Message);
            }
        }

        /// <summary>
        /// Asks for a shapefile or cadastral JSON and an optional crop boundary, and shows the
        /// import settings for it; on OK writes the chosen options.
        /// </summary>
        [CommandMethod("KTIMAIMPORTSETTINGS")]
        public void ImportSettings()
        {
            var file = Active.Editor.GetString("\nΑρχείο shapefile (.shp) ή JSON (.json): ");
            if (file.Status != PromptStatus.OK)
            {
                return;
            }
            // The status of the boundary pick is not tested here. It is handed to the dialog,
            // which receives it whether or not an entity was picked.
            var boundary = Active.Editor.GetEntity("\nΕπιλέξτε όριο αποκοπής <κανένα>: ");
            // Quotes around a pasted path are removed: "parcels.shp" in quotes becomes
            // parcels.shp. Surrounding spaces are trimmed first, so a quoted path with spaces
            // inside still works.
            var path = file.StringResult.Trim().Trim('"');
            // The check ignores case, so .JSON also counts. Every other extension, including none,
            // is read as a shapefile.
            var isJson = Path.GetExtension(path).Equals(".json", StringComparison.OrdinalIgnoreCase);
            var table = isJson ? new KtimaJson().KtimaJsonToFDT(path) : ShapefileReader.GetDataSet(ShapefileReader.GetShapeFile(path)).Tables[0];
            if (table == null)
            {
                Active.Editor.WriteMessage("\nΤο αρχείο δεν έχει πεδία.");
                return;
            }

            // Only these column types are offered as numeric. A double column therefore appears in
            // both name lists, while a string column appears only in ColumnNames.
            var numericTypes = new[] { typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) };
            var columns = table.Columns.Cast<System.Data.DataColumn>().ToList();
            // The shape type comes from the first non-null geometry alone. Point or MultiPoint
            // gives Point, LineString or MultiLineString gives Polyline, and anything else,
            // including a table with no geometry, gives Polygon.
            var geometry = table.ToGeometryList().FirstOrDefault(g => g != null);
            // The code page comes from the .cpg file beside the shapefile: its first line,
            // trimmed. For JSON, or when no .cpg exists, Cpg stays null.
            var cpg = Path.ChangeExtension(path, ".cpg");
            var parameters = new ShapefileUtil.ParametersOptions
            {
                ShpType = geometry is IPoint || geometry is NetTopologySuite.Geometries.MultiPoint ? ShapefileUtil.ShapeGeometryTypeEnum.Point
                    : geometry is ILineString || geometry is NetTopologySuite.Geometries.MultiLineString ? ShapefileUtil.ShapeGeometryTypeEnum.Polyline
                    : ShapefileUtil.ShapeGeometryTypeEnum.Polygon,
                ColumnNames = columns.Select(c => c.ColumnName).ToList(),
                NumericColumnNames = columns.Where(c => numericTypes.Contains(c.DataType)).Select(c => c.ColumnName).ToList(),
                Cpg = !isJson && File.Exists(cpg) ? File.ReadLines(cpg).FirstOrDefault()?.Trim() : null
            };
            using (var tr = Active.Database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(Active.Database.LayerTableId, OpenMode.ForRead);
                // Layer names are collected inside the transaction because each record has to be
                // opened through it. The list follows the layer table's order.
                parameters.Layers = layers.Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToList();
                tr.Commit();
            }

            // Only the shapefile branch passes the path on to the dialog; the JSON branch builds
            // it without one.
            using (var form = isJson ? new FrmShapefileSettings(parameters, boundary.Status) : new FrmShapefileSettings(parameters, boundary.Status, path))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Options are read only after OK, so a cancelled dialog prints nothing.
                var options = form.ReadOptions;
                Active.Editor.WriteMessage($"\nΚωδικοποίηση: {options.Codepage}" +
                    $"\nLayer: {(options.LayerToChoose.DwgLayer ?? "από το πεδίο " + options.LayerToChoose.ShpLayer)}" +
                    $"\nΥψόμετρο: {(options.ElevationOption.ElevationFromShp != null ? "από το πεδίο " + options.ElevationOption.ElevationFromShp : options.ElevationOption.DefaultElevation.ToString())}" +
                    $"\nΚεντροειδή: {options.CentroidOption.CentroidType}" +
                    (options.CentroidOption.CentroidType == ShapefileUtil.CentroidTypeEnum.None ? "" : $" στο layer {options.CentroidOption.Layer}, πεδίο {options.CentroidOption.CentroidTextField}, ύψος {options.CentroidOption.TextHeight}") +
                    $"\nΑποκοπή εκτός ορίου: {(form.CropOut ? "ναι" : "όχι")}" +
                    $"\nHatch: {(form.CreateHatch ? "ναι" : "όχι")}");
            }
        }
    }
}
