/*
 * Main window that lets the user pick which parts to back up or restore. It hands the chosen
 * settings and file to the canBackup panel, which it reveals by dimming and disabling canMain and
 * starting the BackupUp storyboard. Checkbox state comes from WLBSettings loaded in the
 * constructor and is read back by GetSettings for a backup or for saving as default. A temp
 * subfolder is created on load and deleted before each backup or restore and again on closing,
 * with delete failures only logged. An update check runs on a BackgroundWorker whose two-item
 * result drives a download prompt, and a file name passed through application properties starts a
 * restore right after load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Application = System.Windows.Application;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// Interaction logic for frmMain.xaml
    /// </summary>
    public partial class frmMain : Window
    {
        /// <summary>
        /// These flags track which of the three hover panels is in its mouse-over state. Each enter
        /// handler starts an out storyboard only for a panel that is over, and an over storyboard
        /// only once.
        /// </summary>
        private bool _settingsPlayed = false;
        private bool _postsPlayed = false;
        private bool _pluginsPlayed = false;
        /// <summary>
        /// True only while Loaded restores a file passed at startup. During that time
        /// btnRestore_Click skips the open dialog and closes the window if the user declines.
        /// </summary>
        private bool _autoLoadedFile = false;
        /// <summary>
        /// Path of the backup file last chosen or passed in; it is reset to empty when a passed
        /// path does not exist.
        /// </summary>
        private string _fileName = "";
        private BackgroundWorker _checkUpdates;
        /// <summary>
        /// Subfolder under the user's temp path, ending in a backslash; every delete below removes
        /// it with all its contents.
        /// </summary>
        string _tempFolder = string.Format("{0}SJL\\", System.IO.Path.GetTempPath());

        internal string TempFolder
        {
            get { return _tempFolder; }
        }

        private WLBSettings defaultsettings = null;

        public frmMain()
        {
            InitializeComponent();
            // Saved defaults fill the checkboxes before the window shows, and Loaded reads the
            // same object for AutoUpdate.
            defaultsettings = new WLBSettings();
            defaultsettings.GrabSettings();
            SetSettings(defaultsettings);
            this.Loaded += new RoutedEventHandler(frmMain_Loaded);
            this.Title = string.Format("{0} ({1})", AssemblyInfo.AssemblyTitle, AssemblyInfo.AssemblyVersion);

            canBackup.MainForm = this;
            canAbout.MainForm = this;

            // Restoring needs administrator rights, so the button is disabled with a hint; an
            // auto-loaded restore checks again and returns quietly.
            if (!WLMisc.IsAnAdministrator())
            {
                btnRestore.Content = "Restore (Please restart program as Administrator)";
                btnRestore.IsEnabled = false;
            }
            // The worker is only built here; it runs when the update link is clicked or when the
            // automatic check fires in Loaded.
            _checkUpdates = GetUpdatesWorker();
        }

        /// <summary>
        /// Neither progress nor cancellation is wired, so the only outputs reaching the completed
        /// handler are e.Result and e.Error.
        /// </summary>
        private BackgroundWorker GetUpdatesWorker()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = false;
            worker.DoWork += new DoWorkEventHandler(_checkUpdates_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_checkUpdates_RunWorkerCompleted);
            return worker;
        }

        void _checkUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If DoWork threw, e.Result cannot be read, so the error is logged and no result used.
            if (e.Error != null) WLBDebug.WriteToFile(e.Error.ToString());
            object[] result = e.Error == null ? e.Result as object[] : null;

            // result[0] is the flag set in DoWork and result[1] the URL; a false flag or a missing
            // result shows no prompt.
            if (result != null && (bool)result[0])
            {
                string url = result[1].ToString();
                DialogResult res = System.Windows.Forms.MessageBox.Show("There is a newer version available, would you like to download the installer?",
                    "Newer Version Available",
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question);
                if (res == System.Windows.Forms.DialogResult.Yes)
                {
                    Process.Start(url);
                }
            }
            // Clears the "Checking for updates..." text set when the check started, whatever the
            // outcome.
            txtbStatus.Text = string.Empty;
        }

        void _checkUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            string getURL = string.Empty;
            // Both branches set a two-item array, a bool then a string, which the completed
            // handler reads by position.
            if (Updates.CheckForUpdates(out getURL))
            {
                e.Result = new object[] { true, getURL };
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("There was no newer version to download this time.",
                    "No New Version Available",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                e.Result = new object[] {false, "" };
            }
        }

        /// <summary>
        /// A pending restart closes the window at once and skips the steps below.
        /// </summary>
        private void frmMain_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Properties["Restart"] != null)
            {
                bool restart = Convert.ToBoolean(Application.Current.Properties["Restart"]);
                if (restart)
                {
                    Close();
                    return;
                }
            }
            // A passed path is restored at once only if the file exists; otherwise the path is
            // dropped and the window opens normally.
            if (Application.Current.Properties["FileName"] != null && Application.Current.Properties["FileName"].ToString().Length > 0)
            {
                _fileName = (string)Application.Current.Properties["FileName"];
                if (File.Exists(_fileName))
                {
                    _autoLoadedFile = true;
                    // Sender is the window and the event args are null; btnRestore_Click does not
                    // read either.
                    btnRestore_Click(this, null);
                }
                else
                {
                    _fileName = "";
                }
            }
            // Automatic update checks are skipped when a passed file is restored at startup, so the
            // restore prompt is not joined by an update prompt.
            if (defaultsettings.AutoUpdate && !_autoLoadedFile)
            {
                linklabelCheckForUpdates_Click(this, null);
            }
            // Later clicks on Restore open the dialog again.
            _autoLoadedFile = false;
            // The folder is created only here in this class; later backups, restores and closing
            // delete it.
            if(!Directory.Exists(_tempFolder))
            {
                Directory.CreateDirectory(_tempFolder);
            }
        }

        /// <summary>
        /// Entering Settings returns Posts and Plugins to their out state if they are over, then
        /// plays Settings over unless it already is. The Posts and Plugins handlers follow the same
        /// pattern for their own panel.
        /// </summary>
        private void txblSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard sbSettings = (Storyboard)Resources["SettingsMouseOver"];
            Storyboard sbPosts = (Storyboard)Resources["PostsMouseOut"];
            Storyboard sbPlugins = (Storyboard)Resources["PluginsMouseOut"];
            if (_postsPlayed)
            {
                sbPosts.Begin();
                _postsPlayed = false;
            }
            if (_pluginsPlayed)
            {
                sbPlugins.Begin();
                _pluginsPlayed = false;
            }
            if (!_settingsPlayed)
            {
                sbSettings.Begin();
                _settingsPlayed = true;
            }
        }

        private void txblPosts_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard sbSettings = (Storyboard)Resources["SettingsMouseOut"];
            Storyboard sbPosts = (Storyboard)Resources["PostsMouseOver"];
            Storyboard sbPlugins = (Storyboard)Resources["PluginsMouseOut"];
            if (!_postsPlayed)
            {
                sbPosts.Begin();
                _postsPlayed = true;
            }
            if (_pluginsPlayed)
            {
                sbPlugins.Begin();
                _pluginsPlayed = false;
            }
            if (_settingsPlayed)
            {
                sbSettings.Begin();
                _settingsPlayed = false;
            }
        }

        private void txblPlugins_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard sbSettings = (Storyboard)Resources["SettingsMouseOut"];
            Storyboard sbPosts = (Storyboard)Resources["PostsMouseOut"];
            Storyboard sbPlugins = (Storyboard)Resources["PluginsMouseOver"];
            if (_postsPlayed)
            {
                sbPosts.Begin();
                _postsPlayed = false;
            }
            if (!_pluginsPlayed)
            {
                sbPlugins.Begin();
                _pluginsPlayed = true;
            }
            if (_settingsPlayed)
            {
                sbSettings.Begin();
                _settingsPlayed = false;
            }
        }

        /// <summary>
        /// The casts from bool? assume the checkboxes are never three-state; a null IsChecked would
        /// throw here.
        /// </summary>
        private WLBSettings GetSettings()
        {
            WLBSettings settings = new WLBSettings()
            {
                Drafts = (bool)chbxDrafts.IsChecked,
                IncludeBlogTemplates = (bool)chbxBlogTemplates.IsChecked,
                IncludeLinkGlossary = (bool)chbxLinkGlossary.IsChecked,
                Plugins = (bool)chbxAllPlugins.IsChecked,
                RecentPosts = (bool)chbxRecentPosts.IsChecked,
                Settings = (bool)chbxBlogs.IsChecked,
                AutoUpdate = (bool)chbxAutoUpdate.IsChecked,
            };

            return settings;
        }

        /// <summary>
        /// Mirror of GetSettings: each WLBSettings flag maps to one checkbox, so a new option needs
        /// a line in both methods.
        /// </summary>
        private void SetSettings(WLBSettings settings)
        {
            chbxDrafts.IsChecked = settings.Drafts;
            chbxBlogTemplates.IsChecked = settings.IncludeBlogTemplates;
            chbxLinkGlossary.IsChecked = settings.IncludeLinkGlossary;
            chbxAllPlugins.IsChecked = settings.Plugins;
            chbxRecentPosts.IsChecked = settings.RecentPosts;
            chbxBlogs.IsChecked = settings.Settings;
            chbxAutoUpdate.IsChecked = settings.AutoUpdate;
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = WLMisc.CreateSaveFile();
            // Settings are read before the dialog opens; a cancelled dialog returns before the
            // temp folder is touched.
            WLBSettings settings = GetSettings();

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            // Clears leftovers from an earlier run; a folder that cannot be deleted is logged and
            // left in place.
            if (Directory.Exists(_tempFolder))
            {
                try
                {
                    Directory.Delete(_tempFolder, true);
                }
                catch (Exception exc)
                {
                    WLBDebug.WriteToFile(exc.Message);
                    WLBDebug.WriteToFile(exc.ToString());
                }
            }
            _fileName = dialog.FileName;
            // Dimming canMain to 0.1 opacity and disabling it blocks further clicks while the
            // backup panel is shown.
            canMain.IsEnabled = false;
            canMain.Opacity = 0.1;

            Storyboard sbBackup = (Storyboard)Resources["BackupUp"];
            sbBackup.Begin();
            canBackup.StartBackup(settings, _fileName);
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // This runs before the open dialog, so the temp folder is cleared even when the user
            // then cancels.
            if (Directory.Exists(_tempFolder))
            {
                try
                {
                    Directory.Delete(_tempFolder, true);
                }
                catch (Exception exc)
                {
                    WLBDebug.WriteToFile(exc.Message);
                    WLBDebug.WriteToFile(exc.ToString());
                }
            }
            if (!_autoLoadedFile)
            {
                OpenFileDialog dialog = WLMisc.CreateDialog();

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                _fileName = dialog.FileName;
            }
            else
            {
                // The admin check is repeated here because an auto-loaded restore bypasses the
                // disabled button.
                if (!WLMisc.IsAnAdministrator()) return;
            }

            // A path that does not exist ends the click with no message.
            if (File.Exists(_fileName))
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("Restoring from this backup will remove any settings/posts/plugins currently on your system. \n Do you wish to continue?",
                    "Are you sure?",
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    canMain.IsEnabled = false;
                    canMain.Opacity = 0.1;

                    Storyboard sbBackup = (Storyboard)Resources["BackupUp"];
                    sbBackup.Begin();
                    canBackup.StartRestore(_fileName);
                }
                else
                {
                    // Declining a restore started from a passed file closes the program instead of
                    // leaving the window open.
                    if (_autoLoadedFile) Close();
                }
            }
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            Storyboard sbAbout = (Storyboard)Resources["ShowAbout"];
            sbAbout.Begin();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void linklabelSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            WLBSettings settings = GetSettings();
            // Persists all seven checkbox values through WLBSettings.Save; the in-memory
            // defaultsettings is not changed here.
            settings.Save();
            txtbStatus.Text = "Settings saved.";
        }

        private void linklabelCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while the worker is busy, so a second click during a check is
            // ignored.
            if(!_checkUpdates.IsBusy)
            {
                txtbStatus.Text = "Checking for updates...";
                _checkUpdates.RunWorkerAsync();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Removes the temp folder before the window closes; a failure is logged and does not
            // stop closing.
            if (Directory.Exists(_tempFolder))
            {
                try
                {
                    Directory.Delete(_tempFolder, true);
                }
                catch (Exception exc)
                {
                    WLBDebug.WriteToFile(exc.Message);
                    WLBDebug.WriteToFile(exc.ToString());
                }
            }
            base.OnClosing(e);
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the same donate page as the image on the about panel.
            Process.Start("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
        }

        private void chbxAutoUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Only the in-memory defaults change here; "Save as default" keeps the choice, since
            // GetSettings copies this checkbox too.
            defaultsettings.AutoUpdate = (bool)chbxAutoUpdate.IsChecked;
        }
    }
}
