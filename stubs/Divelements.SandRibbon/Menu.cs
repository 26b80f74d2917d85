// Stand-in for Divelements.SandRibbon's Menu:
// a vertical list of ribbon buttons inside a Popup.
using System.Windows.Controls;
using System.Windows;

namespace Divelements.SandRibbon
{
    public class Menu : ItemsControl
    {
        public Menu()
        {
            Background = SystemColors.MenuBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new System.Windows.Thickness(1);
        }
    }
}
