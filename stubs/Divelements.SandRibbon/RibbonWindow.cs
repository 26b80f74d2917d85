// Stand-in for Divelements.SandRibbon's RibbonWindow:
// the main window that hosts a Ribbon; a plain WPF window.
using System.Windows;

namespace Divelements.SandRibbon
{
    public class RibbonWindow : Window
    {
    }
}
