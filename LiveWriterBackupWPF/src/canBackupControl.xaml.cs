/*
 * Runs a backup or restore off the UI thread and reports the result on the main window. MainForm
 * must be set before StartBackup or StartRestore, since both read its TempFolder and the
 * completion handler works on its controls. The temp folder is read on the calling thread and
 * captured in the delegate, so the worker touches only WLBBackup.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// Interaction logic for canBackupControl.xaml, the panel shown while a backup or restore runs.
    /// </summary>
    public partial class canBackupControl : UserControl
    {
        private frmMain _mainForm = null;

        public canBackupControl()
        {
            this.InitializeComponent();
        }

        internal frmMain MainForm
        {
            get { return _mainForm; }
            set { _mainForm = value; }
        }

        internal void StartBackup(WLBSettings settings, string fileName)
        {
            string tempFolder = MainForm.TempFolder;
            RunWork("Backing up...", "Backup finished.", delegate { WLBBackup.Backup(settings, fileName, tempFolder); });
        }

        internal void StartRestore(string fileName)
        {
            string tempFolder = MainForm.TempFolder;
            RunWork("Restoring...", "Restore finished.", delegate { WLBBackup.Restore(fileName, tempFolder); });
        }

        /// <summary>
        /// Runs the work on a BackgroundWorker; when it ends the main canvas is given back, this
        /// panel hidden and the outcome put in the status bar.
        /// </summary>
        private void RunWork(string workingText, string doneText, Action work)
        {
            txtbWorking.Text = workingText;
            BackgroundWorker worker = new BackgroundWorker();
            // An exception thrown here doesn't escape; BackgroundWorker hands it to
            // RunWorkerCompleted as e.Error.
            worker.DoWork += delegate { work(); };
            // Started from the UI thread, this handler runs back on that thread, so it may set
            // MainForm's controls.
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                MainForm.canMain.IsEnabled = true;
                MainForm.canMain.Opacity = 1;
                Storyboard sbBackupDown = (Storyboard)MainForm.Resources["BackupDown"];
                sbBackupDown.Begin();
                if (e.Error != null)
                {
                    WLBDebug.WriteToFile(e.Error.Message);
                    WLBDebug.WriteToFile(e.Error.ToString());
                    System.Windows.Forms.MessageBox.Show(e.Error.Message, "Error",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                    // The error is logged, shown in a box and then kept in the status bar.
                    MainForm.txtbStatus.Text = "Failed: " + e.Error.Message;
                }
                else
                {
                    MainForm.txtbStatus.Text = doneText;
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
