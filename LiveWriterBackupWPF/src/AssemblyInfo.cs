using System;
using System.Reflection;

namespace LiveWriterBackupWPF
{
    /// <summary>
    /// The program's title and version, read from its own assembly's attributes.
    /// </summary>
    public static class AssemblyInfo
    {
        public static string AssemblyTitle
        {
            get
            {
                AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(typeof(AssemblyInfo).Assembly, typeof(AssemblyTitleAttribute));
                return title.Title;
            }
        }

        public static string AssemblyVersion
        {
            get { return typeof(AssemblyInfo).Assembly.GetName().Version.ToString(); }
        }
    }
}
