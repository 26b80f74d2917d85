/*
 * Builds the about window entirely in code. It shows the application name in bold, the version
 * text from a new AboutDialogModel, and one button that closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Talrarel.Ctd.Dialogs.About
{
    public sealed class AboutDialog : Window
    {
        public AboutDialog()
        {
            var model = new AboutDialogModel();
            Title = Constants.ApplicationName;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = Constants.ApplicationName, FontSize = 16, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = model.VersionText, Margin = new Thickness(0, 8, 0, 8) });
            // Because the button is both IsCancel and IsDefault, Enter and Escape both press it,
            // and either way its Click handler closes the window.
            var okButton = new Button { Content = "OK", MinWidth = 75, IsCancel = true, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (s, e) => Close();
            panel.Children.Add(okButton);
            Content = panel;
        }
    }
}
