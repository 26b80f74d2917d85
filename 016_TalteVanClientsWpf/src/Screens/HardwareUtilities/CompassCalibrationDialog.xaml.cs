/*
 * Code-behind for the compass calibration dialog. It builds a CompassCalibrationScreenModel from
 * one of three sources: the hardware utilities model, an explicit connection holder with session
 * info, or a data session of recorded calibrations. Button clicks are forwarded to that model.
 * Starting a calibration runs an optional cancellable countdown first, then hands the model
 * callbacks that show messages and ask the user whether to save the result on the instrument.
 * Recorded calibrations can be imported, exported or deleted as .ccal files, and closing is
 * refused while a real-time calibration runs.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    /// <summary>
    /// Interaction logic for CompassCalibrationDialog.xaml
    /// </summary>
    public partial class CompassCalibrationDialog : SmartDialogWithModel<CompassCalibrationScreenModel>
    {
        /// <summary>
        /// Opens the dialog over a data session of recorded calibrations, without passing a
        /// connection holder or session info.
        /// </summary>
        public CompassCalibrationDialog(IDataSessionModel recordedCompassCalibrationsDataSession)
            : this(null, null, null, recordedCompassCalibrationsDataSession)
        {
        }

        /// <summary>
        /// Opens the dialog from the hardware utilities screen, using its connection holder and
        /// blocking its busy status while the model works.
        /// </summary>
        public CompassCalibrationDialog(HardwareUtilitiesScreenModel hardwareUtilities)
            : this(hardwareUtilities, null, null, null)
        {
        }

        /// <summary>
        /// Opens the dialog on an explicit connection holder with its ADCP session info and no
        /// parent busy status to block.
        /// </summary>
        public CompassCalibrationDialog(C4ConnectionHolder c4ConnectionHolder, AdcpSessionInfo adcpSessionInfo)
            : this(null, c4ConnectionHolder, adcpSessionInfo, null)
        {
        }

        /// <summary>
        /// Shared constructor: each public constructor passes only some of these arguments and
        /// leaves the rest null, so every use of hardwareUtilities here is null-conditional.
        /// </summary>
        private CompassCalibrationDialog(HardwareUtilitiesScreenModel hardwareUtilities,
                                         C4ConnectionHolder c4ConnectionHolder, AdcpSessionInfo adcpSessionInfo,
                                         IDataSessionModel recordedCompassCalibrationsDataSession)
        {
            InitializeComponent();

            // Blocks the parent screen first; the lambda handed to the model below is what
            // releases it, so the block can outlast this constructor.
            hardwareUtilities?.BusyStatus.StartUIBlockingOperation(Lang.Common_CompassCalibration, false, null);
            try
            {
                // The connection holder of hardwareUtilities takes precedence over the explicit
                // c4ConnectionHolder, and the main window's current data session, possibly null,
                // is passed along.
                ViewModel = new CompassCalibrationScreenModel(hardwareUtilities?.C4ConnectionHolder ??
                                                              c4ConnectionHolder,
                                                              adcpSessionInfo,
                                                              WpfContext.MainWindow.ViewModel?.DataSession,
                                                              recordedCompassCalibrationsDataSession,
                                                              () => hardwareUtilities?.BusyStatus.FinishUIBlockingOperation());
            }
            catch
            {
                // If building the model throws, the release callback can never run, so the
                // parent's block is lifted here before rethrowing.
                hardwareUtilities?.BusyStatus.FinishUIBlockingOperation();
                throw;
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void Start(object sender, RoutedEventArgs e)
        {
            // Clicks while the model is busy are ignored, so a second countdown or calibration
            // cannot be started on top of the first.
            if (ViewModel.BusyStatus.IsBusy)
                return;

            var startDelayTime = ViewModel.NewCalibrationStartDelaySeconds.SelectedNativeValue;
            // A delay of zero or less skips the countdown entirely, which also keeps the division
            // by startDelayTime below from ever seeing zero.
            if (startDelayTime > 0)
            {
                ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Calibration_StartDelay + ": " +
                                                              startDelayTime.ToString(NumberFormatInfo.
                                                                         InvariantInfo) + " " +
                                                              Lang.Units_TimeSpan_Seconds.ToLowerInvariant(), true,
                                                              null);

                ViewModel.BusyStatus.ProgressPercent = 0;
                try
                {
                    // Polls every 250 ms until cancelled or until the delay plus half a second has
                    // passed. Example with a 10 s delay at 4.2 s elapsed: progress is 42 percent
                    // and the message shows Math.Round(10.5 - 4.2) = 6. Progress is clamped at 100
                    // once the delay is exceeded, and the countdown reads 0 during the final half
                    // second.
                    var startTime = DateTime.UtcNow;
                    while (!ViewModel.BusyStatus.IsCanceled &&
                           DateTime.UtcNow < startTime.AddSeconds(startDelayTime + 0.5))
                    {
                        await Task.Delay(250);
                        ViewModel.BusyStatus.ProgressPercent =
                            100 * Math.Min(1, Math.Max(0, (DateTime.UtcNow - startTime).TotalSeconds / startDelayTime));
                        ViewModel.BusyStatus.SetMessage(Lang.Calibration_StartDelay + ": " +
                                                        Math.Max(0,
                                                                 Math.Round(startDelayTime + 0.5 -
                                                                            (DateTime.UtcNow - startTime).
                                                                                TotalSeconds)).
                                                            ToString(
                                                                NumberFormatInfo.InvariantInfo) + " " +
                                                        Lang.Units_TimeSpan_Seconds.ToLowerInvariant());
                    }
                }
                finally
                {
                    // Done in finally so the UI block is released even if a progress or message
                    // update inside the loop throws.
                    ViewModel.BusyStatus.FinishUIBlockingOperation();
                }

                // A cancelled countdown ends the handler here without starting the calibration.
                if (ViewModel.BusyStatus.IsCanceled)
                    return;
            }

            // Two callbacks go to the model: one displays its messages, the other asks whether to
            // save the result on the instrument.
            await ViewModel.StartNewCalibration(async (message, isError) =>
                                                {
                                                    // isError chooses the shared error box; any other
                                                    // message appears as an information box titled with
                                                    // the calibration name.
                                                    if (isError)
                                                        await WpfUtilities.ShowErrorMessageBox(this, message);
                                                    else
                                                        await MessageBoxEx.ShowAsync(this, message, Lang.Common_CompassCalibration, 0, -1, null, null, MessageBoxIcon.Information);
                                                },
                                                async isCalibrationGood =>
                                                      Lang.Common_Yes ==
                                                      (await MessageBoxEx.ShowAsync(WpfContext.MainWindow,
                                                                                   Lang.Common_CompassCalibration +
                                                                                   " " +
                                                                                   (isCalibrationGood
                                                                                        ? Lang.Common_Passed + "."
                                                                                        : Lang.Common_Failed + ".\r\n" +
                                                                                          Lang.Common_CompassCalibration_ItIsRecommendedToRepeatTheCalibration) +
                                                                                   "\r\n\r\n" +
                                                                                   Lang.Common_CompassCalibration_DoYouWantToSaveTheCalibrationOnTheInstrument,
                                                                                   Lang.Common_Question,
                                                                                   0, -1, null, MessageBoxEx.YesNoButtons,
                                                                                   isCalibrationGood
                                                                                       ? MessageBoxIcon.Information
                                                                                       : MessageBoxIcon.Warning).ConfigureAwait(true)).ButtonText);
        }

        private void Finish(object sender, RoutedEventArgs e)
        {
            // Only asks the model to finish the running calibration; this handler awaits nothing.
            ViewModel.RequestFinishNewCalibration();
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            // Cancel is set before the first await, because an async void handler returns to WPF
            // at that point and the flag must already be in place. The text depends on whether the
            // model is still busy.
            if (ViewModel?.IsRunningRealTimeCalibration ?? false)
            {
                e.Cancel = true;
                await MessageBoxEx.ShowAsync(this, ViewModel.BusyStatus.IsBusy
                                                       ? Lang.Common_PleaseWaitForTheCurrentOperationToFinish
                                                       : Lang.Common_PleaseFinishTheCurrentOperation,
                                             Lang.Common_Error, 0, -1, null, null, MessageBoxIcon.Error);
            }

            // Reached in both cases, with Cancel possibly already set to true.
            base.OnClosing(e);
        }

        private async void ImportCalibration(object sender, RoutedEventArgs e)
        {
            // Any '|' in the localized title is replaced, because the filter string uses '|' to
            // separate the title from the *.ccal pattern.
            var openFileDialog = new OpenFileDialog
                                 {
                                     Filter =
                                         Lang.Common_CompassCalibration.Replace("|", "_") + "|*.ccal",
                                     CheckPathExists = true
                                 };

            // ShowDialog returns bool?, so both null and false abort the import.
            if (true != openFileDialog.ShowDialog(this))
                return;

            try
            {
                // Any exception from the import is shown in an error box rather than escaping the
                // async void handler.
                ViewModel.ImportCompassCalibration(openFileDialog.FileName);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }

        private async void RemoveRecordedCalibration(object sender, RoutedEventArgs e)
        {
            // With nothing selected the button does nothing.
            if (ViewModel.SelectedRecordedCalibration == null)
                return;

            // Deletion needs OK in a confirmation box; a null result or the Cancel button leaves
            // the calibration in place.
            if ((await MessageBoxEx.ShowAsync(this, Lang.Common_ConfirmDeletionOfSelectedItem, Lang.Common_Warning, 0,
                                              -1, null, MessageBoxEx.OkCancelButtons,
                                              MessageBoxIcon.CustomOrNone))?.ButtonText !=
                Lang.Common_Ok)
                return;

            try
            {
                ViewModel.DeleteSelectedRecordedCalibration();
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }

        private async void ExportRecordedCalibration(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedRecordedCalibration == null)
                return;

            // The suggested name is the file-name part of the path where the selected recorded
            // calibration is stored.
            var openFileDialog = new SaveFileDialog
                                 {
                                     Filter =
                                         Lang.Common_CompassCalibration.Replace("|", "_") + "|*.ccal",
                                     FileName =
                                         Path.GetFileName(
                                             DataSessionUtilities.GetCalibrationFilePath(ViewModel.
                                                 SelectedRecordedCalibration)),
                                     CheckPathExists = true
                                 };

            if (true != openFileDialog.ShowDialog(this))
                return;

            try
            {
                // Export errors are reported in an error box; the dialog stays open.
                ViewModel.ExportSelectedRecordedCalibration(openFileDialog.FileName);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }
    }
}
