// Stand-in for Divelements.SandRibbon's RibbonGroup:
// a captioned group of ribbon items.
using System.Windows.Controls;

namespace Divelements.SandRibbon
{
    public class RibbonGroup : HeaderedItemsControl
    {
    }
}
