/*
 * Hosts the application's current data session through a view model shared with the registered
 * main window, and routes keyboard and menu commands to the moving-boat or the stationary session
 * model depending on which one is open. On load it offers to email crash reports, copies cloud
 * configuration into settings, refreshes the local manual and may prompt for a software update.
 * Closing takes two passes: the first Closing event is cancelled while the user confirms and any
 * instrument connection is released, then a second Close call, with the confirmation flag cleared,
 * goes through. Files are read on a worker thread and wrapped in a session model, and the
 * connection, network RTK, toolbox and station-editing actions all read or replace
 * ViewModel.DataSession, so most handlers begin by type-testing it.
 */
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Tools;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Connect;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.LoopMethodResults;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.SmbaMethodResults;
using TalteVan.Clients.Wpf.Screens.NetworkRtk;
using TalteVan.Clients.Wpf.Screens.Stationary.DataEditing;
using TalteVan.Clients.Wpf.Screens.Stationary.Session;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Tools.CloudTools;
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using MessageBoxResult = TalteVan.Clients.Wpf.Controls.MessageBox.MessageBoxResult;

namespace TalteVan.Clients.Wpf.Screens.Main
{
    public partial class MainWindow : WindowBase<MainWindowModel>
    {
        /// <summary>
        /// Builds the window from XAML, picks a view model and defers the startup checks until the
        /// window is loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Reuses the view model of the window currently registered in WpfContext.MainWindow,
            // so another window created later shows the same session and busy state. When no
            // window is registered yet, as for the first one, a fresh model is created. OnClosed
            // relies on this sharing to decide which window disposes the model.
            ViewModel = WpfContext.MainWindow?.ViewModel ?? new MainWindowModel();

            // The startup checks in WindowLoaded show message boxes owned by this window, so they
            // are deferred until the window is loaded and can own them.
            Loaded += WindowLoaded;
        }

        /// <summary>
        /// Set in OnClosed and never reset, so anyone holding a reference can tell that this
        /// instance has already closed.
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// After the window is loaded, we check if there are any crash reports
        /// </summary>
        private async void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Crash Reporting
            if (AppLogicSettings.IsCrashReportingEnabled && CrashReporting.CrashReportsExist())
            {
                // The button array fixes the meaning of ButtonIndex: 0 is Yes, 1 is No and 2 is Do
                // not show again. The checks below depend on that order, so reordering or adding
                // buttons changes what each answer does.
                var res = (await MessageBoxEx.ShowAsync(this, Lang.Common_CrashReportsFoundSubmitToSupport, Lang.Common_Question, 1, 1, null,
                    new[] { Lang.Common_Yes, Lang.Common_No, Lang.DoNotShowAgain },
                    MessageBoxIcon.Question)).ButtonIndex;

                if (res == 2 /* Do not show again */)
                {
                    // Turning the setting off and saving it stops this prompt on later launches,
                    // because the outer condition tests it before looking for reports.
                    AppLogicSettings.IsCrashReportingEnabled = false;
                    AppLogicSettings.Save();
                }
                else if (res != 1 /* No */)
                {
                    // Every index other than 1 and 2 sends the reports, so Yes leads here.
                    // Failures while emailing are swallowed so the cloud and update checks below
                    // still run.
                    try
                    {
                        await CrashReporting.EmailCrashReports(this);
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            // Check for Cloud updates
            try
            {
                // The whole cloud block shares one try, so a failed fetch, save or download
                // silently skips the remaining setting updates and the manual refresh, and the
                // values saved on an earlier launch stay in place.
                var cloudToolResult = await CloudTools.GetLatestSoftwareConfigurationInformation("https://updates.example/software/rsq/configuration.json");

                // Cloud values are copied into settings and saved before the manual is checked, so
                // the update check below already sees the latest version even if the manual
                // download then fails.
                AppLogicSettings.CloudMainApplicationName = cloudToolResult.MainApplicationName;
                AppLogicSettings.CloudLatestVersion = cloudToolResult.LatestVersion;

                AppLogicSettings.CloudManualUrl = cloudToolResult.ManualUrl;
                AppLogicSettings.CloudManualCreationDate = cloudToolResult.ManualCreationDate;

                AppLogicSettings.CloudConfigurationFileModifiedDate = cloudToolResult.ConfigurationFileModifiedDate;

                AppLogicSettings.CloudSoftwareDownloadUrl = cloudToolResult.SoftwareDownloadUrl;
                AppLogicSettings.Save();

                // The manual is kept as a fixed file name inside a Manual folder under the
                // internal data folder.
                var manualFolderPath = PortableIO.PathCombine(PlatformUtilities.InternalDataFolder, "Manual");
                var manualFilePath = PortableIO.PathCombine(manualFolderPath, "rsq-manual.pdf");

                // The manual is fetched again whenever the locally recorded creation date differs
                // from the cloud date in either direction, or when the file is missing, for
                // instance after the data folder was emptied.
                if (AppLogicSettings.LocalManualCreationDate != AppLogicSettings.CloudManualCreationDate
                    || !File.Exists(manualFilePath))
                {
                    // The local date is advanced only when the download reports success, so a
                    // failed download leaves the dates different and is retried on the next
                    // launch.
                    if (await CloudTools.DownloadManualFromCloud(AppLogicSettings.CloudManualUrl, manualFilePath))
                    {
                        AppLogicSettings.LocalManualCreationDate = AppLogicSettings.CloudManualCreationDate;
                        AppLogicSettings.Save();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Check for software updates
            if (AppLogicSettings.SoftwareUpdateCheckFrequency != SoftwareUpdateCheckFrequency.Never
                && AppLogicSettings.LastSoftwareUpdateCheck
                    + AppLogicSettings.SoftwareUpdateCheckFrequency.GetTimeSpan() < DateTime.UtcNow)
            {
                // SWR-CLD-SoftwareUpdates-CheckOnceAperiod
                var latestVersion = new Version(AppLogicSettings.CloudLatestVersion);
                // Version compares numerically, component by component, so a cloud value of 3.10
                // counts as newer than 3.2 even though the text 3.10 sorts before it. The
                // constructor throws on text it cannot parse, and that happens here outside any
                // try.
                var currentVersion = new Version("3.2");

                // The prompt appears only when the cloud version is strictly greater; an equal or
                // older value skips straight to recording the check time.
                if (latestVersion > currentVersion)
                {
                    // SWR-CLD-SoftwareUpdates: is displayed only when an update is available
                    var res = (await MessageBoxEx.ShowAsync(this,
                        Lang.Common_SoftwareUpdateCheck_NewVersionAvailable,
                        Lang.Common_Question, 1, 1, null,
                        new[] { Lang.Common_Yes, Lang.Common_No, Lang.DoNotShowAgain },
                        MessageBoxIcon.Question)).ButtonIndex;

                    // Choosing No returns before LastSoftwareUpdateCheck is written, so the
                    // question comes back on the next load instead of waiting out the configured
                    // period.
                    if (res == 1 /* No */)
                        return;
                    else if (res == 2 /* Do not show again */)
                    {
                        // Setting the frequency to Never and saving it disables the whole check on
                        // later launches through the first part of the outer condition.
                        AppLogicSettings.SoftwareUpdateCheckFrequency = SoftwareUpdateCheckFrequency.Never;
                        AppLogicSettings.Save();
                        return;
                    }

                    // Yes hands the cloud download address to Process.Start and then falls
                    // through, so the check time is still recorded.
                    Process.Start(AppLogicSettings.CloudSoftwareDownloadUrl);
                }

                // Reached when no newer version exists or after Yes. The next check is due once
                // the frequency's time span has passed since this UTC time; with a seven-day span,
                // for example, a check made now is repeated only on a load more than seven days
                // later.
                AppLogicSettings.LastSoftwareUpdateCheck = DateTime.UtcNow;
                AppLogicSettings.Save();
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////

        protected override async void OnClosing(CancelEventArgs e)
        {
            // While confirmation is on, the close is cancelled synchronously, before the first
            // await returns control to WPF, and the decision is made afterwards. A confirmed close
            // is therefore issued again below as a new Close call rather than by clearing
            // e.Cancel, which WPF has already read by then.
            if ((WpfContext.ConfirmMainWindowClosing))
            {
                // I noticed that a secondary windows could close the main window.
                // Being Modal windows, the 2 calls to ShowAsync below were multiple opened
                //
                // Did set e.Cancel=true before the await functions to stop this multiple openings, in case of need
                e.Cancel = true;

                // We want to be able to recover the data if the computer has a power outage, the software crashes,
                // or the user closes it un-intentionally
                ViewModel.DataSession?.CommitPendingChangesToTemporaryStorage();

                // Every branch below assigns res, and only index 0 is taken as consent to close,
                // whichever message and button set was shown.
                MessageBoxResult res;

                // SWR-MVP-EDT-ExitScreen-CloseScreenConfirmation
#warning SWR-MVP-EDT-ExitScreen-CloseScreenConfirmation: Covered in multiple places, no need to defined here

                if ((ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement != null
                    || (ViewModel.DataSession as StationaryDataSessionModel)?.IsRealTimeDataCollectionActive == true)
                {
                    // SWR-MVP-EDT-ExitScreen-BlockWhileRealTimeProcessingIsInProgress

                    await MessageBoxEx.ShowAsync(this,
                        Lang.Common_DataCollection_PleaseFinishActiveRealTimeMeasurement,
                        title: Lang.Common_Error,
                        icon: MessageBoxIcon.Error);

                    // A synthetic result at index 1 makes the shared check below behave as Cancel,
                    // so the window stays open while a real-time measurement or stationary
                    // collection is running.
                    res = new MessageBoxResult(1, Lang.Common_Cancel);
                }
                else if (ViewModel.DataSession != null
                    && !(ViewModel.DataSession.IsDataCollection)
                    && ViewModel.DataSession.HasUnsavedChanges)
                {
                    // SWR-MVP-EDT-ExitScreen-CloseScreenConfirmationIfChangesPresent
                    res = await MessageBoxEx.ShowAsync(this,
                        Lang.Common_AllChangesWillBeLost,
                        title: Lang.Common_Warning,
                        icon: MessageBoxIcon.Warning,
                        buttons: MessageBoxEx.ContinueCancelButtons, defaultButton: 1,
                        cancelButton: 1);
                }
                else if (ViewModel.DataSession != null
                    && ViewModel.DataSession.IsDataCollection)
                {
                    // SWR-MVP-DC-Main-CloseSessionWarning
                    //
                    // If close session while data collection of either type is in progress, prompt the user with message saying 
                    //
                    //      “You are closing RSQ with a data collection session in progress. If you continue, all changes will be lost. Do you want to continue?”
                    //
                    // and two options “Continue” or “Cancel”.

                    res = await MessageBoxEx.ShowAsync(this,
                        Lang.Common_ClosingWithDataCollectionSessionInProgressWarning,
                        title: Lang.Common_Warning,
                        icon: MessageBoxIcon.Warning,
                        buttons: MessageBoxEx.ContinueCancelButtons, defaultButton: 1,
                        cancelButton: 1);
                }
                else
                {
                    // SWR-MVP-EDT-ExitScreen-ClosingWithoutSavingPromptContent
                    res = await MessageBoxEx.ShowAsync(this,
                        Lang.Wpf_Main_CloseApplication,
                        title: Lang.Common_Confirmation,
                        icon: MessageBoxIcon.Question,
                        defaultButton: 0, cancelButton: 1,
                        buttons: MessageBoxEx.OkCancelButtons);
                }



                // In both the Continue/Cancel and OK/Cancel sets the first button is Continue or
                // OK, so index 0 is the only answer that proceeds to closing.
                if (res.ButtonIndex == 0)
                {
                    // An active instrument connection is released before closing; with no driver
                    // the window closes straight away.
                    if (AppLogicContext.Connection.ConnectionDriver != null)
                    {
                        // The busy overlay blocks the UI during the wait below. It is not ended
                        // here because the window is about to close.
                        ViewModel?.BusyStatus.StartUIBlockingOperation(Lang.Common_ClosingActiveConnection, false);

                        // Assigning null to the driver is how this code drops a connection;
                        // Disconnect releases it the same way.
                        AppLogicContext.Connection.ConnectionDriver = null;

                        // Gives the released connection a fixed 3.5 seconds before the close goes
                        // ahead.
                        await Task.Delay(3500);
                    }


                    // Must be cleared before Close so the re-entered OnClosing skips the
                    // confirmation block; if it stayed set, that close would be cancelled again
                    // and the prompt would repeat.
                    WpfContext.ConfirmMainWindowClosing = false;

                    // ReSharper disable once PossibleNullReferenceException
                    Application.Current?.MainWindow?.Close();
                }
            }

            // Runs at once when confirmation is off. In the confirmation path it runs only after
            // the awaits, when the Closing event has already been handled.
            base.OnClosing(e);
        }


        /// <summary>
        /// Runs once the window has actually closed, after a close that was not cancelled.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;

            // A view model shared with WpfContext.MainWindow is left for that window to dispose.
            if (this == WpfContext.MainWindow || !ReferenceEquals(ViewModel, WpfContext.MainWindow?.ViewModel))
                ViewModel?.Dispose();

            // If the main window was closed, also close any opened dialogs and the application will shut down.
            if (this == WpfContext.MainWindow)
                Application.Current.Shutdown();
        }


        /// <summary> F5: used in the MB Advanced and Stationary Start Data Collection. </summary>
        private void F5CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Routes the F5 binding to the same logic that ProcessGoCommand offers to other
            // callers.
            ProcessGoCommand();
        }

        /// <summary> F5: used in the MB Advanced and Stationary Start Data Collection. </summary>
        public async void ProcessGoCommand()
        {
            // Only an open moving-boat session in data-collection mode accepts the command;
            // stationary sessions, edit sessions and the case with no session return silently.
            if (!(ViewModel?.DataSession is MovingBoatDataSessionModel dataSession)
                // SWR-UI-MB-DataCollection-A-DslgoPreResponseAllowedWhile
                || !dataSession.IsDataCollection
                // SWR-UI-MB-DataCollection-A-DslgoPreResponseAllowedWhile
                // SWR-UI-MB-DataCollection-A-DslgoPreResponseDataCollectionMeasurement
#warning SWR-UI-MB-DataCollection-A-DslgoPreResponseDataCollectionMeasurement covered in MovingBoatAdcpMeasurementPanel.cs, ViewModel_PropertyChanged catching 'NextStepPrompt'
                )
                // SWR-UI-MB-DataCollection-A-DslgoPreResponseOtherwiseNotAllowed
                return;

            // Captured once, so both the edge dialogs and the finally blocks work on this same
            // measurement object for as long as they are open.
            var measurementToProcess = dataSession.RealTimeAdcpMeasurement;

            if (measurementToProcess == null)
            {
                // With no measurement in progress, F5 starts a new transect instead of advancing a
                // step, and sampling is not started automatically.
                AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect,
                    startSamplingAutomatically: false);
                return;
            }

            // The command processor advances the real-time step on the session and returns which
            // follow-up, if any, this window must show; a value that matches none of the cases
            // does nothing.
            switch (MovingBoatAdcpMeasurementCommandProcessor.ProcessGoToNextRealtimeStepCommand(dataSession))
            {
                case GoToNextStepPostCommandOperation.ShowNoSamplesCollectedError:
                    // Too few samples only produces a message with a Close button; nothing else
                    // changes here.
                    await MessageBoxEx.ShowAsync(this, Lang.Common_NotEnoughSamplesCollected,
                        button: Lang.Common_Close, icon: MessageBoxIcon.CustomOrNone);

                    break;

                case GoToNextStepPostCommandOperation.ShowEndEdgeDialog:
                    // Normally SWR-MVP-EP-DataCollection uses IsEdgeProcessingAuto to allow Diamond processing
                    // but Diamond is never used for RealTime, so we can ignore it by temporarily negating it i can reuse the existing mechanism

                    measurementToProcess.IsRealTimeAutoEdgeProcessingEnabled = false;

                    // The try/finally switches auto edge processing back on even when the dialog
                    // throws or is closed without a result.
                    try
                    {
                        // The dialog starts from the transect's current edge configuration in
                        // end-edge mode and is given the collection's local-time UTC offset.
                        var edgeConfigDialog = new MovingBoatEdgeConfigurationDialog(
                                measurementToProcess.TransectSetup.EdgeConfiguration,
                                EdgeConfigurationMode.EndEdge,
                                measurementToProcess.TransectSetup.SoftwareInformation.DataCollectionLocalTimeUtcOffset,
                                false,
                                true);

                        await edgeConfigDialog.ShowAsync(this);

                        // A null result means the dialog was dismissed, and the transect setup is
                        // then left exactly as it was.
                        if (edgeConfigDialog.ViewModel.GetResult() != null)
                        {
                            // The setup is replaced by a clone carrying the new edge configuration
                            // rather than edited in place, so the change takes effect through this
                            // property assignment.
                            measurementToProcess.TransectSetup = measurementToProcess.TransectSetup
                                .CloneWithChanges(edgeConfiguration: edgeConfigDialog.ViewModel.GetResult());

                            // See SWR-MVP-EP-DataProcessingRTK
                            // Not really needed; just trigger the recalculations if the edges window determined that a property affecting the calculations was changed.
                        }
                    }
                    finally
                    {
                        // Restore the original value, processing will run normally
                        measurementToProcess.IsRealTimeAutoEdgeProcessingEnabled = true;
                    }

                    break;

                case GoToNextStepPostCommandOperation.ShowStartEdgeDialog:
                    // Same flow as the end-edge case but in start-edge mode; auto edge processing
                    // is again paused only while the dialog is open.
                    measurementToProcess.IsRealTimeAutoEdgeProcessingEnabled = false;

                    try
                    {
                        // Same arguments as the end-edge dialog apart from the mode.
                        var edgeConfigDialog = new MovingBoatEdgeConfigurationDialog(
                                measurementToProcess.TransectSetup.EdgeConfiguration,
                                EdgeConfigurationMode.StartEdge,
                                measurementToProcess.TransectSetup.SoftwareInformation.DataCollectionLocalTimeUtcOffset,
                                false,
                                true);

                        await edgeConfigDialog.ShowAsync(this);

                        if (edgeConfigDialog.ViewModel.GetResult() != null)
                        {
                            measurementToProcess.TransectSetup = measurementToProcess.TransectSetup
                                .CloneWithChanges(edgeConfiguration: edgeConfigDialog.ViewModel.GetResult());
                        }
                    }
                    finally
                    {
                        measurementToProcess.IsRealTimeAutoEdgeProcessingEnabled = true;
                    }

                    break;

                case GoToNextStepPostCommandOperation.ShowApplyLoopDialog:
                    // The loop and SMBA result dialogs receive the whole session in real-time
                    // mode, not only the captured measurement.
                    await new MovingBoatLoopMethodResultsDialog(dataSession, realTimeSession: true).ShowAsync(this);
                    break;

                case GoToNextStepPostCommandOperation.ShowApplySmbaDialog:
                    await new MovingBoatSmbaMethodResultsDialog(dataSession, realTimeSession: true).ShowAsync(this);
                    break;

                case GoToNextStepPostCommandOperation.None:
                case GoToNextStepPostCommandOperation.ShowPleaseWaitForInstrumentToStartSampling:
                    // The status window shows the instrument starting to sample.
                    break;
            }
        }


        /// <summary>
        /// Advanced or Standard MB Measurement Results: go to previous or next profile
        /// Stationary: go to previous or next station
        /// </summary>
        private void PreviousSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Dispatches by session type. With no session, or a session of any other type, the
            // command does nothing; the size of the step is up to the command processors.
            if (ViewModel?.DataSession is MovingBoatDataSessionModel movingBoatDataSession)
                MovingBoatAdcpMeasurementCommandProcessor.ProcessPreviousSampleCommand(movingBoatDataSession);
            else if (ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession)
                StationaryCommandProcessor.ProcessPreviousSampleCommand(stationaryDataSession);
        }

        /// <summary>
        /// Advanced or Standard MB Measurement Results (when not MeasurementDataCollection): go to previous or next profile
        /// Stationary: go to previous or next station
        /// </summary>
        private void NextSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Same dispatch as PreviousSampleCommand, moving one step forward instead of back.
            if (ViewModel?.DataSession is MovingBoatDataSessionModel movingBoatDataSession)
                MovingBoatAdcpMeasurementCommandProcessor.ProcessNextSampleCommand(movingBoatDataSession);
            else if (ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession)
                StationaryCommandProcessor.ProcessNextSampleCommand(stationaryDataSession);
        }

        private void FastPreviousSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Fast variant of the backward step; how far it jumps is decided by the command
            // processor of the session type.
            if (ViewModel?.DataSession is MovingBoatDataSessionModel movingBoatDataSession)
                MovingBoatAdcpMeasurementCommandProcessor.ProcessFastPreviousSampleCommand(movingBoatDataSession);
            else if (ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession)
                StationaryCommandProcessor.ProcessFastPreviousSampleCommand(stationaryDataSession);
        }

        private void FastNextSampleCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Fast variant of the forward step, with the same dispatch by session type.
            if (ViewModel?.DataSession is MovingBoatDataSessionModel movingBoatDataSession)
                MovingBoatAdcpMeasurementCommandProcessor.ProcessFastNextSampleCommand(movingBoatDataSession);
            else if (ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession)
                StationaryCommandProcessor.ProcessFastNextSampleCommand(stationaryDataSession);
        }


        /// <summary>
        /// Connects the client with a instrument: if the user clicks 'Ge connected'
        /// </summary>
        public async Task<bool> Connect(bool clientCanWorkWithSimulatedConnections)
        {
            // Any state other than Disconnected, including one that is still connecting, is
            // reported as success without opening the dialog.
            if (ViewModel.Connection.Status.State != ConnectionState.Disconnected)
                return true;

            // SWR-MVP-AnyScreen-RSQ-Connect-OpenConnectSelectWindow
            var connectDialog = new ConnectDialog(clientCanWorkWithSimulatedConnections);

            // SWR-MVP-AnyScreen-RSQ-Connect-OpenConnectSelectWindow
            // SWR-MVP-AnyScreen-RSQ-Connect-CloseConnectSelectWindow
            // SWR-MVP-AnyScreen-RSQ-Connect-TimeoutOnDisconnect
            // SWR-MVP-AnyScreen-RSQ-Connect-TimeoutOnConnect
            bool conResult = await connectDialog.ShowAsync(this);

            // The internal BLE flag is written only after a successful connection, so a cancelled
            // dialog leaves the previous value untouched.
            if (conResult)
                AppLogicContext.Connection.IsInternalBleConnectionUsed = connectDialog.ViewModel.ConnectionType.SelectedNativeValue == ConnectionType.InternalBle;

            // The dialog's own result is returned, so callers can stop when the user cancelled.
            return conResult;
        }

        public async Task<bool> CheckMinimumFirmwareVersionForDataCollection()
        {
            // No connection at all passes the check, as does a simulated connection below, so only
            // a real instrument can be blocked.
            if (AppLogicContext.Connection.ConnectionDriver == null)
                return true;

            if (AppLogicContext.Connection.ConnectionDriver is SimulatedConnection)
                return true;

            // FW must be at least V1.06 for data collection using Instrument&Something, Moving Boat, and Stationary software types.
            // FW V1.06 was released on 01/31/2020;
            if (AppLogicContext.Connection.SystemInfo?.InstrumentVersion < 106)
            {
                // If SystemInfo is null the lifted comparison is false and the check passes. The
                // message adds the minimum version formatted with two decimals in the invariant
                // culture, so the separator is a dot whatever the UI culture is.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                    Lang.Common_ErrorFirmwareVersionInvalidPleaseUpgrade
                    + "\r\n" + Lang.Common_MinimumFirmwareVersionRequired + ": v" + AppLogicConstants.SupportedFirmwareVersionV106.ToString("F2", CultureInfo.InvariantCulture),
                    Lang.Common_Error,
                    icon: MessageBoxIcon.CustomOrNone);

                // False is returned only after the user has been shown why the version is not
                // accepted.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the connection driver and returns to disconnected state
        /// </summary>
        public async Task<bool> Disconnect()
        {
            // Disconnecting is refused while the driver is sampling or running a utility, or while
            // real-time collection is active; the user is told and false is returned.
            if ((ViewModel.Connection.ConnectionDriver?.IsSamplingOrUtilitiesOperationInProgress == true)
                                || (ViewModel.DataSession?.IsRealTimeDataCollectionActive == true))
            {
                await MessageBoxEx.ShowAsync(this,
                    Lang.Common_DataCollection_PleaseFinishActiveRealTimeMeasurement,
                    title: Lang.Common_Error,
                    icon: MessageBoxIcon.Error);

                return false;
            }

            // Releasing the driver is the whole disconnect, and true reports that it was done.
            ViewModel.Connection.ConnectionDriver = null;
            return true;
        }


        /// <summary>
        /// opens NetworkRtk dialog to setup the connection
        /// </summary>
        public async Task<bool> NetworkRtkConnect(bool isBetaOptionsVisible = false)
        {
            // Returns the dialog's own result; the dialog works directly on the view model's
            // NetworkRtkConnection object.
            return await new NetworkRtkDialog(ViewModel.NetworkRtkConnection, isBetaOptionsVisible).ShowAsync(this);
        }

        public async Task<bool> NetworkRtkDisconnect()
        {
            // Raises the NTRIP client's stop flag and marks the state as Disconnecting. The loop
            // below then polls once a second until the status compares equal to a Disconnected
            // status, and only then tells the user.
            ViewModel.NetworkRtkConnection.NetworkRtkConnectionDriver.NtripClient.StopNtrip = true;
            ViewModel.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnecting);

            //Wait for the disconnection to finish
            while (ViewModel.NetworkRtkConnection.Status != new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected))
            {
                await Task.Delay(1000);
            }

            await MessageBoxEx.ShowAsync(this,
                    Lang.NetworkRtk_NetworkRtkConnectionDisconnected);

            return true;
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        private void ShowSummaryPanel(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles the persisted setting and saves it at once, so the panel state carries over
            // to the next launch.
            AppLogicSettings.MovingBoatShowSummaryPanel = !AppLogicSettings.MovingBoatShowSummaryPanel;
            AppLogicSettings.Save();
        }

        private void ShowQCWarningsPanel(object sender, ExecutedRoutedEventArgs e)
        {
            // Same toggle-and-save pattern for the QC warnings panel.
            AppLogicSettings.MovingBoatShowQCWarnings = !AppLogicSettings.MovingBoatShowQCWarnings;
            AppLogicSettings.Save();
        }

        /// <summary>
        /// SWR-MVP-DC-Main-KeyboardShortcut
        /// </summary>
        private void CancelMeasurement(object sender, ExecutedRoutedEventArgs e)
        {
            // Keyboard-shortcut entry point for the cancel logic that ProcessCancelMeasurement
            // also offers to other callers.
            ProcessCancelMeasurement();
        }

        /// <summary>
        /// SWR-MVP-DC-Main-KeyboardShortcut
        /// </summary>
        public async void ProcessCancelMeasurement()
        {
            // Only a moving-boat session with a measurement in progress is affected; in every
            // other case the shortcut does nothing.
            var movingBoatDataSession = ViewModel?.DataSession as MovingBoatDataSessionModel;

            if (movingBoatDataSession?.RealTimeAdcpMeasurement != null)
            {
                // The measurement has been cancelled before finishing it
                // SWR-CLD-DataQuality-MovingBoat-DataCollection-Messages
                if (movingBoatDataSession.RealTimeAdcpMeasurement.Samples.Any(s => s.SampleType != MovingBoatSampleType.StartEdge && s.SampleType != MovingBoatSampleType.EndEdge))
                {
                    // Confirmation is asked only when the measurement holds samples other than
                    // start and end edges, so a measurement with edge samples alone is discarded
                    // without a prompt. Any answer whose text is not Continue, including closing
                    // the box, keeps the measurement.
                    if ((await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                        Lang.Common_AllDataWillBeLost,
                        title: Lang.Common_Warning,
                        icon: MessageBoxIcon.Warning,
                        buttons: MessageBoxEx.ContinueCancelButtons, defaultButton: 1,
                        cancelButton: 1)).ButtonText != Lang.Common_Continue)
                        return;
                }

                // The in-progress measurement is discarded before the export, so the export below
                // deals only with the session's measurement list.
                movingBoatDataSession.DiscardRealtimeAdcpMeasurement();

                // Automatic MATLAB export runs only when enabled and when the session still holds
                // at least one measurement. Files that already exist are skipped, so repeated
                // cancels do not rewrite earlier exports.
                if (WpfSettings.MovingBoatAutomaticMatlabExport && movingBoatDataSession.AdcpMeasurements.Count > 0)
                {
                    await MatlabExporter.ExportToMatlab(Window.GetWindow(this), movingBoatDataSession, exportAll: true, skipFilesThatArePresent: true, intermediateMatlabExport: false);
                }
            }
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        private bool AreToolboxCommandsEnabled
        {
            get
            {
                // Stationary sessions enable the toolbox unless real-time collection is active.
                if (ViewModel.DataSession is StationaryDataSessionModel stationaryDataSession)
                    return !stationaryDataSession.IsRealTimeDataCollectionActive;

                if (ViewModel.DataSession is MovingBoatDataSessionModel movingBoatDataSession)
                {
                    // During real-time collection, the toolbox is enabled only between steps
                    // (current step Idle). Otherwise a selected measurement is required.
                    if (movingBoatDataSession.RealTimeAdcpMeasurement != null)
                        return movingBoatDataSession.RealTimeAdcpMeasurement.RealTimeCurrentStep == MovingBoatSampleType.Idle;
                    else
                        return movingBoatDataSession.SelectedAdcpMeasurement != null;
                }

                // With no session, or a session of another type, the toolbox is disabled; the
                // handlers below depend on this to stop before they touch a null session.
                return false;
            }
        }


        // SWR-MVP-AnyScreen-RSQ-Toolbox
        
        /// <summary>
        /// used by Toolbox button in Start Data Collection and Data Edit
        /// </summary>
        // SWR-MVP-SUI-ShowHideToolbox
        private void ShowToolboxPopup(object sender, ExecutedRoutedEventArgs e)
        {
             // Toggles visibility, whereas HideToolboxPopup only ever hides it.
             ViewModel.IsToolboxPanelVisible = !ViewModel.IsToolboxPanelVisible;
        }

        /// <summary>
        /// used by Toolbox button in Start Data Collection and Data Edit
        /// </summary>
        // SWR-MVP-SUI-ShowHideToolbox
        private void HideToolboxPopup(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.IsToolboxPanelVisible = false;
        }

        private async void ShowToolboxSiteInformationDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Each toolbox handler checks AreToolboxCommandsEnabled itself, so a disabled state
            // stops the handler however it was invoked.
            if (!AreToolboxCommandsEnabled)
                return;

            // Stationary sessions open the SiteInformation section of the report view on the
            // stationary session with the Edit caption. Moving-boat sessions open it on the
            // measurement in progress, or else on the selected one.
            if (ViewModel.DataSession?.IsStationary == true)
            {
                // SWR-MVP-ST-DataEditing-CheckForStationSelected etc.
                // handled by the CanExecute of the command
                await StationarySessionView.HandleGlobalReportViewOnChangeSection(this, (ViewModel.DataSession as StationaryDataSessionModel), "SiteInformation", Lang.Common_Edit);
            }
            else if (ViewModel.DataSession != null)
            {
                // SWR-MVP-MB-DataEdit-CheckForMeasurementSelected etc.
                // handled by the CanExecute of the command
                await MovingBoatAdcpMeasurementPanel.HandleGlobalReportViewOnChangeSection(this,
                    /* SWR-MVP-MB-MeasurementEdit */ (ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement /* SWR-MVP-MB-MeasurementEdit */
                    ?? (ViewModel.DataSession as MovingBoatDataSessionModel)?.SelectedAdcpMeasurement, "SiteInformation");
            }
        }

        private async void ShowToolboxSystemConfigurationDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Same enabled check as the other toolbox handlers.
            if (!AreToolboxCommandsEnabled)
                return;

            // Opens the SystemConfiguration section, following the same stationary or moving-boat
            // split as the site information handler.
            if (ViewModel.DataSession?.IsStationary == true)
            {
                // SWR-MVP-ST-DataEditing-CheckForStationSelected etc.
                // handled by the CanExecute of the command
                await StationarySessionView.HandleGlobalReportViewOnChangeSection(this, (ViewModel.DataSession as StationaryDataSessionModel), "SystemConfiguration", Lang.Common_Edit);
            }
            else if (ViewModel.DataSession != null)
            {
                // SWR-MVP-MB-DataEdit-CheckForMeasurementSelected etc.
                // handled by the CanExecute of the command
                await MovingBoatAdcpMeasurementPanel.HandleGlobalReportViewOnChangeSection(this,
                    /* SWR-MVP-MB-MeasurementEdit */ (ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement /* SWR-MVP-MB-MeasurementEdit */
                    ?? (ViewModel.DataSession as MovingBoatDataSessionModel)?.SelectedAdcpMeasurement, "SystemConfiguration");
            }
        }

        private async void ShowToolboxMovingBoatEdgeConfigurationOrStationaryQualityConfigurationDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // The same toolbox entry opens different sections depending on the session type.
            if (!AreToolboxCommandsEnabled)
                return;
 
            // Stationary sessions get the QualityConfiguration section, while moving-boat sessions
            // get EdgeConfiguration on the measurement in progress or the selected one.
            if (ViewModel.DataSession?.IsStationary == true)
            {
                // SWR-MVP-ST-DataEditing-CheckForStationSelected etc.
                // handled by the CanExecute of the command
                // SWR-MVP-ST-QualityConfiguration
                await StationarySessionView.HandleGlobalReportViewOnChangeSection(this, (ViewModel.DataSession as StationaryDataSessionModel), "QualityConfiguration", Lang.Common_Edit);
            }
            else if (ViewModel.DataSession != null)
            {
                // SWR-MVP-MB-DataEdit-CheckForMeasurementSelected etc.
                // handled by the CanExecute of the command
                // SWR-MVP-MB-EdgeConfiguration
                await MovingBoatAdcpMeasurementPanel.HandleGlobalReportViewOnChangeSection(this,
                    /* SWR-MVP-MB-MeasurementEdit */ (ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement /* SWR-MVP-MB-MeasurementEdit */
                    ?? (ViewModel.DataSession as MovingBoatDataSessionModel)?.SelectedAdcpMeasurement, "EdgeConfiguration");
            }
        }

        private async void ShowToolboxExtrapolationConfigurationDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Extrapolation settings exist only for moving boat, so stationary sessions return
            // without action after the enabled check.
            if (!AreToolboxCommandsEnabled)
                return;

            // SWR-UI-MB-Toolbox-CheckForMeasurementSelected
            // handled by the CanExecute of the command

            if (ViewModel.DataSession?.IsStationary == true)
            {
                // Toolbox not shown in Start Data Collection for Stationary; see SWR-UI-ST-Toolbox
                return;
            }

            // Once the enabled check has passed and the session is not stationary, it is a
            // moving-boat session, so the measurement passed is the real-time one or else the
            // selected one.
            await MovingBoatAdcpMeasurementPanel.HandleGlobalReportViewOnChangeSection(this,
                /* SWR-MVP-MB-MeasurementEdit */ (ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement /* SWR-MVP-MB-MeasurementEdit */
                ?? (ViewModel.DataSession as MovingBoatDataSessionModel)?.SelectedAdcpMeasurement, "ExtrapolationConfiguration");
        }

        private async void ShowToolboxCalculationThresholdsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Same guards as the extrapolation handler: the enabled check first, then an early
            // return for stationary sessions.
            if (!AreToolboxCommandsEnabled)
                return;

            // SWR-UI-MB-Toolbox-CheckForMeasurementSelected
            // handled by the CanExecute of the command

            if (ViewModel.DataSession?.IsStationary == true)
            {
                // Toolbox not shown in Start Data Collection for Stationary; see SWR-UI-ST-Toolbox
                return;
            }

            // Opens the CalculationThresholds section on the real-time measurement, or on the
            // selected one when none is running.
            await MovingBoatAdcpMeasurementPanel.HandleGlobalReportViewOnChangeSection(this,
                /* SWR-MVP-MB-MeasurementEdit */ (ViewModel.DataSession as MovingBoatDataSessionModel)?.RealTimeAdcpMeasurement /* SWR-MVP-MB-MeasurementEdit */
                ?? (ViewModel.DataSession as MovingBoatDataSessionModel)?.SelectedAdcpMeasurement, "CalculationThresholds");
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        private async void OpenConnectDialogShortcutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The shortcut allows simulated connections and ignores the result returned by
            // Connect.
            await Connect(clientCanWorkWithSimulatedConnections: true);
        }

        /// <summary>
        /// SWR-MVP-AnyScreen-RSQ-RecordedFiles-OpenFile
        /// </summary>
        private async void OpenFileShortcutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Shortcut entry point; OpenFile itself returns at once when a session is already
            // open.
            await OpenFile();
        }

        /// <summary>
        /// SWR-MVP-AnyScreen-RSQ-RecordedFiles-OpenFile
        /// </summary>       
        public async Task OpenFile()
        {
            // SWR-RCD-BE-DataRefactoring-CmdLineOpenAnySingleFile-Bugfix
            if (ViewModel.DataSession != null)
                return;

            // SWR-RCD-BE-DataRefactoring-CmdLineOpenAnySingleFile-Bugfix
            ChartsDisplayData.ResetZoomAndColorMapRanges();

            // WINRT-SettingRecordedFilesFolder
            if (!PlatformUtilities.IsDataStorageLocationConfigured)
            {
                // Opening needs a configured storage location; without one the user is told and
                // nothing is read.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Wpf_Common_PleaseConfigureDataStorageLocation, Lang.Common_Error, icon: MessageBoxIcon.CustomOrNone);
                return;
            }

            // Ensures the recorded-files folder exists before the dialog is shown and any file is
            // read.
            AppLogicUtilities.EnsureRecordedFilesStorageFolderExists();

            // These semicolon-separated patterns are used both for the dialog filters and for the
            // extension test after selection.
            string oldRiverSurveyorFileExtensions = "*.riv;*.rivr;*.sta;*.ccal";

            // SWR-MVP-AnyScreen-RSQ-RecordedFiles-OpenFile-TestData
            bool openTestData = !Keyboard.IsKeyDown(Key.LeftShift)
                && !Keyboard.IsKeyDown(Key.RightShift)
                && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt));

            // Holding Alt without Shift when the command runs switches to the test-data filter;
            // otherwise the standard list is built. Each entry pairs a label and its patterns with
            // a bar, and the entries are joined by bars into the single Filter string, for example
            // label|*.a;*.b|label2|*.c. Every condition is true, so all five entries are kept; the
            // null filter would drop any entry whose condition became false.
            var dialog = openTestData
                ? new OpenFileDialog() { Filter = "Test Data|*.ydff", Multiselect = true }
                : new OpenFileDialog()
                {
                    Filter = string.Join("|", new[]
                    {
                        // "*.rsqmb;*.rsqst;x"
                        true
                            ? Lang.Common_All + " " + Lang.Common_Files + $"|*{DataCollectionProcess.MovingBoat.GetPackedFileExtension()};*{DataCollectionProcess.Stationary.GetPackedFileExtension()};{oldRiverSurveyorFileExtensions}"
                            : null,

                        // "*.rsqmb;*.rsqst;"
                        true && true
                            // SWR-MVP-MB-DataEdit-FileChooser
                            // SWR-MVP-ST-DataEditing-ShortcutsMenu-betaonly
                            ? DataCollectionProcess.MovingBoat.Translate() + " & " + DataCollectionProcess.Stationary.Translate() + "  " + Lang.Common_Files
                                + $"|*{DataCollectionProcess.MovingBoat.GetPackedFileExtension()};*{DataCollectionProcess.Stationary.GetPackedFileExtension()}"
                            : null,

                        // "*.rsqmb;"
                        true
                            ? DataCollectionProcess.MovingBoat.Translate() + "  " + Lang.Common_Files
                                + $"|*{DataCollectionProcess.MovingBoat.GetPackedFileExtension()}"
                            : null,

                        // "*.rsqst;"
                        true
                            ? DataCollectionProcess.Stationary.Translate() + "  " + Lang.Common_Files
                                + $"|*{DataCollectionProcess.Stationary.GetPackedFileExtension()}"
                            : null,

                        // "x"
                        true
                            ? $"RS M9/S5  {Lang.Common_Files}|{oldRiverSurveyorFileExtensions}"
                            : null,
                    }.Where(f => f != null)),
                    Multiselect = true,
                };

            // when Open is clicked, the return value is True, False if cancel
            if ((dialog.ShowDialog(Window.GetWindow(this)) != true))
                return;

            // if any STA file then all selected are STA
            var openOldRiverSurveyorFiles = dialog.FileNames.Any(@file => oldRiverSurveyorFileExtensions.Contains(Path.GetExtension(@file).ToLower()));

            // The extension test is a substring search in the pattern string: RUN1.STA lowercases
            // to .sta, which occurs in it, so the whole selection is treated as old-format files
            // as soon as any one file matches.
            try
            {
                // Assigned inside the worker lambda and read only after the awaited task has
                // finished.
                DataSession session = null;

                // The busy overlay covers the read and ends when the using block exits, whether
                // the read succeeded or threw.
                using (new UIBlockingOperation(ViewModel.BusyStatus, Lang.Common_ReadingData))
                {
                    // Reading runs on a thread-pool thread, and an exception thrown inside comes
                    // back through the await into the catch below.
                    await Task.Run(() =>
                    {
                        // Packed session files must be opened one at a time: choosing several
                        // files when any of them has one of these extensions throws, and the catch
                        // shows the message.
                        string[] movingBoatAndStationaryFileExtensions = { ".rsqmb", ".rsqst" };

                        // No need: SWR-MVP-MB-DataEdit-FileChooser
                        if (dialog.FileNames.Length > 1 && dialog.FileNames.Any(@file => movingBoatAndStationaryFileExtensions.Contains(Path.GetExtension(@file).ToLower())))
                            throw new IOException(Lang.MovingBoat_PleaseSelectSingleMbOrStFile);

                        // An old-format selection becomes a stationary session if any file ends
                        // with .STA, in any letter case; otherwise all selected files build one
                        // moving-boat session.
                        if (openOldRiverSurveyorFiles)
                        {                            
                            if (dialog.FileNames.Any(fn => fn.EndsWith(".STA", StringComparison.OrdinalIgnoreCase)))
                                session = Framework.Data.Stationary.StationaryDataSession.CreateFromOldRiverSurveyorFiles(dialog.FileNames);
                            else
                                session = Framework.Data.MovingBoat.MovingBoatDataSession.CreateFromOldRiverSurveyorFiles(dialog.FileNames);
                        }
                        // SWR-MVP-AnyScreen-RSQ-RecordedFiles-OpenFile-TestData
                        else if (openTestData)
                        {
                            // Test data always builds a moving-boat session from every selected
                            // file.
                            session = Framework.Data.MovingBoat.MovingBoatDataSession.CreateFromTestData(dialog.FileNames);
                        }
                        else
                        {
                            // For packed files only the first selected name is used, and its
                            // extension decides between stationary and moving-boat
                            // post-processing.
                            if (dialog.FileName.EndsWith(DataCollectionProcess.Stationary.GetPackedFileExtension(), StringComparison.OrdinalIgnoreCase))
                                session = Framework.Data.Stationary.StationaryDataSession.OpenPostProcessingSession(dialog.FileName);
                            else
                                session = Framework.Data.MovingBoat.MovingBoatDataSession.OpenPostProcessingSession(dialog.FileName);
                        }
                    });
                }

                // A moving-boat session is wrapped in a moving-boat model; anything else is cast
                // to a stationary session and wrapped in a stationary model. Assigning the model
                // makes it the window's current session.
                ViewModel.DataSession = session as MovingBoatDataSession is var t && t == null ?
                  (IDataSessionModel)new StationaryDataSessionModel((StationaryDataSession)session)
                  : new MovingBoatDataSessionModel(t);
            }
            catch (Exception ex)
            {
                // Any read or parse error is shown and the method carries on. DataSession is still
                // null, as the guard at the top required, so the old-file follow-up below returns.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                    Lang.Common_Error + ": " + ex.Message,
                    "RSQ", icon: MessageBoxIcon.CustomOrNone);
            }

            // Only old-format files that produced a moving-boat session get a method dialog;
            // packed files, test data and stationary sessions stop here.
            if (!openOldRiverSurveyorFiles)
                return;
            var mbDataSessionModel = ViewModel.DataSession as MovingBoatDataSessionModel;
            if (mbDataSessionModel == null)
                return;
            // A loop measurement takes precedence: when one is present only the loop results
            // dialog opens, even if SMBA measurements also exist.
            if (mbDataSessionModel.AdcpMeasurements.Where(m => m.AdcpMeasurementType == AdcpMeasurementType.Loop).ToArray().Any())
            {
                // this is a classic River Surveyor Loop file
                // SWR-MVP-MB-DataEdit-FileChooser
                await new MovingBoatLoopMethodResultsDialog(mbDataSessionModel, realTimeSession: false).ShowAsync(Window.GetWindow(this));
                return;
            }
            // Otherwise the SMBA results dialog opens only when at least one SMBA measurement
            // exists.
            if (!mbDataSessionModel.AdcpMeasurements.Where(m => m.AdcpMeasurementType == AdcpMeasurementType.Smba).ToArray().Any())
                // this is not a classic River Surveyor Match BT file
                return;


            // SWR-MVP-MB-DataEdit-FileChooser
            await new MovingBoatSmbaMethodResultsDialog(mbDataSessionModel, realTimeSession: false).ShowAsync(Window.GetWindow(this));
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        private async void CloseFileShortcutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Shortcut entry point for SessionClose.
            await SessionClose();
        }

        public async Task SessionClose()
        {
            if (ViewModel.DataSession == null) // not really necessary
                return;

            // if close session while data collection of either type is in progress, do nothing
            if (ViewModel.DataSession.IsDataCollection)
                return;

            // Sessions in data collection are left open by the check above. With unsaved changes
            // the user must choose Continue, and any other answer keeps the session.
            if (ViewModel.DataSession.HasUnsavedChanges)
            {
                // SWR-MVP-EDT-ExitScreen-CloseScreenConfirmation
                if ((await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                    Lang.Common_AllChangesWillBeLost,
                    title: Lang.Common_Warning,
                    icon: MessageBoxIcon.Warning,
                    buttons: MessageBoxEx.ContinueCancelButtons, defaultButton: 1, cancelButton: 1)).ButtonText != Lang.Common_Continue)
                    return;
            }

            // Clears the session on the view model of the window registered in WpfContext, which
            // is the same object as this window's model when the constructor took it from there.
            WpfContext.MainWindow.ViewModel.DataSession = null;
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        /// <summary>
        /// SWR-MVP-ST-DataEditing-EditStation
        /// </summary>       
        public async void StationaryEditStation()
        {
            // Only stationary sessions are handled; any other session type returns without action.
            if (!(ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession))
                return;

            // The selected sample index doubles as the index into Stations, so the selection must
            // point at an existing station.
            var editedStationModel = stationaryDataSession.Stations[stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex];
            var editedStation = editedStationModel.Station;

            // The dialog receives every current station, the GPS projection line and the discharge
            // method alongside the station being edited, and runs in non-template mode.
            var stationConfigurationDialog = new StationaryStationConfigurationDialog(editedStation,
                false, false,
                // SWR-MVP-ST-DataEditing-StationConfiguration-Bugfix-Item2
                stationaryDataSession.Stations.Select(st => st.Station).ToList(),
                // SWR-MVP-ST-DataEditing-StationConfiguration-MinMaxDistanceWarning
                stationaryDataSession.StationarySetup.SystemConfiguration.GpsProjectionLine,
                // SWR-MVP-ST-DataEditing-StationConfiguration-AdvancedQuality-Forbidden1
                isStationaryTemplate: false,
                dischargeMethod: stationaryDataSession.StationarySetup.SystemConfiguration.DischargeMethod);

            // SWR-MVP-ST-DataEditing-StationConfiguration-IncludedWindow
            // SWR-MVP-ST-DataEditing-StationConfiguration-EditedWindow
            // SWR-MVP-ST-DataEditing-StationConfiguration-ApplyToAllButton
            // SWR-MVP-ST-DataEditing-StationConfiguration-Warning
            var newStation = await stationConfigurationDialog.ShowAsync(this /* SWR-MVP-ST-DataEditing-StationConfiguration-Window */);
            // On cancel nothing changes. Otherwise the station is replaced at the same index, and
            // each apply-to-all choice is read from the dialog's view model after it has closed
            // and passed on to the session.
            if (newStation == null) // dialog was cancelled
                return;

            // SWR-MVP-ST-DataEditing-StationConfiguration-FlagOnUpdate
            stationaryDataSession.UpdateStation(stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex, newStation,
                transducerDepthApplyToAll: stationConfigurationDialog.ViewModel.TransducerDepthApplyToAll,
                userWaterDepthApplyToAll: stationConfigurationDialog.ViewModel.UserWaterDepthApplyToAll,
                screeningDistanceApplyToAll: stationConfigurationDialog.ViewModel.ScreeningDistanceApplyToAll,
                velocityMethodApplyToAll: stationConfigurationDialog.ViewModel.VelocityMethodApplyToAll,
                extrapolationApplyToAll: stationConfigurationDialog.ViewModel.ExtrapolationConfigurationApplyToAll);
           
            // SWR-MVP-ST-DataEditing-ConvertMidToLeftOrRightBankIfFirstStation
            if (newStation.StationNumber == 1
              && newStation.StationType.IsBank()
              && newStation.StationType != editedStation.StationType)
            {
                // this is the first station, and it has been converted from a left bank to a right bank, or vice-versa
                // we also need to convert the last station in the discharge from left bank to right bank (or vice versa)

                var lastStation = stationaryDataSession.Stations.Last().Station;

                // Only a last station of the same bank type as the new first station is flipped,
                // and the reference check keeps the edited station itself from being changed
                // again.
                if (lastStation != newStation
                  && lastStation.StationType.IsBank()
                  && lastStation.StationType == newStation.StationType)
                {
                    // Example: with 12 stations, turning station 1 into a right bank while station
                    // 12 is also a right bank makes station 12 a left bank, updated at index 12 -
                    // 1 = 11, because station numbers start at 1 and indices at 0. The five false
                    // flags apply nothing to other stations.
                    stationaryDataSession.UpdateStation(lastStation.StationNumber - 1, lastStation.CloneWithChanges(
                            stationType: newStation.StationType.GetOtherBank()), false, false, false, false, false);

                    // load the previously-first station
                    stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex = 0;
                }
            }
        }

        /// <summary>
        /// SWR-MVP-ST-DataEditing-DeleteStation
        /// </summary>               
        public async void StationaryDeleteStation()
        {
            // Only stationary sessions are handled.
            if (!(ViewModel?.DataSession is StationaryDataSessionModel stationaryDataSession))
                return;

            // Read once, so the confirmation and the removal both refer to the station that was
            // selected when the command ran.
            var selectedIndex = stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex;

            // SWR-MVP-ST-DataEditing-DeleteStation-CannotDeleteStartEdge
            if (stationaryDataSession.Stations.Count > 1 && selectedIndex == 0)
            {
                // While other stations exist, the first station at index 0 cannot be deleted; when
                // it is the only station it can be.
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Stationary_CannotDeleteStartEdgeWhileOtherStationsArePresent);
                return;
            }

            // SWR-MVP-ST-DataEditing-DeleteStation-Confirmation
            var result = await
                MessageBoxEx.ShowAsync(this, Lang.Common_AreYouSure, Lang.Stationary_DeleteStation,
                    defaultButton: 0,
                    cancelButton: -1,
                    buttons: MessageBoxEx.OkCancelButtons);

            // Only an answer whose text is OK deletes the station; any other button or closing the
            // box leaves it.
            if (result.ButtonText != Lang.Common_Ok)
                return;

            // SWR-MVP-ST-DataEditing-DeleteStation-Deleted
            stationaryDataSession.RemoveStation(selectedIndex);
        }
    }
}
