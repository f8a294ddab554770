using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A backup file passed as the first argument is restored by frmMain_Loaded; restoring
        /// needs an administrator, so without one the program starts again elevated with the same
        /// file and this copy closes itself through the Restart property.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args.Length > 0)
            {
                Properties["FileName"] = e.Args[0];
                if (!WLMisc.IsAnAdministrator())
                {
                    ProcessStartInfo info = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, "\"" + e.Args[0] + "\"");
                    info.UseShellExecute = true;
                    info.Verb = "runas";
                    try
                    {
                        Process.Start(info);
                        Properties["Restart"] = true;
                    }
                    catch (Exception exc)
                    {
                        WLBDebug.WriteToFile(exc.Message);
                        WLBDebug.WriteToFile(exc.ToString());
                    }
                }
            }
            base.OnStartup(e);
        }
    }
}
