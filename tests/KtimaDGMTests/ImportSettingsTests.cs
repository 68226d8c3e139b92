/*
 * Drives the shapefile import dialog, FrmShapefileSettings, both through the import command and
 * directly. Each test writes a one-point shapefile with a chosen encoding and a separate .cpg
 * text, then opens the dialog over it. It sets controls by their names and reads back the options,
 * the OK button state and the encoding status. It also checks the control state that is kept in
 * Settings.Default between dialogs. xUnit builds a new instance for every test, so the constructor
 * clears that saved state each time. Without this, a dialog would restore whatever an earlier test
 * stored on OK. Dasika.ShpTest, the check of whether an encoding reads the file's text, is tested
 * on its own at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Gssoft.Gscad.EditorInput;
using KtimaDGM;
using KtimaDGM.Classes;
using KtimaDGM.Properties;
using KtimaDGM.UI;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Xunit;

namespace Tests.KtimaDGMTests
{
    public class ImportSettingsTests
    {
        public ImportSettingsTests()
        {
            Settings.Default.frmShapeFIleSettings = "";
        }

        /// <summary>
        /// Each call writes into a fresh folder under the temp directory, so tests never share
        /// points.shp or its sidecar files. The .cpg is written afterwards, so its text can differ
        /// from the encoding the file was actually written in.
        /// </summary>
        private static string WritePoints(string name, string encoding, string cpg)
        {
            var file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "points.shp");
            // A single point at (1, 1). Its NAME holds Greek text, which a wrong encoding garbles,
            // and its ELEV is a number.
            var features = new[] { new Feature(new NetTopologySuite.Geometries.Point(1, 1), new AttributesTable { { "NAME", name }, { "ELEV", 12.5 } }) };
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, file, encoding: Encoding.GetEncoding(encoding));
            File.WriteAllText(Path.ChangeExtension(file, ".cpg"), cpg);
            return file;
        }

        /// <summary>
        /// The layer list offers PARCELS and 0, and ELEV is the only numeric column; the tests
        /// later expect ELEV as the elevation field and 0 or PARCELS as the layer.
        /// </summary>
        private static ShapefileUtil.ParametersOptions Parameters(ShapefileUtil.ShapeGeometryTypeEnum type, string cpg = null) => new ShapefileUtil.ParametersOptions
        {
            ShpType = type,
            ColumnNames = new List<string> { "NAME", "ELEV" },
            NumericColumnNames = new List<string> { "ELEV" },
            Layers = new List<string> { "PARCELS", "0" },
            Cpg = cpg
        };

        /// <summary>
        /// Searches nested controls as well. Single throws if the name is missing or found twice,
        /// so a renamed control fails the test straight away.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void TheImportCommandShowsTheSettingsForTheFileAndWritesTheChosenOptions()
        {
            Drawing.New();
            var file = WritePoints("Κορυφή Α", "windows-1253", "WINDOWS-1253");
            // The dialog opened by the command is filled in by this callback: an elevation of 12.5
            // is typed and OK is pressed.
            using (new DialogCloser(form =>
            {
                Find<TextBox>(form, "txtDefaultElevation").Text = "12.5";
                Find<Button>(form, "btnOK").PerformClick();
                return true;
            }))
            {
                // The command reads the file path and then an empty answer. The summary it prints
                // must give the encoding in lower case, although the .cpg says WINDOWS-1253,
                // followed by layer 0, the typed elevation and the defaults for centroids,
                // cropping and hatch.
                var output = Drawing.Run(new Commands().ImportSettings, file, "");

                Assert.Contains("Κωδικοποίηση: windows-1253\nLayer: 0\nΥψόμετρο: 12.5\nΚεντροειδή: ToPoint στο layer 0, πεδίο ELEV, ύψος 0\nΑποκοπή εκτός ορίου: όχι\nHatch: όχι", output);
            }
        }

        [Fact]
        public void OkIsEnabledOnlyWhenTheInputsAreComplete()
        {
            var file = WritePoints("Κορυφή Α", "windows-1253", "windows-1253");
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Point, "windows-1253"), PromptStatus.OK, file))
            {
                form.Show();
                var ok = Find<Button>(form, "btnOK");
                var elevation = Find<TextBox>(form, "txtDefaultElevation");

                // Text that is not a number disables OK, and 5 enables it again.
                elevation.Text = "abc";
                Assert.False(ok.Enabled);
                elevation.Text = "5";
                Assert.True(ok.Enabled);

                // Text centroids add the text height to the conditions: a height of 0 disables OK
                // and 2 enables it.
                Find<RadioButton>(form, "rbtnText").Checked = true;
                Find<TextBox>(form, "txtTextHeight").Text = "0";
                Assert.False(ok.Enabled);
                Find<TextBox>(form, "txtTextHeight").Text = "2";
                Assert.True(ok.Enabled);

                // With no encoding selected, editing the elevation leaves OK disabled even though
                // 6 is a valid number.
                form.cmbShpEncoding.SelectedIndex = -1;
                elevation.Text = "6";
                Assert.False(ok.Enabled);
            }
        }

        [Fact]
        public void FormOptionsForAPointFileWithTextCentroidsAndForAPolygonFileWithFixedLayerAndElevation()
        {
            var file = WritePoints("Κορυφή Α", "windows-1253", "windows-1253");
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Point, "windows-1253"), PromptStatus.OK, file))
            {
                form.Show();
                // rdbShpElevation takes the elevation from a field, ELEV here. rbtnText puts
                // centroids as text from the NAME field at a height of 2.5.
                Find<RadioButton>(form, "rdbShpElevation").Checked = true;
                Find<RadioButton>(form, "rbtnText").Checked = true;
                Find<ComboBox>(form, "cmbShpText").SelectedItem = "NAME";
                Find<TextBox>(form, "txtTextHeight").Text = "2.5";
                Find<Button>(form, "btnOK").PerformClick();

                var options = form.ReadOptions;
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("windows-1253", options.Codepage);
                Assert.Equal("0", options.LayerToChoose.DwgLayer);
                Assert.Equal("ELEV", options.ElevationOption.ElevationFromShp);
                Assert.Equal(ShapefileUtil.CentroidTypeEnum.ToText, options.CentroidOption.CentroidType);
                Assert.Equal("NAME", options.CentroidOption.CentroidTextField);
                Assert.Equal(2.5, options.CentroidOption.TextHeight);
            }

            // No file is given here and the status is PromptStatus.None. The test still expects
            // windows-1253 as the code page and expects the crop box to be disabled.
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Polygon), PromptStatus.None))
            {
                form.Show();
                Find<ComboBox>(form, "cmbDefaultLayer").SelectedItem = "PARCELS";
                Find<RadioButton>(form, "rdbDefaultElevation").Checked = true;
                Find<TextBox>(form, "txtDefaultElevation").Text = "7";
                Assert.False(Find<CheckBox>(form, "chkCropOut").Enabled);
                Find<Button>(form, "btnOK").PerformClick();

                var options = form.ReadOptions;
                Assert.Equal("windows-1253", options.Codepage);
                Assert.Equal("PARCELS", options.LayerToChoose.DwgLayer);
                // Choosing a fixed drawing layer leaves the shapefile layer field null.
                Assert.Null(options.LayerToChoose.ShpLayer);
                Assert.Equal(7, options.ElevationOption.DefaultElevation);
                Assert.Equal(ShapefileUtil.CentroidTypeEnum.None, options.CentroidOption.CentroidType);
            }
        }

        [Fact]
        public void TheEncodingStatusTrustsAKnownCpgAndOtherwiseTestsTheFile()
        {
            // A .cpg that names windows-1253 is taken as it stands, and the status label reads
            // Έγκυρο (valid).
            var known = WritePoints("Κορυφή Α", "windows-1253", "windows-1253");
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Point, "windows-1253"), PromptStatus.OK, known))
            {
                Assert.Equal("windows-1253", form.cmbShpEncoding.SelectedItem);
                Assert.Equal("Έγκυρο", Find<Label>(form, "lblDasShpStatus").Text);
            }

            // A code page given by number is tested, and the encoding that reads the file is chosen.
            var numbered = WritePoints("Κορυφή Α", "windows-1253", "1253");
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Point, "1253"), PromptStatus.OK, numbered))
            {
                Assert.Equal("windows-1253", form.cmbShpEncoding.SelectedItem);
                Assert.Equal("Έγκυρο", Find<Label>(form, "lblDasShpStatus").Text);
            }

            // The file is written as UTF-8 with 65001 declared, and its NAME holds a single µ. The
            // test expects no encoding to be selected and the status to read Μη έγκυρο (not
            // valid).
            var unreadable = WritePoints("µ", "utf-8", "65001");
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Point, "65001"), PromptStatus.OK, unreadable))
            {
                Assert.Equal(-1, form.cmbShpEncoding.SelectedIndex);
                Assert.Equal("Μη έγκυρο", Find<Label>(form, "lblDasShpStatus").Text);
            }
        }

        [Fact]
        public void TheControlsStateIsSavedOnOkAndRestoredByTheNextDialog()
        {
            // Pressing OK here is what stores the hatch, crop, layer and elevation choices for the
            // next dialog.
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Polygon), PromptStatus.OK))
            {
                form.Show();
                Find<CheckBox>(form, "checkCreateHatch").Checked = true;
                Find<CheckBox>(form, "chkCropOut").Checked = true;
                Find<ComboBox>(form, "cmbDefaultLayer").SelectedItem = "PARCELS";
                Find<TextBox>(form, "txtDefaultElevation").Text = "42";
                Find<Button>(form, "btnOK").PerformClick();
            }
            // This dialog is never shown, yet it must come up with all four stored choices already
            // restored.
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Polygon), PromptStatus.OK))
            {
                Assert.True(form.CreateHatch);
                Assert.True(form.CropOut);
                Assert.Equal("PARCELS", Find<ComboBox>(form, "cmbDefaultLayer").SelectedItem);
                Assert.Equal("42", Find<TextBox>(form, "txtDefaultElevation").Text);
            }
            // With no boundary picked the restored crop box is disabled, so nothing is cropped.
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Polygon), PromptStatus.None))
            {
                Assert.False(form.CropOut);
            }

            // Clearing the saved state brings back the defaults: no hatch and an empty elevation.
            Settings.Default.frmShapeFIleSettings = "";
            using (var form = new FrmShapefileSettings(Parameters(ShapefileUtil.ShapeGeometryTypeEnum.Polygon), PromptStatus.OK))
            {
                Assert.False(form.CreateHatch);
                Assert.Equal("", Find<TextBox>(form, "txtDefaultElevation").Text);
            }
        }

        [Fact]
        public void ShpTestAcceptsTheEncodingThatReadsValidText()
        {
            var file = WritePoints("Κορυφή Α", "windows-1253", "windows-1253");

            // ShpTest returns true with an empty message for the encoding the file was written in.
            // For utf-8 it returns false with a message that names utf-8. An unknown name gives a
            // fixed message instead.
            Assert.True(Dasika.ShpTest(file, out var noError, "windows-1253"));
            Assert.Equal("", noError);
            Assert.False(Dasika.ShpTest(file, out var error, "utf-8"));
            Assert.Contains("utf-8", error);
            Assert.False(Dasika.ShpTest(file, out var unknown, "no-such-codepage"));
            Assert.Equal("codepage not recognized", unknown);
        }
    }
}
