using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// Which parts a backup holds, and whether updates are checked at start; every part is
    /// chosen until defaults are saved.
    /// </summary>
    public class WLBSettings
    {
        private static readonly string SettingsFile = WLMisc.DataFolder + "settings.txt";

        public WLBSettings()
        {
            Settings = true;
            IncludeBlogTemplates = true;
            IncludeLinkGlossary = true;
            Drafts = true;
            RecentPosts = true;
            Plugins = true;
            AutoUpdate = true;
        }

        public bool Settings { get; set; }
        public bool IncludeBlogTemplates { get; set; }
        public bool IncludeLinkGlossary { get; set; }
        public bool Drafts { get; set; }
        public bool RecentPosts { get; set; }
        public bool Plugins { get; set; }
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// Writes each property as a "Name=value" line.
        /// </summary>
        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                lines.Add(prop.Name + "=" + prop.GetValue(this, null));
            }
            Directory.CreateDirectory(WLMisc.DataFolder);
            File.WriteAllLines(SettingsFile, lines.ToArray());
        }

        /// <summary>
        /// Reads the saved defaults into this instance; with nothing saved yet it keeps its own.
        /// </summary>
        public void GrabSettings()
        {
            if (!File.Exists(SettingsFile)) return;
            foreach (string line in File.ReadAllLines(SettingsFile))
            {
                string[] pair = line.Split('=');
                GetType().GetProperty(pair[0]).SetValue(this, bool.Parse(pair[1]), null);
            }
        }
    }
}
