using System.Windows;
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Domain;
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
        /// Async void because it is a click handler. If the user cancels the unsaved-data prompt,
        /// the storage location is left unchanged.
        /// </summary>
        private async void SelectDataStorageLocation(object sender, RoutedEventArgs e)
        {
            MessageBoxResult querySaveResult = await ClientApp.Instance.Prompt.PromptDataChangeBeforeAction(Lang.Settings_DataStorageChangingMessage, Lang.Settings_DataStorageChangingSuccessMessage, true, true);
            if (!querySaveResult.Success)
                return;

            DlgSelectDirectory selectDataLocation = new DlgSelectDirectory(AppLogicSettings.DataStorageLocation);

            if (selectDataLocation.ShowDialog().GetValueOrDefault(false))
            {
                // Settings are moved before the location is switched, because the source path is
                // the parent of the current location.
                ApplicationSettingsProvider.MoveWpfSettings(PortableIO.GetParentDirectory(AppLogicSettings.DataStorageLocation), selectDataLocation.SelectedDirectory);
                AppLogicSettings.DataStorageLocation = selectDataLocation.SelectedDirectory;
                (DataContext as SettingsScreenModelEx).DataStorageLocation.SetNativeValue(WpfSettings.DataStorageLocation);
                // Runs only when a folder was actually chosen.
                querySaveResult.SaveCompletionAction();
            }
        }
    }
}
