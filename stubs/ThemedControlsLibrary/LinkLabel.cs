// Stand-in for the themed controls assembly that the backup program's views take LinkLabel from;
// no package registry serves it. A plain clickable control that shows its content and raises Click.
using System.Windows.Controls;

namespace ThemedControlsLibrary
{
    public class LinkLabel : Button
    {
    }
}
