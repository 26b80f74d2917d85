/*
 * Builds the dialog in code: a prompt, either a text box or a password box, a red error line, and
 * a button row docked at the bottom. OK reads the entered text and runs the validation on it,
 * which returns an error message or null. When there is a message, the dialog shows it and stays
 * open; otherwise it closes with the text. Cancel closes without a value.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using TalteVan.Localization;
using TalteVan.UI.Controls.SmartDialog;

namespace TalteVan.UI.Controls.InputBox
{
    /// <summary>
    /// Asks for one line of text in an inline dialog, the text form of MessageBoxEx. The result is
    /// the text, or null when cancelled. OK closes only when the validation gives no error.
    /// </summary>
    public class InputBoxEx : SmartDialogBaseAsync<string>
    {
        private InputBoxEx(string prompt, string defaultText, bool isPassword, bool isCancelable, Func<string, string> validation)
        {
            // The styles must be merged before FindResource below, which throws in WPF when the
            // key is not found.
            Resources.MergedDictionaries.Add(
                (ResourceDictionary)Application.LoadComponent(new Uri("/TalteVan.FlowTracker;component/Themes/DialogStyles.xaml", UriKind.Relative)));

            Title = "FlowTracker2";

            var dockPanel = new DockPanel();
            Content = dockPanel;

            var buttons = isCancelable ? new[] { Lang.SS_Common_Ok, Lang.SS_Common_Cancel } : new[] { Lang.SS_Common_Ok };
            // One column per button gives each button an equal cell.
            var grid = new UniformGrid { Style = (Style)FindResource("ButtonsGridStyle"), Columns = buttons.Length };
            dockPanel.Children.Add(grid);
            // The button grid is added before the panel, so the panel is the DockPanel's last
            // child and fills the space left above the buttons.
            grid.SetValue(DockPanel.DockProperty, Dock.Bottom);

            var panel = new StackPanel { Margin = new Thickness(20) };
            dockPanel.Children.Add(panel);
            panel.Children.Add(new TextBlock { Text = prompt, TextWrapping = TextWrapping.Wrap });
            // A null default becomes empty. The password box gets no default text, and only one of
            // the two boxes is added.
            var textBox = new TextBox { Text = defaultText ?? "", Margin = new Thickness(0, 5, 0, 0) };
            var passwordBox = new PasswordBox { Margin = new Thickness(0, 5, 0, 0) };
            panel.Children.Add(isPassword ? (Control)passwordBox : textBox);
            var error = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap };
            panel.Children.Add(error);

            // IsDefault makes Enter click OK; on the Cancel button, IsCancel makes Escape click
            // it.
            var okButton = new Button { Content = buttons[0], IsDefault = true };
            grid.Children.Add(okButton);
            okButton.Click += (s, e) =>
            {
                var text = isPassword ? passwordBox.Password : textBox.Text;
                var errorMessage = validation?.Invoke(text);
                // An empty error string is not null, so it also keeps the dialog open, with a
                // blank error line.
                if (errorMessage != null)
                {
                    error.Text = errorMessage;
                    return;
                }
                Close(text);
            };
            if (isCancelable)
            {
                var cancelButton = new Button { Content = buttons[1], IsCancel = true };
                grid.Children.Add(cancelButton);
                cancelButton.Click += (s, e) => Close();
            }
        }

        /// <summary>
        /// The short form asks for plain text with no default and a Cancel button.
        /// </summary>
        public static Task<string> Show(Window owner, string prompt, Func<string, string> validation = null)
        {
            return Show(owner, prompt, null, false, true, validation);
        }

        public static async Task<string> Show(Window owner, string prompt, string defaultText, bool isPassword, bool isCancelable, Func<string, string> validation = null)
        {
            return await new InputBoxEx(prompt, defaultText, isPassword, isCancelable, validation).ShowAsync(owner);
        }
    }
}
