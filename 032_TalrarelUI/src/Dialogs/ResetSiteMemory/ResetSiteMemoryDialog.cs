/*
 * Asks whether to reset site memory, showing the given message. DialogResult is true for reset and
 * false for "do not reset".
 */
using System;
using System.Windows;

namespace Talrarel.UI.Dialogs.ResetSiteMemory
{
    public partial class ResetSiteMemoryDialog : Window
    {
        public ResetSiteMemoryDialog(string message)
        {
            this.InitializeComponent();
            _textResetSiteMemory.Text = message;
        }

        private void ResetSiteMemoryButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void DoNotResetButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
