// Stand-in for Divelements.SandRibbon's RibbonTab:
// one tab of the ribbon, holding its groups as items.
using System.Windows.Controls;

namespace Divelements.SandRibbon
{
    public class RibbonTab : ItemsControl
    {
    }
}
