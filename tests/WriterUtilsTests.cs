/*
 * Pins down WriterUtils: ReplaceText sets only a matching writable property, ConfiguredBlogs makes
 * one Blog for each subkey of Weblogs, and ParseString with ParseStringArray round-trips keyword
 * lists.
 */
using Microsoft.Win32;
using MelriVo;
using WindowsLive.Writer.Api;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Classes in the Registry collection run one after another and never alongside other tests,
    /// because they all rewrite the editor's key.
    /// </summary>
    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection
    {
    }

    public class Post : IPostInfo
    {
        public string Title { get; set; }
        public string Keywords { get; set; }
        /// <summary>
        /// Get-only, so ReplaceText has nothing to set and must return false.
        /// </summary>
        public string Contents { get; } = "body";
    }

    [Collection("Registry")]
    public class WriterUtilsTests
    {
        [Fact]
        public void ReplaceTextSetsOnlyAWritableMatchingProperty()
        {
            Post post = new Post() { Title = "old" };
            Assert.True(WriterUtils.ReplaceText(post, "new", PostItems.Title));
            Assert.Equal("new", post.Title);

            Assert.False(WriterUtils.ReplaceText(post, "new", PostItems.Contents));
            Assert.Equal("body", post.Contents);
        }

        [Fact]
        public void ConfiguredBlogsReadsEachBlogSubkey()
        {
            // With the key gone there are no blogs to read.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows Live\Writer", false);
            Assert.Empty(WriterUtils.ConfiguredBlogs());
            foreach (string id in new string[] { "one", "two" })
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows Live\Writer\Weblogs\" + id))
                {
                    key.SetValue("BlogName", "Name " + id);
                    key.SetValue("BlogId", "Id " + id);
                    key.SetValue("HomepageUrl", "http://" + id + ".example/");
                    key.SetValue("ServiceName", "Service " + id);
                }
            }

            Blog[] blogs = WriterUtils.ConfiguredBlogs();

            Assert.Equal(2, blogs.Length);
            // ID comes from the subkey name; the other fields come from the BlogName, BlogId,
            // HomepageUrl and ServiceName values.
            Blog two = System.Array.Find(blogs, b => b.ID == "two");
            Assert.Equal("Name two", two.Name);
            Assert.Equal("Id two", two.BlogID);
            Assert.Equal("http://two.example/", two.HomePage);
            Assert.Equal("Service two", two.ServiceName);
        }

        [Fact]
        public void KeywordListsGoOutAndBackWithoutEmptyPieces()
        {
            // Empty pieces from doubled and trailing commas are dropped while a space inside a
            // piece stays; joining puts a comma after each piece, and splitting that again gives
            // the same array.
            string[] pieces = WriterUtils.ParseString("a,,b c,");
            Assert.Equal(new string[] { "a", "b c" }, pieces);
            Assert.Equal("a,b c,", WriterUtils.ParseStringArray(pieces));
            Assert.Equal(pieces, WriterUtils.ParseString(WriterUtils.ParseStringArray(pieces)));
        }
    }
}
