/*
 * Edits a stationary system configuration in a dialog and fills two of its values from the
 * connected instrument. Each instrument handler acquires a connection holder and shows its helper
 * dialog. If anything in the try throws, it shows an error message. It disposes the holder in
 * finally whether or not the dialog succeeded. The tagline azimuth dialog is given the view model
 * itself, while the GPS projection line dialog returns a line that is assigned to the model only
 * when not null.
 */
using System.Windows;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.Framework.Data.Stationary;
using System;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;
using System.Windows.Controls;
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Screens.Stationary.GpsProjectionLine;
using TalteVan.Clients.Wpf.Screens.Stationary.TaglineAzimuth;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    public partial class StationarySystemConfigurationDialog : SmartDialogWithModel<SystemConfigurationScreenModel>
    {
        public StationarySystemConfigurationDialog(SystemConfiguration systemConfiguration)
        {
            InitializeComponent();

            ViewModel = new SystemConfigurationScreenModel(systemConfiguration);
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            // Closes without a result; callers read the edited configuration from
            // ViewModel.GetResult after ShowAsync returns.
            await CloseAsync();
        }

        private async void GetTaglineAzimuth(object sender, RoutedEventArgs routedEventArgs)
        {
            C4ConnectionHolder? connectionHolder = null;
            try
            {
                // The azimuth text box stays disabled for the whole dialog and is re-enabled in
                // finally, even after an error.
                _taglineAzimuthValidatedTextBox.IsEnabled = false;

                // The heading is read from the connected instrument; without a connection the
                // acquisition throws and the error is shown.
                connectionHolder = AppLogicContext.Connection.ConnectionDriver.AcquireC4ConnectionHolder();

                await new TaglineAzimuthDialog(connectionHolder, ViewModel).ShowAsync(Window.GetWindow(this));
            }
            catch
            {
                await MessageBoxEx.ShowAsync(this, "ERROR DETERMINING TAGLINE AZIMUTH");
            }
            finally
            {
                connectionHolder?.Dispose();
                _taglineAzimuthValidatedTextBox.IsEnabled = true;
            }
        }

        private async void GetGpsProjectionLine(object sender, RoutedEventArgs routedEventArgs)
        {
            C4ConnectionHolder? connectionHolder = null;
            try
            {
                connectionHolder = AppLogicContext.Connection.ConnectionDriver.AcquireC4ConnectionHolder();

                // Cancelling the dialog gives null and keeps the line the configuration has.
                var gpsProjectionLine = await new GpsProjectionLineDialog(connectionHolder).ShowAsync(Window.GetWindow(this));
                if (gpsProjectionLine != null)
                    ViewModel.GpsProjectionLine = gpsProjectionLine;
            }
            catch
            {
                // Any failure lands here, including one thrown by the dialog itself, not only a
                // failed connection.
                await MessageBoxEx.ShowAsync(this, Lang.DetermineTaglineAzimuth_ErrorDetermining);
            }
            finally
            {
                connectionHolder?.Dispose();
            }
        }
    }
}
