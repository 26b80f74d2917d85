// Stand-in for Divelements.SandRibbon's RibbonGroup (the SandRibbon control library is not served):
// a captioned group of ribbon items.
using System.Windows.Controls;

namespace Divelements.SandRibbon
{
    public class RibbonGroup : HeaderedItemsControl
    {
    }
}
