// Stand-in for the plug-in API assembly that the blog editor Writer ships with its host program.
// It holds only what WriterUtils uses: the post type, whose properties WriterUtils reads and
// writes by reflection, so the interface has no members here.
namespace WindowsLive.Writer.Api
{
    public interface IPostInfo
    {
    }
}
