/*
 * A licence dialog around one LiveLocker. The constructor fills the identity labels once and then
 * the status labels. Each button copies any text it needs onto the locker's ClientInfo, runs one
 * argument-less locker operation and repaints the two status lines from ClientInfo.LockStatus and
 * TrialResponse. On closing, the dialog result is taken from those same two statuses, so it
 * reflects whatever the last operation left behind.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CoreLiveLockerUIClient.AppCode;
using CoreLiveLockerUIClient.AppCode.Crypto;

namespace CoreLiveLockerUIClient.UI
{
    /// <summary>
    /// Shows the licence and trial statuses and offers the licence operations. It closes with
    /// DialogResult.OK only while the licence is Ok or the trial is ongoing.
    /// </summary>
    public class FrmLocker : Form
    {
        private readonly LiveLocker _locker;

        public FrmLocker(LiveLocker locker)
        {
            _locker = locker;
            InitializeComponent();
            lblAssembly.Text = _locker.AssemblyDetails();
            lblVat.Text = "ΑΦΜ: " + _locker.VatId;
            lblSn.Text = "Σειριακός αριθμός: " + _locker.Sn;
            // The link is shown only when a EULA path is set, so the link handler is not reached
            // from the form with a null or empty path.
            lnkEula.Visible = !string.IsNullOrEmpty(_locker.EulaFile);
            ShowStatuses();
        }

        /// <summary>
        /// Either status is enough on its own. A valid licence with an expired trial, or a running
        /// trial with no licence, both count as unlocked.
        /// </summary>
        private bool IsUnlocked => _locker.ClientInfo.LockStatus == LockStatus.Ok || _locker.TrialResponse.TrialStatus == TrialLicenseStatus.TrialOngoing;

        private void ShowStatuses()
        {
            lblLicense.Text = "Κατάσταση άδειας: " + _locker.ClientInfo.LockStatus;
            lblTrial.Text = "Δοκιμαστική χρήση: " + _locker.TrialResponse.TrialStatus + ", ημέρες που απομένουν: " + _locker.TrialResponse.DaysLeft;
        }

        /// <summary>
        /// Labels are refreshed only after the operation returns. If it throws, ShowStatuses is
        /// skipped and the old texts stay on screen.
        /// </summary>
        private void RunOperation(Action operation)
        {
            operation();
            ShowStatuses();
        }

        private void btnRegister_Click(object sender, EventArgs e) => RunOperation(_locker.RegisterPermanent);

        private void btnParkCurrent_Click(object sender, EventArgs e) => RunOperation(_locker.ParkCurrentMachine);

        private void btnParkOthers_Click(object sender, EventArgs e) => RunOperation(_locker.ParkNonCurrentMachines);

        private void btnRequestTrial_Click(object sender, EventArgs e)
        {
            if (!EmailVerifier.IsValidEmail(txtEmail.Text))
            {
                MessageBox.Show("Μη έγκυρη διεύθυνση ηλεκτρονικού ταχυδρομείου.", "Άδεια χρήσης", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // The locker operations take no arguments, so the address reaches
            // SendConfirmationEmail only through ClientInfo. It must be set first.
            _locker.ClientInfo.RequestTrialEmail = txtEmail.Text;
            RunOperation(_locker.SendConfirmationEmail);
        }

        private void btnConfirmTrial_Click(object sender, EventArgs e)
        {
            // The code is stored as typed, with no trimming or format check. An empty box is
            // passed on as well.
            _locker.ClientInfo.TrialConfirmationCode = txtTrialCode.Text;
            RunOperation(_locker.ConfirmTrialCode);
        }

        private void lnkEula_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start(_locker.EulaFile);

        private void FrmLocker_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormClosing fires for the OK button's Close() and for the title-bar close box alike.
            // The result is therefore decided here rather than by the button.
            DialogResult = IsUnlocked ? DialogResult.OK : DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            lblAssembly = new Label { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(456, 20), Name = "lblAssembly" };
            lblVat = new Label { Location = new System.Drawing.Point(12, 36), Size = new System.Drawing.Size(456, 20), Name = "lblVat" };
            lblSn = new Label { Location = new System.Drawing.Point(12, 60), Size = new System.Drawing.Size(456, 20), Name = "lblSn" };
            lblLicense = new Label { Location = new System.Drawing.Point(12, 84), Size = new System.Drawing.Size(456, 20), Name = "lblLicense" };
            lblTrial = new Label { Location = new System.Drawing.Point(12, 108), Size = new System.Drawing.Size(456, 20), Name = "lblTrial" };
            btnRegister = new Button { Location = new System.Drawing.Point(12, 136), Size = new System.Drawing.Size(456, 24), Name = "btnRegister", Text = "Εγγραφή αυτού του υπολογιστή" };
            btnParkCurrent = new Button { Location = new System.Drawing.Point(12, 166), Size = new System.Drawing.Size(456, 24), Name = "btnParkCurrent", Text = "Αποδέσμευση αυτού του υπολογιστή" };
            btnParkOthers = new Button { Location = new System.Drawing.Point(12, 196), Size = new System.Drawing.Size(456, 24), Name = "btnParkOthers", Text = "Αποδέσμευση των άλλων υπολογιστών" };
            txtEmail = new TextBox { Location = new System.Drawing.Point(12, 230), Size = new System.Drawing.Size(250, 20), Name = "txtEmail" };
            btnRequestTrial = new Button { Location = new System.Drawing.Point(268, 228), Size = new System.Drawing.Size(200, 24), Name = "btnRequestTrial", Text = "Αίτηση δοκιμαστικής χρήσης" };
            txtTrialCode = new TextBox { Location = new System.Drawing.Point(12, 262), Size = new System.Drawing.Size(250, 20), Name = "txtTrialCode" };
            btnConfirmTrial = new Button { Location = new System.Drawing.Point(268, 260), Size = new System.Drawing.Size(200, 24), Name = "btnConfirmTrial", Text = "Επιβεβαίωση κωδικού" };
            lnkEula = new LinkLabel { Location = new System.Drawing.Point(12, 298), Size = new System.Drawing.Size(250, 20), Name = "lnkEula", Text = "Όροι χρήσης (EULA)" };
            btnOK = new Button { Location = new System.Drawing.Point(393, 294), Size = new System.Drawing.Size(75, 24), Name = "btnOK", Text = "OK" };
            btnRegister.Click += btnRegister_Click;
            btnParkCurrent.Click += btnParkCurrent_Click;
            btnParkOthers.Click += btnParkOthers_Click;
            btnRequestTrial.Click += btnRequestTrial_Click;
            btnConfirmTrial.Click += btnConfirmTrial_Click;
            lnkEula.LinkClicked += lnkEula_LinkClicked;
            btnOK.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { lblAssembly, lblVat, lblSn, lblLicense, lblTrial, btnRegister, btnParkCurrent, btnParkOthers, txtEmail, btnRequestTrial, txtTrialCode, btnConfirmTrial, lnkEula, btnOK });
            ClientSize = new System.Drawing.Size(480, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmLocker";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Άδεια χρήσης";
            FormClosing += FrmLocker_FormClosing;
        }

        private Label lblAssembly;
        private Label lblVat;
        private Label lblSn;
        private Label lblLicense;
        private Label lblTrial;
        private Button btnRegister;
        private Button btnParkCurrent;
        private Button btnParkOthers;
        private TextBox txtEmail;
        private Button btnRequestTrial;
        private TextBox txtTrialCode;
        private Button btnConfirmTrial;
        private LinkLabel lnkEula;
        private Button btnOK;
    }
}
