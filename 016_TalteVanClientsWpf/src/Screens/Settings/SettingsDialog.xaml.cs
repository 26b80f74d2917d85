/*
 * Code-behind for the settings dialog, which creates its own SettingsScreenModelEx and handles OK,
 * Cancel and reset to default. OK saves only after the model validates, and a successful save
 * closes the dialog and may reinitialize all libraries. Reset asks for confirmation, then
 * schedules the reset for the next restart rather than applying it now.
 */
using System.Windows;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;
using TalteVan.Globals.Tools;
using TalteVan.AppLogic;


namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public partial class SettingsDialog : SmartDialogWithModel<SettingsScreenModelEx>
    {
        public SettingsDialog()
        {
            InitializeComponent();
            ViewModel = new SettingsScreenModelEx();
        }


        private async void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.ValidateAndSave())
            {
                // When validation fails without a message, the handler returns silently and the
                // dialog stays open.
                if (ViewModel.LastContextValidationErrorMessage != null)
                {
                    if (ViewModel.LastContextValidationErrorMessage.Contains(Lang.Settings_DataCollectionProcesses))
                    {
                        // Switches to tab 0 when the error text contains the data collection
                        // processes label.
                        ViewModel.SelectedTab = 0;
                    }

                    await MessageBoxEx.ShowAsync(Window.GetWindow(this), ViewModel.LastContextValidationErrorMessage);
                }
                return; 
            }

            Close();

            if (ViewModel.RestartNeeded)
                GlobalLibraryInitializer.ReinitializeAllLibraries();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e) => Close();

        private async void ResetAllSettingsToDefault(object sender, RoutedEventArgs e)
        {
            if ((await MessageBoxEx.ShowAsync(this, Lang.Settings_ResetToDefault_Warning, Lang.Settings_ResetToDefault,
                1, -1, null, MessageBoxEx.OkCancelButtons, MessageBoxIcon.Warning)).ButtonText != Lang.Common_Ok)
                return; 

            await MessageBoxEx.ShowAsync(this, Lang.Settings_ResetToDefault_Confirmation, Lang.Settings_ResetToDefault);
            SettingsManager.ResetAllSettingsToDefaultOnNextRestart();
            Close();
        }
    }
}
