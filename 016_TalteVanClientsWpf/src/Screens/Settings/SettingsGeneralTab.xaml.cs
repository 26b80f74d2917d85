/*
 * Code-behind for the general settings tab. It lets the user pick a data storage folder, but only
 * after confirming a warning. The chosen path is written into the view model's DataStorageLocation
 * field, so it is checked and stored later with the rest of the screen.
 */
using System.Windows;
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using MessageBoxResult = TalteVan.Clients.Wpf.Controls.MessageBox.MessageBoxResult;

namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public partial class SettingsGeneralTab : UserControlBase<SettingsScreenModelEx>
    {
        public SettingsGeneralTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Async void, because it is a WPF click handler. Awaiting the first message box keeps the
        /// folder dialog from opening before the user answers.
        /// </summary>
        private async void SelectDataStorageLocation(object sender, RoutedEventArgs e)
        {
            MessageBoxResult querySaveResult = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Settings_DataStorageChangingMessage, Lang.Common_Warning,
                buttons: MessageBoxEx.OkCancelButtons, icon: MessageBoxIcon.Warning);
            // Compares button text rather than an enum, so Cancel, or closing the box, returns
            // before the folder dialog opens.
            if (querySaveResult.ButtonText != Lang.Common_Ok)
                return;

            // The current stored folder preselects the dialog, and a null setting falls back to an
            // empty start path.
            var selectDataLocation = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = WpfSettings.DataStorageLocation ?? "" };

            if (selectDataLocation.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The settings screen stores the folder when its changes are saved.
                (DataContext as SettingsScreenModelEx).DataStorageLocation.SetNativeValue(selectDataLocation.SelectedPath);
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Settings_DataStorageChangingSuccessMessage, Lang.Common_Information, icon: MessageBoxIcon.Information);
            }
        }
    }
}
