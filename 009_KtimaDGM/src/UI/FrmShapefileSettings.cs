/*
 * Shows a modal dialog of shapefile import settings. The constructors fill the combo boxes with
 * sorted copies of the column, numeric-column and layer names from ParametersOptions, enable
 * control groups by geometry type, and restore the saved control states through UIManager. Each
 * change to a radio button, combo box or text box runs ControlOK, which recomputes whether OK may
 * be pressed. On OK, GetFormOptions packs the choices into ReadOptions, the control states are
 * saved to the user settings, and callers then read ReadOptions, CropOut and CreateHatch. The
 * file-name constructor also shows an encoding combo and checks the file's encoding with
 * Dasika.ShpTest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Gssoft.Gscad.EditorInput;
using KtimaDGM.Properties;
using KtimaDGM.Classes;
using Sydevex.WinForm.SettingManager;


namespace KtimaDGM.UI
{
    public class FrmShapefileSettings : Form
    {
        #region Private_Fields

        /// <summary>
        /// Set once in a constructor; it decides whether the centroid controls, the points group
        /// and crop-out are enabled, both at construction and in chkDrawCentroid_CheckedChanged.
        /// </summary>
        private readonly ShapefileUtil.ShapeGeometryTypeEnum _shpType;
        /// <summary>
        /// Static, so every instance of the dialog shares it. It holds the one encoding that
        /// cmbShpEncoding_SelectedIndexChanged labels as valid: the file-name constructor sets it
        /// to the declared cpg, and TestForShpEncoding replaces it when a probe succeeds.
        /// </summary>
        private static string paramsCpg;
        #endregion Private_Fields
        #region Public_Properties

        /// <summary>
        /// Callers read this after the dialog closes. It stays false when cropping was not enabled,
        /// whatever the box's restored state.
        /// </summary>
        public bool CropOut
        {
            get { return chkCropOut.Enabled && chkCropOut.Checked; }
        }
        /// <summary>
        /// Unlike CropOut, this reads the box alone, whether or not it is enabled.
        /// </summary>
        public bool CreateHatch
        {
            get { return checkCreateHatch.Checked; }
        }
        /// <summary>
        /// btnOK_Click replaces this with a new object, so after Cancel it still holds
        /// default-constructed options.
        /// </summary>
        public ShapefileUtil.ReadOptions ReadOptions = new ShapefileUtil.ReadOptions();

        #endregion Public_Properties
        #region Constructors
        
        /// <summary>
        /// Hides the encoding combo, its label and the status label. The hidden encoding controls
        /// send ControlOK to the branch without an encoding check, and make GetFormOptions use
        /// windows-1253.
        /// </summary>
        public FrmShapefileSettings(ShapefileUtil.ParametersOptions parameters, PromptStatus promptStat)
        {
            InitializeComponent();
            cmbShpEncoding.Visible = false;
            lblShpEncoding.Visible = false;
            lblDasShpStatus.Visible = false;
            Text = "JSON";
            this._shpType = parameters.ShpType;
            // Each combo gets its own list object. Combos bound to the same list share one binding
            // position, so their selections would otherwise move together.
            cmbShpText.DataSource = parameters.ColumnNames.ToList().OrderBy(x => x).ToList();
            cmbShpLayer.DataSource = parameters.ColumnNames.ToList().OrderBy(x => x).ToList();
            cmbShpElevation.DataSource = parameters.NumericColumnNames.ToList().OrderBy(x => x).ToList();
            cmbDefaultLayer.DataSource = parameters.Layers.ToList().OrderBy(x => x).ToList();
            cmbDefaultPointLayer.DataSource = parameters.Layers.ToList().OrderBy(x => x).ToList();
            chkDrawCentroid.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Polygon);
            grbCentroidLayer.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Polygon);
            
            // Crop-out needs an OK prompt status and a non-point geometry; the CropOut property
            // also reads this Enabled state.
            chkCropOut.Enabled = (promptStat == PromptStatus.OK && _shpType != ShapefileUtil.ShapeGeometryTypeEnum.Point);
            grbPoints.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Point);
            UIManager.SetUserSettings(this, Properties.Settings.Default.frmShapeFIleSettings);
        }

        public FrmShapefileSettings(ShapefileUtil.ParametersOptions parameters, PromptStatus promptStat, string fileName)
        {
            InitializeComponent();
            lblDasShpStatus.Visible = false;
            Text = "\nΑρχείο : " + fileName;
            _shpType = parameters.ShpType;
            cmbShpText.DataSource = parameters.ColumnNames.ToList().OrderBy(x => x).ToList();
            cmbShpLayer.DataSource = parameters.ColumnNames.ToList().OrderBy(x => x).ToList();
            cmbShpElevation.DataSource = parameters.NumericColumnNames.ToList().OrderBy(x => x).ToList();

            // The three fixed encodings come first. Distinct below drops any later duplicates
            // returned by GetEncodings, so those three keep the top of the list.
            var valueList = new List<string>() { "windows-1253", "utf-8", "ibm737" };
            valueList.AddRange(ShapefileUtil.GetEncodings());

            cmbShpEncoding.DataSource = valueList.Distinct().ToList();
            cmbDefaultLayer.DataSource = parameters.Layers.ToList().OrderBy(x => x).ToList();
            cmbDefaultPointLayer.DataSource = parameters.Layers.ToList().OrderBy(x => x).ToList();
            chkDrawCentroid.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Polygon);
            grbCentroidLayer.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Polygon);

            chkCropOut.Enabled = (promptStat == PromptStatus.OK && _shpType != ShapefileUtil.ShapeGeometryTypeEnum.Point);
            grbPoints.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Point);
            UIManager.SetUserSettings(this, Properties.Settings.Default.frmShapeFIleSettings);

            // Setting SelectedIndex below raises cmbShpEncoding_SelectedIndexChanged, which
            // compares against paramsCpg, so paramsCpg has to be assigned before that.
            paramsCpg = parameters.Cpg;
            // A declared cpg that GetEncodings lists is selected and marked valid without opening
            // the file. Any other value makes the file be probed with the fixed encodings.
            if (ShapefileUtil.GetEncodings().Any( x => x.Equals(parameters.Cpg))) {
                cmbShpEncoding.SelectedIndex = cmbShpEncoding.FindStringExact(parameters.Cpg);
                lblDasShpStatus.Visible = true;
                lblDasShpStatus.Text = "Έγκυρο";
            }
            else {
                (string error, string encoding) = TestForShpEncoding(fileName, parameters.Cpg);
                // FindStringExact gives -1 when the returned encoding is not in the list, which
                // leaves no selection; Parameters_Load then hides the status label.
                cmbShpEncoding.SelectedIndex = cmbShpEncoding.FindStringExact(encoding);
                lblDasShpStatus.Text = error;
            }
        }
        #endregion Constructors
        #region Private_Methods


        #region EVENTS
        #region FORM
        /// <summary>
        /// The form is kept hidden while the settings are saved and the saved control states are
        /// applied again, then shown. The SettingsSaving handler is attached before Save, so it
        /// runs for this save too.
        /// </summary>
        private void Parameters_Load(object sender, EventArgs e)
        {
            this.Visible = false;
            Properties.Settings.Default.SettingsSaving += Default_SettingsSaving;
            Properties.Settings.Default.Save();
            Sydevex.WinForm.SettingManager.UIManager.SetUserSettings(this, Properties.Settings.Default.frmShapeFIleSettings);
            // The restored state may leave no encoding selected; the status text is then hidden
            // rather than shown for an empty choice.
            if (cmbShpEncoding.SelectedIndex < 0) {
                lblDasShpStatus.Visible = false;
            }
            this.Visible = true;
        }

        private void Default_SettingsSaving(object sender, CancelEventArgs e)
        {
            var options = sender.GetType().GetProperties().ToArray();
        }
        #endregion FORM
        #region CMBs+TXTs
        #region Εγκυρότητα Encoding
        /// <summary>
        /// The first item returned is the status text. Only on success is the found encoding stored
        /// in paramsCpg, which makes that encoding the one the combo later reports as valid, and
        /// returned as the second item; otherwise the encoding given is returned.
        /// </summary>
        private (string, string) TestForShpEncoding(string filePath, string shpEncoding = "") {
            (string errorMessage, string givenEncoding) = ("", shpEncoding);
            // Starts as the invalid text, so a probe where every encoding fails returns it
            // unchanged.
            var mess = "Μη έγκυρο";
            var result = false;
            (result, shpEncoding) = FindValidEncoding(filePath, shpEncoding, errorMessage, result);
            if (result)
            {
                lblDasShpStatus.Visible = true;
                mess = "Έγκυρο";
                paramsCpg = shpEncoding;
                return (mess, shpEncoding);
            }
            return (mess, givenEncoding);
        }

        /// <summary>
        /// The result does not depend on the shpEncoding, errorMessage or isValid values passed in.
        /// It tests windows-1253, then utf-8, then ibm737, and returns the first that passes; for
        /// example, a file that fails windows-1253 but passes utf-8 gives (true, "utf-8"). If every
        /// test fails, it returns ibm737 with the last test's result.
        /// </summary>
        private (bool,string) FindValidEncoding(string filePath, string shpEncoding, string errorMessage, bool isValid) {
            shpEncoding = "windows-1253";
            isValid = Dasika.ShpTest(filePath, out errorMessage, shpEncoding);
            if (!isValid) {
                shpEncoding = "utf-8";
                isValid = Dasika.ShpTest(filePath, out errorMessage, shpEncoding);
                if (!isValid) {
                    shpEncoding = "ibm737";
                    isValid = Dasika.ShpTest(filePath, out errorMessage, shpEncoding);
                }
                if (!isValid) {
                    isValid = Dasika.ShpTest(filePath, out errorMessage, shpEncoding);
                }
            }
            return (isValid, shpEncoding);
        }
        #endregion Εγκυρότητα Encoding
        #region Unique keys for layers recognition
        /// <summary>
        /// Rebuilds btnOK.Enabled from scratch on every call. It requires a selection for the
        /// chosen layer source, either a selected elevation field or default elevation text that
        /// parses as a double, and, while grbPoints is enabled, a point layer plus either point
        /// mode or a text field with a height above 0. For example, text mode with height 0 keeps
        /// OK disabled. Visible reads false while the form itself is hidden, so the second branch
        /// also applies then.
        /// </summary>
        private void ControlOK(object sender, EventArgs e)
        {
            double newValue, extra;
            if (cmbShpEncoding.Visible && lblShpEncoding.Visible)
            {
                btnOK.Enabled = (cmbShpEncoding.SelectedIndex >= 0 &&
                                ((rdbShpLayer.Checked && cmbShpLayer.SelectedIndex >= 0) ||
                                 (rdbDefaultLayer.Checked && cmbDefaultLayer.SelectedIndex >= 0)) &&
                                ((rdbShpElevation.Checked && cmbShpElevation.SelectedIndex >= 0) ||
                                 (rdbDefaultElevation.Checked && Double.TryParse(txtDefaultElevation.Text, out newValue))) &&
                                (!grbPoints.Enabled || (cmbDefaultPointLayer.SelectedIndex >= 0 &&
                                                        (rbtnPoint.Checked || (Double.TryParse(txtTextHeight.Text, out extra) && extra > 0.0 && cmbShpText.SelectedIndex >= 0)))));
                return;
            }
            else
            {
                btnOK.Enabled = ((rdbShpLayer.Checked && cmbShpLayer.SelectedIndex >= 0) ||
                                 (rdbDefaultLayer.Checked && cmbDefaultLayer.SelectedIndex >= 0)) &&
                                ((rdbShpElevation.Checked && cmbShpElevation.SelectedIndex >= 0) ||
                                 (rdbDefaultElevation.Checked && Double.TryParse(txtDefaultElevation.Text, out newValue))) &&
                                (!grbPoints.Enabled || (cmbDefaultPointLayer.SelectedIndex >= 0 &&
                                                        (rbtnPoint.Checked || (Double.TryParse(txtTextHeight.Text, out extra) && extra > 0.0 && cmbShpText.SelectedIndex >= 0))));
            }
        }
        /// <summary>
        /// Shows whether the selected encoding is valid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbShpEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            var cbx = (ComboBox)sender;
            var selectedItem = cbx.SelectedValue;
            if (selectedItem == null || selectedItem == "")
            {
                selectedItem = "";
            }
            else
            {
                selectedItem = selectedItem.ToString();
            }
            // The comparison is by string value. Only the declared or successfully probed encoding
            // in paramsCpg shows the valid text; any other choice shows the invalid text.
            if (paramsCpg == (string)selectedItem)
            {
                lblDasShpStatus.Visible = true;
                lblDasShpStatus.Text = "Έγκυρο";
            }
            else
            {
                lblDasShpStatus.Visible = true;
                lblDasShpStatus.Text = "Μη έγκυρο";
            }
            // With no selection the label is hidden after all, overriding the text set above.
            if (cmbShpEncoding.SelectedIndex < 0)
            {
                lblDasShpStatus.Visible = false;
            }
        }
        #endregion Unique keys for layers recognition
        #endregion CMBs
        #region BUTTONS
        private void btnCANCEL_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The options are read before Close, while the controls still hold the user's choices.
            ReadOptions = GetFormOptions();
            // Saved under the same setting that the constructors and Parameters_Load restore from,
            // so the next dialog opens with these choices.
            Properties.Settings.Default.frmShapeFIleSettings = UIManager.GetUserSettings(this, null);
            Properties.Settings.Default.Save();
            
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion BUTTONS
        /// <summary>
        /// Each pair gets only the member for the chosen source, either DwgLayer or ShpLayer, and
        /// either DefaultElevation or ElevationFromShp; the other member stays at its default.
        /// </summary>
        private ShapefileUtil.ReadOptions GetFormOptions()
        {
            ShapefileUtil.ReadOptions readOptions = new ShapefileUtil.ReadOptions();

            if (cmbShpEncoding.Visible && lblShpEncoding.Visible)
            {
                readOptions.Codepage = cmbShpEncoding.Text;
            }
            else readOptions.Codepage = "windows-1253";

            if (rdbDefaultLayer.Checked)
            {
                readOptions.LayerToChoose.DwgLayer = cmbDefaultLayer.Text;
            }
            else
            {
                readOptions.LayerToChoose.ShpLayer = cmbShpLayer.Text;
            }
            if (rdbDefaultElevation.Checked)
            {
                readOptions.ElevationOption.DefaultElevation = Convert.ToDouble(txtDefaultElevation.Text);
            }
            else
            {
                readOptions.ElevationOption.ElevationFromShp = cmbShpElevation.Text;
            }
            // grbPoints is enabled for point geometry, or for polygons while centroid drawing is
            // checked; in every other case the centroid type is None.
            if (grbPoints.Enabled)
            {
                readOptions.CentroidOption.CentroidType = rbtnPoint.Checked
                    ? ShapefileUtil.CentroidTypeEnum.ToPoint
                    : ShapefileUtil.CentroidTypeEnum.ToText;
                readOptions.CentroidOption.Layer = cmbDefaultPointLayer.Text;
                readOptions.CentroidOption.CentroidTextField = cmbShpText.Text;
                // TryParse writes straight into the TextHeight field. In point mode the height box
                // may hold anything, and a value that fails to parse gives 0.
                Double.TryParse(txtTextHeight.Text, out readOptions.CentroidOption.TextHeight);
            }
            else
            {
                readOptions.CentroidOption.CentroidType = ShapefileUtil.CentroidTypeEnum.None;
            }
            return readOptions;
        }
        /// <summary>
        /// Point geometry keeps grbPoints enabled whatever the box shows; for polygons it follows
        /// the box. The Enabled test covers the other geometries, where the constructors leave the
        /// box disabled.
        /// </summary>
        private void chkDrawCentroid_CheckedChanged(object sender, EventArgs e)
        {
            grbCentroidLayer.Enabled = (chkDrawCentroid.Enabled && chkDrawCentroid.Checked);
            grbPoints.Enabled = (_shpType == ShapefileUtil.ShapeGeometryTypeEnum.Point) || (chkDrawCentroid.Enabled && chkDrawCentroid.Checked);
            ControlOK(sender, e);
        }
        /// <summary>
        /// Both point-mode radio buttons use this handler, so one switch runs it twice. The height
        /// and text-field controls follow rbtnText.
        /// </summary>
        private void rbtnPoint_CheckedChanged(object sender, EventArgs e)
        {
            lblTxtHeight.Enabled = rbtnText.Checked;
            txtTextHeight.Enabled = rbtnText.Checked;
            cmbShpText.Enabled = rbtnText.Checked;
            ControlOK(sender, e);
        }
        /// <summary>
        /// Both layer radio buttons use this handler; only the combo of the checked source stays
        /// enabled.
        /// </summary>
        private void rdbDefaultLayer_CheckedChanged(object sender, EventArgs e)
        {
            cmbDefaultLayer.Enabled = rdbDefaultLayer.Checked;
            cmbShpLayer.Enabled = rdbShpLayer.Checked;
            ControlOK(sender, e);
        }

        /// <summary>
        /// Only rdbShpElevation raises this. Both elevation radios sit in groupBox2, so checking
        /// either one unchecks the other and this handler still runs.
        /// </summary>
        private void rdbShpElevation_CheckedChanged(object sender, EventArgs e)
        {
            cmbShpElevation.Enabled = rdbShpElevation.Checked;
            txtDefaultElevation.Enabled = rdbDefaultElevation.Checked;
            ControlOK(sender, e);
        }
        #endregion EVENTS
        #endregion Private_Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Removes the handler that Parameters_Load attached. Settings.Default is static and
            // would otherwise keep a reference to this form.
            Properties.Settings.Default.SettingsSaving -= Default_SettingsSaving;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and attaches their events. Most combo and text boxes raise
        /// ControlOK, the default layer and default elevation radios start checked, and several
        /// controls start disabled until a constructor or handler enables them.
        /// </summary>
        private void InitializeComponent() {
            cmbShpLayer = new ComboBox();
            cmbShpElevation = new ComboBox();
            rbtnPoint = new RadioButton();
            rbtnText = new RadioButton();
            btnOK = new Button();
            btnCANCEL = new Button();
            cmbShpText = new ComboBox();
            grbPoints = new GroupBox();
            txtTextHeight = new TextBox();
            lblTxtHeight = new Label();
            label1 = new Label();
            cmbDefaultPointLayer = new ComboBox();
            cmbShpEncoding = new ComboBox();
            lblShpEncoding = new Label();
            chkDrawCentroid = new CheckBox();
            cmbDefaultLayer = new ComboBox();
            txtDefaultElevation = new TextBox();
            rdbShpLayer = new RadioButton();
            rdbDefaultLayer = new RadioButton();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            rdbDefaultElevation = new RadioButton();
            rdbShpElevation = new RadioButton();
            grbCentroidLayer = new GroupBox();
            chkCropOut = new CheckBox();
            checkCreateHatch = new CheckBox();
            lblDasShpStatus = new Label();
            grbPoints.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            grbCentroidLayer.SuspendLayout();
            SuspendLayout();
            // 
            // cmbShpLayer
            // 
            cmbShpLayer.AllowDrop = true;
            cmbShpLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbShpLayer.Enabled = false;
            cmbShpLayer.FormattingEnabled = true;
            cmbShpLayer.Location = new System.Drawing.Point(263, 19);
            cmbShpLayer.Name = "cmbShpLayer";
            cmbShpLayer.Size = new System.Drawing.Size(187, 21);
            cmbShpLayer.TabIndex = 3;
            cmbShpLayer.SelectedIndexChanged += ControlOK;
            // 
            // cmbShpElevation
            // 
            cmbShpElevation.AllowDrop = true;
            cmbShpElevation.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbShpElevation.Enabled = false;
            cmbShpElevation.FormattingEnabled = true;
            cmbShpElevation.Location = new System.Drawing.Point(258, 28);
            cmbShpElevation.Name = "cmbShpElevation";
            cmbShpElevation.Size = new System.Drawing.Size(192, 21);
            cmbShpElevation.TabIndex = 4;
            cmbShpElevation.SelectedIndexChanged += ControlOK;
            // 
            // rbtnPoint
            // 
            rbtnPoint.AutoSize = true;
            rbtnPoint.Checked = true;
            rbtnPoint.Location = new System.Drawing.Point(12, 26);
            rbtnPoint.Name = "rbtnPoint";
            rbtnPoint.Size = new System.Drawing.Size(119, 17);
            rbtnPoint.TabIndex = 6;
            rbtnPoint.TabStop = true;
            rbtnPoint.Text = "Ως σημείο (POINT)";
            rbtnPoint.UseVisualStyleBackColor = true;
            rbtnPoint.CheckedChanged += rbtnPoint_CheckedChanged;
            // 
            // rbtnText
            // 
            rbtnText.AutoSize = true;
            rbtnText.Location = new System.Drawing.Point(12, 49);
            rbtnText.Name = "rbtnText";
            rbtnText.Size = new System.Drawing.Size(186, 17);
            rbtnText.TabIndex = 7;
            rbtnText.Text = "Ως Κείμενο (TEXT) από το πεδίο";
            rbtnText.UseVisualStyleBackColor = true;
            rbtnText.CheckedChanged += rbtnPoint_CheckedChanged;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(312, 478);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 22);
            btnOK.TabIndex = 8;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCANCEL
            // 
            btnCANCEL.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCANCEL.DialogResult = DialogResult.Cancel;
            btnCANCEL.Location = new System.Drawing.Point(393, 478);
            btnCANCEL.Name = "btnCANCEL";
            btnCANCEL.Size = new System.Drawing.Size(75, 22);
            btnCANCEL.TabIndex = 9;
            btnCANCEL.Text = "Cancel";
            btnCANCEL.UseVisualStyleBackColor = true;
            btnCANCEL.Click += btnCANCEL_Click;
            // 
            // cmbShpText
            // 
            cmbShpText.AllowDrop = true;
            cmbShpText.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbShpText.Enabled = false;
            cmbShpText.FormattingEnabled = true;
            cmbShpText.Location = new System.Drawing.Point(202, 48);
            cmbShpText.Name = "cmbShpText";
            cmbShpText.Size = new System.Drawing.Size(241, 21);
            cmbShpText.TabIndex = 14;
            cmbShpText.SelectedIndexChanged += ControlOK;
            // 
            // grbPoints
            // 
            grbPoints.Controls.Add(txtTextHeight);
            grbPoints.Controls.Add(lblTxtHeight);
            grbPoints.Controls.Add(rbtnPoint);
            grbPoints.Controls.Add(cmbShpText);
            grbPoints.Controls.Add(rbtnText);
            grbPoints.Enabled = false;
            grbPoints.Location = new System.Drawing.Point(12, 358);
            grbPoints.Name = "grbPoints";
            grbPoints.Size = new System.Drawing.Size(456, 108);
            grbPoints.TabIndex = 16;
            grbPoints.TabStop = false;
            grbPoints.Text = "Σημειακά αντικείμενα";
            // 
            // txtTextHeight
            // 
            txtTextHeight.Enabled = false;
            txtTextHeight.Location = new System.Drawing.Point(103, 72);
            txtTextHeight.Name = "txtTextHeight";
            txtTextHeight.Size = new System.Drawing.Size(95, 20);
            txtTextHeight.TabIndex = 19;
            txtTextHeight.TextAlign = HorizontalAlignment.Right;
            txtTextHeight.TextChanged += ControlOK;
            // 
            // lblTxtHeight
            // 
            lblTxtHeight.AutoSize = true;
            lblTxtHeight.Enabled = false;
            lblTxtHeight.Location = new System.Drawing.Point(14, 75);
            lblTxtHeight.Name = "lblTxtHeight";
            lblTxtHeight.Size = new System.Drawing.Size(83, 13);
            lblTxtHeight.TabIndex = 19;
            lblTxtHeight.Text = "Ύψος κειμένου";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(14, 19);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(103, 13);
            label1.TabIndex = 29;
            label1.Text = "Layer τοποθέτησης";
            // 
            // cmbDefaultPointLayer
            // 
            cmbDefaultPointLayer.AllowDrop = true;
            cmbDefaultPointLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDefaultPointLayer.FormattingEnabled = true;
            cmbDefaultPointLayer.Location = new System.Drawing.Point(125, 16);
            cmbDefaultPointLayer.Name = "cmbDefaultPointLayer";
            cmbDefaultPointLayer.Size = new System.Drawing.Size(318, 21);
            cmbDefaultPointLayer.TabIndex = 28;
            cmbDefaultPointLayer.SelectedIndexChanged += ControlOK;
            // 
            // cmbShpEncoding
            // 
            cmbShpEncoding.AllowDrop = true;
            cmbShpEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbShpEncoding.FormattingEnabled = true;
            cmbShpEncoding.Location = new System.Drawing.Point(129, 34);
            cmbShpEncoding.Name = "cmbShpEncoding";
            cmbShpEncoding.Size = new System.Drawing.Size(129, 21);
            cmbShpEncoding.TabIndex = 17;
            cmbShpEncoding.SelectedIndexChanged += cmbShpEncoding_SelectedIndexChanged;
            // 
            // lblShpEncoding
            // 
            lblShpEncoding.AutoSize = true;
            lblShpEncoding.Location = new System.Drawing.Point(12, 37);
            lblShpEncoding.Name = "lblShpEncoding";
            lblShpEncoding.Size = new System.Drawing.Size(99, 13);
            lblShpEncoding.TabIndex = 18;
            lblShpEncoding.Text = "Shapefile Encoding";
            // 
            // chkDrawCentroid
            // 
            chkDrawCentroid.AutoSize = true;
            chkDrawCentroid.Enabled = false;
            chkDrawCentroid.Location = new System.Drawing.Point(12, 280);
            chkDrawCentroid.Name = "chkDrawCentroid";
            chkDrawCentroid.Size = new System.Drawing.Size(231, 17);
            chkDrawCentroid.TabIndex = 19;
            chkDrawCentroid.Text = "Δημιουργία κεντροειδούς (για πολύγωνα)";
            chkDrawCentroid.UseVisualStyleBackColor = true;
            chkDrawCentroid.CheckedChanged += chkDrawCentroid_CheckedChanged;
            // 
            // cmbDefaultLayer
            // 
            cmbDefaultLayer.AllowDrop = true;
            cmbDefaultLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDefaultLayer.FormattingEnabled = true;
            cmbDefaultLayer.Location = new System.Drawing.Point(126, 49);
            cmbDefaultLayer.Name = "cmbDefaultLayer";
            cmbDefaultLayer.Size = new System.Drawing.Size(325, 21);
            cmbDefaultLayer.TabIndex = 23;
            cmbDefaultLayer.SelectedIndexChanged += ControlOK;
            // 
            // txtDefaultElevation
            // 
            txtDefaultElevation.Location = new System.Drawing.Point(389, 56);
            txtDefaultElevation.Name = "txtDefaultElevation";
            txtDefaultElevation.Size = new System.Drawing.Size(61, 20);
            txtDefaultElevation.TabIndex = 24;
            txtDefaultElevation.TextAlign = HorizontalAlignment.Right;
            txtDefaultElevation.TextChanged += ControlOK;
            // 
            // rdbShpLayer
            // 
            rdbShpLayer.AutoSize = true;
            rdbShpLayer.Location = new System.Drawing.Point(21, 20);
            rdbShpLayer.Name = "rdbShpLayer";
            rdbShpLayer.Size = new System.Drawing.Size(205, 17);
            rdbShpLayer.TabIndex = 26;
            rdbShpLayer.Text = "Ανάθεση Layer από τις τιμές πεδίου";
            rdbShpLayer.UseVisualStyleBackColor = true;
            rdbShpLayer.CheckedChanged += rdbDefaultLayer_CheckedChanged;
            // 
            // rdbDefaultLayer
            // 
            rdbDefaultLayer.AutoSize = true;
            rdbDefaultLayer.Checked = true;
            rdbDefaultLayer.Location = new System.Drawing.Point(21, 50);
            rdbDefaultLayer.Name = "rdbDefaultLayer";
            rdbDefaultLayer.Size = new System.Drawing.Size(98, 17);
            rdbDefaultLayer.TabIndex = 27;
            rdbDefaultLayer.TabStop = true;
            rdbDefaultLayer.Text = "Σταθερό Layer";
            rdbDefaultLayer.UseVisualStyleBackColor = true;
            rdbDefaultLayer.CheckedChanged += rdbDefaultLayer_CheckedChanged;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(cmbShpLayer);
            groupBox1.Controls.Add(rdbDefaultLayer);
            groupBox1.Controls.Add(cmbDefaultLayer);
            groupBox1.Controls.Add(rdbShpLayer);
            groupBox1.Location = new System.Drawing.Point(12, 88);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(456, 80);
            groupBox1.TabIndex = 28;
            groupBox1.TabStop = false;
            groupBox1.Text = "Ρυθμίσεις Layer";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(rdbDefaultElevation);
            groupBox2.Controls.Add(rdbShpElevation);
            groupBox2.Controls.Add(txtDefaultElevation);
            groupBox2.Controls.Add(cmbShpElevation);
            groupBox2.Location = new System.Drawing.Point(12, 174);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(456, 100);
            groupBox2.TabIndex = 29;
            groupBox2.TabStop = false;
            groupBox2.Text = "Ρυθμίσεις υψομέτρου";
            // 
            // rdbDefaultElevation
            // 
            rdbDefaultElevation.AutoSize = true;
            rdbDefaultElevation.Checked = true;
            rdbDefaultElevation.Location = new System.Drawing.Point(19, 57);
            rdbDefaultElevation.Name = "rdbDefaultElevation";
            rdbDefaultElevation.Size = new System.Drawing.Size(122, 17);
            rdbDefaultElevation.TabIndex = 29;
            rdbDefaultElevation.TabStop = true;
            rdbDefaultElevation.Text = "Σταθερό υψόμετρο";
            rdbDefaultElevation.UseVisualStyleBackColor = true;
            // 
            // rdbShpElevation
            // 
            rdbShpElevation.AutoSize = true;
            rdbShpElevation.Location = new System.Drawing.Point(19, 29);
            rdbShpElevation.Name = "rdbShpElevation";
            rdbShpElevation.Size = new System.Drawing.Size(235, 17);
            rdbShpElevation.TabIndex = 28;
            rdbShpElevation.Text = "Ανάθεση υψομέτρου από τις τιμές πεδίου";
            rdbShpElevation.UseVisualStyleBackColor = true;
            rdbShpElevation.CheckedChanged += rdbShpElevation_CheckedChanged;
            // 
            // grbCentroidLayer
            // 
            grbCentroidLayer.Controls.Add(cmbDefaultPointLayer);
            grbCentroidLayer.Controls.Add(label1);
            grbCentroidLayer.Location = new System.Drawing.Point(12, 302);
            grbCentroidLayer.Name = "grbCentroidLayer";
            grbCentroidLayer.Size = new System.Drawing.Size(456, 48);
            grbCentroidLayer.TabIndex = 30;
            grbCentroidLayer.TabStop = false;
            // 
            // chkCropOut
            // 
            chkCropOut.AutoSize = true;
            chkCropOut.Enabled = false;
            chkCropOut.Location = new System.Drawing.Point(312, 12);
            chkCropOut.Name = "chkCropOut";
            chkCropOut.Size = new System.Drawing.Size(124, 30);
            chkCropOut.TabIndex = 32;
            chkCropOut.Text = "Αποκοπή εκτός του \r\nεπιλεγμένου ορίου\r\n";
            chkCropOut.UseVisualStyleBackColor = true;
            // 
            // checkCreateHatch
            // 
            checkCreateHatch.AutoSize = true;
            checkCreateHatch.Location = new System.Drawing.Point(312, 52);
            checkCreateHatch.Name = "checkCreateHatch";
            checkCreateHatch.Size = new System.Drawing.Size(150, 30);
            checkCreateHatch.TabIndex = 33;
            checkCreateHatch.Text = "Δημιουργία Hatch εντός \r\nτων πολυγώνων";
            checkCreateHatch.UseVisualStyleBackColor = true;
            // 
            // lblDasShpStatus
            // 
            lblDasShpStatus.AutoSize = true;
            lblDasShpStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 161);
            lblDasShpStatus.Location = new System.Drawing.Point(166, 12);
            lblDasShpStatus.Name = "lblDasShpStatus";
            lblDasShpStatus.Size = new System.Drawing.Size(59, 13);
            lblDasShpStatus.TabIndex = 34;
            lblDasShpStatus.Text = "Μη έγκυρο";
            // 
            // FrmShapefileSettings
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCANCEL;
            ClientSize = new System.Drawing.Size(472, 508);
            Controls.Add(lblDasShpStatus);
            Controls.Add(checkCreateHatch);
            Controls.Add(chkCropOut);
            Controls.Add(grbCentroidLayer);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(chkDrawCentroid);
            Controls.Add(lblShpEncoding);
            Controls.Add(cmbShpEncoding);
            Controls.Add(grbPoints);
            Controls.Add(btnCANCEL);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(488, 547);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(488, 547);
            Name = "FrmShapefileSettings";
            StartPosition = FormStartPosition.Manual;
            Text = "Ρυθμίσεις εισαγωγής Shapefile";
            Load += Parameters_Load;
            grbPoints.ResumeLayout(false);
            grbPoints.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            grbCentroidLayer.ResumeLayout(false);
            grbCentroidLayer.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;
        private ComboBox cmbShpLayer;
        private ComboBox cmbShpElevation;
        private RadioButton rbtnPoint;
        private RadioButton rbtnText;
        private Button btnOK;
        private Button btnCANCEL;
        private ComboBox cmbShpText;
        private GroupBox grbPoints;
        /// <summary>
        /// These two are public; their Visible state picks the encoding branch in ControlOK and
        /// GetFormOptions.
        /// </summary>
        public ComboBox cmbShpEncoding;
        public Label lblShpEncoding;
        private TextBox txtTextHeight;
        private Label lblTxtHeight;
        private CheckBox chkDrawCentroid;
        private ComboBox cmbDefaultLayer;
        private TextBox txtDefaultElevation;
        private Label label1;
        private ComboBox cmbDefaultPointLayer;
        private RadioButton rdbShpLayer;
        private RadioButton rdbDefaultLayer;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton rdbDefaultElevation;
        private RadioButton rdbShpElevation;
        private GroupBox grbCentroidLayer;
        private CheckBox chkCropOut;
        private CheckBox checkCreateHatch;
        private Label lblDasShpStatus;
    }
}
