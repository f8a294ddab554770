using System;
using System.Xml;
using LiveWriterBackupWPF.Properties;

namespace LiveWriterBackupWPF
{
    public static class Updates
    {
        /// <summary>
        /// Reads the update file at the UpdateUrl setting, &lt;update&gt;&lt;version/&gt;&lt;url/&gt;&lt;/update&gt;,
        /// and gives its installer's url when its version is newer than this one. A file that
        /// can't be reached or read is logged and counts as no newer version.
        /// </summary>
        public static bool CheckForUpdates(out string url)
        {
            url = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Settings.Default.UpdateUrl);
                Version newest = new Version(doc.SelectSingleNode("/update/version").InnerText);
                if (newest > new Version(AssemblyInfo.AssemblyVersion))
                {
                    url = doc.SelectSingleNode("/update/url").InnerText;
                    return true;
                }
            }
            catch (Exception exc)
            {
                WLBDebug.WriteToFile(exc.Message);
                WLBDebug.WriteToFile(exc.ToString());
            }
            return false;
        }
    }
}
