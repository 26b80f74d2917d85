/*
 * Code-behind for the hardware utilities dialog. It owns one HardwareUtilitiesScreenModel and
 * passes that same model to every child dialog it opens. Firmware upgrade and configuration load
 * and save pick a file, await the model, then report success or show the exception in an error
 * box. Compass calibration outside a measurement session is allowed only when AppLogicSettings
 * permits it, and afterwards the current session's ADCP info is refreshed from the connection
 * driver. The dialog refuses to close while the model is busy.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Main;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    /// <summary>
    /// Interaction logic for HardwareUtilitiesDialog.xaml
    /// </summary>
    public partial class HardwareUtilitiesDialog : SmartDialogWithModel<HardwareUtilitiesScreenModel>
    {
        public HardwareUtilitiesDialog()
        {
            InitializeComponent();

            // Created once here and shared by all child dialogs opened from this window.
            ViewModel = new HardwareUtilitiesScreenModel();
        }

        private async void BeamCheck(object sender, RoutedEventArgs e)
        {
            // Child dialogs are awaited, so each handler resumes only after its dialog has closed.
            await new BeamCheckDialog(ViewModel).ShowAsync(this);
        }

        private async void TerminalEmulator(object sender, RoutedEventArgs e)
        {
            await new TerminalEmulatorDialog(ViewModel).ShowAsync(this);
        }

        private async void CompassCalibration(object sender, RoutedEventArgs e)
        {
            // Without a data session on the main window, calibration is refused unless the setting
            // allows it.
            if (!AppLogicSettings.AllowCompassCalibrationsOutsideMeasurementSession &&
                WpfContext.MainWindow.ViewModel.DataSession == null)
            {
                await MessageBoxEx.ShowAsync(this, Lang.Common_OperationNotAllowedOutsideOfMeasurementSession,
                                             Lang.HardwareUtilities_LoadConfiguration, 0, -1, null, null,
                                             MessageBoxIcon.Error);
                return;
            }

            // The session info refresh runs only after the calibration dialog closes. At most one
            // of the two casts below matches, depending on whether the session is moving boat or
            // stationary, and neither does anything when there is no session.
            await new CompassCalibrationDialog(ViewModel).ShowAsync(this);

            (WpfContext.MainWindow.ViewModel.DataSession as AppLogic.Screens.MovingBoat.DataSession.
                MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement?.UpdateAdcpSessionInfoFromConnectionDriver();
            (WpfContext.MainWindow.ViewModel.DataSession as AppLogic.Screens.Stationary.DataSession.
                StationaryDataSessionModel)?.UpdateAdcpSessionInfoFromConnectionDriver();
        }

        private async void FirmwareUpgrade(object sender, RoutedEventArgs e)
        {
            // Browsing starts in the InstrumentFirmwareFiles folder beside the application
            // executable and accepts a single .bin file.
            var openFileDialog = new OpenFileDialog
                                 {
                                     Filter = Lang.HardwareUtilities_FirmwareFiles + "|*.bin",
                                     InitialDirectory =
                                         Path.GetFullPath(
                                             PortableIO.PathCombine(WpfConstants.ApplicationExeFolder,
                                                                    "InstrumentFirmwareFiles")),
                                     Multiselect = false
                                 };
            if (true != openFileDialog.ShowDialog(Window.GetWindow(this)))
                return;

            try
            {
                // The success box appears only if the model's upgrade completes without throwing.
                await ViewModel.UpgradeFirmware(openFileDialog.FileName);

                await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully,
                                             Lang.HardwareUtilities_FirmwareUpgrade, 0, -1, null, null,
                                             MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // The error box is owned by this window only while it is still active, otherwise
                // by the main window. After a failed upgrade the dialog is also closed if it is
                // still active.
                await WpfUtilities.ShowErrorMessageBox(IsActive ? Window.GetWindow(this) : WpfContext.MainWindow, ex);
                if (IsActive)
                    Close();
            }
        }

        private async void LoadConfiguration(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
                                 {
                                     Filter = Lang.HardwareUtilities_ConfigurationIniFiles + "|*.ini",
                                     Multiselect = false
                                 };
            if (true != openFileDialog.ShowDialog(Window.GetWindow(this)))
                return;

            try
            {
                // As with the upgrade, a failure skips the success box and goes to the error box
                // below.
                await ViewModel.LoadInstrumentConfigurationFromIniFile(openFileDialog.FileName);

                await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully,
                                             Lang.HardwareUtilities_LoadConfiguration, 0, -1, null, null,
                                             MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(IsActive ? Window.GetWindow(this) : WpfContext.MainWindow, ex);
            }
        }

        private async void SaveConfiguration(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog {Filter = Lang.HardwareUtilities_ConfigurationIniFiles + "|*.ini"};
            // ShowDialog returns bool?, so both null and false abort the save.
            if (true != saveFileDialog.ShowDialog(Window.GetWindow(this)))
                return;

            try
            {
                await ViewModel.SaveInstrumentConfigurationToIniFile(saveFileDialog.FileName);

                await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully,
                                             Lang.HardwareUtilities_SaveConfiguration, 0, -1, null, null,
                                             MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(IsActive ? Window.GetWindow(this) : WpfContext.MainWindow, ex);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is cancelled while any model operation is busy; a null model allows closing.
            e.Cancel = ViewModel?.BusyStatus.IsBusy ?? false;
            base.OnClosing(e);
        }

        private async void SystemTest(object sender, RoutedEventArgs e)
        {
            await new RunSystemTestDialog(ViewModel).ShowAsync(this);
        }

        private async void InstrumentOptions(object sender, RoutedEventArgs e)
        {
            await new InstrumentOptionsDialog(ViewModel).ShowAsync(this);
        }
    }
}
