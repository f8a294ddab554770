/*
 * Copies the blog editor's registry settings and part folders out to a zip file and back. Backup
 * writes the registry key to Blogs.xml through SaveKey, copies each chosen part folder with
 * CopyFolder into a temp folder, then zips that folder. Restore unzips into a temp folder,
 * rebuilds the key with RestoreKey and replaces each part folder that the zip holds. PartNames,
 * PartFolders and Backup's chosen flags are matched by index, so their orders must stay the same.
 * The temp folder path is joined by plain concatenation, so it must end with a separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Microsoft.Win32;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// The backup and restore work itself. It touches no WPF type, so it runs on a worker thread.
    /// A backup file is a zip of the temp folder: the registry key in Blogs.xml and one folder
    /// for each other part, named as in PartNames.
    /// </summary>
    public static class WLBBackup
    {
        /// <summary>
        /// Opened under HKEY_CURRENT_USER, so only the current user's settings are saved and
        /// restored.
        /// </summary>
        private const string WriterKey = @"Software\Microsoft\Windows Live\Writer";
        private const string BlogsFile = "Blogs.xml";
        /// <summary>
        /// Each name is the part's folder inside the zip, and its index is also the part's place in
        /// PartFolders and in Backup's chosen flags.
        /// </summary>
        private static readonly string[] PartNames = { "blogtemplates", "LinkGlossary", "Drafts", "Recent Posts", "Plugins" };

        /// <summary>
        /// Built on each call from the current user's special folders; the order must match
        /// PartNames.
        /// </summary>
        private static string[] PartFolders()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Windows Live Writer\";
            string posts = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\My Weblog Posts\";
            return new string[] { appData + "blogtemplates", appData + "LinkGlossary", posts + "Drafts", posts + "Recent Posts",
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Windows Live\Writer\Plugins" };
        }

        public static void Backup(WLBSettings settings, string fileName, string tempFolder)
        {
            Directory.CreateDirectory(tempFolder);
            // The Settings flag covers the registry part; without it no Blogs.xml is written, and
            // a later Restore leaves the key alone.
            if (settings.Settings)
            {
                // Opened read-only; when the key is missing nothing is written, which has the same
                // effect as the flag being off.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(WriterKey))
                {
                    if (key != null)
                    {
                        // PreserveWhitespace keeps a value made only of spaces when the file is
                        // loaded again, and Save writes no indenting with it set, so RestoreKey's
                        // cast finds only elements among a key's children.
                        XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
                        doc.AppendChild(SaveKey(doc, key, "Writer"));
                        doc.Save(tempFolder + BlogsFile);
                    }
                }
            }

            // Example: with RecentPosts false, index 3 is skipped and the zip has no Recent Posts
            // folder; a part whose folder doesn't exist is skipped as well.
            bool[] chosen = { settings.IncludeBlogTemplates, settings.IncludeLinkGlossary, settings.Drafts, settings.RecentPosts, settings.Plugins };
            string[] folders = PartFolders();
            for (int i = 0; i < PartNames.Length; i++)
            {
                if (chosen[i] && Directory.Exists(folders[i]))
                {
                    CopyFolder(folders[i], tempFolder + PartNames[i]);
                }
            }

            // CreateFromDirectory throws when the target file already exists, so an older backup
            // under the same name is removed first.
            if (File.Exists(fileName)) File.Delete(fileName);
            // Entry names are relative to tempFolder, giving Blogs.xml at the root and entries
            // such as Drafts/sub/d.wpost.
            ZipFile.CreateFromDirectory(tempFolder, fileName);
        }

        /// <summary>
        /// Puts back each part that the backup holds, in place of what is there now; parts it
        /// doesn't hold are left alone.
        /// </summary>
        public static void Restore(string fileName, string tempFolder)
        {
            // ExtractToDirectory throws when a file it would write is already there, so the temp
            // folder must not still hold an earlier backup or extraction.
            ZipFile.ExtractToDirectory(fileName, tempFolder);
            if (File.Exists(tempFolder + BlogsFile))
            {
                // Loaded with the same flag as in Backup, so whitespace inside values is read back
                // as written.
                XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
                doc.Load(tempFolder + BlogsFile);
                // The key is deleted before it is rebuilt so values and subkeys added since the
                // backup don't survive; false keeps a missing key from throwing.
                Registry.CurrentUser.DeleteSubKeyTree(WriterKey, false);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WriterKey))
                {
                    RestoreKey(doc.DocumentElement, key);
                }
            }

            string[] folders = PartFolders();
            for (int i = 0; i < PartNames.Length; i++)
            {
                if (Directory.Exists(tempFolder + PartNames[i]))
                {
                    // Deleting first drops files added since the backup and keeps File.Copy in
                    // CopyFolder, which doesn't overwrite, from throwing on files already there.
                    if (Directory.Exists(folders[i])) Directory.Delete(folders[i], true);
                    CopyFolder(tempFolder + PartNames[i], folders[i]);
                }
            }
        }

        /// <summary>
        /// Copies the files, then recurses into each subfolder; a file already present in target
        /// makes File.Copy throw.
        /// </summary>
        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// A key becomes a key element holding a value element for each value, with its kind, and
        /// a key element for each subkey. Binary data is kept as base64, a multi-string as one
        /// string element for each string.
        /// </summary>
        private static XmlElement SaveKey(XmlDocument doc, RegistryKey key, string name)
        {
            XmlElement element = doc.CreateElement("key");
            element.SetAttribute("name", name);
            foreach (string valueName in key.GetValueNames())
            {
                RegistryValueKind kind = key.GetValueKind(valueName);
                // DoNotExpandEnvironmentNames keeps an expandable string's %VAR% text as stored
                // instead of the expanded path.
                object data = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                XmlElement value = (XmlElement)element.AppendChild(doc.CreateElement("value"));
                value.SetAttribute("name", valueName);
                value.SetAttribute("kind", kind.ToString());
                if (kind == RegistryValueKind.Binary)
                {
                    value.InnerText = Convert.ToBase64String((byte[])data);
                }
                else if (kind == RegistryValueKind.MultiString)
                {
                    foreach (string s in (string[])data)
                    {
                        value.AppendChild(doc.CreateElement("string")).InnerText = s;
                    }
                }
                else
                {
                    // DWord and QWord numbers are written as their decimal text, so a DWord of 7
                    // becomes a value element with kind DWord and text 7.
                    value.InnerText = data.ToString();
                }
            }
            foreach (string subkeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subkey = key.OpenSubKey(subkeyName))
                {
                    element.AppendChild(SaveKey(doc, subkey, subkeyName));
                }
            }
            return element;
        }

        /// <summary>
        /// Mirrors SaveKey: a key element becomes a subkey, created or opened and filled
        /// recursively; any other child is a value.
        /// </summary>
        private static void RestoreKey(XmlElement element, RegistryKey key)
        {
            foreach (XmlElement child in element.ChildNodes)
            {
                string name = child.GetAttribute("name");
                if (child.Name == "key")
                {
                    using (RegistryKey subkey = key.CreateSubKey(name))
                    {
                        RestoreKey(child, subkey);
                    }
                    continue;
                }

                // Reverses the kind.ToString() written by SaveKey, for example "MultiString".
                RegistryValueKind kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), child.GetAttribute("kind"));
                // SetValue turns the text of a DWORD or QWORD back into its number.
                object data = child.InnerText;
                if (kind == RegistryValueKind.Binary) data = Convert.FromBase64String(child.InnerText);
                else if (kind == RegistryValueKind.MultiString)
                {
                    List<string> strings = new List<string>();
                    foreach (XmlElement s in child.ChildNodes)
                    {
                        strings.Add(s.InnerText);
                    }
                    // Example: string elements "a" and " b " give the array { "a", " b " }, spaces
                    // kept.
                    data = strings.ToArray();
                }
                key.SetValue(name, data, kind);
            }
        }
    }
}
