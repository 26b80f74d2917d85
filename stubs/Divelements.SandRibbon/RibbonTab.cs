// Stand-in for Divelements.SandRibbon's RibbonTab (the SandRibbon control library is not served):
// one tab of the ribbon, holding its groups as items.
using System.Windows.Controls;

namespace Divelements.SandRibbon
{
    public class RibbonTab : ItemsControl
    {
    }
}
