namespace Talrarel.UI {
    // Common Namespaces

    #region System
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    #endregion

    #region ThirdParty
    using Components3;
    using File = System.IO.File;
    using Divelements.SandRibbon;
    using Unity;
    using Microsoft.Win32;
    #endregion

    #region Project
    using Talrarel.BusinessLogic;
    using Talrarel.BusinessLogic.Devices;
    using Talrarel.BusinessLogic.FileStorage;
    using Talrarel.Framework.Ioc;
    using Talrarel.Framework.UI;
    using Talrarel.Globals;
    using Talrarel.Globals.Localization;
    using Talrarel.Globals.Structures;
    using Talrarel.Globals.Utilities;
    using Talrarel.UI.Dialogs.About;
    using Talrarel.UI.Dialogs.ChannelShapeCheck;
    using Talrarel.UI.Dialogs.CalibratePressure;
    using Talrarel.UI.Dialogs.ComportBox;
    using Talrarel.UI.Dialogs.ComportList;
    using Talrarel.UI.Dialogs.Connect;
    using Talrarel.UI.Dialogs.FlowDisplayFirmwareUpgrade;
    using Talrarel.UI.Dialogs.ManualPressureAdjustmentBox;
    using Talrarel.UI.Dialogs.ModifySystemConfigurationSettings;
    using Talrarel.UI.Dialogs.PlanDeploymentFileSelection;
    using Talrarel.UI.Dialogs.RealTimeDisplay;
    using Talrarel.UI.Dialogs.RealTimeVelocityIndexDisplay;
    using Talrarel.UI.Dialogs.RecorderCheck;
    using Talrarel.UI.Dialogs.ResetAndFirmwareUpgrade;
    using Talrarel.UI.Dialogs.ResetSiteMemory;
    using Talrarel.UI.Dialogs.Settings;
    using Talrarel.UI.Dialogs.ServiceCommand;
    using Talrarel.UI.Dialogs.StatusCodeLookup;
    using Talrarel.UI.Views;
    using Talrarel.UI.Views.BeamCheck;
    using Talrarel.UI.Views.DataDownload;
    using Talrarel.UI.Views.DataManagement;
    using Talrarel.UI.Views.SystemConfiguration;
    using Talrarel.UI.Views.SystemConfiguration.Editors;
    #endregion

    /// <summary>
    /// This class is interaction logic for MainWindow.xaml.
    /// </summary>
    [Component(Lifestyle.Singleton)]
    public partial class MainWindow : RibbonWindow {

        #region Commands
        /// <summary>
        /// This command is invoked to show the settings dialog.
        /// </summary>
        public static readonly RoutedCommand SettingsCommand = new RoutedCommand(
            "SettingsCommand",
            typeof(MainWindow));

        /// <summary>
        /// This command is invoked to show the about dialog.
        /// </summary>
        public static readonly RoutedCommand AboutCommand = new RoutedCommand(
            "AboutCommand",
            typeof(MainWindow));

        /// <summary>
        /// This command is invoked to show the help file.
        /// </summary>
        public static readonly RoutedCommand HelpUsersCommand = new RoutedCommand(
            "HelpUsersCommand",
            typeof(MainWindow));

        /// <summary>
        /// This command is invoked to show the help file.
        /// </summary>
        public static readonly RoutedCommand HelpTechnicalCommand = new RoutedCommand(
            "HelpTechnicalCommand",
            typeof(MainWindow));

        /// <summary>
        /// This command is invoked to show the software release notes document.
        /// </summary>
        public static readonly RoutedCommand ShowSoftwareReleaseNotesCommand = new RoutedCommand(
            "ShowSoftwareReleaseNotesCommand",
            typeof(MainWindow));

        #endregion

        #region Constructor
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public MainWindow() {
            InitializeComponent();

            // Detect design mode.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            // The position is restored before the window is shown, and the rest of the saved state
            // only after Loaded.
            AppSettings.MainWindowConfiguration.RestorePosition(this);

            Loaded += delegate {
                AppSettings.MainWindowConfiguration.RestoreState(this);
            };
        }
        #endregion

        #region ViewModel
        /// <summary>
        /// Get and set the associated element.
        /// </summary>
        [Dependency]
        public MainWindowModel ViewModel {
            // Unity injects the view model through this [Dependency] property, which stores it as
            // the DataContext used by the XAML bindings.
            get {
                return (MainWindowModel)DataContext;
            }
            set {
                DataContext = value;
            }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Event handler for the settings command.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void SettingsCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            ShowSettingsDialog();
        }

        /// <summary>
        /// Show the settings dialog.
        /// </summary>
        private void ShowSettingsDialog() {
            // Holding Ctrl+Shift while service mode is off asks for the service password instead
            // of opening the settings. Once service mode is on, the settings dialog opens as
            // usual.
            if (!ViewModel.AppContext.IsServiceModeEnabled && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                // Use password to enter service command mode.
                ServiceCommandDialog dialog = new ServiceCommandDialog { Owner = this };
                if (dialog.ShowDialog() == true) {
                    ViewModel.AppContext.IsServiceModeEnabled = true;
                }
            }
            else {
                // Show settings.
                SettingsDialog dialog = ViewModel.Resolver.Resolve<SettingsDialog>();
                dialog.Owner = this;
                dialog.ShowDialog();

                // Close runs MainWindowClosing, so the restart can still be cancelled by a view
                // that refuses to close.
                if (AppSettings.IsRestartRequired) {
                    MessageBox.Show(this, Lang.Main_Message_TheApplicationWillNowRestart, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    Close();
                }
            }
        }

        #endregion

        #region Help
        /// <summary>
        /// Event handler for the about command.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void About(object sender, ExecutedRoutedEventArgs e) {
            AboutDialog dialog = ViewModel.Resolver.Resolve<AboutDialog>();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Event for help command execution.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void HelpUsers(object sender, ExecutedRoutedEventArgs e) {
            ShowUsersHelpFile();
        }

        /// <summary>
        /// Show the users help file.
        /// </summary>
        private void ShowUsersHelpFile() {
            // Opening the file is queued on the dispatcher so the command handler returns first.
            // Process.Start throws Win32Exception when the file cannot be opened, and that is
            // shown as an error.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try {
                    Process.Start(Constants.UsersHelpFilePath);
                }
                catch(System.ComponentModel.Win32Exception) {
                    MessageBox.Show(this, Lang.WarningMessage_ErrorDisplayingHelpFile, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }

        #endregion

        #region Views
        /// <summary>
        /// Show selected view on the main display area.
        /// </summary>
        /// <typeparam name="TViewModel">
        /// The class cast for the view model.
        /// </typeparam>
        /// <typeparam name="TView">
        /// The class cast for the view.
        /// </typeparam>
        /// <typeparam name="TRibbonTab">
        /// The class cast for the ribbon tab.
        /// </typeparam>
        internal void OpenView<TViewModel, TView, TRibbonTab>()
            where TViewModel : class, IControlModel
            where TView : MvvmUserControl<TViewModel>
            where TRibbonTab : MvvmRibbonTab<TViewModel> {

            // The current view has to close first. If it refuses, nothing changes.
            try {
                if(!TryCloseCurrentView()) {
                    return;
                }
                // The view model is set as active before its view and ribbon tab are resolved. One
                // instance is shared by the view and the tab.
                TViewModel viewModel = ViewModel.Resolver.Resolve<TViewModel>();
                ViewModel.AppContext.ActiveViewModel = viewModel;

                TView view = ViewModel.Resolver.Resolve<TView>();
                view.ViewModel = viewModel;

                TRibbonTab ribbonTab = ViewModel.Resolver.Resolve<TRibbonTab>();
                ribbonTab.ViewModel = viewModel;

                _viewGrid.Children.Add(view);
                _ribbon.Tabs.Add(ribbonTab);
                _ribbon.SelectedTab = ribbonTab;

                // While a view is open the home tab is hidden. RemoveCurrentView shows it again.
                _homeRibbonTab.Visibility = Visibility.Collapsed;
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Remove current view and restore the home tab.
        /// </summary>
        public void RemoveCurrentView() {
            _homeRibbonTab.Visibility = Visibility.Visible;
            _ribbon.SelectedTab = _homeRibbonTab;
            _viewGrid.Children.Clear();
            // The home tab is expected at index 0, with at most one view tab after it at index 1.
            if(_ribbon.Tabs.Count > 1) {
                _ribbon.Tabs.RemoveAt(1);
            }
        }

        /// <summary>
        /// Try to close the current view if it has implemented the IViewControl interface.
        /// </summary>
        /// <returns>
        /// True if the view was closed.
        /// </returns>
        public bool TryCloseCurrentView() {
            if(_viewGrid.Children.Count == 0) {
                return true;
            }
            // Every element placed in _viewGrid must implement IViewControl, otherwise this cast
            // throws InvalidCastException.
            if(!((IViewControl)_viewGrid.Children[0]).TryCloseView()) { // Try to close the current view.
                return false;
            }
            // The active view model is cleared only when the view agreed to close.
            ViewModel.AppContext.ActiveViewModel = null;
            return true;
        }

        /// <summary>
        /// Event handler for window closing.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void MainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The instrument is returned to 9600 baud before the window closes.
            if(ViewModel.AppContext.Connection != null) {
                ViewModel.AppContext.Connection.ChangeBaudRateTo9600();
            }

            // A view that refuses to close cancels the window close, and nothing is saved.
            if(!TryCloseCurrentView()) {
                e.Cancel = true;
                return;
            }

            AppSettings.PreviouslyOpenFiles = new ReadOnlyCollection<string>(new[] { "" });
            AppSettings.MainWindowConfiguration = new WindowConfiguration(this);
            AppSettings.Save();
        }

        #endregion

        #region Connection

        /// <summary>
        /// Check if a download folder exist. If not, show message and dialog prompt.
        /// </summary>
        /// <returns>
        /// True if the folder exists.
        /// </returns>
        private bool CheckDownloadedFilesFolder() {
            // When the folder is missing, the settings dialog is shown and false is still
            // returned. The caller stops, and the user has to start the action again.
            if(!string.IsNullOrWhiteSpace(AppSettings.DownloadedFilesFolder) && Directory.Exists(AppSettings.DownloadedFilesFolder)) {
                return true;
            }
            MessageBox.Show(this, Lang.WarningMessage_SpecifyDestinationFolder, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
            ShowSettingsDialog();

            // Copy sample data to user selected folder.
            string sampleFile = Path.Combine(GlobalConstants.MainApplicationExeFolder, "SampleData", "SampleData.IQ");
            // The sample file is copied into the chosen folder once, and an existing copy is never
            // overwritten.
            if(AppSettings.DownloadedFilesFolder != null && File.Exists(sampleFile)) { // New download folder has been specified.
                string downloadFolder = Path.Combine(AppSettings.DownloadedFilesFolder, "SampleData");
                GlobalUtilities.CreateFolderIfMissing(downloadFolder);
                string destinationFile = Path.Combine(downloadFolder, "SampleData.IQ");
                if(!File.Exists(destinationFile)) { // Sample data file doesn't exist in downloaded file.
                    File.Copy(sampleFile, destinationFile);
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a folder with iq files has been selected for import, if not ask to select it via import with iq files dialog box. 
        /// </summary>
        /// <returns>
        /// True if the iq files selected for import exists.
        /// </returns>
        private bool CheckSelectedFilesFolder() {
            // SelectedFilesFolder is tested with File.Exists, so it must name an existing file to
            // skip the prompt.
            if(!string.IsNullOrWhiteSpace(AppSettings.SelectedFilesFolder) && File.Exists(AppSettings.SelectedFilesFolder)) {
                return true;
            }
            MessageBox.Show(this, Lang.WarningMessage_NoFilesSelected, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
            OpenFileDialog openFileDialog = new OpenFileDialog {
                Filter = Lang.Common_IqDataFile + "|*.iq",
                Multiselect = true,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if(openFileDialog.ShowDialog(GetWindow(this)) != true) {
                return false;
            }
            foreach(string fileName in openFileDialog.FileNames) {
                // Only the lowercased file name is tested for containing ".iq", so any name that
                // contains it passes.
                if(!Path.GetFileName(fileName).ToLower().Contains(".iq")) {
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_SelectedFileIsNotAnIqFile + "\r" + "\r" + fileName, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // Create selected files data base.
            new FilesDatabase(openFileDialog.FileNames);
            return true;
        }
        #endregion

        #region Connect & Disconnect
        /// <summary>
        /// Event handler for the connect command.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void Connect(object sender, RoutedEventArgs e) {
            // Routed events also reach this handler from child menu items. Only the element's own
            // click connects.
            if(sender != e.OriginalSource) {
                return;
            }
            Connect(null, false, false);
        }

        /// <summary>
        /// Event handler for the connect to com port command.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void ConnectManual(object sender, RoutedEventArgs e) {
            IList<ushort> comPorts = Reset.GetAvailablePorts();
            ushort com;
            int count = comPorts.Count;
            if(count == 0) {
                MessageBox.Show(Lang.Main_Status_NoComPortsFound);
                ComportBoxDialog dialog = new ComportBoxDialog();
                if(dialog.ShowDialog() != true) {
                    return;
                }
                // A port number typed by hand is converted the same way, and text outside 0–65535
                // throws.
                com = Convert.ToUInt16(dialog.ComPortEntered);
            } else {
                ComportListDialog dialog = new ComportListDialog(comPorts) { Owner = this };
                if(dialog.ShowDialog() != true) {
                    return;
                }
                // CurrentSelection indexes the list shown in the dialog, so it maps straight back
                // to comPorts.
                com = comPorts[dialog.CurrentSelection];
            }

            Connect(com, false, false); // Connect with a specified com port.
        }

        /// <summary>
        /// This method shows the connect dialog and connects to the instrument. If the instrument is in YBoot,
        /// a dialog with options to start or upgrade the firmware is displayed. If no instrument was found,
        /// a manual com port selection or a manual reset is offered. Otherwise a pending configuration file is
        /// loaded, the system configuration view is opened and the automatic system checks are run.
        /// </summary>
        /// <param name="manualComPortNumber">
        /// The com port to automatically connect to, null if using the ConnectDialog to search for devices.
        /// </param>
        public void Connect(int? manualComPortNumber) {
            if(!CheckDownloadedFilesFolder()) {
                return;
            }

            // Show connect dialog.
            try {
                ConnectDialog dialog = new ConnectDialog(ViewModel.Resolver, manualComPortNumber) { Owner = this };
                dialog.ShowDialog();
                // With no device found, a manual port is offered only if none was given.
                // Otherwise, or if that offer is declined, a manual reset is offered, which
                // reconnects on its own.
                if(dialog.ViewModel.SelectedDeviceDialogResult == null) { // No device was found.
                    if(manualComPortNumber == null && MessageBoxResult.OK == MessageBox.Show(this, Lang.WarningMessage_UnableDetectInstrumentManualComPort, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                        ConnectManual(new object(), new RoutedEventArgs());
                    } else if(MessageBoxResult.OK == MessageBox.Show(this, Lang.WarningMessage_Unabledetectinstrument, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                        ResetManually();
                    }
                    return;
                }

                // A device was found.
                ViewModel.AppContext.Connect(dialog.ViewModel.SelectedDeviceDialogResult, dialog.ViewModel.DetectSystemInYBoot);

                // In YBoot the instrument cannot run normally. The connection made above is used
                // to start the firmware or upgrade it, and every path that does not end in running
                // firmware disconnects again.
                if(dialog.ViewModel.DetectSystemInYBoot) { // Yboot found.
                    int com = dialog.ViewModel.SelectedDeviceDialogResult.ComportNumber;
                    ResetAndFirmwareUpgradeDialog resetDialog = new ResetAndFirmwareUpgradeDialog(com) { Owner = this };
                    if(resetDialog.ShowDialog() == true) {
                        if(resetDialog.IsStartFirmware == true) {
                            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Startingfirmware);
                            if(!StartFirmware()) { // Start iq firmware.
                                ViewModel.AppContext.Disconnect();
                            }
                        } else {
                            if(!UpgradeFirmware(false)) { // Upgrade firmware.
                                ViewModel.AppContext.Disconnect();
                            }
                        }
                    } else {
                        ViewModel.AppContext.Disconnect();
                    }
                    return; // Done processing YBoot found.
                }

                // Load Iq configuration file.
                string serialNumber = ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.SerialNumber;
                string filePath = GlobalUtilities.GetConfigurationFilePath(serialNumber);
                // A configuration file stored under this serial number is applied on connect. It
                // is deleted only after it loads, so a file that fails is applied again on the
                // next connect.
                if(GlobalUtilities.FileOrDirectoryExists(filePath)) { // Configuration file for iq is found.
                    ViewModel.AppContext.SetBusy(Lang.SystemConfigurationRibbon_Loadconfiguration);
                    OperationStatusHandler statusHanlder = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                    if(ViewModel.AppContext.Connection.LoadIqConfigurationFile(filePath, statusHanlder)) {
                        MessageBox.Show(GetWindow(this), Lang.Common_Status_FinishedSuccessfully, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                        CommonUtilities.TryDeleteFile(filePath);
                    } else {
                        // A load that failed only with "Invalid path:" errors still counts as
                        // success, and the file is deleted.
                        if(statusHanlder.FirstReportedError.Contains("Invalid path:") && statusHanlder.IsInvalidPathErrorsOnly) {
                            MessageBox.Show(GetWindow(this), Lang.Common_Status_FinishedSuccessfully, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                            CommonUtilities.TryDeleteFile(filePath);
                        } else {
                            MessageBox.Show(GetWindow(this), statusHanlder.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // The configuration view is opened before the baud rate is lowered to 9600. The
                // connection description is refreshed only when the rate actually changed.
                OpenSystemConfigurationView();
                if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                    ViewModel.AppContext.ChangeConnectionDescription();
                }
                AutomaticSystemFunctionalityCheck();
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Shows the connect dialog, connects to the display, sets up the references to IQ and YBoot objects.
        /// In case of IQ, the method will open the system configuration view.
        /// In case of YBoot display, a dialog with options for firmware upgrades will be displayed.
        /// Notifies when no instrument was found or when the instrument reports a recorder error.
        /// </summary>
        /// <param name="manualComPortNumber">
        /// The com port to manual connect to, null if using a auto  connect to a port.
        /// </param>
        /// <param name="skipAutomaticSystemCheck">
        /// True to skip the automatic system check.
        /// </param>
        /// <param name="skipResetToDefaults">
        /// True to skip reset to factory defaults.
        /// </param>
        public void Connect(int? manualComPortNumber, bool skipAutomaticSystemCheck, bool skipResetToDefaults) {
            if(!CheckDownloadedFilesFolder()) {
                return;
            }
            try {
                ConnectDialog connectionDialog = new ConnectDialog(ViewModel.Resolver, manualComPortNumber) { Owner = this };
                connectionDialog.ShowDialog();
                if(connectionDialog.ViewModel.SelectedDeviceDialogResult == null) {
                    if(manualComPortNumber == null && MessageBoxResult.OK == MessageBox.Show(this, Lang.WarningMessage_UnableDetectInstrumentManualComPort, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                        ConnectManual(new object(), new RoutedEventArgs());
                    } else if(MessageBoxResult.OK == MessageBox.Show(this, Lang.WarningMessage_Unabledetectinstrument, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                        ResetManually();
                    }
                    return;
                }

                ViewModel.AppContext.Connect(connectionDialog.ViewModel.SelectedDeviceDialogResult, connectionDialog.ViewModel.DetectSystemInYBoot);

                if(connectionDialog.ViewModel.DetectSystemInYBoot) {
                    int com = connectionDialog.ViewModel.SelectedDeviceDialogResult.ComportNumber;
                    ResetAndFirmwareUpgradeDialog dialog = new ResetAndFirmwareUpgradeDialog(com) { Owner = this };
                    if(dialog.ShowDialog() == true) {
                        if(dialog.IsStartFirmware == true) {
                            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Startingfirmware);
                            if(!StartFirmware()) {
                                ViewModel.AppContext.Disconnect();
                            }
                        } else {
                            // skipResetToDefaults is passed to UpgradeFirmware only on this path.
                            // The other overload always resets to factory defaults after an
                            // upgrade.
                            if(!UpgradeFirmware(skipResetToDefaults)) {
                                ViewModel.AppContext.Disconnect();
                            }
                        }
                    } else {
                        ViewModel.AppContext.Disconnect();
                    }
                    return;
                }

                // Load Iq configuration file.
                string serialNumber = ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.SerialNumber;
                string filePath = GlobalUtilities.GetConfigurationFilePath(serialNumber);
                if(GlobalUtilities.FileOrDirectoryExists(filePath)) { // Configuration file for iq is found.
                    ViewModel.AppContext.SetBusy(Lang.SystemConfigurationRibbon_Loadconfiguration);
                    OperationStatusHandler statusHanlder = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                    if(ViewModel.AppContext.Connection.LoadIqConfigurationFile(filePath, statusHanlder)) {
                        MessageBox.Show(GetWindow(this), Lang.Common_Status_FinishedSuccessfully, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                        CommonUtilities.TryDeleteFile(filePath);
                    } else {
                        if(statusHanlder.FirstReportedError.Contains("Invalid path:") && statusHanlder.IsInvalidPathErrorsOnly) {
                            MessageBox.Show(GetWindow(this), Lang.Common_Status_FinishedSuccessfully, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                            CommonUtilities.TryDeleteFile(filePath);
                        } else {
                            MessageBox.Show(GetWindow(this), statusHanlder.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                OpenSystemConfigurationView();
                if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                    ViewModel.AppContext.ChangeConnectionDescription();
                }

                // Callers that reconnect after velocity indexing pass true so that indexing is not
                // checked again.
                if(!skipAutomaticSystemCheck) {
                    AutomaticSystemFunctionalityCheck();
                }

                // The recorder error warning is shown on every successful connect, even when the
                // automatic checks were skipped.
                if(ViewModel.AppContext.Connection.IsRecorderErrorDetected) {
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_RecorderErrorPresent, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch(Exception exception) {
                // An inner NonfatalApplicationException is handled specially. When the ycp
                // connection object reports last error code 754, the not-responding message
                // replaces the common handling. In both cases the link is dropped and the current
                // view is closed.
                if(exception.InnerException != null && exception.InnerException.GetType() == typeof(NonfatalApplicationException)) {
                    bool unknown = true;
                    if(ViewModel.AppContext.IsConnected && ViewModel.AppContext.Connection != null && ViewModel.AppContext.Connection.RealTimeSession != null && ViewModel.AppContext.Connection.RealTimeSession.ycp != null
                        && ViewModel.AppContext.Connection.RealTimeSession.ycp.LastError.Code == 754) {
                        unknown = false;
                        MessageBox.Show(this, Lang.Exceptions_ErrorSystemNotResponding, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    if (unknown && !GlobalUtilities.HandleCommonExceptionTypes(this, exception.InnerException)) {
                        throw;
                    }
                    ViewModel.AppContext.Disconnect();
                    TryCloseCurrentView();
                } else if(exception is NullReferenceException) {
                    MessageBox.Show(GetWindow(this), Lang.Exceptions_ErrorReadingInstrumentType, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                    ViewModel.AppContext.Disconnect();
                } else if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }

        #endregion

        #region System Actions
        /// <summary>
        /// Resets the system.
        /// </summary>
        /// <returns>
        /// True if the system was reset.
        /// </returns>
        public bool ResetSystem() {
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Resettingdevice);
            // After a reset the old port session no longer applies. The view is closed and the
            // link dropped before the device is looked up again in the connect dialog.
            if(ViewModel.AppContext.Connection.ResetSystem()) { // Reset system.
                ViewModel.AppContext.ClearBusy();
                TryCloseCurrentView();
                ViewModel.AppContext.Disconnect();
                try {
                    ConnectDialog dialog = new ConnectDialog(ViewModel.Resolver) { Owner = this }; // Show connect dialog.
                    dialog.ShowDialog();
                    if(dialog.ViewModel.SelectedDeviceDialogResult == null) {
                        return false;
                    }

                    ViewModel.AppContext.Connect(dialog.ViewModel.SelectedDeviceDialogResult, false); // Connect to the selected instrument.
                    OpenSystemConfigurationView(); // Open instrument configuration.

                    if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                        ViewModel.AppContext.ChangeConnectionDescription();
                    }
                    AutomaticSystemFunctionalityCheck();
                }
                catch(Exception exception) {
                    if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                        throw;
                    }
                }
                // True reports that the reset command succeeded. It stays true if reconnecting
                // afterwards is cancelled or fails with a handled exception, except when the
                // connect dialog finds no device.
                return true;
            }
            ViewModel.AppContext.ClearBusy();
            return false;
        }

        /// <summary>
        /// Resets to factory defaults.
        /// </summary>
        /// <returns>
        /// True if the system was reset.
        /// </returns>
        public bool ResetToFactoryDefaults() {
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Resettingfactorydefaults);
            // Same reconnect sequence as ResetSystem, used after a factory defaults reset.
            if(ViewModel.AppContext.Connection.ResetToFactoryDefaults()) { // Reset system.
                ViewModel.AppContext.ClearBusy();
                TryCloseCurrentView();
                ViewModel.AppContext.Disconnect();
                try {
                    ConnectDialog dialog = new ConnectDialog(ViewModel.Resolver) { Owner = this}; // Show connect dialog
                    dialog.ShowDialog();
                    if(dialog.ViewModel.SelectedDeviceDialogResult == null) {
                        return false;
                    }
                    ViewModel.AppContext.Connect(dialog.ViewModel.SelectedDeviceDialogResult, false); // Connect to the selected instrument.
                    OpenSystemConfigurationView(); // Open instrument configuration.

                    if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                        ViewModel.AppContext.ChangeConnectionDescription();
                    }
                    AutomaticSystemFunctionalityCheck();
                }
                catch(Exception exception) {
                    if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                        throw;
                    }
                }
                return true;
            }
            ViewModel.AppContext.ClearBusy();
            return false;
        }

        /// <summary>
        /// Use this method to update the firmware on your instrument.
        /// </summary>
        /// <param name="skipResetToFactoryDefaults">
        /// True to skip reset to factory defaults.
        /// </param>
        /// <returns>
        /// True if no errors are encountered.
        /// </returns>
        public bool UpgradeFirmware(bool skipResetToFactoryDefaults) {
            OpenFileDialog openFileDialog = new OpenFileDialog {
                Filter = Lang.Common_IqFirmwareFile + "|IQ_*.yfz;IQ_*.yfw",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if(openFileDialog.ShowDialog(GetWindow(this)) != true) {
                return false;
            }

            // The file name is checked again after the dialog because a name typed by hand is not
            // limited by the filter. It must start with IQ_ and end in .yfz or .yfw, compared
            // without regard to case.
            if(!Path.GetFileName(openFileDialog.FileName).ToUpperInvariant().StartsWith("IQ_".ToUpperInvariant())
                || !Path.GetFileName(openFileDialog.FileName).ToUpperInvariant().EndsWith(".yfz".ToUpperInvariant()) && !Path.GetFileName(openFileDialog.FileName).ToUpperInvariant().EndsWith(".yfw".ToUpperInvariant())) {
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_FirmwareUpgradeWrongFile, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            UpgradeFirmwareFileInfo[] infos;
            try {
                // In YBoot the connection may have no DeviceInfo, and then a default board version
                // is used to parse the firmware file.
                InstrumentBoardVersion boardVersion = new InstrumentBoardVersion();
                if(ViewModel.AppContext.Connection.DeviceInfo != null) {
                    boardVersion = ViewModel.AppContext.Connection.DeviceInfo.InstrumentBoardVersion;
                }
                
                infos = UpgradeFirmwareFileInfo.ParseFirmwareFile(openFileDialog.FileName, boardVersion);
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(GetWindow(this), exception)) {
                    throw;
                }
                return false;
            }
            if(MessageBoxResult.OK != MessageBox.Show(GetWindow(this), Lang.WarningMessage_FirmwareUpgrade, Lang.Caption_FirmwareUpgrade, MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                return false;
            }
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Upgradingfirmware);
            ViewModel.AppContext.IsRibbonDisabled = true;
            try {
                try {
                    OperationStatusHandler statusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                    if(ViewModel.AppContext.Connection.UpgradeFirmware(infos, statusHandler)) {
                        MessageBox.Show(GetWindow(this), Lang.WarningMessage_FirmwareUpgradefinishedsuccessfully, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    } else {
                        MessageBox.Show(GetWindow(this), statusHandler.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                finally {
                    // The factory reset sits in a finally block, so it runs after a failed or
                    // aborted upgrade too, unless skipResetToFactoryDefaults is set.
                    if(!skipResetToFactoryDefaults) {
                        ViewModel.AppContext.ClearBusy();
                        ViewModel.AppContext.SetBusy(Lang.SystemConfigurationRibbon_Factorydefaults);
                        OperationStatusHandler statusHandler2 = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                        if(ViewModel.AppContext.Connection.ResetToFactoryDefaults()) {
                            MessageBox.Show(GetWindow(this), Lang.WarningMessage_FirmwareFactoryDefaultsSuccessful, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                        } else {
                            MessageBox.Show(GetWindow(this), statusHandler2.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            finally {
                // The connection is always dropped and the ribbon re-enabled, so callers must
                // reconnect. True here only means the upgrade was attempted, and its outcome has
                // already been reported by message box.
                ViewModel.AppContext.ClearBusy();
                ViewModel.AppContext.Disconnect();
                ViewModel.AppContext.IsRibbonDisabled = false;
            }
            return true;
        }

        /// <summary>
        /// Start the iq firmware.
        /// </summary>
        /// <returns>
        /// True if firmware is started successfully.
        /// </returns>
        public bool StartFirmware() {
            // Starting the firmware restarts the instrument, so the old connection is dropped and
            // the user picks the device again in the connect dialog.
            if(ViewModel.AppContext.Connection.StartFirmware()) {
                ViewModel.AppContext.ClearBusy();
                ViewModel.AppContext.Disconnect();
                try {
                    ConnectDialog dialog = new ConnectDialog(ViewModel.Resolver) { Owner = this };
                    dialog.ShowDialog();
                    if(dialog.ViewModel.SelectedDeviceDialogResult == null) {
                        return false;
                    }

                    ViewModel.AppContext.Connect(dialog.ViewModel.SelectedDeviceDialogResult, dialog.ViewModel.DetectSystemInYBoot);
                    // If the device still answers in YBoot the start did not take, and an upgrade
                    // on the same port is offered instead.
                    if(dialog.ViewModel.DetectSystemInYBoot) {
                        int portNumber = dialog.ViewModel.SelectedDeviceDialogResult.ComportNumber;
                        string msg = String.Format(Lang.ResetAndFirmwareUpgrade_StartFirmwareFailed, portNumber);
                        if(MessageBoxResult.OK != MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                            return false;
                        }
                        if(!UpgradeFirmware(false)) {
                            return false;
                        }
                        return true;
                    }

                    OpenSystemConfigurationView();
                    if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                        ViewModel.AppContext.ChangeConnectionDescription();
                    }
                    AutomaticSystemFunctionalityCheck();
                }
                catch(Exception exception) {
                    if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                        throw;
                    }
                }
                return true;
            }
            ViewModel.AppContext.ClearBusy();
            return false;
        }

        /// <summary>
        /// Show a real-time display for the current measurements on the instrument.
        /// </summary>
        public void OpenRealTimeDisplay() {
            // The real-time display cannot open while the instrument is running with a real-time
            // output type other than NONE.
            if(ViewModel.AppContext.Connection.DeviceInfo.IsRunning && ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RealTimeOutputType != RealTimeOutputType.Ycp) {
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_RealTimeDataView, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            RealTimeDisplayDialog dialog = ViewModel.Resolver.Resolve<RealTimeDisplayDialog>();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Show a real-time velocity index display for the current measurements on the instrument.
        /// </summary>
        /// <param name="autoRestart">
        /// True to restart.
        /// </param>
        /// <param name="autoCancel">
        /// True to autocancel.
        /// </param>
        public void OpenVelocityIndexingMode(bool autoRestart, bool autoCancel) {
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_IntializingViMode);

            // The snapshot is refreshed first so the indexing and running flags below describe the
            // instrument now, not the state at connect time.
            ViewModel.AppContext.Connection.RefreshDeviceInfoSnapshot();
            // Indexing can only be started while the instrument is idle. An instrument that is
            // already indexing passes this test and goes straight to the display.
            if(!ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsIndexing) { // Instrument is not indexing.
                if(ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // Instrument is sampling.
                    ViewModel.AppContext.ClearBusy();
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_VelocityIndexingCannotStart, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if(ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RealTimeOutputType == RealTimeOutputType.Sdi12) { // Indexing SDI-12 warning.
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_VelocityIndexingSdi12WillChange, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            RealTimeVelocityIndexDisplayDialog dialog = ViewModel.Resolver.Resolve<RealTimeVelocityIndexDisplayDialog>();
            dialog.Owner = this;
            dialog.ViewModel.AutoRestart = true;
            dialog.ViewModel.AutoCancel = autoCancel;

            // An SDI-12 output is replaced by ASCII_DEC for the indexing display, and RestartSdi12
            // is set for that case.
            if(ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.RealTimeOutputType == RealTimeOutputType.Sdi12) {
                dialog.ViewModel.RestartSdi12 = true;
                dialog.ViewModel.VelocityIndexingOutputType = RealTimeOutputType.Rs232;
            } else {
                dialog.ViewModel.RestartSdi12 = false;
            }

            // Currently showing dialog.
            ViewModel.AppContext.ClearBusy();
            dialog.ShowDialog();
            TryCloseCurrentView();

            if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                ViewModel.AppContext.ChangeConnectionDescription();
            }

            ushort comNumberUsed = (ViewModel.AppContext.Connection.ComPort).PortNumber;
            ViewModel.AppContext.Disconnect();
            // The port number is read before Disconnect so the instrument can be reconnected on
            // the same port. Passing true skips the automatic checks, so AutomaticIndexingCheck,
            // which can open this mode, is not entered again on the way back.
            Connect(comNumberUsed, true, false); // Auto connect back to instrument.
        }

        /// <summary>
        /// Show the modify system configurations dialog.
        /// </summary>
        public void OpenModifySystemConfigurationDialog() {
            if(!ViewModel.AppContext.Connection.CheckConnection()) {
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_ConnecionLost, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ModifySystemConfigurationSettingsDialog dialog = ViewModel.Resolver.Resolve<ModifySystemConfigurationSettingsDialog>();
            dialog.Owner = this;
            dialog.ShowDialog();
            if(dialog.DialogResult == true) {
                SaveModifiedSystemConfiguration();
            } else {
                MessageBox.Show(GetWindow(this), Lang.ModifySystemConfigurationSettings_Cancel, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Save the modified system configurations.
        /// </summary>
        public void SaveModifiedSystemConfiguration() {
            if(!ViewModel.AppContext.Connection.CheckConnection()) {
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_ConnecionLost, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ViewModel.AppContext.Connection.UpdateDeviceConfiguration();
            // The link is checked again after the update, so the success message is shown only
            // while the instrument still answers.
            if(ViewModel.AppContext.Connection.CheckConnection()) {
                MessageBox.Show(GetWindow(this), Lang.ModifySystemConfigurationSettings_Success, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        #region Open Views
        /// <summary>
        /// Open the system configuration view.
        /// </summary>
        public void OpenSystemConfigurationView() {
            OpenView<SystemConfigurationViewModel, SystemConfigurationView, SystemConfigurationRibbonTab>();
        }
        /// <summary>
        /// Open the beam check view.
        /// </summary>
        public void OpenBeamCheck() {
            OpenView<BeamCheckViewModel, BeamCheckView, BeamCheckRibbonTab>();
        }

        /// <summary>
        /// Open the data download view.
        /// </summary>
        public void OpenDataDownload() {
            OpenView<DataDownloadViewModel, DataDownloadView, DataDownloadRibbonTab>();
        }

        /// <summary>
        /// Open the files view.
        /// </summary>
        public void OpenDataManagement() {
            // Data management needs the download folder even without an instrument.
            if(!CheckDownloadedFilesFolder()) {
                return;
            }
            // The connection description is refreshed before the view opens.
            ViewModel.AppContext.ChangeConnectionDescription();
            try {
                OpenView<DataManagementViewModel, DataManagementView, DataManagementRibbonTab>();
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }
        #endregion

        #region File Operations
        /// <summary>
        /// Event handler for the plan deployment menu item. Open a selected deployment file to show it in the system configuration view automatically.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void PlanDeployment(object sender, RoutedEventArgs e) {
            try {
                PlanDeploymentFileSelectionDialog fileDialog = new PlanDeploymentFileSelectionDialog { Owner = GetWindow(this) };
                if(fileDialog.ShowDialog() != true) {
                    return;
                }
                ViewModel.AppContext.OpenFile(fileDialog.FileName);
                OpenSystemConfigurationView();
            }
            catch(Unity.ResolutionFailedException exception) {
                // A view that cannot be resolved for the opened file closes that file again. The
                // failure is reported as a nonfatal file-open error.
                ViewModel.AppContext.CloseFile();
                GlobalUtilities.HandleCommonExceptionTypes(this, new NonfatalApplicationException(Lang.Exceptions_Erroropeningfile, exception));
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Event handler for open beam check file menu item. Open file dialog to open *.bng file.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void OpenBeamCheckFile(object sender, RoutedEventArgs e) {
            OpenBeamCheckFileDialog();
        }

        /// <summary>
        /// Open beam check file dialog.
        /// </summary>
        public void OpenBeamCheckFileDialog() {
            try {
                OpenFileDialog fileDialog = new OpenFileDialog {
                    Filter = Lang.Common_BeamCheckFile + "|*.bng",
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true
                };
                if(fileDialog.ShowDialog(GetWindow(this)) != true) {
                    return;
                }
                // Only .bng files are opened. Any other name returns without a message.
                if(fileDialog.FileName.EndsWith(".bng", StringComparison.OrdinalIgnoreCase)) {
                    ViewModel.AppContext.OpenFile(fileDialog.FileName);
                    OpenBeamCheck();
                }
            }
            catch(Unity.ResolutionFailedException exception) {
                // As with plan deployment, a resolution failure closes the file and is reported as
                // a file-open error.
                ViewModel.AppContext.CloseFile();
                GlobalUtilities.HandleCommonExceptionTypes(this, new NonfatalApplicationException(Lang.Exceptions_Erroropeningfile, exception));
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(this, exception)) {
                    throw;
                }
            }
        }
        #endregion

        #region Service Tab
        /// <summary>
        /// Event handler for service tab double click event. Turn service mode off.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void ServiceModeDoubleClick(object sender, MouseButtonEventArgs e) {
            ViewModel.AppContext.IsServiceModeEnabled = false;
            MessageBox.Show(this, Lang.Main_Status_ServiceModeIsOff, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Data Management Tab
        /// <summary>
        /// Event handler for the data management menu items.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void DataManagement(object sender, RoutedEventArgs e) {
            // Only a click on the item itself switches the open file. Then the item's text decides
            // between the selected-files set and the whole download folder. Bubbled clicks just
            // reopen the view with the current file.
            if(sender == e.OriginalSource) {
                if(sender.ToString().Contains(Lang.Common_SelectedFiles)) {
                    if(!CheckSelectedFilesFolder()) {
                        return;
                    }
                    ViewModel.AppContext.OpenFile("selected_files");
                } else {
                    if(!CheckDownloadedFilesFolder()) {
                        return;
                    }
                    ViewModel.AppContext.OpenFile("many_files");
                }
            }
            ViewModel.Resolver.Resolve<MainWindow>().OpenDataManagement();
        }
        #endregion

        #region Reset
        /// <summary>
        /// Event handler for the system reset menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void SystemResetMenuItemClicked(object sender, RoutedEventArgs e) {
            ResetManually();
        }

        /// <summary>
        /// Event handler for the com port reset menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void ComPortResetMenuItemClicked(object sender, RoutedEventArgs e) {
            ComportBoxDialog comportBoxDialog = new ComportBoxDialog();
            if(comportBoxDialog.ShowDialog() != true) {
                return;
            }
            // Convert.ToUInt16 throws FormatException or OverflowException for text that is not a
            // number from 0 to 65535.
            ushort com = Convert.ToUInt16(comportBoxDialog.ComPortEntered);
            OperationStatusHandler statusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
            bool isReset = Reset.ResetDevice(com, statusHandler);
            ViewModel.AppContext.ClearBusy();
            if(isReset) {
                MessageBox.Show(this, Lang.Main_Status_ResetSystemSuccess, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                Connect(com, false, false);
                return;
            }
            MessageBox.Show(this, Lang.WarningMessage_ResetSystemFailed, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Let the user select a com port, reset the instrument on it and connect to it afterwards.
        /// </summary>
        public void ResetManually() {
            IList<ushort> comPorts = Reset.GetAvailablePorts();
            ushort com;
            if(comPorts.Count == 0) {
                MessageBox.Show(Lang.Main_Status_NoComPorstFoundReset);
                ComportBoxDialog boxDialog = new ComportBoxDialog();
                if(boxDialog.ShowDialog() != true) {
                    return;
                }
                com = Convert.ToUInt16(boxDialog.ComPortEntered);
            } else {
                ComportListDialog listDialog = new ComportListDialog(comPorts) { Owner = this };
                if(listDialog.ShowDialog() != true) {
                    return;
                }
                com = comPorts[listDialog.CurrentSelection];
            }

            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Resettingsystem9600);
            // The busy state is set before the port is tested and is cleared on every path that
            // follows.
            if(!Reset.IsPortOpen(com)) {
                MessageBox.Show(this, Lang.Main_Status_Unableopenport, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                ViewModel.AppContext.ClearBusy();
                return;
            }

            OperationStatusHandler statusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
            // A successful reset is followed by a connect on the same port. A failed reset only
            // shows a warning.
            bool isReset = Reset.ResetDevice(com, statusHandler);
            ViewModel.AppContext.ClearBusy();
            if(isReset) {
                MessageBox.Show(this, Lang.Main_Status_ResetSystemSuccess, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                Connect(com, false, false); // Connect to the reset instrument.
                return;
            }
            MessageBox.Show(this, Lang.WarningMessage_ResetSystemFailed, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region Language Files
        /// <summary>
        /// Event handler for import language file menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void ImportLanguageFileMenuItemClicked(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog {
                Filter = Lang.Main_LanguageFile + "|*.lang",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if(openFileDialog.ShowDialog(this) != true) {
                return;
            }
            DoImportLanguageFile(openFileDialog.FileName);
        }

        /// <summary>
        /// Import a language file.
        /// </summary>
        /// <param name="fileName">
        /// The path to the language file.
        /// </param>
        private void DoImportLanguageFile(string fileName) {
            // Load file into Custom language Folder
            string newFilename = Path.Combine(Constants.CustomLanguagesFolder, Path.GetFileName(fileName));

            // Check if there is a duplicate
            if(File.Exists(newFilename)) {
                if(MessageBoxResult.Yes != MessageBox.Show(this, Lang.Main_Language_LanguageFileExists, "TalteVan IQ: Intelligent Flow", MessageBoxButton.YesNo, MessageBoxImage.Question)) {
                    return;
                }
            }

            bool error = false;
            // Translate, save. restart IQ
            try {
                CommonUtilities.CreateFolderForFileIfNeeded(newFilename);
                // The language file is parsed and written out again as CSV. Only IOException and
                // InvalidDataException are turned into the import error message, and any other
                // exception propagates.
                Translation translation = Lang.ParseTranslationData(File.ReadAllText(fileName));
                Lang.ExportToCsv(newFilename, translation);
                AppSettings.SetLanguageFile(newFilename);
                MessageBox.Show(this, Lang.Main_Message_TheApplicationWillNowRestart, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                // Closing the window after the language is set applies the new language on the
                // next start.
                Close();
            }
            catch(IOException) {
                error = true;
            }
            catch(System.IO.InvalidDataException) {
                error = true;
            }

            if(error) {
                MessageBox.Show(this, Lang.Main_Language_ErrorImportingLanguageFile, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }
        #endregion

        #region Tools
        /// <summary>
        /// Event handler for the run translator menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void RunTranslatorMenuItemClicked(object sender, RoutedEventArgs e) {
            Process.Start(Constants.TranslatorApplicationPath);
        }

        /// <summary>
        /// Event handler for status codes menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void StatusCodeMenuItemClicked(object sender, RoutedEventArgs e) {
            new StatusCodeLookupDialog { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Event handler for flow display upgrade menu item clicked.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void FlowDisplayUpgradeMenuItemClicked(object sender, RoutedEventArgs e) {
            IList<ushort> comPorts = FlowDisplayUpgrade.GetAvailablePorts();
            if(comPorts.Count == 0) {
                MessageBox.Show(Lang.Main_Status_NoComPortAvailable);
                return;
            }
            ComportListDialog comportListDialog = new ComportListDialog(comPorts) { Owner = this };
            if(comportListDialog.ShowDialog() != true) {
                return;
            }
            ushort comPort = comPorts[comportListDialog.CurrentSelection];
            if(!FlowDisplayUpgrade.IsPortOpen(comPort)) {
                MessageBox.Show(this, Lang.Main_Status_Unableopenport, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OpenFileDialog firmwareFileOpenDialog = new OpenFileDialog {
                Filter = Lang.Common_FlowDisplayFirmwareFile + "|*.bin",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if(firmwareFileOpenDialog.ShowDialog(GetWindow(this)) != true) {
                return;
            }

            // The extension is checked again because a typed file name is not limited by the
            // filter.
            if(firmwareFileOpenDialog.FileName.EndsWith(".bin", StringComparison.OrdinalIgnoreCase)) {
                // Show the wake up display dialog
                FlowDisplayFirmwareUpgradeDialog wakeUpDialog = new FlowDisplayFirmwareUpgradeDialog(Lang.FlowDisplayFirmwareUpgrade_Instructions, true) { Owner = this };
                // The upgrade runs only after the user confirms that the flow display is awake.
                if(wakeUpDialog.ShowDialog() == true) {// Display is woken up, start firmware upgrade
                    ViewModel.AppContext.SetBusy(Lang.BusyMessage_Upgradingfirmware);

                    OperationStatusHandler statusHanlder = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);

                    bool didWork = FlowDisplayUpgrade.UpgradeFirmware(comPort, firmwareFileOpenDialog.FileName, statusHanlder);

                    ViewModel.AppContext.ClearBusy();

                    // On failure the first error reported during the upgrade is shown above the
                    // failed text.
                    if(!didWork) {
                        string msg = statusHanlder.FirstReportedError + "\n" + Lang.FlowDisplayFirmwareUpgrade_Failed;
                        MessageBox.Show(this, msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    FlowDisplayFirmwareUpgradeDialog resetDialog = new FlowDisplayFirmwareUpgradeDialog(Lang.FlowDisplayFirmwareUpgrade_Close, false) { Owner = this };
                    resetDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Event handler for the recover instrument menu item click.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void RecoverInstrumentSelected(object sender, RoutedEventArgs e) {
            // Introduction
            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_IntroMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                return;
            }
            // Check if there is a connection
            if(CheckConnection()) {
                MessageBox.Show(this, Lang.RecoverInstrument_AlreadyConnectedMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_CheckCablesAndWiresMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                return;
            }

            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_CheckPowerMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question)) {
                return;
            }

            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_BeginRecoveryMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                return;
            }
            // Select Com Port
            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_SelectComPortMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                return;
            }

            IList<ushort> comPorts = Reset.GetAvailablePorts();
            if(comPorts.Count == 0) {
                MessageBox.Show(Lang.Main_Status_NoComPortAvailable);
                return;
            }
            ComportListDialog dialog = new ComportListDialog(comPorts) { Owner = this };
            if(dialog.ShowDialog() != true) {
                return;
            }
            ushort com = comPorts[dialog.CurrentSelection];
            // Disconnect instrument
            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_DisconnectPowerMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                return;
            }
            // Reconnect instrument
            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_ReconnectPowerMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                return;
            }
            // Connect to instrument
            if(MessageBoxResult.OK != MessageBox.Show(this, Lang.RecoverInstrument_ConnectToInstrumentMessage, Lang.RecoverInstrument_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                return;
            }
            // Auto connect to instrument
            Connect(com, false, false);
        }
        #endregion

        #region Release Notes
        /// <summary>
        /// Event handler for the show software release notes command.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event parameters.
        /// </param>
        private void ShowSoftwareReleaseNotesExecuted(object sender, ExecutedRoutedEventArgs e) {
            ShowSoftwareReleaseNotesDocument();
        }

        /// <summary>
        /// Show the software release notes document.
        /// </summary>
        public void ShowSoftwareReleaseNotesDocument() {
            // Same deferred start as the help file. A Win32Exception from Process.Start is shown
            // with the help-file error message.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try {
                    Process.Start(Constants.SoftwareReleaseNotesPath);
                }
                catch (System.ComponentModel.Win32Exception) {
                    MessageBox.Show(this, Lang.WarningMessage_ErrorDisplayingHelpFile, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }));
        }
        #endregion

        #region CheckConnection
        /// <summary>
        /// Check the connection to the currently connected display.
        /// </summary>
        /// <returns>
        /// True if there is a connection.
        /// </returns>
        public bool CheckConnection() {
            // With no connection the answer is false and no message is shown.
            if(ViewModel.AppContext.Connection == null) {
                return false;
            }

            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Checkingcommunicationwithdevice);
            // When the link is lost, the connection is dropped only if the current view agrees to
            // close.
            if(!ViewModel.AppContext.Connection.CheckConnection()) {
                ViewModel.AppContext.ClearBusy();
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_ConnecionLost, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                if(TryCloseCurrentView()) {
                    ViewModel.AppContext.Disconnect();
                }
                return false;
            }
            ViewModel.AppContext.ClearBusy();
            return true;
        }
        #endregion

        #region IsRunning
        /// <summary>
        /// Check if the device is running.
        /// </summary>
        /// <returns>
        /// True if the device is running.
        /// </returns>
        public bool IsRunning() {
            return ViewModel.AppContext.Connection.DeviceInfo.IsRunning;
        }
        #endregion

        #region Channel Shape Check
        /// <summary>
        /// Show the channel shape check dialog.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <returns>
        /// False if the dialog is canceled.
        /// </returns>
        public bool ChannelShapeCheck(string message) {
            ChannelShapeCheckDialog dialog = new ChannelShapeCheckDialog(message) { Owner = this };
            // Only an explicit false result counts as cancelled.
            if(dialog.ShowDialog() == false) {
                return false;
            }
            return true;
        }
        #endregion

        #region Automatic Checks
        /// <summary>
        /// Perform automatic system functionality checks at connection.
        /// </summary>
        private void AutomaticSystemFunctionalityCheck() {
            // The checks run in a fixed order and each may show its own dialog. Status codes come
            // first, then recorder space, then the optional site memory, pressure and clock checks
            // chosen in the settings, and last firmware version and indexing state.
            AutomaticStatusCodeCheck();

            // With false as the argument the recorder check only warns about low space. A false
            // result would stop all later checks.
            if(!AutomaticRecorderCheck(false)) {
                return;
            }

            if(AppSettings.IsVerifySiteMemoryChecked) {
                AutomaticSiteMemoryCheck();
            }

            if(AppSettings.IsCheckPressureCalibrationChecked) {
                AutomaticPressureCalibrationCheck();
            }

            if(AppSettings.IsVerifySystemClockChecked) {
                AutomaticSystemClockCheck();
            }

            AutomaticFirmwareCheck();
            AutomaticIndexingCheck();

            // Connections whose configured maximum baud rate is below 19200 always get this
            // warning on connect.
            if(AppSettings.ConnectionMaxBaudRate < 19200) {
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_LowMaximumBaudRateWarning, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if(ViewModel.AppContext.Connection != null && ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsDeployable) {
                // Deployable configurations aligned for profiling deployment are started here with
                // an ASCII "Start" command. The reply line is awaited for up to 5000 ms, and null
                // means no line arrived in that time.
                if(ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.AlignSampleToHour == AlignSampleToHour.DeployStartDateTime) {
                    ViewModel.AppContext.Connection.RealTimeSession.SendAsciiCommand("Start\r");
                    String name = ViewModel.AppContext.Connection.RealTimeSession.WaitAsciiLine(5000);

                    if(name != null) {
                        // A reply containing "sampling" while the deploy start time is still in
                        // the future means collection is armed. The user is told when it begins,
                        // prefixed with the serial number.
                        if(name.Contains("sampling") && ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.DeployStartingDateTime > DateTime.Now) {
                            MessageBox.Show(this, ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.SerialNumber + " " + Lang.SystemConfiguration_DeployMessageDataCollectionStartsAt + " " + ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.DeployStartingDateTime, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                        // A reply containing "Error" is shown together with the serial number and
                        // the failed-to-start text.
                        if(name.Contains("Error")) {
                            MessageBox.Show(this, ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.SerialNumber + name + "\n" + Lang.WarningMessage_DataCollectionFailedToStart, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if instrument is indexing when starting and give restore instructions.
        /// </summary>
        private void AutomaticIndexingCheck() {
            // Idle instrument: the configuration is restored only if it is still marked as
            // indexing and the user confirms. In every other idle case the method returns here. A
            // confirmed restore continues into the block below, which runs only if the connection
            // is still open.
            if(!ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // Instrument is not running.
                if(ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsIndexing
                    && MessageBoxResult.OK == MessageBox.Show(GetWindow(this), Lang.WarningMessage_InstrumentIsIndexingButNotSampling, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                    RestoreOriginalConfigurationAfterVelocityIndexing(); // Restore the original configuration.
                } else {
                    return;
                }
            }
            try {
                if(ViewModel.AppContext.IsConnected) {
                    if(ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsIndexing) { // Instrument is indexing.
                        // For a running, indexing instrument, Cancel stops collection and restores
                        // the original configuration, and OK opens the indexing display to finish
                        // there.
                        if(MessageBoxResult.OK != MessageBox.Show(GetWindow(this), Lang.WarningMessage_InstrumentIsIndexingOnStartUp, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Warning)) {
                            ViewModel.AppContext.StopDaq(); // Stop indexing.
                            RestoreOriginalConfigurationAfterVelocityIndexing(); // Restore the original configuration.
                        } else {
                            OpenVelocityIndexingMode(true, false); // Open view to restore.
                        }
                    }
                }
            }
            catch {
                String msg = Lang.WarningMessage_FirmwareVersionNotDetected;
                MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Restore the original configuration after velocity indexing instruction.
        /// </summary>
        private void RestoreOriginalConfigurationAfterVelocityIndexing() {
            if(ViewModel == null) {
                String msg = Lang.WarningMessage_ConnecionLost;
                MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try {
                ViewModel.AppContext.SetBusy(Lang.BusyMessage_Communicating);
                DeviceConfiguration config = ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration;
                // Unhide real-time settings.
                config.SampleDuration = config.OriginalSampleDuration;
                config.SampleInterval = config.OriginalSampleInterval;
                config.RealTimeOutputType = config.OriginalRealTimeOutputType;
                config.AlignSampleToHour = config.OriginalAlignSampleToHour;
                config.IsIndexing = false;
                string name = config.FileName;
                string fileName = "";
                // Any name that contains "Qm" anywhere loses its last two characters. For example,
                // "SiteAQm" becomes "SiteA". Names without "Qm" are kept unchanged.
                if(name.Contains("Qm")) {
                    fileName = name.Substring(0, name.Length - 2);
                } else {
                    fileName = name;
                }
                config.FileName = fileName;
                ViewModel.AppContext.Connection.ReplaceDeviceConfiguration(config);
                ViewModel.AppContext.Connection.RefreshDeviceInfoSnapshot();

                // The write is checked by comparing the refreshed configuration with the Original*
                // values. Any field that still differs, or IsIndexing still set, leads to one more
                // write and then a warning instead of the success message.
                if(config.SampleDuration != config.OriginalSampleDuration || config.SampleInterval != config.OriginalSampleInterval || config.RealTimeOutputType != config.OriginalRealTimeOutputType || config.AlignSampleToHour != config.OriginalAlignSampleToHour || config.IsIndexing == true) {
                    // Try again
                    DeviceConfiguration currentConfig = ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration;
                    currentConfig.SampleDuration = config.OriginalSampleDuration;
                    currentConfig.SampleInterval = config.OriginalSampleInterval;
                    currentConfig.RealTimeOutputType = config.OriginalRealTimeOutputType;
                    currentConfig.AlignSampleToHour = config.OriginalAlignSampleToHour;
                    currentConfig.IsIndexing = false;
                    ViewModel.AppContext.Connection.ReplaceDeviceConfiguration(config);
                    ViewModel.AppContext.Connection.RefreshDeviceInfoSnapshot();

                    MessageBox.Show(GetWindow(this), Lang.VelocityIndexingDisplay_ProblemRestoringOriginalSettings, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                } else {
                    MessageBox.Show(GetWindow(this), Lang.VelocityIndexingDisplay_OriginalSettingsSuccessfullyRestored, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                try {
                    ViewModel.AppContext.ClearBusy();
                    TryCloseCurrentView(); // Close previous view.
                }
                finally {
                    // This sits in a finally block, so the configuration view is reopened and the
                    // checks rerun even if closing the previous view throws. Because IsIndexing is
                    // now false, the nested AutomaticIndexingCheck does not restore again unless
                    // the write did not take.
                    ViewModel.AppContext.Connection.RefreshDeviceInfoSnapshot();
                    OpenSystemConfigurationView();

                    if(ViewModel.AppContext.Connection.ChangeBaudRateTo9600()) {
                        ViewModel.AppContext.ChangeConnectionDescription();
                    }
                    AutomaticSystemFunctionalityCheck(); // Re auto check.
                }
            }
            catch(Exception exception) {
                if(!GlobalUtilities.HandleCommonExceptionTypes(GetWindow(this), exception)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Check the firmware version.
        /// </summary>
        private void AutomaticFirmwareCheck() {
            try {
                // Instruments below version 3230 get the old-firmware warning.
                int requiredVersion = 3230;
                if(ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= requiredVersion) {
                    return;
                }
                string msg = Lang.WarningMessage_FirmwareIsOld;
                MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch {
                if(!ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // No running iq.
                    return;
                }
                string msg = Lang.WarningMessage_FirmwareVersionNotDetected;
                MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Check errors in the status code.
        /// </summary>
        private void AutomaticStatusCodeCheck() {
            // Status codes are read only from instruments at version 80 or above, and only while
            // they are running.
            if(ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion < 80) {
                return;
            }

            if(!ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // Instrument is not running.
                return;
            }

            RealTimeData data = ViewModel.AppContext.Connection.GetRealTimeResults();
            // A nonzero SystemStatus is turned by StatusCodeInterpreter into a list of texts,
            // shown one per line in a single warning.
            if(data.SystemStatus > 0) {
                IList<string> errorsForCode = StatusCodeInterpreter.GetErrorsForCode((int)data.SystemStatus);
                string errors = "";
                foreach(string error in errorsForCode) {
                    errors += error;
                    errors += "\n";
                }
                MessageBox.Show(GetWindow(this), errors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Show Recorder check dialog.
        /// </summary>
        /// <param name="bStartDataCollection">
        /// True if recorder check is called from start data collection.
        /// </param>
        /// <returns>
        /// True if OK.
        /// </returns>
        public bool AutomaticRecorderCheck(bool bStartDataCollection) {
            string message;

            // The disabled-recorder and recorder-error tests apply only when starting data
            // collection. At connect time only the free-space warning is shown.
            if(bStartDataCollection && !ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsRecorderEnabled) { // Recorder is not enabled.
                message = Lang.WarningMessage_RecorderIsDisabled;
                return RecorderCheck(message, false);
            }

            if(bStartDataCollection && ViewModel.AppContext.Connection.DeviceInfo.IsRecorderErrorDetected) { // Recorder has an error.
                message = Lang.WarningMessage_RecorderErrorPresent;
                return RecorderCheck(message, false);
            }

            // Above 5 % free recorder memory nothing is shown. At 5 % or less, under 0.5 MB counts
            // as full and otherwise the remaining days are shown with one decimal. For example, 4
            // % with 0.3 MB gives the full message, and 4 % with 20 MB and 3.46 days gives "3.5".
            if(ViewModel.AppContext.Connection.DeviceInfo.FreeMemoryPercent > 5) { // Storage is still larger than 5% so no action needed.
                return true;
            }

            bool bRecorderFull = ViewModel.AppContext.Connection.DeviceInfo.FreeMemoryMegabytes < 0.5;
            message = bRecorderFull ? Lang.WarningMessage_RecorderSpaceFull :
                string.Format(Lang.WarningMessage_RecorderSpaceUnder5Percent, ViewModel.AppContext.Connection.DeviceInfo.FreeMemoryDays.ToString("F1"));
            // Only the start-collection path can be cancelled through the dialog. At connect time
            // the warning is informational and the result is always true.
            if(bStartDataCollection) { // Only for StartDaq.
                return RecorderCheck(message, bRecorderFull);
            } else {
                MessageBox.Show(GetWindow(this), message, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return true;
        }

        /// <summary>
        /// Show a Recorder check dialog.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <param name="bRecorderFull">
        /// True to show an OK button.
        /// </param>
        /// <returns>
        /// False if the dialog is canceled.
        /// </returns>
        private bool RecorderCheck(string message, bool bRecorderFull) {
            RecorderCheckDialog dialog = new RecorderCheckDialog(message, bRecorderFull) { Owner = this };
            // Only an explicit false result from the dialog counts as cancelled.
            if(dialog.ShowDialog() == false) { // Return if it is canceled.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Automatically checks the instrument clock against system time and asks the user to set the time.
        /// </summary>
        private void AutomaticSystemClockCheck() {
            DateTime now = DateTime.Now; // PC day and time.
            DateTime instrumentClock;
            ViewModel.AppContext.Connection.GetIqTime(out instrumentClock); // IQ display day and time.
            TimeSpan timeDifference = now - instrumentClock;
            // The threshold MaximumTimeDifference is in seconds and is applied to the absolute
            // difference, so a clock that is fast and one that is slow are treated alike.
            if(Math.Abs(timeDifference.TotalSeconds) > AppSettings.MaximumTimeDifference) { // Check time interval difference.

                string differenceText = ""; // String followed time in hours, minutes and second word.
                // TimeSpan.Hours, Minutes and Seconds are the parts left after whole days. For
                // example, 1 day 3 h 0 min 5 s gives "3 hours, 0 minutes, 5 seconds". Hours are
                // left out when zero, but minutes and seconds always appear.
                differenceText += timeDifference.Hours != 0 ? timeDifference.Hours + " " + (timeDifference.Hours == 1 ? Lang.Common_Hour : Lang.Common_Hours) + ", " : "";
                differenceText += Math.Abs(timeDifference.Minutes) + " " + (timeDifference.Minutes == 1 ? Lang.Common_Minute : Lang.Common_Minutes) + ", ";
                differenceText += Math.Abs(timeDifference.Seconds) + " " + (timeDifference.Seconds == 1 ? Lang.Common_Second : Lang.Common_Seconds);

                string message = string.Format(Lang.SetSystemClock_DifferByTime, differenceText); // String appended days in front of time.
                // When whole days differ, the days-variant message is used with the same
                // hour/minute/second text after the day count.
                if (timeDifference.Days != 0) {
                    message = string.Format(Lang.SetSystemClock_DifferByDays, timeDifference.Days, differenceText);
                }

                if(MessageBoxResult.Yes == MessageBox.Show(this, message, Lang.SetClockEditor_Title, MessageBoxButton.YesNo, MessageBoxImage.Question)) {
                    // A running instrument must stop collecting before the clock is set. Declining
                    // leaves the clock unchanged.
                    if(ViewModel.AppContext.Connection.DeviceInfo.IsRunning) {
                        if(MessageBoxResult.Yes != MessageBox.Show(GetWindow(this), Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing, "TalteVan IQ: Intelligent Flow", MessageBoxButton.YesNo, MessageBoxImage.Question)) {
                            return;
                        }

                        // Stop data collection.
                        ViewModel.AppContext.StopDaq();
                        TryCloseCurrentView(); // Close indexing mode.
                        OpenSystemConfigurationView(); // Open system configuration view.

                    }
                    SetSystemClock();
                }
            }
        }

        /// <summary>
        /// Method used to show set system clock dialog for manual updates. 
        /// </summary>
        public void SetSystemClock() {
            SetClockEditor editor = new SetClockEditor(ViewModel) { Owner = GetWindow(this) };
            if(editor.ShowDialog() == true) {
                DateTime desiredTime = editor.GetDateTime;
                bool valid = ViewModel.AppContext.Connection.SetIqTime(desiredTime);

                if(valid) {
                    MessageBox.Show(GetWindow(this), Lang.SetSystemClock_Success, Lang.SetClockEditor_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                } else {
                    MessageBox.Show(GetWindow(this), Lang.SetSystemClock_Failed, Lang.SetClockEditor_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Automatically check site memory.
        /// </summary>
        private void AutomaticSiteMemoryCheck() {
            if(ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // Instrument is running.
                return;
            }
            if(ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion < 48) {
                return;
            }
            // IqState is read once inside this call and once more below. Both reads use a 3000 ms
            // timeout.
            if(!IsValidDataInIqState()) { // No valid flow data.
                return;
            }
            PeldetroFixedValue varValue = ViewModel.AppContext.Connection.RealTimeSession.ycp.GetVarValue("IqState", null, 3000);
            if(varValue == null) { // No iqstate received.
                return;
            }
            ushort version = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
            IqState state = new IqState(varValue, version);

            DateTime stateTime = state.FlowSampleTime;
            DateTime lastDataCollectionTime;
            ViewModel.AppContext.Connection.GetIqTime(out lastDataCollectionTime);

            // The instrument clock is compared with the time of the last flow sample stored in
            // IqState. Above MaximumIdleTime days, in either direction, the user is offered a site
            // memory reset. The message shows whole days only, so 10.7 days shows as 10.
            TimeSpan time = lastDataCollectionTime - stateTime;
            if(Math.Abs(time.TotalDays) > AppSettings.MaximumIdleTime) { // Check time diff.
                string msg = string.Format(Lang.ResetSiteMemory_DiffMessage, time.Days);
                ResetSiteMemory(msg);
            }
        }

        /// <summary>
        /// Show reset site memory dialog.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <returns>
        /// True if OK.
        /// </returns>
        public bool ResetSiteMemory(string message) {
            ResetSiteMemoryDialog dialog = new ResetSiteMemoryDialog(message) { Owner = this };
            if(dialog.ShowDialog() == true) {
                // The site memory is initialized only after the user confirms. The return value
                // tells whether the instrument accepted the command.
                if(ViewModel.AppContext.Connection.InitializeSiteMemory()) {
                    MessageBox.Show(GetWindow(this), Lang.ResetSiteMemory_Success, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
                } else {
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_SendCommandFailed, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Cheack if IqState includes valid data.
        /// </summary>
        /// <returns>
        /// True if IqState includes valid data.
        /// </returns>
        public bool IsValidDataInIqState() {
            if(ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion < 48) {
                return false;
            }
            PeldetroFixedValue varValue = ViewModel.AppContext.Connection.RealTimeSession.ycp.GetVarValue("IqState", null, 3000);
            if(varValue == null) { // IqState is invalid.
                return false;
            }
            ushort version = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
            IqState state = new IqState(varValue, version);

            double power_law_est = state.BestPowerLawExponent;
            double num_samples = state.FlowSampleNumber;
            double sample_duration = state.FlowSampleDuration;
            // The data only counts as valid when the power-law exponent, the sample number and the
            // sample duration are all above zero. A zero in any of them means no usable flow data.
            if(power_law_est > 0 && num_samples > 0 && sample_duration > 0) {
                return true;
            }
            return false;
        }
        #endregion
        #region Pressure Calibration
        /// <summary>
        /// Automatically check pressure calibration.
        /// </summary>
        private void AutomaticPressureCalibrationCheck() {
            if(ViewModel.AppContext.Connection.DeviceInfo.IsRunning) { // Instrument is running.
                return;
            }
            if(ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion < 48) {
                return;
            }
            PeldetroFixedValue varValue = ViewModel.AppContext.Connection.RealTimeSession.ycp.GetVarValue("IqState", null, 3000);
            if(varValue == null) { // No iqstate received.
                return;
            }
            // With a recorder error the connect path already warns, so the pressure prompt is
            // skipped.
            if(ViewModel.AppContext.Connection.DeviceInfo.IsRecorderErrorDetected) { // There is a recorder error. Return because it will warn.
                return;
            }
            ushort version = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
            IqState state = new IqState(varValue, version);

            DateTime stateTime = state.LastPressAdjustTime;
            // UswMinDate stands for "never adjusted", so the user is asked to calibrate without
            // any age comparison.
            if(stateTime == GlobalConstants.UswMinDate) { // No last pressure adjust time.
                CalibratePressure(Lang.CalibratePressure_NotCalibrated, false, true);
                return;
            }

            DateTime lastDataCollectionTime;
            ViewModel.AppContext.Connection.GetIqTime(out lastDataCollectionTime);

            // The last adjustment time is compared with the instrument clock, not the PC clock.
            // Only the whole days go into the message: an age of 1.9 days prompts, but reads as
            // "1".
            TimeSpan time = lastDataCollectionTime - stateTime;
            // Anything older than one day, in either direction, prompts for recalibration.
            if(Math.Abs(time.TotalDays) > 1) { // 24 hours.
                string msg = string.Format(Lang.CalibratePressure_DiffMessage, time.Days);
                CalibratePressure(msg, false, true);
            }
        }

        /// <summary>
        /// Show calibrate pressure dialog.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <param name="bRepeat">
        /// True if the dialog is opened for a second time.
        /// </param>
        /// <param name="enableToolTip">
        /// True to enable tool tips.
        /// </param>
        /// <returns>
        /// True if OK.
        /// </returns>
        public bool CalibratePressure(string message, bool bRepeat, bool enableToolTip = false) {
            CalibratePressureDialog dialog = new CalibratePressureDialog(message, bRepeat, enableToolTip) { Owner = this };
            if(dialog.ShowDialog() == false) {
                return false;
            }
            ushort version = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_Calibratingpressuresensor);
            String caption = Lang.Common_PressureCalibration;
            MessageBoxImage img = MessageBoxImage.Information;
            string responseString;
            // Below instrument version 48 any accepted command counts as success and
            // responseString is not examined. From 48 on, the reply text decides the message and
            // the icon.
            if(ViewModel.AppContext.Connection.AdjustPressureInAir(version, out responseString)) {
                string msg = "";
                if(version < 48) {
                    msg = Lang.CalibratePressure_Success;
                } else {
                    msg = responseString;
                    // Success is taken from the raw reply prefix before msg is replaced by the
                    // localized text.
                    bool bSuccess = msg.StartsWith("Success");
                    // Only these exact reply strings are translated. Any other reply leaves an
                    // empty message with the error icon.
                    switch(msg) {
                        case "Success: Pressure calibration succeeded with IQ in the air.":
                            msg = Lang.CalibratePressure_SuccessInAir;
                            break;
                        case "Success: Pressure calibration succeeded with IQ in the water.":
                            msg = Lang.CalibratePressure_SuccessInWater;
                            break;
                        case "Error: Vertical beam data not reliable enough for calibration.":
                            msg = Lang.CalibratePressure_ErrorNotReliableVb;
                            img = MessageBoxImage.Error;
                            break;
                        case "Error: No valid vertical beam samples.":
                            msg = Lang.CalibratePressure_ErrorNotValidVb;
                            img = MessageBoxImage.Error;
                            break;
                        case "Error: Cannot perform pressure calibration in full or nearly full pipe.":
                            msg = Lang.CalibratePressure_ErrorFullPipe;
                            img = MessageBoxImage.Error;
                            break;
                        case "Error: Cannot perform pressure calibration in water with DOWN looking system.":
                            msg = Lang.CalibratePressure_ErrorDownLooking;
                            img = MessageBoxImage.Error;
                            break;
                        default:
                            msg = "";
                            img = MessageBoxImage.Error;
                            break;
                    }
                    // On failure the user either continues with manual calibration or gets this
                    // dialog again. The second time bRepeat is true and the failure text is
                    // appended, so the dialog can repeat until it is cancelled or a calibration
                    // succeeds. The method still returns true here because the command itself was
                    // accepted.
                    if(!bSuccess) {
                        string msg1 = msg;
                        msg1 += "\n\n";
                        msg1 += Lang.CalibratePressure_FailedResponse;
                        ViewModel.AppContext.ClearBusy();
                        if(dialog.ContinueWithManualCalibration) {
                            // Answering Yes (system under water) leads to a manual offset
                            // adjustment. No leads to zeroing the sensor in air.
                            if(MessageBoxResult.Yes == MessageBox.Show(GetWindow(this), Lang.CalibratePressure_IsSystemUnderwater, caption, MessageBoxButton.YesNo, img)) {
                                CalibratePressureManualAdjust(Lang.CalibratePressure_AdjustPressureInWater);
                            } else {
                                CalibratePressureZeroPressure(Lang.CalibratePressure_ZeroPressureSensor);
                            }
                        } else {
                            CalibratePressure(msg1, true, false);
                        }
                        return true;
                    }
                }
                MessageBox.Show(GetWindow(this), msg, caption, MessageBoxButton.OK, img);
                ViewModel.AppContext.ClearBusy();
                return true;
            }
            MessageBox.Show(GetWindow(this), Lang.WarningMessage_SendCommandFailed, caption, MessageBoxButton.OK, img);
            ViewModel.AppContext.ClearBusy();
            return false;
        }

        /// <summary>
        /// Show calibrate pressure dialog for a zero pressure sensor.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <returns>
        /// True if OK.
        /// </returns>
        public bool CalibratePressureZeroPressure(string message) {
            CalibratePressureDialog dialog = new CalibratePressureDialog(message, Lang.CalibratePressure_ZeroPressureOffset, Lang.Common_Cancel, false) { Owner = this };
            if(dialog.ShowDialog() == false) {
                return false;
            }
            ViewModel.AppContext.SetBusy(Lang.BusyMessage_ZeroingPressureSensor);
            try {
                string response;
                // The adjust-in-air command is sent with 0 as its version argument, and its reply
                // text is not examined.
                if(ViewModel.AppContext.Connection.AdjustPressureInAir(0, out response)) {
                    string msg = Lang.CalibratePressure_SuccessInAir;
                    MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    ViewModel.AppContext.ClearBusy();
                    return true;
                } else {
                    MessageBox.Show(GetWindow(this), Lang.WarningMessage_SendCommandFailed, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    ViewModel.AppContext.ClearBusy();
                    return false;
                }
            }
            catch(Exception exception) {
                MessageBox.Show(GetWindow(this), exception.Message, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                ViewModel.AppContext.ClearBusy();
            }
            return false;
        }

        /// <summary>
        /// Show calibrate pressure dialog to adjust manual calibration.
        /// </summary>
        /// <param name="message">
        /// The message to show in the dialog.
        /// </param>
        /// <returns>
        /// True if OK.
        /// </returns>
        public bool CalibratePressureManualAdjust(string message) {
            CalibratePressureDialog dialog = new CalibratePressureDialog(message, Lang.Common_Yes, Lang.Common_Cancel, false) { Owner = this };
            if(dialog.ShowDialog() == false) {
                return false;
            }

            ManualPressureAdjustmentBox adjustmentBox = new ManualPressureAdjustmentBox();
            adjustmentBox.Owner = this;

            if(adjustmentBox.ShowDialog() == false) {
                return false;
            }

            ViewModel.AppContext.SetBusy(Lang.BusyMessage_AdjustingPressureSensorInWater);
            try {
                ushort version = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
                // don't need to check return for this call
                string responseString;
                // The sensor is zeroed in air first, so that the PressureAdjustValue read below is
                // the out-of-water reference the manual offset is added to.
                ViewModel.AppContext.Connection.AdjustPressureInAir(0, out responseString);

                // get the pressure value for the case of being out of the water
                ViewModel.AppContext.Connection.GetSensorParameters();
                PeldetroFixedValue fixedValue = ViewModel.AppContext.Connection.RealTimeSession.ycp.GetVarValue("IqState", null, 3000);

                // With no IqState reply there is no reference value, so nothing is sent.
                if(fixedValue == null) {
                    ViewModel.AppContext.ClearBusy();
                    return false;
                }

                IqState state = new IqState(fixedValue, version);
                double agcIntercept = state.PressureAdjustValue;
                // The offset entered by the user is scaled by 1000/980 before it is added. For
                // example, an intercept of 100 and an offset of 9.8 give 100 + 9.8 × 1.0204 ≈
                // 110.0.
                double pressure = agcIntercept + adjustmentBox.ManualPressureOffset * (1000.0 / 980.0);

                if(ViewModel.AppContext.Connection.AdjustPressureInWater(version, pressure, out responseString)) {
                    string msg = Lang.CalibratePressure_SuccessInWater;
                    MessageBox.Show(GetWindow(this), msg, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                    ViewModel.AppContext.ClearBusy();
                    return true;
                }
                MessageBox.Show(GetWindow(this), Lang.WarningMessage_SendCommandFailed, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                ViewModel.AppContext.ClearBusy();
                return false;
            }
            catch(Exception exception) {
                MessageBox.Show(GetWindow(this), exception.Message, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                ViewModel.AppContext.ClearBusy();
            }
            return false;
        }
        #endregion
    }
}
