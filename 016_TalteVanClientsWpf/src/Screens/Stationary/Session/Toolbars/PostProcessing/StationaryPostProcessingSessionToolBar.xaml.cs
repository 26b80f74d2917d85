/*
 * Provides the toolbar actions for a stationary session in post-processing: closing the session,
 * editing its properties in a dialog, and resetting the stationary setup to the values recorded in
 * the field. Each action is an async event handler that awaits a dialog or a main-window call.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Shared.DataSessionProperties;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using MessageBoxResult = TalteVan.Clients.Wpf.Controls.MessageBox.MessageBoxResult;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.ToolBars.PostProcessing
{
    /// <summary>
    /// Interaction logic for StationaryPostProcessingSessionToolBar.xaml
    /// </summary>
    public partial class StationaryPostProcessingSessionToolBar : UserControlBase<StationaryDataSessionModel>
    {
        public StationaryPostProcessingSessionToolBar()
        {
            InitializeComponent();
        }

        private async void SessionClose(object sender, RoutedEventArgs e)
        {
            await WpfContext.MainWindow.SessionClose();
        }

        private async void SessionProperties(object sender, RoutedEventArgs e)
        {
            await new DataSessionPropertiesDialog(ViewModel).ShowAsync(Window.GetWindow(this));
        }

        private async void ResetToFieldSettings(object sender, RoutedEventArgs e)
        {
            // Resetting needs the concrete stationary session, so any other raw session type
            // returns quietly.
            if (!(ViewModel.RawSession is StationaryDataSession dataSession))
                return;

            var response = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.SettingsPage_Confirmation_ApplyFieldSettings,
                    Lang.ResetValues_Are_You_Sure, buttons: MessageBoxEx.YesNoButtons);

            // Only the localized Yes button text counts as consent; any other response leaves the
            // setup untouched.
            if (response.ButtonText != Lang.Common_Yes)
                return;

            // Assigning through the view model replaces the whole current setup with the original
            // field one.
            ViewModel.StationarySetup = dataSession.GetOriginalFieldStationarySetup();
        }
    }
}
