/*
 * Exercises the backup program against the real registry and user folders: a full backup and
 * restore round trip, saving and reading back defaults, and the update check against a local file.
 * The class shares the Registry collection with the WriterUtils tests, since both rewrite the same
 * key and must not run at the same time.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LiveWriterBackupWPF;
using LiveWriterBackupWPF.Properties;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class BackupProgramTests
    {
        private const string BlogKey = @"Software\Microsoft\Windows Live\Writer\Weblogs\blog";
        private static readonly string Templates = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Windows Live Writer\blogtemplates";
        private static readonly string Drafts = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\My Weblog Posts\Drafts";
        private static readonly string Recent = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\My Weblog Posts\Recent Posts";

        /// <summary>
        /// Recreates the folder with one file inside a sub folder, so the copy's recursion is
        /// exercised; the old folder is removed first so no leftovers reach the backup.
        /// </summary>
        private static void Reset(string folder, string file, string text)
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder + @"\sub");
            File.WriteAllText(folder + @"\sub\" + file, text);
        }

        [Fact]
        public void RestoreBringsBackWhatTheBackupHolds()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows Live\Writer", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BlogKey))
            {
                key.SetValue("BlogName", "Mine");
                // A DWord and a multi-string with padded items check that kinds and inner spaces
                // survive the XML.
                key.SetValue("Posts", 7, RegistryValueKind.DWord);
                key.SetValue("Tags", new string[] { "a", " b " }, RegistryValueKind.MultiString);
            }
            Reset(Templates, "t.htm", "template");
            Reset(Drafts, "d.wpost", "draft");
            Reset(Recent, "r.wpost", "recent");
            string temp = Path.GetTempPath() + @"WLBTest\";
            string file = Path.GetTempPath() + "test.wlbackup";

            // RecentPosts off checks a part left out; Plugins off keeps the Program Files folder
            // out of the backup.
            WLBSettings settings = new WLBSettings() { RecentPosts = false, Plugins = false };
            // Starts from an empty temp folder so only this run's files are zipped.
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
            WLBBackup.Backup(settings, file, temp);

            using (ZipArchive zip = ZipFile.OpenRead(file))
            {
                // Separators are unified since entry names may use either slash.
                string[] names = zip.Entries.Select(entry => entry.FullName.Replace('\\', '/')).ToArray();
                Assert.Contains("Blogs.xml", names);
                Assert.Contains("blogtemplates/sub/t.htm", names);
                Assert.Contains("Drafts/sub/d.wpost", names);
                Assert.DoesNotContain(names, name => name.StartsWith("Recent Posts"));
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BlogKey))
            {
                key.SetValue("BlogName", "Changed");
                // Posts becomes a string value here, so the assert after Restore shows that the
                // DWord kind comes back, not just the text.
                key.SetValue("Posts", "7");
                // A value the backup lacks, which Restore must remove.
                key.SetValue("Added", "x");
            }
            File.WriteAllText(Templates + @"\sub\t.htm", "changed");
            // A file the backup lacks must be gone after Restore, since the Drafts folder is
            // replaced whole.
            File.WriteAllText(Drafts + @"\new.wpost", "new");
            // Recent Posts isn't in the backup, so this content must be left as it is.
            Reset(Recent, "r.wpost", "kept");

            // Backup left its files in temp, and ExtractToDirectory would throw on them.
            Directory.Delete(temp, true);
            WLBBackup.Restore(file, temp);

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BlogKey))
            {
                Assert.Equal("Mine", key.GetValue("BlogName"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Posts"));
                Assert.Equal(7, key.GetValue("Posts"));
                Assert.Equal(new string[] { "a", " b " }, key.GetValue("Tags"));
                Assert.Null(key.GetValue("Added"));
            }
            Assert.Equal("template", File.ReadAllText(Templates + @"\sub\t.htm"));
            Assert.False(File.Exists(Drafts + @"\new.wpost"));
            Assert.Equal("kept", File.ReadAllText(Recent + @"\sub\r.wpost"));
        }

        [Fact]
        public void DefaultsAreSavedAndReadBack()
        {
            // No data folder means no settings file, so GrabSettings keeps the constructor's
            // all-true defaults.
            if (Directory.Exists(WLMisc.DataFolder)) Directory.Delete(WLMisc.DataFolder, true);
            WLBSettings settings = new WLBSettings();
            settings.GrabSettings();
            Assert.True(settings.Settings && settings.Drafts && settings.Plugins && settings.AutoUpdate);

            // Save writes all seven properties; the unchanged ones must read back true.
            new WLBSettings() { Drafts = false, AutoUpdate = false }.Save();
            settings = new WLBSettings();
            settings.GrabSettings();
            Assert.False(settings.Drafts);
            Assert.False(settings.AutoUpdate);
            Assert.True(settings.RecentPosts);
        }

        [Fact]
        public void UpdateCheckFindsOnlyANewerVersion()
        {
            string updateFile = Path.GetTempPath() + "update.xml";
            string url;
            // XmlDocument.Load takes a local path as well as a URL, so the check reads a file
            // written here.
            Settings.Default["UpdateUrl"] = updateFile;

            File.WriteAllText(updateFile, "<update><version>99.0</version><url>http://setup.example/</url></update>");
            Assert.True(Updates.CheckForUpdates(out url));
            Assert.Equal("http://setup.example/", url);

            // An equal version isn't newer, so no update is found.
            File.WriteAllText(updateFile, "<update><version>" + AssemblyInfo.AssemblyVersion + "</version><url>x</url></update>");
            Assert.False(Updates.CheckForUpdates(out url));

            // A missing file makes Load throw; the exception's message names the file, which the
            // last assert finds in the log.
            File.Delete(updateFile);
            Assert.False(Updates.CheckForUpdates(out url));
            Assert.Contains(updateFile, File.ReadAllText(WLBDebug.LogFile));
        }
    }
}
