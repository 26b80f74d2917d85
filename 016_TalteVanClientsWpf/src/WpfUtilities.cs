/*
 * Collects static helpers used by the WPF screens. They show error and information message boxes
 * through MessageBoxEx, walk the logical and visual trees to close a popup or find a child, and
 * limit the text of editable combo boxes. They also copy an element's picture to the clipboard and
 * shrink site photos to JPEG. The helpers keep no state of their own; only the photo limit comes
 * from the app logic constants.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Helpers shared by the WPF screens.
    /// </summary>
    public static class WpfUtilities
    {
                private const int MaxSitePhotoSize = TalteVan.AppLogic.AppLogicConstants.SiteImageMaxWidthHeight;

        public static async Task ShowErrorMessageBox(this Window owner, string message)
        {
            await MessageBoxEx.ShowAsync(owner, message, Lang.Common_Error, icon: MessageBoxIcon.Error);
        }

        public static async Task ShowErrorMessageBox(this Window owner, Exception exception)
        {
            // Only the exception's message is shown, not its type or stack trace.
            await ShowErrorMessageBox(owner, exception.Message);
        }

        public static async Task ShowNotImplementedMessageBox(Window owner)
        {
            await MessageBoxEx.ShowAsync(owner, Lang.Common_NotImplemented, Lang.Common_Information, icon: MessageBoxIcon.Information);
        }

        /// <summary>
        /// Closes the drop-down panel (popup) that holds the clicked element, so the panel does not
        /// stay open over the dialog the click opens.
        /// </summary>
        public static void ClosePopupToolBarPanel(object sender)
        {
            // Each step takes the logical parent and falls back to the visual parent where there
            // is none. The nearest popup found is closed and the walk stops; with no popup,
            // nothing happens.
            for (var element = sender as DependencyObject; element != null; element = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element))
            {
                if (element is Popup popup)
                {
                    popup.IsOpen = false;
                    return;
                }
            }
        }

        /// <summary>Limits what can be typed into an editable combo box.</summary>
        public static void SetMaxTextLength(ComboBox comboBox, int maxLength)
        {
            // The editable text box exists only once the template has been applied. Before that,
            // or with a null combo box, nothing is changed.
            if (comboBox?.Template?.FindName("PART_EditableTextBox", comboBox) is TextBox textBox)
                textBox.MaxLength = maxLength;
        }

        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Searches depth first: each child is tested before its own children, so the first
                // match in that order wins. The parent itself is never tested.
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Puts a picture of the element, as shown, on the clipboard.</summary>
        public static void CopyFrameworkElementToClipboard(FrameworkElement frameworkElement)
        {
            var dpi = VisualTreeHelper.GetDpi(frameworkElement);
            // Pixel size is the layout size times the display scale, rounded up: 100.5 units wide
            // at scale 1.5 gives 150.75, so 151 pixels.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(frameworkElement.ActualWidth * dpi.DpiScaleX), (int)Math.Ceiling(frameworkElement.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
            bitmap.Render(frameworkElement);
            Clipboard.SetImage(bitmap);
        }

        /// <summary>
        /// Shrinks a photo so its longer side is at most MaxSitePhotoSize pixels and stores it as
        /// JPEG; smaller photos keep their size.
        /// </summary>
        public static byte[] ResizeSitePhoto(byte[] imageBytes)
        {
            using (var source = System.Drawing.Image.FromStream(new MemoryStream(imageBytes)))
            {
                // A photo whose longer side is twice the limit gets scale 0.5. A photo within the
                // limit gets 1, so it is only re-encoded.
                var scale = Math.Min(1.0, (double)MaxSitePhotoSize / Math.Max(source.Width, source.Height));
                // Sides are truncated to whole pixels and kept at least 1, so a very thin strip
                // still gives a valid bitmap.
                using (var resized = new Bitmap(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale))))
                {
                    using (var graphics = Graphics.FromImage(resized))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(source, 0, 0, resized.Width, resized.Height);
                    }
                    using (var output = new MemoryStream())
                    {
                        resized.Save(output, ImageFormat.Jpeg);
                        return output.ToArray();
                    }
                }
            }
        }
    }
}
