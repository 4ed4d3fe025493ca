/*
 * Modal progress dialog that runs the update check off the UI thread and, if the user accepts,
 * downloads and verifies the installer, reporting the outcome through DialogResult and the Return*
 * properties. Load starts a BackgroundWorker that calls UpdateChecker.CheckForUpdate. Its
 * completion handler starts a one-shot timer that keeps the dialog up for about two seconds in
 * total. The tick either closes the dialog with a reason or asks the user and starts an async
 * WebClient download. The download completion handler checks SHA-256 and sets DialogResult.Yes
 * only for a matching file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Utilities
{
    public partial class frmUpdateChecker : Form
    {
        /// <summary>
        /// Says why the dialog closed with Cancel; Rejected means the user declined the offered
        /// update and carries no message.
        /// </summary>
        public enum CancelReason
        {
            UpToDate, Error, Rejected
        }

        /// <summary>
        /// Filled on the worker thread through CheckForUpdate's out parameter and read on the UI
        /// thread only after the worker completes; it is non-null only when an update is available.
        /// </summary>
        private UpdateChecker.AppUpdateInfo _updateInfo;
        private string _websiteRoot;
        private Timer _closeTimer;
        private Stopwatch _stopwatch;
        private UpdateChecker.UpdateResult _result;
        private string _message;
        private IWin32Window _parent;

        public string ReturnMessage { get; private set; }
        public CancelReason ReturnReason { get; private set; }
        /// <summary>
        /// The temp path the installer downloads to; it is meaningful only when DialogResult is
        /// Yes.
        /// </summary>
        public string DownloadedInstallerPath { get; private set; }
        public frmUpdateChecker(string websiteRoot, IWin32Window parent)
        {
            InitializeComponent();
            _websiteRoot = websiteRoot;
            _parent = parent;
            var parentForm = parent as Form;
            this.Icon = parentForm.Icon;
        }

        private void frmUpdateChecker_Load(object sender, EventArgs e)
        {
            this.Text = UpdateChecker.GetAssemblyTitle();
            lblStatus.Text = "Checking for updates...";
            progressBar.Style = ProgressBarStyle.Marquee;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += Worker_DoCheckUpdate;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.RunWorkerAsync();

            // Completion runs through the message loop on the UI thread, so the stopwatch is
            // started before it can be read there.
            _stopwatch = Stopwatch.StartNew();
        }

        private void Worker_DoCheckUpdate(object sender, DoWorkEventArgs e)
        {
            string message;
            UpdateChecker.UpdateResult result = UpdateChecker.CheckForUpdate(_websiteRoot, out message, out _updateInfo);
            e.Result = new object[] { result, message };
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            object[] results = (object[])e.Result;
            _result = (UpdateChecker.UpdateResult)results[0];
            _message = (string)results[1];

            TimeSpan elapsed = _stopwatch.Elapsed;
            // Keeps the dialog visible for at least about 2 s. A check that took 700 ms waits 1300
            // ms more; one that took 2500 ms gives -500, which is clamped to 1 because a Timer
            // interval must be positive.
            int delay = Math.Max(1, 2000 - (int)elapsed.TotalMilliseconds);

            _closeTimer = new Timer();
            _closeTimer.Interval = delay;
            _closeTimer.Tick += CloseTimer_Tick;
            _closeTimer.Start();
        }

        /// <summary>
        /// The timer is torn down on its first tick, so this handler runs once.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            _closeTimer.Stop();
            _closeTimer.Tick -= CloseTimer_Tick;
            _closeTimer.Dispose();
            _closeTimer = null;

            lblStatus.Text = "Check complete.";

            if (_result == UpdateChecker.UpdateResult.UpdateAvailable)
            {
                progressBar.Style = ProgressBarStyle.Blocks;
                progressBar.Value = progressBar.Maximum;
                lblStatus.Text = "Check complete.";

                DialogResult dr = MessageBox.Show(_parent, _message + "\n\nDo you want to download and install it?",
                    "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    // The dialog stays open to show progress and closes later from
                    // Wc_DownloadFileCompleted or StartInstallerDownload's catch.
                    StartInstallerDownload();
                }
                else
                {
                    ReturnReason = CancelReason.Rejected;
                    // Setting DialogResult on a modal dialog closes it and makes ShowDialog return
                    // that value.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
            else
            {
                if (_result == UpdateChecker.UpdateResult.UpToDate)
                {
                    ReturnMessage = _message;
                    ReturnReason = CancelReason.UpToDate;
                }
                else
                {
                    ReturnMessage = _message;
                    ReturnReason = CancelReason.Error;
                }
                this.DialogResult = DialogResult.Cancel;
            }
        }
        private void StartInstallerDownload()
        {
            lblStatus.Text = "Downloading installer...";
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;

            // Uses the same temp-folder-plus-last-segment naming as DownloadToTemp, overwriting
            // any earlier file of that name.
            DownloadedInstallerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(_updateInfo.InstallerUrl));

            WebClient wc = new WebClient();
            wc.DownloadProgressChanged += Wc_DownloadProgressChanged;
            wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
            try
            {
                // Only failures to start, such as a bad URI, are caught here; network errors
                // arrive later in e.Error.
                wc.DownloadFileAsync(new Uri(_updateInfo.InstallerUrl), DownloadedInstallerPath);
            }
            catch (Exception ex)
            {
                wc.Dispose();
                ReturnMessage = "Failed to start download:\n" + ex.Message;
                ReturnReason = CancelReason.Error;
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Raised on the UI thread because the download was started from it, so the controls
            // can be updated directly.
            progressBar.Value = e.ProgressPercentage;
            lblStatus.Text = string.Format("Downloading installer... {0}%", e.ProgressPercentage);
        }

        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();

            if (e.Error != null)
            {
                ReturnMessage = "Download failed:\n" + e.Error.Message;
                ReturnReason = CancelReason.Error;
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            lblStatus.Text = "Verifying installer...";
            progressBar.Style = ProgressBarStyle.Marquee;

            // A file whose hash does not match the manifest is deleted before the dialog closes
            // with Error; a failed delete is ignored.
            if (!UpdateChecker.VerifySha256(DownloadedInstallerPath, _updateInfo.Sha256))
            {
                try { File.Delete(DownloadedInstallerPath); } catch (Exception) { }
                ReturnMessage = "Installer hash verification failed!";
                ReturnReason = CancelReason.Error;
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            lblStatus.Text = "Installer ready.";
            // Yes is the only result that makes PerformUpdateCheck launch the installer.
            this.DialogResult = DialogResult.Yes;
        }
    }
}
