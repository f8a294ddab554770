/*
 * Sets a post field chosen by a PostItems value through reflection, builds Blog records from the
 * current user's registry, and converts between comma-separated strings and arrays. ParseString
 * and ParseStringArray work as a pair: the trailing comma that ParseStringArray writes is dropped
 * again by ParseString.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

using WindowsLive.Writer.Api;
using System.Reflection;

namespace MelriVo
{
    public static class WriterUtils
    {
        /// <summary>
        /// Finds the public instance property whose name equals the enum member's name and that is
        /// writable, sets it to value, and returns true at the first match, or false if no property
        /// matches.
        /// </summary>
        public static bool ReplaceText(IPostInfo postInfo, string value, PostItems item)
        {
            PropertyInfo[] props = postInfo.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo prop in props)
            {
                if (prop.Name == item.ToString() && prop.CanWrite)
                {
                    prop.SetValue(postInfo, value, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns one Blog per subkey of the Weblogs key, using the subkey name as the ID; if the
        /// key is absent, the result is an empty array.
        /// </summary>
        public static Blog[] ConfiguredBlogs()
        {
            List<Blog> configBlogs = new List<Blog>();
            RegistryKey blogsKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows Live\\Writer\\Weblogs", false);
            if (blogsKey == null) return configBlogs.ToArray();
            foreach (string subkeyName in blogsKey.GetSubKeyNames())
            {
                RegistryKey individualBlog = blogsKey.OpenSubKey(subkeyName, false);
                string blogName = individualBlog.GetValue("BlogName").ToString();
                string blogID = individualBlog.GetValue("BlogId").ToString();
                string homepageUrl = individualBlog.GetValue("HomepageUrl").ToString();
                string serviceName = individualBlog.GetValue("ServiceName").ToString();
                individualBlog.Close();
                Blog newBlog = new Blog(subkeyName, blogName, blogID, homepageUrl, serviceName);
                configBlogs.Add(newBlog);
            }
            blogsKey.Close();

            return configBlogs.ToArray();
        }

        /// <summary>
        /// Empty entries are removed, so "a,,b," gives ["a", "b"].
        /// </summary>
        public static string[] ParseString(string source)
        {
            string[] delimiter = { "," };
            return source.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string ParseStringArray(string[] source)
        {
            // Each element gets a trailing comma: ["a", "b"] gives "a,b," and an empty array gives
            // an empty string.
            string output = string.Empty;
            foreach (string s in source)
            {
                output += s + ",";
            }

            return output;
        }
    }

    /// <summary>
    /// Read-only record of one configured blog, filled only through the internal constructor.
    /// </summary>
    public class Blog
    {
        private string _id;
        private string _name;
        private string _blogid;
        private string _homepage;
        private string _servicename;

        internal Blog(string id, string name, string blogid, string homepage, string servicename)
        {
            _blogid = blogid;
            _homepage = homepage;
            _id = id;
            _name = name;
            _servicename = servicename;
        }

        public string ID
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string BlogID
        {
            get { return _blogid; }
        }

        public string HomePage
        {
            get { return _homepage; }
        }

        public string ServiceName
        {
            get { return _servicename; }
        }
    }

    /// <summary>
    /// ReplaceText compares these member names to the post object's property names, so renaming a
    /// member changes which property it sets.
    /// </summary>
    public enum PostItems
    {
        Title,
        Contents,
        Keywords
    }
}
