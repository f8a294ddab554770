/*
 * Backs the about panel: it fills the version text from WLMisc.AboutInfo when built, opens web
 * pages in the default browser from its links and image, and opens the data folder. It hides
 * itself by starting a storyboard owned by the main window, so MainForm must be assigned before
 * the close button is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;

namespace LiveWriterBackupWPF
{
	/// <summary>
	/// Interaction logic for canAboutControl.xaml
	/// </summary>

	public partial class canAboutControl : UserControl
	{
        /// <summary>
        /// Assigned by frmMain in its constructor; it stays null until then.
        /// </summary>
        private frmMain _mainForm = null;

		public canAboutControl()
		{
			this.InitializeComponent();
            txtbVersionDetails.Text = WLMisc.AboutInfo;
		}

        internal frmMain MainForm
        {
            get { return _mainForm; }
            set { _mainForm = value; }
        }

        private void btnCloseAbout_Click(object sender, RoutedEventArgs e)
        {
            // HideAbout is looked up in the window's resources, not this control's, so a null
            // MainForm throws here.
            Storyboard sbHideAbout = (Storyboard)MainForm.Resources["HideAbout"];
            sbHideAbout.Begin();
        }

        private void imgDonate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
        }

        private void linklabelBlogLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://blog.example/");
        }

        private void linklabelGiveFeedback_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://www.codeplex.com/WLWBackup/WorkItem/List.aspx");
        }

        private void linklabelSupport_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://www.codeplex.com/WLWBackup/Thread/List.aspx");
        }

        private void linklabelShowLogFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder in the shell, creating it first when nothing was logged or saved yet.
            Directory.CreateDirectory(WLMisc.DataFolder);
            Process.Start(WLMisc.DataFolder);
        }
    }
}
