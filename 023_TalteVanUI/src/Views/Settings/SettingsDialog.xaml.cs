/*
 * Applies the settings dialog's choices when OK is clicked. If the model has flagged that a
 * restart is needed, the user must first confirm. Confirming saves the changes, closes the dialog
 * and closes the main window with restart flags set. Cancel closes the dialog without saving
 * anything.
 */
using System;
using System.Windows;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog
    {
        public SettingsDialog()
        {
            InitializeComponent();
            ViewModel = new SettingsDialogModel();
        }

        /// <summary>
        /// A null result (the message box dismissed) or any button other than index 0 leaves the
        /// dialog open and nothing saved.
        /// </summary>
        private async void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RestartNeeded)
            {
                string message = Lang.PC_Settings_RestartNeeded;
                string title = Lang.SS_Common_Confirmation;

                var window = Window.GetWindow(this);
                var result = await MessageBoxEx.ShowAsync(window, message, title,
                    null, MessageBoxEx.OkCancelButtons, 0, MessageBoxIcon.Question);

                if (result != null)
                {
                    if (result.ButtonIndex == 0)
                    {
                        ViewModel.SaveChanges();
                        // The flags are set before the main window is closed so that they are
                        // already in place when it closes.
                        Close();

                        // Set static variables for setting restart
                        AppContext.RestartNeeded = true;
                        AppContext.ConfirmMainWindowClosing = false;

                        // Close the main window
                        AppContext.MainWindow.Close();
                    }
                }
            }
            else
            {
                ViewModel.SaveChanges();
                Close();
            }
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
