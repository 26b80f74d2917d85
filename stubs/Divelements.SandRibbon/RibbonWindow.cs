// Stand-in for Divelements.SandRibbon's RibbonWindow (the SandRibbon control library is not served):
// the main window that hosts a Ribbon; a plain WPF window.
using System.Windows;

namespace Divelements.SandRibbon
{
    public class RibbonWindow : Window
    {
    }
}
