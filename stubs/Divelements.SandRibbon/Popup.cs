// Stand-in for Divelements.SandRibbon's Popup:
// the drop-down a ribbon button opens; closes when the user clicks elsewhere or picks an item.
using System.Windows;
using System.Windows.Media;

namespace Divelements.SandRibbon
{
    public class Popup : System.Windows.Controls.Primitives.Popup
    {
        public Popup()
        {
            StaysOpen = false;
            AddHandler(Button.ActivateEvent, new RoutedEventHandler((s, e) =>
            {
                var button = e.OriginalSource as Button;
                if (button == null || button.Popup == null)
                {
                    IsOpen = false;
                }
            }));
        }
    }
}
