/*
 * Builds a modal message dialog at run time from a message, an optional title, button captions and
 * an icon, and reports which button closed it. ShowAsync checks the argument combinations, fills
 * in defaults and awaits the base class task, which a clicked button completes with its index and
 * caption. Closing the dialog any other way completes that task through the base Close with null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using TalteVan.Localization;
using TalteVan.UI.Controls.SmartDialog;

namespace TalteVan.UI.Controls.MessageBox
{
    public class MessageBoxEx : SmartDialogBaseAsync<MessageBoxResult>
    {
        static MessageBoxEx()
        {
            // Localized button sets for the buttons parameter of ShowAsync; both end with Cancel,
            // which the constructor makes the cancel button.
            OkCancelButtons = new ReadOnlyCollection<string>(new[] {Lang.SS_Common_Ok, Lang.SS_Common_Cancel});
            YesNoCancelButtons = new ReadOnlyCollection<string>(new[] {Lang.SS_Common_Yes, Lang.SS_Common_No, Lang.SS_Common_Cancel});
        }

        private MessageBoxEx(string message, string title, IList<string> buttons, int defaultButton, string icon)
        {
            // Merged first so that FindResource can resolve ButtonsGridStyle below.
            Resources.MergedDictionaries.Add(
                (ResourceDictionary)Application.LoadComponent(new Uri("/TalteVan.FlowTracker;component/Themes/DialogStyles.xaml", UriKind.Relative)));

            Title = title ?? "FlowTracker2";

            // Limits the width to the screen that holds the main window, in unscaled units, minus
            // a margin; a 1920-pixel screen at scale 1.5 gives 1180, which the next check caps to
            // 800 outside touch mode.
            MaxWidth = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(AppContext.MainWindow).Handle).Bounds.Width /AppSettings.Scale - 100;

            
            if (!AppSettings.IsTouchModeEnabled && MaxWidth>800)
            {
                MaxWidth = 800;
            }
            

            var dockPanel = new DockPanel();
            Content = dockPanel;

            // buttons
            var grid = new UniformGrid
            {
                Style = (Style)FindResource("ButtonsGridStyle"),
                Columns = buttons.Count
            };
            // The button row is added before the message because a DockPanel fills its remaining
            // space with the last child, and that child must be the text.
            dockPanel.Children.Add(grid);
            grid.SetValue(DockPanel.DockProperty, Dock.Bottom);

            for (var i = 0; i < buttons.Count; i++)
            {
                // Copied on each pass so that each click handler captures its own index.
                var buttonIndex = i;
                var button = new Button
                             {
                                 Content = buttons[buttonIndex],
                                 IsDefault = buttonIndex == defaultButton,
                                 IsCancel = buttonIndex == buttons.Count - 1
                             };
                grid.Children.Add(button);
                button.Click += (s, e) => Close(new MessageBoxResult(buttonIndex, buttons[buttonIndex]));
            }

            // icon
            if (icon != null)
            {
                var image = new Image
                            {
                                Source = new BitmapImage(new Uri("pack://application:,,," + icon, UriKind.RelativeOrAbsolute)),
                                Width = 32,
                                Height = 32,
                                Margin = new Thickness(20, 20, 0, 20),
                                VerticalAlignment = VerticalAlignment.Center
                            };
                dockPanel.Children.Add(image);
                image.SetValue(DockPanel.DockProperty, Dock.Left);
            }

            // message
            var content = new TextBlock
                          {
                              Text = message,
                              Margin = new Thickness(20),
                              VerticalAlignment = VerticalAlignment.Center,
                              TextWrapping = TextWrapping.WrapWithOverflow
                          };
            dockPanel.Children.Add(content);
        }

        public static void Show(Window owner, string message, string title = null, MessageBoxIcon icon = MessageBoxIcon.CustomOrNone, string customIcon = null)
        {
            // The result task is not awaited here, so the chosen button is discarded.
            ShowAsync(owner, message, title, null, null, 0, icon, customIcon);
        }

        public static async Task<MessageBoxResult> ShowAsync(Window owner, string message, string title = null, string button = null, IList<string> buttons = null, int defaultButton = 0, MessageBoxIcon icon = MessageBoxIcon.CustomOrNone, string customIcon = null)
        {
            if (button != null && buttons != null)
            {
                throw new ArgumentException();
            }

            if (icon != MessageBoxIcon.CustomOrNone && customIcon != null)
            {
                throw new ArgumentException();
            }

            // With no list, the single button defaults to the localized Ok, and with one button
            // the default index is forced to 0.
            var buttonsCollection = buttons ?? new[] {button ?? Lang.SS_Common_Ok};
            var messageBox = new MessageBoxEx(
                message,
                title,
                buttonsCollection,
                buttonsCollection.Count == 1 ? 0 : defaultButton,
                icon == MessageBoxIcon.CustomOrNone ? customIcon : "/Controls/MessageBox/Assets/" + icon + ".png");

            return await messageBox.ShowAsync(owner);
        }

        public static readonly ReadOnlyCollection<string> OkCancelButtons;
        public static readonly ReadOnlyCollection<string> YesNoCancelButtons;
    }
}
