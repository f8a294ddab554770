using System;
using System.IO;

namespace LiveWriterBackupWPF
{
    public static class WLBDebug
    {
        public static readonly string LogFile = WLMisc.DataFolder + "log.txt";

        /// <summary>
        /// Appends a timestamped line to the log file, creating its folder when it is missing.
        /// </summary>
        public static void WriteToFile(string text)
        {
            Directory.CreateDirectory(WLMisc.DataFolder);
            File.AppendAllText(LogFile, string.Format("{0:u} {1}{2}", DateTime.Now, text, Environment.NewLine));
        }
    }
}
