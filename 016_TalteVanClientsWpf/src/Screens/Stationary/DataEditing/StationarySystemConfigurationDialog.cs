using System.Windows;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.Framework.Data.Stationary;
using System;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    public partial class StationarySystemConfigurationDialog : SmartDialogWithModel<SystemConfigurationScreenModel>
    {
        /// <summary>
        /// Wraps the given configuration in a fresh model; Ok closes with that model as the
        /// dialog's result.
        /// </summary>
        public StationarySystemConfigurationDialog(SystemConfiguration systemConfiguration)
        {
            InitializeComponent();

            ViewModel = new SystemConfigurationScreenModel(systemConfiguration);
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            Close(ViewModel);
        }

        private async void GetTaglineAzimuth(object sender, RoutedEventArgs routedEventArgs)
        {
            C4ConnectionHolder? connectionHolder = null;
            // The tagline azimuth box stays disabled while a GPS port is chosen and read; the
            // finally block re-enables it after success, cancel or error.
            try
            {
                _taglineAzimuthValidatedTextBox.IsEnabled = false;

                const string CANCEL_OPERATION_TEXT = "Cancel Operation...";
                const string SELECT_GPS_PORT_TEXT = "Select GPS Port to Determine Tagline Azimuth...";

                bool isScanning = await SelectC4Dialog.Show(Window.GetWindow(this), (di, b) => SetAsyncTaskMessages(di, CANCEL_OPERATION_TEXT, SELECT_GPS_PORT_TEXT));
                // False means no port was picked, so nothing is read; the finally block still
                // runs.
                if (!isScanning)
                    return;

                connectionHolder = SelectC4Dialog.SelectedC4Connection;

                await ViewModel.GetTaglineAzimuth(connectionHolder);
            }
            catch
            {
                MessageDialog.Show(this, "ERROR DETERMINING TAGLINE AZIMUTH");
            }
            finally
            {
                // Null when the port dialog was cancelled; otherwise the connection is released
                // however the read ended.
                connectionHolder?.Dispose();
                _taglineAzimuthValidatedTextBox.IsEnabled = true;
            }
        }

        private async void GetGpsProjectionLine(object sender, RoutedEventArgs routedEventArgs)
        {
            C4ConnectionHolder? connectionHolder = null;
            try
            {
                const string CANCEL_OPERATION_TEXT = "Cancel Operation...";
                const string SELECT_GPS_PORT_TEXT = "Select GPS Port to Determine Projection Line...";

                bool isScanning = await SelectC4Dialog.Show(Window.GetWindow(this), (di, b) => SetAsyncTaskMessages(di, CANCEL_OPERATION_TEXT, SELECT_GPS_PORT_TEXT));
                if (!isScanning)
                    return;

                connectionHolder = SelectC4Dialog.SelectedC4Connection;

                await ViewModel.GetGpsProjectionLine(connectionHolder);
            }
            catch
            {
                MessageDialog.Show(this, Lang.DetermineTaglineAzimuth_ErrorDetermining);
            }
            finally
            {
                connectionHolder?.Dispose();
            }
        }

        /// <summary>
        /// Callback handed to the port selection dialog to replace its prompt texts; a null model
        /// is ignored.
        /// </summary>
        private void SetAsyncTaskMessages(SelectC4DialogModel selectC4DialogModel, string cancelOperationText, string selectGpsPortText)
        {
            if (selectC4DialogModel == null)
                return;

            selectC4DialogModel.CancelOperationText = cancelOperationText;
            selectC4DialogModel.SelectYourDeviceText = selectGpsPortText;
        }
    }
}
