/*
 * Runs the configuration screen's buttons against a connected recorder, going through the view
 * model and the main window that the view model's resolver supplies. Editing commands first stop
 * data collection, asking the user if it is running. They then refresh the device snapshot and
 * open a modal editor owned by the enclosing window, but only when the snapshot is not null.
 * Format, start and stop talk to the connection directly and report progress through the view
 * model's busy state. Those three end by disconnecting and reconnecting on the same COM port.
 * RefreshDeviceInfoSnapshot wraps the view model's refresh so that failures go to a shared
 * exception handler.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using Taltevan.C3;
using Taltevan.C3.Extensions;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Dialogs.EstimateBatteryLife;
using Talrarel.UI.UserControls.SystemStatusDisplay;
using Talrarel.UI.Views.SystemConfiguration.Editors;
using Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape;

namespace Talrarel.UI.Views.SystemConfiguration
{
    ///<summary>
    /// Interaction logic for SystemConfigurationView.xaml
    ///</summary>
    public sealed partial class SystemConfigurationView
    {
        /// <summary>
        /// Caption for every message box here that has no localized title of its own.
        /// </summary>
        private const string ApplicationName = "TalteVan IQ: Intelligent Flow";

        public SystemConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing is refused while the view model is busy, for example during a format. Otherwise
        /// the view model is disposed, which detaches its settings and AppContext handlers, before
        /// the base close runs.
        /// </summary>
        public override bool TryCloseView()
        {
            if (ViewModel.IsBusy)
            {
                return false;
            }

            ViewModel.Dispose();
            return base.TryCloseView();
        }

        // helper method
        private bool StopDaqIfRunning()
        {
            // Returns true when the caller may go on: there is no connection, nothing is running,
            // or the user confirmed and the stop was sent. Returns false when the user cancels, or
            // when the connection drops after the prompt.
            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            // Check connection
            if (!owner.CheckConnection())
            {
                // With no connection there is nothing to stop, so the caller continues. Callers
                // then rely on the refreshed snapshot being null to skip their editor.
                return true;
            }

            if (ViewModel.DeviceInfoSnapshot.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                                                           Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                                                           ApplicationName,
                                                           MessageBoxButton.OKCancel,
                                                           MessageBoxImage.Question))
                {
                    return false;
                }

                // Check connection
                if (!owner.CheckConnection())
                {
                    return false;
                }

                ViewModel.AppContext.StopDaq();

                // The refresh makes DeviceInfoSnapshot.IsRunning reflect the stop before the
                // caller reads the snapshot.
                RefreshDeviceInfoSnapshot();
            }
            return true;
        }

        // Format
        private void FormatClicked(object sender, EventArgs e)
        {
            // Steps run in order: stop collection, confirm, switch baud rate, format with
            // progress, restore 9600 baud, then reconnect.
            if (!StopDaqIfRunning())
            {
                return;
            }

            if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                                                       Lang.WarningMessage_FormatRecorder,
                                                       Lang.Common_FormatRecorder,
                                                       MessageBoxButton.OKCancel,
                                                       MessageBoxImage.Question))
            {
                return;
            }

            // Formatting runs at the connection's original baud rate. The description is updated
            // only when the call reports that it changed the rate.
            if (ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
            {
                ViewModel.AppContext.ChangeConnectionDescription();
            }

            // show busy ui
            OperationStatusHandler operationStatusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);

            // The ribbon stays disabled for the whole format. The outer finally re-enables it even
            // if formatting or the baud change throws.
            ViewModel.AppContext.IsRibbonDisabled = true;
            try
            {
                ViewModel.SetBusy(Lang.BusyMessage_Formatting);

                try
                {
                    // Progress arrives through the handler's callback,
                    // ReportProgressAndCheckAbort, which updates OperationProgressPercentage and
                    // pumps UI events.
                    if (ViewModel.AppContext.Connection.FormatMemory(operationStatusHandler))
                    {
                        MessageBox.Show(Window.GetWindow(this),
                                         Lang.Common_Status_FinishedSuccessfully,
                                         Lang.Common_FormatRecorder,
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        // On failure the handler's first reported error becomes the message text.
                        MessageBox.Show(Window.GetWindow(this), operationStatusHandler.FirstReportedError,
                                        ApplicationName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
                finally
                {
                    // Busy state is cleared and 9600 baud restored whether the format succeeded,
                    // failed or threw.
                    ViewModel.ClearBusy();
                    if (ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                    {
                        ViewModel.AppContext.ChangeConnectionDescription();
                    }
                }
            }
            finally
            {
                ViewModel.AppContext.IsRibbonDisabled = false;
            }

            // Reconnecting on the same port after a format gives the main window a fresh
            // connection before the snapshot is reread.
            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            // Check connection
            if (!owner.CheckConnection())
            {
                return;
            }

            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            owner.Connect(portNumber, true, false);

            RefreshDeviceInfoSnapshot();
        }

        private void RefreshClicked(object sender, EventArgs e)
        {
            // Refresh is a disconnect and reconnect on the current port. It does not stop data
            // collection and does not refresh this view's snapshot.
            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            // Check connection
            if (!owner.CheckConnection())
            {
                return;
            }

            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            owner.Connect(portNumber, true, false);
        }

        // Estimate Battery Life...
        private void EstimateBatteryLifeClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            // The snapshot is null when the connection has no device info, and then no dialog
            // opens.
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                EstimateBatteryLifeDialog dialog = new EstimateBatteryLifeDialog(ViewModel) { Owner = Window.GetWindow(this) };
                dialog.ShowDialog();
            }
        }

        // Change Standard Settings...
        private void ChangeStandardSettingsClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                StandardSettingsEditor standardSettingsEditor
                    = new StandardSettingsEditor(ViewModel) { Owner = Window.GetWindow(this) };
                standardSettingsEditor.ShowDialog();
            }
        }

        // Change Channel Shape...
        private void ChangeChannelShapeClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                // ChannelShapeEditor opens here with false as its second argument, the same as in
                // ChangeFlowSettingsClicked.
                ChannelShapeEditor channelShapeEditor
                    = new ChannelShapeEditor(ViewModel, false) { Owner = Window.GetWindow(this) };
                channelShapeEditor.ShowDialog();
            }
        }

        // Change Flow Settings...
        private void ChangeFlowSettingsClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                ChannelShapeEditor channelShapeEditor
                    = new ChannelShapeEditor(ViewModel, false) { Owner = Window.GetWindow(this) };
                channelShapeEditor.ShowDialog();
            }
        }

        // Change Velocity Settings
        private void ChangeVelocitySettingsClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                // Only this handler passes true to ChannelShapeEditor. The channel shape and flow
                // settings handlers pass false.
                ChannelShapeEditor channelShapeEditor
                    = new ChannelShapeEditor(ViewModel, true) { Owner = Window.GetWindow(this) };
                channelShapeEditor.ShowDialog();
            }
        }

        // Change Real Time Output...
        private void ChangeRealTimeOutputClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                RealTimeOutputEditor realTimeOutputEditor
                    = new RealTimeOutputEditor(ViewModel) { Owner = Window.GetWindow(this) };
                realTimeOutputEditor.ShowDialog();
            }
        }


        #region Hardware

        //Start Daq
        private void StartDaqClicked(object sender, EventArgs e)
        {
            string startDataCollectionMessage;
            // With SDI-12 real-time output the start is refused with a warning. Nothing is sent to
            // the device and no reconnect happens.
            if (ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RealTimeOutputType == RealTimeOutputType.Sdi12)
            {
                startDataCollectionMessage = Lang.SystemConfiguration_StartDataCollectionMessage;
                MessageBox.Show(Window.GetWindow(this), startDataCollectionMessage, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            // Check connection
            if (!ViewModel.SystemStatusDisplayControlModel.IsOffline && !owner.CheckConnection())
            {
                return;
            }

            SmartPageStatus smartPageFlowSettingsStatus = ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.SmartPageFlowSettingsStatus;

            // An invalid channel definition blocks the start only when the main window's
            // ChannelShapeCheck returns false.
            if (smartPageFlowSettingsStatus == SmartPageStatus.ChannelSettingsInvalidChannelDefinition
                && !owner.ChannelShapeCheck(Lang.WarningMessage_InvalidChannelShape))
            {
                return;
            }

            if (!owner.AutomaticRecorderCheck(true))
            {
                return;
            }

            // Pending smart page changes are saved first. SaveChanges writes the configuration and
            // then refreshes the snapshot, so the start uses the saved settings.
            if (ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.HasSmartPageStatusChanges)
            {
                ViewModel.SaveChanges();
            }

            OperationStatusHandler operationStatusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);

            bool isDaqStarted = ViewModel.AppContext.StartDaq(operationStatusHandler);

            RefreshDeviceInfoSnapshot();

            // if data collection did not start
            string operationStatusMessage;
            // A warning appears only when the start returned false and an error was reported.
            // Inside that case, the "did not start" text is skipped only if the recorder is full,
            // a snapshot exists and it shows collection running.
            if ((operationStatusHandler.FirstReportedError != null) && (isDaqStarted == false))
            {
                if ((!ViewModel.AppContext.IsRecorderFull) || (ViewModel.DeviceInfoSnapshot == null) || (!ViewModel.DeviceInfoSnapshot.IsRunning))
                {
                    operationStatusMessage = Lang.WarningMessage_DataCollectionDidNotStart + " " + operationStatusHandler.FirstReportedError;
                    MessageBox.Show(Window.GetWindow(this), operationStatusMessage, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // The low baud rate warning depends on the application setting, not on the current
                // connection.
                if (AppSettings.ConnectionMaxBaudRate < 19200)
                {
                    MessageBox.Show(Window.GetWindow(this), Lang.WarningMessage_LowMaximumBaudRateWarning, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // Deploy message
            DeviceInfoSnapshot recorder = ViewModel.AppContext.Connection.DeviceInfo;
            // if null return
            if (recorder == null)
            {
                // Without device info the user is warned and the handler returns before any
                // reconnect.
                operationStatusMessage = Lang.WarningMessage_DataCollectionDidNotStart + " " + operationStatusHandler.FirstReportedError;
                MessageBox.Show(Window.GetWindow(this), operationStatusMessage, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // else continue with deployed message
            if (recorder.DeviceConfiguration.AlignSampleToHour == AlignSampleToHour.DeployStartDateTime)
            {
                // The deployment summary is built only when sampling is aligned to the deploy
                // start date and time.
                operationStatusMessage = "";
                DateTime deviceTime;
                // The device clock, not the PC clock, is compared with the deploy start. If it
                // can't be read, only a failure message is shown.
                if (!ViewModel.AppContext.Connection.GetIqTime(out deviceTime))
                {
                    MessageBox.Show(Window.GetWindow(this), Lang.SystemConfiguration_DeployMessageSummaryDispalyFailed, ApplicationName, MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                }
                else if (deviceTime > recorder.DeviceConfiguration.DeployStartingDateTime)
                {
                    // inconsistent time settings
                    MessageBox.Show(Window.GetWindow(this), Lang.SystemConfiguration_DeployMessageStartTimeHasPassed, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // "F1" keeps one decimal, so 12.345 free megabytes shows as "12.3".
                    operationStatusMessage += recorder.FreeMemoryMegabytes.ToString("F1") + " " + Lang.SystemConfiguration_DeployMessageFreeMegabytes + " .\n";
                    operationStatusMessage += Lang.SystemConfiguration_DeployMessageFreeSpaceSufficient + " " + recorder.FreeMemoryDays.ToString("F1") + " " + Lang.SystemConfiguration_DeployMessageDaysOfOperation + ".\n";
                    operationStatusMessage += Lang.SystemConfiguration_DeployMessageDataCollectionStartsAt + " " + recorder.DeviceConfiguration.DeployStartingDateTime.ToString("g") + "\n";
                    // Time left until sampling starts, measured on the device clock. For example,
                    // a start at 10:00:00 and a device time of 08:30:15 give 0 days 1 hours 29
                    // minutes 45 seconds.
                    var duration = recorder.DeviceConfiguration.DeployStartingDateTime - deviceTime;
                    operationStatusMessage += Lang.SystemConfiguration_DeployMessageSamplingBeginsAfter + " " + duration.Days + " " + Lang.Common_Days + " " + duration.Hours + " " + Lang.Common_Hours + " " + duration.Minutes + " " + Lang.Common_Minutes + " " + duration.Seconds + " " + Lang.Common_Seconds + ".\n\n";
                    operationStatusMessage += Lang.SystemConfiguration_DeployMessageDataWillBeRecordedToFile + " " + recorder.DeviceConfiguration.FileName + "\n\n";
                    operationStatusMessage += Lang.SystemConfiguration_DeployMessageReconnectToCheck;
                    MessageBox.Show(Window.GetWindow(this), operationStatusMessage, ApplicationName,
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }

            // Check connection
            if (!owner.CheckConnection())
            {
                return;
            }

            // The reconnect happens whether or not collection started, as long as the connection
            // is still there.
            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            owner.Connect(portNumber, true, false);
        }

        //Stop
        private void StopDaqClicked(object sender, EventArgs e)
        {
            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();

            // Fix for stopping the iq in modbus mode.
            if (ViewModel.AppContext.Connection.ComPort.IsOpen)
            {
                // A raw stop line is written whenever the port is open, before the connection
                // check. Anything waiting in the read buffer is then discarded.
                ViewModel.AppContext.Connection.ComPort.WriteLine("stop");
                ViewModel.AppContext.Connection.ComPort.ClearReadBuffer();
            }
            // Check connection
            if (!owner.CheckConnection())
            {
                return;
            }

            // After StopDaq the device is reconnected on the same port, and the snapshot is
            // refreshed last.
            ViewModel.AppContext.StopDaq();

            // Check connection
            if (!owner.CheckConnection())
            {
                return;
            }
            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            owner.Connect(portNumber, true, false);
            RefreshDeviceInfoSnapshot();
        }

        //Initialize Site Memory
        private void InitializeSiteMemoryClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            string callerMessage = Lang.ResetSiteMemory_ManualMessage;
            // Site memory reset is delegated to the main window, with a message marking it as a
            // manual request.
            owner.ResetSiteMemory(callerMessage);
        }

        //Adjust Pressure
        private void AdjustPressureInAirClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            string callerMessage = Lang.CalibratePressure_ManualMessage;
            // Pressure calibration is delegated to the main window with the manual-request message
            // and both flags false.
            owner.CalibratePressure(callerMessage, false, false);
        }


        //Set Clock     
        private void SetClockClicked(object sender, EventArgs e)
        {
            if (!StopDaqIfRunning())
            {
                return;
            }

            MainWindow owner = ViewModel.Resolver.Resolve<MainWindow>();
            // Clock setting is delegated to the main window once collection is stopped.
            owner.SetSystemClock();
        }

        #endregion

        // helper methods
        private void RefreshDeviceInfoSnapshot()
        {
            try
            {
                // False means the view model queries the device, unless the recorder is full. Its
                // NonfatalApplicationException on communication errors is handed to the shared
                // handler. "throw;" rethrows with the original stack trace only when that handler
                // does not handle the exception.
                ViewModel.RefreshDeviceInfoSnapshot(false);
            }
            catch (Exception exception)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), exception))
                {
                    throw;
                }
            }
        }

        private void SystemStatusDisplayControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        // Change DataCollectionSchedule...
        private void ChangeDataCollectionScheduleClicked(object sender, EventArgs e)
        {
            // Same stop, refresh and null-check sequence as the other editors, here opening the
            // data collection schedule editor.
            if (!StopDaqIfRunning())
            {
                return;
            }

            RefreshDeviceInfoSnapshot();
            if (ViewModel.DeviceInfoSnapshot != null)
            {
                DataCollectionScheduleEditor standardSettingsEditor
                    = new DataCollectionScheduleEditor(ViewModel) { Owner = Window.GetWindow(this) };
                standardSettingsEditor.ShowDialog();
            }
        }
    }
}
