using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;
using Image = System.Windows.Controls.Image;

namespace TalteVan.Clients.Wpf.Controls.MessageBox
{
    /// <summary>
    /// Message box in the program's dialog frame. Its result is the clicked button; closing it any
    /// other way gives the cancel button (the last one unless another is named).
    /// </summary>
    public class MessageBoxEx : SmartDialogWithResult<MessageBoxResult>
    {
        public static readonly ReadOnlyCollection<string> OkCancelButtons = new ReadOnlyCollection<string>(new[] { Lang.Common_Ok, Lang.Common_Cancel });
        public static readonly ReadOnlyCollection<string> ContinueCancelButtons = new ReadOnlyCollection<string>(new[] { Lang.Common_Continue, Lang.Common_Cancel });
        public static readonly ReadOnlyCollection<string> RetryCancelButtons = new ReadOnlyCollection<string>(new[] { Lang.Common_Retry, Lang.Common_Cancel });
        public static readonly ReadOnlyCollection<string> YesNoButtons = new ReadOnlyCollection<string>(new[] { Lang.Common_Yes, Lang.Common_No });

        private MessageBoxEx(string message, string title, IList<string> buttons, int defaultButton, int cancelButton, BitmapSource icon)
            : base(new MessageBoxResult(cancelButton, buttons[cancelButton]))
        {
            Title = title ?? "RSQ";
            SizeToContent = SizeToContent.WidthAndHeight;
            MaxWidth = Math.Min(MaxWidth, 800);

            var dockPanel = new DockPanel();
            Content = dockPanel;

            // The button row is docked first so that it keeps the bottom edge; the message, added
            // last, fills what is left.
            var grid = new UniformGrid { Columns = buttons.Count, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            DockPanel.SetDock(grid, Dock.Bottom);
            dockPanel.Children.Add(grid);
            for (var i = 0; i < buttons.Count; i++)
            {
                // Copied so that every click handler captures its own index.
                var buttonIndex = i;
                var button = new Button
                {
                    Content = buttons[buttonIndex],
                    IsDefault = buttonIndex == defaultButton,
                    IsCancel = buttonIndex == cancelButton,
                    MinWidth = 80,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                button.Click += (s, e) => Close(new MessageBoxResult(buttonIndex, buttons[buttonIndex]));
                grid.Children.Add(button);
            }

            if (icon != null)
            {
                var image = new Image { Source = icon, Width = 32, Height = 32, Margin = new Thickness(20, 20, 0, 20), VerticalAlignment = VerticalAlignment.Center };
                DockPanel.SetDock(image, Dock.Left);
                dockPanel.Children.Add(image);
            }

            dockPanel.Children.Add(new TextBlock
            {
                Text = message,
                Margin = new Thickness(20),
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            });
        }

        /// <summary>
        /// Shows the message with the given buttons (one OK button, or the single "button" label,
        /// when none are given). A cancel button of -1 means the last button. A custom icon is a
        /// pack URI path and is used only with MessageBoxIcon.CustomOrNone.
        /// </summary>
        public static async Task<MessageBoxResult> ShowAsync(Window owner, string message, string title = null, int defaultButton = 0, int cancelButton = -1,
            string button = null, IList<string> buttons = null, MessageBoxIcon icon = MessageBoxIcon.CustomOrNone, string customIcon = null)
        {
            if (button != null && buttons != null)
                throw new ArgumentException("Either one button or a list of buttons can be given.");

            var buttonsCollection = buttons ?? new[] { button ?? Lang.Common_Ok };
            var messageBox = new MessageBoxEx(message, title, buttonsCollection,
                buttonsCollection.Count == 1 ? 0 : defaultButton,
                cancelButton < 0 || cancelButton >= buttonsCollection.Count ? buttonsCollection.Count - 1 : cancelButton,
                GetIcon(icon, customIcon));
            return await messageBox.ShowAsync(owner);
        }

        private static BitmapSource GetIcon(MessageBoxIcon icon, string customIcon)
        {
            Icon systemIcon;
            switch (icon)
            {
                case MessageBoxIcon.Information: systemIcon = SystemIcons.Information; break;
                case MessageBoxIcon.Question: systemIcon = SystemIcons.Question; break;
                case MessageBoxIcon.Warning: systemIcon = SystemIcons.Warning; break;
                case MessageBoxIcon.Error: systemIcon = SystemIcons.Error; break;
                default:
                    return customIcon == null ? null : new BitmapImage(new Uri("pack://application:,,," + customIcon, UriKind.Absolute));
            }
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
