/*
 * Small helpers shared by the program: the administrator check that App makes before a restore,
 * the per-user data folder that holds the log and saved defaults, the about text, and builders for
 * the save and open dialogs, which share one filter.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;

namespace LiveWriterBackupWPF
{
    public static class WLMisc
    {
        /// <summary>
        /// The folder of the log and the saved defaults, the one the About panel's "show log file"
        /// link opens.
        /// </summary>
        public static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Windows Live Writer Backup\";

        /// <summary>
        /// A description and a pattern split by '|', the form both dialogs take.
        /// </summary>
        private const string BackupFilter = "Writer backup files (*.wlbackup)|*.wlbackup";

        public static string AboutInfo
        {
            get { return string.Format("{0}\nVersion {1}", AssemblyInfo.AssemblyTitle, AssemblyInfo.AssemblyVersion); }
        }

        public static bool IsAnAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static SaveFileDialog CreateSaveFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = BackupFilter;
            // Added when the user types a name without an extension.
            dialog.DefaultExt = "wlbackup";
            dialog.Title = "Save backup as";
            return dialog;
        }

        public static OpenFileDialog CreateDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = BackupFilter;
            dialog.Title = "Restore from backup";
            return dialog;
        }
    }
}
