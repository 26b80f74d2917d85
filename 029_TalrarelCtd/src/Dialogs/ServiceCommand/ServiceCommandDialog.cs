/*
 * Builds a fixed-size window in code, with a password box and an OK button that Enter also
 * presses. Clicking OK sets the dialog result to what CommonUtilities.IsAdminPasswordValid returns
 * for the typed password.
 */
using System.Windows;
using System.Windows.Controls;
using Talrarel.Globals;

namespace Talrarel.Ctd.Dialogs.ServiceCommand
{
    /// <summary>Asks for the service password; the dialog result is true only for the right one.</summary>
    public sealed class ServiceCommandDialog : Window
    {
        public ServiceCommandDialog()
        {
            Title = "Service command";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var password = new PasswordBox { MinWidth = 200, Margin = new Thickness(8) };
            var okButton = new Button { Content = "OK", MinWidth = 75, IsDefault = true, Margin = new Thickness(8, 0, 8, 8), HorizontalAlignment = HorizontalAlignment.Right };
            // Setting DialogResult to either value closes a window shown with ShowDialog, so a
            // wrong password also closes it, with false.
            okButton.Click += (s, e) => DialogResult = CommonUtilities.IsAdminPasswordValid(password.Password);
            var panel = new StackPanel();
            panel.Children.Add(password);
            panel.Children.Add(okButton);
            Content = panel;
        }
    }
}
