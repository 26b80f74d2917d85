/*
 * Runs the system-configuration ribbon commands for an instrument: exporting, importing and saving
 * configurations, firmware upgrade, recorder formatting, resets, calibration, and opening related
 * views. Most handlers resolve MainWindow or AppContextModel through ViewModel.Resolver, confirm a
 * live link with CheckConnection, and ask the user to stop data collection (StopDaq) before
 * touching the device. Long device operations follow one order: switch to the original baud rate,
 * disable the ribbon, set a busy message, and run the call with an OperationStatusHandler that
 * reports progress. Finally blocks then clear the busy state, call ChangeBaudRateTo9600 and
 * re-enable the ribbon. After a change, the cached DeviceInfoSnapshot is re-read so later checks
 * see current device state. Caught exceptions go to GlobalUtilities.HandleCommonExceptionTypes,
 * and most handlers rethrow when it returns false.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Divelements.SandRibbon;
using Unity;
using Microsoft.Win32;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Utilities;
using Taltevan.C3;
using Talrarel.UI.Dialogs.EnableExtendedDiagnosticsRecording;
using Talrarel.UI.Dialogs.FirmwareUpgradeDownloadData;
using Talrarel.UI.Dialogs.FlowDisplayCalibration;


namespace Talrarel.UI.Views.SystemConfiguration
{
    /// <summary>
    /// Interaction logic for SystemConfigurationRibbonTab.xaml
    /// </summary>
    public sealed partial class SystemConfigurationRibbonTab : MvvmRibbonTab<SystemConfigurationViewModel>
    {
        #region Constructors

        /// <summary>
        /// Only loads the markup. ViewModel comes from the MvvmRibbonTab base, and every handler
        /// below reads it at click time instead of caching anything here.
        /// </summary>
        public SystemConfigurationRibbonTab()
        {
            InitializeComponent();
        }

        #endregion


        /// <summary>
        /// Writes the configuration held in the cached DeviceInfoSnapshot, not the live connection,
        /// and makes no connection check, so it exports whatever configuration the snapshot
        /// currently holds.
        /// </summary>
        private void ExportSettings(object sender, RoutedEventArgs e)
        {
            UiUtilities.SaveDeviceConfiguration(Window.GetWindow(this), ViewModel.DeviceInfoSnapshot.DeviceConfiguration);
        }


        /// <summary>
        /// Imports a saved configuration file into the connected device. The steps are: sniff the
        /// file format, parse it, reject it if its option set does not fit the device, confirm with
        /// the user, stop data collection, send the configuration, and read it back to verify it.
        /// The baud rate is switched to the original rate before sending and back with
        /// ChangeBaudRateTo9600 afterwards.
        /// </summary>
        private void ImportSettings(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            // Checked before any dialog opens, so a disconnected device never gets as far as the
            // file picker.
            if (!mainWindow.CheckConnection()) return;

            try
            {
                var dialog = new OpenFileDialog
                {
                    Filter = Lang.Common_SystemConfigurationFile + " (*.taltevan_system_config)|*.taltevan_system_config",
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true,
                };

                if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;


                // Only the first line is read, as a format check: the file is accepted only if
                // that line contains IqType=OpenChannel or IqType=Pipe. An empty file gives a null
                // line and takes the warning branch.
                var reader = File.OpenText(dialog.FileName);
                String firstLine = reader.ReadLine();
                if (firstLine != null && (firstLine.Contains("IqType=OpenChannel") || firstLine.Contains("IqType=Pipe")))
                {
                    reader.Close();
                }
                else
                {
                    // The box offers OK and Cancel, but the result is not read, so either button
                    // ends the import.
                    MessageBox.Show(Window.GetWindow(this), Lang.WarningMessage_NotASettingsFile,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning);
                    reader.Close();
                    return;
                }

                // The whole file is parsed here. The clone is taken before any change flags are
                // set below, so unchangedConfig holds the file contents exactly as parsed, for the
                // comparison after the device read-back.
                DeviceConfiguration config = new DeviceConfiguration(dialog.FileName);
                var unchangedConfig = config.Clone();


                // Two rejection rules. First, the Elite option in the file must match the
                // connected device. Second, a non-default Sdi12OutputFormat is allowed only when
                // the device has Elite enabled. Example: file Elite=false, device Elite=false,
                // format not Default gives a false first test, a true second test, and a throw.
                // The exception lands in the catch at the end of this method.
                if (config.IsEliteOptionEnabled != ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsEliteOptionEnabled
                    || (config.Sdi12OutputFormat != Sdi12OutputFormat.Default
                        && !ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsEliteOptionEnabled))
                {
                    throw new NonfatalApplicationException(Lang.Exceptions_DifferentConfigurationFile);
                }

                // Prompt user to confirm system configuration import operation
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.WarningMessage_ExistingConfiguration,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning))
                {
                    return;
                }

                // Overwrite the file if it is just read in
                config.StandardSettingsChanged = true;
                // These flags are set on config after the clone was taken, so they never enter
                // unchangedConfig. All four sections are marked as changed before the
                // configuration is handed to ReplaceDeviceConfiguration.
                config.RealTimeOutputSettingsChanged = true;
                config.ChannelShapeChanged = true;
                config.FlowSettingsChanged = true;

                // Checked again because the user may have waited on the dialogs. If the link is
                // gone, nothing has been sent to the device yet.
                if (!mainWindow.CheckConnection()) return;

                // Check if data collection is running before proceeding
                var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
                // A null Connection skips the stop prompt entirely. When collection is stopped,
                // the snapshot is refreshed so later reads see the device as not running.
                if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question))
                    {
                        return;
                    }

                    appContext.StopDaq();
                    this.RefreshDeviceInfoSnapshot();
                }

                // ChangeConnectionDescription runs only when the baud switch reports true, so the
                // shown description follows the actual rate.
                if(ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                    ViewModel.AppContext.ChangeConnectionDescription();

                ViewModel.AppContext.Connection.ReplaceDeviceConfiguration(config);

                // The snapshot is re-read after the replace so that the next lines compare what
                // the device now reports, not what was sent.
                this.RefreshDeviceInfoSnapshot();

                var deviceConfig = ViewModel.DeviceInfoSnapshot.DeviceConfiguration;
                // Verification: if the device read-back differs from the parsed file, the
                // load-failed warning is shown. Otherwise the success message is shown. Both paths
                // then continue to the baud reset.
                if (!deviceConfig.IsEqual(unchangedConfig))
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_ConfigurationLoadFailed,
                        "TalteVan IQ: Intelligent Flow", 
                        MessageBoxButton.OK, 
                        MessageBoxImage.Warning))
                        return;
                }
                else
                {
                    MessageBox.Show(Window.GetWindow(this),
                        Lang.WarningMessage_ConfigurationLoadSuccess,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                }

                if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                    ViewModel.AppContext.ChangeConnectionDescription();

                // The site-memory reset runs only when IsInitializeSiteMemory is set and
                // IsValidDataInIqState passes. The flag is cleared before ResetSiteMemory, so it
                // is left set when the validity check fails.
                if (ViewModel.AppContext.IsInitializeSiteMemory)
                {
                    if (!mainWindow.IsValidDataInIqState())
                        return;

                    var message = Lang.ResetSiteMemory_Message;
                    ViewModel.AppContext.IsInitializeSiteMemory = false;
                    mainWindow.ResetSiteMemory(message);
                }
            }
            catch (Exception ex)
            {
                // NonfatalApplicationException from the option check and any I/O or parse error
                // end up here. Only exceptions that HandleCommonExceptionTypes reports as
                // unhandled are rethrown.
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                    throw;
            }
        }


        /// <summary>
        /// Saves the snapshot's configuration to a new file, then reopens that file as the current
        /// document. The order is: close the current view, close the open file, open the saved
        /// file, show the system configuration view. Afterwards the application is showing the file
        /// just written. The result of TryCloseCurrentView is not checked.
        /// </summary>
        private void SaveAs(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new SaveFileDialog
                {
                    Filter = Lang.Common_SystemConfigurationFile + " (*.taltevan_system_config)|*.taltevan_system_config"
                };

                if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;

                ViewModel.DeviceInfoSnapshot.DeviceConfiguration.SaveToFile(dialog.FileName);

                var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
                mainWindow.TryCloseCurrentView();
                mainWindow.ViewModel.AppContext.CloseFile();
                mainWindow.ViewModel.AppContext.OpenFile(dialog.FileName);
                mainWindow.OpenSystemConfigurationView();
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                    throw;
            }
        }


        /// <summary>
        /// Upgrades device firmware. The method stops collection, picks and checks an IQ_*.yfz or
        /// IQ_*.yfw file, and parses it for the board revision. It offers to download pending files
        /// first and saves the current configuration twice. It warns when the version crosses the
        /// 3.3 boundary, then runs the upgrade with the ribbon disabled. After a successful upgrade
        /// it may format the recorder, resets to factory defaults and reloads the saved
        /// configuration. Each return inside the try blocks still runs their finally blocks.
        /// </summary>
        private void FirmwareUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
                if (!mainWindow.CheckConnection()) return;

                // The Sdi12 warning appears only when real-time output is Sdi12. Cancelling it
                // ends the upgrade before anything else is asked.
                if (ViewModel.DeviceInfoSnapshot.DeviceConfiguration.RealTimeOutputType == RealTimeOutputType.Sdi12 &&
                    MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.WarningMessage_FirmwareUpgradeDisconnectSdi12,
                        Lang.WarningMessage_FirmwareUpgradeDisconnectSdi12Caption, 
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning))
                {
                    return;
                }

                // Check if data collection is running before proceeding
                if (ViewModel.DeviceInfoSnapshot.IsRunning)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question))
                    {
                        return;
                    }

                    ViewModel.AppContext.StopDaq();
                    this.RefreshDeviceInfoSnapshot();
                }


                // Select firmware file
                var dialog = new OpenFileDialog
                {
                    Filter = Lang.Common_IqFirmwareFile + "|IQ_*.yfz;IQ_*.yfw",
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true,
                };

                // The dialog filter does not stop a typed file name, so the name is checked again
                // here, case-insensitively. Example: "iq_main.YFW" passes, while "IQ_main.zip" and
                // "fw_IQ.yfz" are rejected.
                if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;


                if (!Path.GetFileName(dialog.FileName).ToUpperInvariant().StartsWith("IQ_".ToUpperInvariant()) ||
                    (!Path.GetFileName(dialog.FileName).ToUpperInvariant().EndsWith(".yfz".ToUpperInvariant()) &&
                        !Path.GetFileName(dialog.FileName).ToUpperInvariant().EndsWith(".yfw".ToUpperInvariant())))
                {
                    MessageBox.Show(Window.GetWindow(this),
                        Lang.WarningMessage_FirmwareUpgradeWrongFile, 
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }


                UpgradeFirmwareFileInfo[] allFirmwareFkgFiles;
                try
                {
                    // When DeviceInfo is null the file is parsed against
                    // InstrumentBoardVersion.Unknown, so what ParseFirmwareFile returns then
                    // depends only on that value.
                    var Revision = InstrumentBoardVersion.Unknown;
                    if (ViewModel.AppContext.Connection.DeviceInfo != null)
                    {
                        Revision = ViewModel.AppContext.Connection.DeviceInfo.InstrumentBoardVersion;
                    }


                    // A parse error is either shown and handled (then the method returns, which
                    // also keeps allFirmwareFkgFiles definitely assigned below) or rethrown to the
                    // outer catch.
                    allFirmwareFkgFiles = UpgradeFirmwareFileInfo.ParseFirmwareFile(dialog.FileName, Revision);
                }
                catch (Exception ex)
                {
                    if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                        throw;
                    return;
                }

                // With no new files on the device there is only a plain confirmation. Otherwise
                // the dialog offers to download the data first.
                if (ViewModel.DeviceInfoSnapshot.NewFiles.Count == 0)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_FirmwareUpgrade,
                            Lang.Caption_FirmwareUpgrade, 
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Question))
                    {
                        return;
                    }
                }
                else
                {
                    var fwUpgradeDownloadDataDialog = new FirmwareUpgradeDownloadDataDialog { Owner = Window.GetWindow(this) };
                    // Only an explicit false cancels. A null result or any other value falls
                    // through to the CustomDialogResult check.
                    if (fwUpgradeDownloadDataDialog.ShowDialog() == false) return;


                    // Choosing download abandons the upgrade. The original baud rate is set, the
                    // connection's own snapshot is refreshed (not this tab's wrapper), and the
                    // data download view opens.
                    if (fwUpgradeDownloadDataDialog.CustomDialogResult ==
                        FirmwareUpgradeDownloadDataDialog.FwUpgradeCustomDialogResult.DownloadData)
                    {
                        if (ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                            ViewModel.AppContext.ChangeConnectionDescription();

                        // it is enough to update NewFiles collection
                        ViewModel.AppContext.Connection.RefreshDeviceInfoSnapshot();
                        // go to the download data tab
                        var mainWindowRes = ViewModel.Resolver.Resolve<MainWindow>();
                        mainWindowRes.OpenDataDownload();

                        return;
                    }
                }


                // Backup current system configuration
                var serialNumber = ViewModel.DeviceInfoSnapshot.DeviceConfiguration.SerialNumber;
                var firmwareVersion = ViewModel.DeviceInfoSnapshot.DeviceConfiguration.FirmwareVersion;

                // Two files per serial number. The original path is used just before the upgrade
                // and is reloaded and then deleted afterwards. The backup path also includes the
                // current firmware version, and LoadConfiguration looks for it first.
                var originalConfigFilePathName = GlobalUtilities.GetConfigurationFilePath(serialNumber);
                var backupConfigFilePathName = GlobalUtilities.GetBackupConfigurationFilePath(serialNumber, firmwareVersion);

                //Before we try to save the configuration, if there is an old configuration, delete it.
                if (File.Exists(backupConfigFilePathName))
                    File.Delete(backupConfigFilePathName);

                // Failures while saving the version backup are shown as messages and never stop
                // the upgrade.
                if (!File.Exists(backupConfigFilePathName))
                {
                    try
                    {
                        var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                        if (!ViewModel.AppContext.Connection.SaveIqConfigurationFile(backupConfigFilePathName, status))
                        {
                            MessageBox.Show(Window.GetWindow(this), status.FirstReportedError,
                                "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Window.GetWindow(this), ex.Message, "TalteVan IQ: Intelligent Flow",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                bool bVersionGt33 = false;
                double dFirmwareVersion;
                // The version string is parsed with invariant culture. Only values strictly
                // between 0 and 10 are compared. A string that does not parse, or a value outside
                // that range, leaves bVersionGt33 false.
                if (Double.TryParse(firmwareVersion,
                        style: System.Globalization.NumberStyles.Float,
                        provider: System.Globalization.NumberFormatInfo.InvariantInfo,
                        result: out dFirmwareVersion) &&
                    (dFirmwareVersion > 0 && dFirmwareVersion < 10))
                {
                    // FileVersion values are scaled by 1000, and zero entries are ignored.
                    // Example: 3300 becomes 3.3 and 3250 becomes 3.25. If no file has a positive
                    // version, vfiles is empty and the flag stays false.
                    var vfiles = allFirmwareFkgFiles.Where(fv => fv.FileVersion > 0).Select(fv => fv.FileVersion / 1000.0).ToArray();
                    if (vfiles.Length > 0)
                    {
                        // The flag marks a crossing of 3.3 in either direction. Device 3.5 with
                        // files of 3.2 and 3.6: the minimum 3.2 is below 3.3, so true. Device 3.2
                        // with a file of 3.4: the maximum is at least 3.3, so true. Device 3.5
                        // with only 3.6: false.
                        if (dFirmwareVersion >= 3.3)
                            bVersionGt33 = (vfiles.Min() < 3.3);
                        else bVersionGt33 = (vfiles.Max() >= 3.3);
                    }
                }


                // A crossing needs a recorder with no detected error and two separate
                // confirmations. The same flag later triggers FormatMemory after a successful
                // upgrade.
                if (bVersionGt33)
                {
                    if (ViewModel.DeviceInfoSnapshot.IsRecorderErrorDetected)
                    {
                        MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_RecorderErrorPresent, "TalteVan IQ: Intelligent Flow",
                            MessageBoxButton.OK, MessageBoxImage.Warning);

                        return;
                    }

                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_FirmwareUpgrade_LongFormat_Warning1, "TalteVan IQ: Intelligent Flow",
                            MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                    {
                        return;
                    }

                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_FirmwareUpgrade_LongFormat_Warning2, "TalteVan IQ: Intelligent Flow",
                            MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                    {
                        return;
                    }
                }

                // Checked again just before the device is written. From this point on,
                // IsRibbonDisabled is set and must be cleared on every exit path.
                if(!mainWindow.CheckConnection()) return;
                if (ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                    ViewModel.AppContext.ChangeConnectionDescription();


                ViewModel.AppContext.IsRibbonDisabled = true;

                // Backup existing configuration file
                try
                {
                    var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                    // A failed save is only reported, and the upgrade still proceeds. A thrown
                    // exception ends the method here. This catch sits outside the try/finally
                    // below, so it clears IsRibbonDisabled itself.
                    if (!ViewModel.AppContext.Connection.SaveIqConfigurationFile(originalConfigFilePathName, status))
                    {
                        MessageBox.Show(Window.GetWindow(this), status.FirstReportedError, "TalteVan IQ: Intelligent Flow",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    ViewModel.AppContext.IsRibbonDisabled = false;

                    if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                        throw;

                    return;
                }

                try
                {
                    ViewModel.SetBusy(Lang.SystemConfigurationRibbon_Firmwareupgrade);

                    try
                    {
                        var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                        // All parsed firmware files go to the device in one call. The status
                        // handler collects progress and the first error, which is shown if b is
                        // false.
                        var b = ViewModel.AppContext.Connection.UpgradeFirmware(allFirmwareFkgFiles, status);

                        if (b)
                        {

                            // The busy state is cleared before each new SetBusy, so the format and
                            // reset steps each show their own message.
                            ViewModel.ClearBusy();

                            //Format if necessary!
                            if (bVersionGt33)
                            {
                                ViewModel.SetBusy(Lang.Common_FormatRecorder);
                                var fSucceeded = ViewModel.AppContext.Connection.FormatMemory(status);
                                ViewModel.ClearBusy();

                                if (!fSucceeded)
                                {
                                    MessageBox.Show(Window.GetWindow(this), status.FirstReportedError,
                                        "TalteVan IQ: Intelligent Flow",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                                }
                            }

                            // Reset To Factory Defaults
                            ViewModel.SetBusy(Lang.SystemConfigurationRibbon_Factorydefaults);

                            status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                            var b1 = ViewModel.AppContext.Connection.ResetToFactoryDefaults();
                            // A failed factory reset is reported, but the reload and the success
                            // message still follow.
                            if (!b1)
                            {
                                MessageBox.Show(Window.GetWindow(this), 
                                    status.FirstReportedError, "TalteVan IQ: Intelligent Flow",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            }

                            // Returning here still runs both finally blocks (busy cleared, baud
                            // reset, ribbon enabled), but it skips the snapshot refresh at the end
                            // of the method.
                            if (!mainWindow.CheckConnection()) return;

                            // the configuration file might not exist because the user decided to reuse it
                            if (GlobalUtilities.FileOrDirectoryExists(originalConfigFilePathName))
                            {
                                // Load the backup configuration file
                                ViewModel.ClearBusy();
                                ViewModel.SetBusy(Lang.SystemConfigurationRibbon_Loadconfiguration);

                                status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                                // After a successful reload the saved configuration file is
                                // deleted. On failure, it is deleted only when every reported
                                // error is an "Invalid path:" error. Otherwise two messages are
                                // shown and the file stays on disk.
                                if (ViewModel.AppContext.Connection.LoadIqConfigurationFile(originalConfigFilePathName, status))
                                {
                                    CommonUtilities.TryDeleteFile(originalConfigFilePathName);
                                }
                                else
                                {
                                    if (status.FirstReportedError.Contains("Invalid path:") && status.IsInvalidPathErrorsOnly)
                                    {
                                        CommonUtilities.TryDeleteFile(originalConfigFilePathName);
                                    }
                                    else
                                    {
                                        MessageBox.Show(Window.GetWindow(this), Lang.Common_ErrorReadingFile,
                                            "TalteVan IQ: Intelligent Flow",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information);

                                        MessageBox.Show(Window.GetWindow(this), status.FirstReportedError,
                                            "TalteVan IQ: Intelligent Flow",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show(Window.GetWindow(this), Lang.Common_ErrorReadingFile,
                                    "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                            }

                            // Reached whenever UpgradeFirmware succeeded, even when the format,
                            // reset or reload step reported an error above.
                            MessageBox.Show(Window.GetWindow(this),
                                Lang.SystemConfigurationRibbon_FirmwareUpgradeSuccess, Lang.Caption_FirmwareUpgrade,
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show(Window.GetWindow(this), status.FirstReportedError, "TalteVan IQ: Intelligent Flow",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                    }
                    finally
                    {
                        ViewModel.ClearBusy();
                        // CheckConnection runs first, so ChangeBaudRateTo9600 is attempted only on
                        // a live link, through && short-circuiting.
                        if (mainWindow.CheckConnection() && ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                            ViewModel.AppContext.ChangeConnectionDescription();
                    }
                }

                finally
                {
                    ViewModel.AppContext.IsRibbonDisabled = false;
                }

                // The final refresh runs only while still connected.
                if (mainWindow.CheckConnection())
                    this.RefreshDeviceInfoSnapshot();
            }
            catch (Exception ex)
            {
                // For handled exceptions the current view is closed, and the device is
                // disconnected only if that close succeeded. Unhandled exceptions are rethrown
                // before that.
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                    throw;

                if (ViewModel.Resolver.Resolve<MainWindow>().TryCloseCurrentView())
                    ViewModel.AppContext.Disconnect();
            }
        }


        /// <summary>
        /// Loads a saved .ini configuration into the device. It first looks for the per-version
        /// backup written by FirmwareUpgrade. If that is missing, it uses the last match for
        /// serialNumber*.ini in the backup search path, in the order Directory.GetFiles returns
        /// them. The user can instead pick a file, and must confirm the overwrite before anything
        /// is sent.
        /// </summary>
        private void LoadConfiguration(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            try
            {
                // Check if data collection is running before proceeding
                if (ViewModel.DeviceInfoSnapshot.IsRunning)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                            Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question))
                    {
                        return;
                    }

                    ViewModel.AppContext.StopDaq();
                    this.RefreshDeviceInfoSnapshot();
                }

                // load backup configuration file
                var serialNumber = ViewModel.DeviceInfoSnapshot.DeviceConfiguration.SerialNumber;
                var firmwareVersion = ViewModel.DeviceInfoSnapshot.DeviceConfiguration.FirmwareVersion;
                var backupConfigurationPathName = GlobalUtilities.GetBackupConfigurationFilePath(serialNumber, firmwareVersion);

                // The empty string means no file was found. Any found path is longer than one
                // character, so the Length test below separates the two cases.
                string configurationFilePathName = "";
                if (File.Exists(backupConfigurationPathName))
                {
                    configurationFilePathName = backupConfigurationPathName;
                }
                else
                {
                    var searchPath = GlobalUtilities.GetBackupConfigurationSearchPath();
                    var files = Directory.GetFiles(searchPath, serialNumber + "*.ini");
                    var filelist = files.ToList();

                    if (filelist.Any())
                    {
                        configurationFilePathName = filelist.Last();
                    }
                }

                if (configurationFilePathName.Length > 1)
                {
                    // Yes keeps the file that was found. No opens a picker, and cancelling the
                    // picker ends the method.
                    if (MessageBoxResult.No == MessageBox.Show(Window.GetWindow(this),
                            Lang.WarningMessage_BackupConfigurationFileExits,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question))
                    {
                        // Select configuration file
                        var dialog = new OpenFileDialog
                        {
                            Filter = Lang.Common_IqConfigurationFile + "|*.ini",
                            Multiselect = false,
                            CheckFileExists = true,
                            CheckPathExists = true,
                        };

                        if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;
                        configurationFilePathName = dialog.FileName;
                    }
                }
                else
                {
                    // Select configuration file
                    var dialog = new OpenFileDialog
                    {
                        Filter = Lang.Common_IqConfigurationFile + "|*.ini",
                        Multiselect = false,
                        CheckFileExists = true,
                        CheckPathExists = true,
                    };

                    if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;
                    configurationFilePathName = dialog.FileName;
                }

                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.WarningMessage_OverwriteConfiguration,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }


                // Load file
                var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);


                // The connection is checked again before the ribbon is disabled, so an early
                // return here leaves the ribbon state untouched.
                if(!mainWindow.CheckConnection()) return;
                ViewModel.AppContext.IsRibbonDisabled = true;
                try
                {
                    ViewModel.SetBusy(Lang.BusyMessage_LoadConfiguration);

                    if (ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                        ViewModel.AppContext.ChangeConnectionDescription();

                    try
                    {
                        // A load whose only errors are "Invalid path:" ones is reported to the
                        // user as a success, the same as a clean load.
                        if (ViewModel.AppContext.Connection.LoadIqConfigurationFile(configurationFilePathName, status))
                        {
                            MessageBox.Show(Window.GetWindow(this),
                                            Lang.Common_Status_FinishedSuccessfully,
                                            "TalteVan IQ: Intelligent Flow",
                                            MessageBoxButton.OK, 
                                            MessageBoxImage.Information);
                        }
                        else
                        {
                            if (status.FirstReportedError.Contains("Invalid path:") && status.IsInvalidPathErrorsOnly)
                            {
                                MessageBox.Show(Window.GetWindow(this),
                                                Lang.Common_Status_FinishedSuccessfully,
                                                "TalteVan IQ: Intelligent Flow",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information);
                            }
                            else
                            {
                                MessageBox.Show(Window.GetWindow(this),
                                                status.FirstReportedError,
                                                "TalteVan IQ: Intelligent Flow",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                            }

                        }
                    }
                    finally
                    {
                        // Unlike FirmwareUpgrade, this finally switches back to 9600 without
                        // checking the connection first.
                        ViewModel.ClearBusy();
                        if (ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                            ViewModel.AppContext.ChangeConnectionDescription();
                    }

                }
                finally
                {
                    ViewModel.AppContext.IsRibbonDisabled = false;
                }

                this.RefreshDeviceInfoSnapshot();
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, an exception not handled by
                // HandleCommonExceptionTypes is shown as a message instead of being rethrown. In
                // both cases the view is then closed and, if that succeeds, the device is
                // disconnected.
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    MessageBox.Show(Window.GetWindow(this), ex.Message, "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (ViewModel.Resolver.Resolve<MainWindow>().TryCloseCurrentView())
                    ViewModel.AppContext.Disconnect();
            }
        }


        /// <summary>
        /// Saves the live device configuration to an .ini file through the connection.
        /// ExportSettings, by contrast, writes the cached snapshot in its own file format. A failed
        /// save shows the first reported error.
        /// </summary>
        private void SaveConfiguration(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            try
            {
                var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);

                var dialog = new SaveFileDialog
                {
                    Filter = Lang.Common_IqConfigurationFile + "|*.ini"
                };

                if (dialog.ShowDialog(Window.GetWindow(this)) != true) return;

                if (!ViewModel.AppContext.Connection.SaveIqConfigurationFile(dialog.FileName, status))
                {
                    MessageBox.Show(Window.GetWindow(this), status.FirstReportedError, "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                    throw;
            }
        }


        private void ShowTerminal(object sender, RoutedEventArgs e)
        {
            // The console is given the real-time session, the service-mode flag, and an interop
            // helper for the owning window's handle.
            C3Utilities.ShowConsole(ViewModel.AppContext.Connection.RealTimeSession, ViewModel.AppContext.IsServiceModeEnabled, new WindowInteropHelper(Window.GetWindow(this)));

            // Outside service mode, once ShowConsole returns, the session is reconnected under a
            // busy message. Then the snapshot is refreshed and the baud rate switched to 9600.
            if (!ViewModel.AppContext.IsServiceModeEnabled)
            {
                ViewModel.AppContext.SetBusy(Lang.BusyMessage_Communicating);
                ViewModel.AppContext.Connection.RealTimeSession.Reconnect();
                ViewModel.AppContext.ClearBusy();
                this.RefreshDeviceInfoSnapshot();
                if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                    ViewModel.AppContext.ChangeConnectionDescription();
            }
        }


        /// <summary>
        /// Stops collection if needed, switches to the original baud rate, and opens the beam check
        /// view. This handler does not refresh the snapshot and does not switch back to 9600.
        /// </summary>
        private void BeamCheck(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
            }

            if(ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                ViewModel.AppContext.ChangeConnectionDescription();

            var resolver = ViewModel.Resolver.Resolve<MainWindow>();
            resolver.OpenBeamCheck();
        }


        /// <summary>
        /// Requires a live connection and nothing else. Data collection is not stopped first.
        /// </summary>
        private void RealTimeDisplay(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            mainWindow.OpenRealTimeDisplay();
        }


        /// <summary>
        /// Like RealTimeDisplay, this handler only checks the connection and makes no
        /// stop-collection prompt.
        /// </summary>
        private void VelocityIndexing(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            // A new indexing session: the display stays open until closed, and sampling restarts
            // with the original settings afterwards (as when resuming one).
            mainWindow.OpenVelocityIndexingMode(true, false);
        }


        /// <summary>
        /// RefreshDeviceInfoSnapshot swallows handled exceptions, so the download view still opens
        /// when the refresh reported an error.
        /// </summary>
        private void DataDownload(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            // The view lists the snapshot's new files, so the snapshot is read again first.
            this.RefreshDeviceInfoSnapshot();
            mainWindow.OpenDataDownload();
        }


        /// <summary>
        /// Turns on RecordAdpFile for the connected device. A null connection returns silently,
        /// without the CheckConnection prompt the other handlers use. The already-enabled case only
        /// informs the user. The flag is set on the live connection's configuration and written
        /// with SaveChanges only when the dialog returns true.
        /// </summary>
        private void ExtendedDiagnosticsRecording(object sender, RoutedEventArgs e)
        {
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection == null)
                return;


            if (ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RecordAdpFile)
            {
                MessageBox.Show(Window.GetWindow(this),
                    Lang.SystemConfigurationRibbon_ExtendedDiagnosticsRecordingAlreadyEnabled, 
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OK, 
                    MessageBoxImage.Information);
                
                return;
            }


            // Check if data collection is running before proceeding
            if (appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question))
                {
                    return;
                }

                ViewModel.AppContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }




            var dialog = new EnableExtendedDiagnosticsRecordingDialog { Owner = Window.GetWindow(this) };
            var result = dialog.ShowDialog();
            if (result == true)
            {
                ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RecordAdpFile = true;
                ViewModel.SaveChanges();
            }
        }


        /// <summary>
        /// The first confirmation is shown without an owner window. There is no CheckConnection. A
        /// null Connection skips the stop-collection prompt, and the reset itself is left to
        /// MainWindow.ResetSystem, whose false result only shows a message.
        /// </summary>
        private void ResetSystem(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK == MessageBox.Show(
                                          Lang.WarningMessage_SystemReset,
                                          "TalteVan IQ: Intelligent Flow",
                                          MessageBoxButton.OKCancel,
                                          MessageBoxImage.Question))
            {
                // Check if data collection is running before proceeding
                var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
                if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel, 
                        MessageBoxImage.Question))
                    {
                        return;
                    }

                    appContext.StopDaq();
                }

                var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
                if (!mainWindow.ResetSystem())
                {
                    MessageBox.Show(Window.GetWindow(this), 
                                    Lang.WarningMessage_SystemResetFailed,
                                    "TalteVan IQ: Intelligent Flow",
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Information);
                }
            }
        }


        /// <summary>
        /// Opens the calibration dialog with the shared AppContextModel. No connection or
        /// collection check happens here.
        /// </summary>
        private void FlowDisplayCalibration(object sender, RoutedEventArgs e)
        {
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();

            var dialog = new FlowDisplayCalibrationDialog(appContext) { Owner = Window.GetWindow(this) };
            dialog.ShowDialog();
        }


        /// <summary>
        /// Uses MainWindow.ResetToFactoryDefaults, not the connection call used inside
        /// FirmwareUpgrade. The connection is checked before the confirmation, and collection is
        /// stopped only after the user agrees.
        /// </summary>
        private void ResetToFactoryDefaults(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            if (MessageBoxResult.OK == MessageBox.Show(
                                          Lang.WarningMessage_FactoryDefaults,
                                          "TalteVan IQ: Intelligent Flow",
                                          MessageBoxButton.OKCancel,
                                          MessageBoxImage.Question))
            {
                // Check if data collection is running before proceeding
                var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
                if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
                {
                    if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                            Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OKCancel, 
                        MessageBoxImage.Question))
                    {
                        return;
                    }

                    appContext.StopDaq();
                }

                var mainWindow1 = ViewModel.Resolver.Resolve<MainWindow>();
                if (!mainWindow1.ResetToFactoryDefaults())
                {
                    MessageBox.Show(Window.GetWindow(this), 
                                    Lang.WarningMessage_SendCommandFailed,
                                    "TalteVan IQ: Intelligent Flow",
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Information);
                }
            }
        }


        /// <summary>
        /// After collection is stopped and the snapshot refreshed, the clock is set through
        /// MainWindow.SetSystemClock.
        /// </summary>
        private void SetSystemClock(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }


            mainWindow.SetSystemClock();
        }


        /// <summary>
        /// Same flow as the site-memory reset in ImportSettings, but with the manual message, and
        /// without the IsValidDataInIqState check or the IsInitializeSiteMemory flag.
        /// </summary>
        private void ResetSiteMemory(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            //Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }

            var message = Lang.ResetSiteMemory_ManualMessage;
            mainWindow.ResetSiteMemory(message);
        }


        /// <summary>
        /// The ribbon button always asks for the confirmation prompt by passing true.
        /// </summary>
        private void FormatRecorder(object sender, RoutedEventArgs e)
        {
            FormatRecorder(true);
        }


        /// <summary>
        /// Formats the recorder. The parameter only controls the confirmation prompt; the
        /// stop-collection prompt is always shown when the device is running. After formatting, the
        /// device is disconnected and reconnected on the same port, and the snapshot is re-read.
        /// </summary>
        private void FormatRecorder(bool displayWarningMessage_FormatRecorder = true)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            if (ViewModel.DeviceInfoSnapshot.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }

                ViewModel.AppContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }

            if (displayWarningMessage_FormatRecorder)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this),
                    Lang.WarningMessage_FormatRecorder,
                    Lang.Common_FormatRecorder,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }
            }

            if (ViewModel.AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                ViewModel.AppContext.ChangeConnectionDescription();

            var status = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);

            // Set after both prompts, so cancelling them never disables the ribbon. The outer
            // finally always re-enables it.
            ViewModel.AppContext.IsRibbonDisabled = true;
            try
            {
                ViewModel.SetBusy(Lang.BusyMessage_Formatting);

                try
                {
                    if (ViewModel.AppContext.Connection.FormatMemory(status))
                    {
                        MessageBox.Show(Window.GetWindow(this),
                                Lang.Common_Status_FinishedSuccessfully,
                                "TalteVan IQ: Intelligent Flow",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(Window.GetWindow(this),
                                        status.FirstReportedError,
                                        "TalteVan IQ: Intelligent Flow",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
                finally
                {
                    ViewModel.ClearBusy();
                    if (ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                        ViewModel.AppContext.ChangeConnectionDescription();
                }

            }
            finally
            {
                ViewModel.AppContext.IsRibbonDisabled = false;
            }

            if (!mainWindow.CheckConnection()) return;

            // The port number is read before Disconnect, because it comes from the connection
            // being closed. Connect then reopens the same port.
            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            mainWindow.Connect(portNumber, true, false);

            this.RefreshDeviceInfoSnapshot();
        }


        /// <summary>
        /// Every handler in this file refreshes the snapshot through this wrapper. Handled
        /// exceptions are swallowed, so the caller carries on with the old snapshot. Other
        /// exceptions are rethrown. Refreshing after StopDaq makes the IsRunning checks in later
        /// handlers see the stopped state.
        /// </summary>
        private void RefreshDeviceInfoSnapshot()
        {
            try
            {
                ViewModel.RefreshDeviceInfoSnapshot(false);
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                    throw;
            }
        }


        /// <summary>
        /// Opens the modify-configuration dialog, then always forces a disconnect and reconnect on
        /// the same port and re-reads the snapshot, even if the dialog changed nothing. A null
        /// connection returns silently.
        /// </summary>
        private void ModifyConfiguration(object sender, RoutedEventArgs e)
        {
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection == null)
                return;

            // Check if data collection is running before proceeding
            if (appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }

                ViewModel.AppContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }


            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            mainWindow.OpenModifySystemConfigurationDialog();


            // force the device to reconnect
            MainWindow mainWindowRes = ViewModel.Resolver.Resolve<MainWindow>();
            // The reconnect happens only when the link is still up after the dialog.
            if (!mainWindowRes.CheckConnection()) return;

            ushort portNumber = ViewModel.AppContext.Connection.ComPort.PortNumber;
            ViewModel.AppContext.Disconnect();
            mainWindowRes.Connect(portNumber, true, false);

            this.RefreshDeviceInfoSnapshot();
        }


        private void CalibratePressure(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }

            var message = Lang.CalibratePressure_ManualMessage;
            // Clicks that bubble up from a child element reach here with a different
            // OriginalSource and are ignored. The stop-collection prompt above still appears for
            // them.
            if (sender == e.OriginalSource)
            {
                mainWindow.CalibratePressure(message, false);
            }
        }


        /// <summary>
        /// Same stop-collection flow as CalibratePressure, but it always runs the zero-pressure
        /// calibration and refreshes the snapshot afterwards.
        /// </summary>
        private void CalibratePressureZeroPressure(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }

            var message = Lang.CalibratePressure_ZeroPressureSensor;
            mainWindow.CalibratePressureZeroPressure(message);

            this.RefreshDeviceInfoSnapshot();
        }


        /// <summary>
        /// Same flow again, with the manual-adjust message and a snapshot refresh after
        /// MainWindow.CalibratePressureManualAdjust returns.
        /// </summary>
        private void CalibratePressureManualAdjust(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if(!mainWindow.CheckConnection()) return;

            // Check if data collection is running before proceeding
            var appContext = ViewModel.Resolver.Resolve<AppContextModel>();
            if (appContext.Connection != null && appContext.Connection.DeviceInfo.IsRunning)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), 
                        Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing,
                    "TalteVan IQ: Intelligent Flow",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question))
                {
                    return;
                }

                appContext.StopDaq();
                this.RefreshDeviceInfoSnapshot();
            }

            var message = Lang.CalibratePressure_AdjustPressureInWater;
            mainWindow.CalibratePressureManualAdjust(message);

            this.RefreshDeviceInfoSnapshot();
        }
    }
}
