/*
 * Example host: prints each blog configured for the editor, then sets a post's title and keywords
 * through WriterUtils and prints the post.
 */
using System;
using MelriVo;
using WindowsLive.Writer.Api;

namespace MelriVo.Example
{
    /// <summary>
    /// The host's part: a post object with the settable properties that PostItems names.
    /// </summary>
    public class Post : IPostInfo
    {
        public string Title { get; set; }
        public string Contents { get; set; }
        public string Keywords { get; set; }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // Both the title and the keyword list are required.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: mono MelriVo.Example.exe \"new title\" \"keyword,keyword\"");
                return;
            }

            foreach (Blog blog in WriterUtils.ConfiguredBlogs())
            {
                Console.WriteLine("Blog {0}: {1} ({2})", blog.Name, blog.HomePage, blog.ServiceName);
            }

            Post post = new Post() { Title = "Untitled", Contents = "Hello.", Keywords = "" };
            WriterUtils.ReplaceText(post, args[0], PostItems.Title);
            // ParseString splits the keywords at commas and drops empty pieces, and
            // ParseStringArray joins them with a comma after each, so "a,,b" becomes "a,b,".
            WriterUtils.ReplaceText(post, WriterUtils.ParseStringArray(WriterUtils.ParseString(args[1])), PostItems.Keywords);
            Console.WriteLine("Post: {0} [{1}] {2}", post.Title, post.Keywords, post.Contents);
        }
    }
}
