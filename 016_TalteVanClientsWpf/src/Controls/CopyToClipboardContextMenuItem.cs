using TalteVan.Localization;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Controls
{
    /// <summary>
    /// Context menu item that copies an element to the clipboard.
    /// </summary>
    public class CopyToClipboardContextMenuItem : MenuItem
    {
        /// <summary>
        /// Gets a context menu item that copies the given element to the clipboard.
        /// </summary>
        /// <returns>Menu item.</returns>
        public static MenuItem GetCopyToClipboardContextMenuItem(FrameworkElement frameworkElement)
        {
            //create the result control
            var result = new MenuItem { Header = Lang.Common_CopyToClipboard };

            //hookup event
            result.Click += (sender, args) => WpfUtilities.CopyFrameworkElementToClipboard(frameworkElement);

            // The element is captured when the item is created, so a click copies that element
            // whatever the menu's DataContext is.
            return result;
        }
    }
}
