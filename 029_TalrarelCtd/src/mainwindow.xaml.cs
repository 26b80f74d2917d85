/*
 * Main ribbon window of the application. It restores its saved bounds, binds routed commands that
 * switch data tabs and zoom the map, and opens dialogs taken from the container for menu actions.
 * Files dropped on the window and files chosen in Open dialogs both go to ShowImportDialog, or to
 * DoImportLanguageFile when exactly one .lang file is given. Closing runs FormClosing first (quit
 * confirmation, stopping the file manager, a short wait) and then FormClosed, which closes the
 * application's windows and writes the window geometry back to AppSettings. ViewModel is the
 * DataContext and is set by property injection, so every handler that reads ViewModel depends on
 * that injection having taken place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Divelements.SandRibbon;
using Unity;
using Microsoft.Win32;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Devices;
using Talrarel.Ctd.Dialogs.About;
using Talrarel.Ctd.Dialogs.DataBackup;
using Talrarel.Ctd.Dialogs.Export;
using Talrarel.Ctd.Dialogs.Import;
using Talrarel.Ctd.Dialogs.MarkMultipleFilesAsDeleted;
using Talrarel.Ctd.Dialogs.PurgeDeletedFiles;
using Talrarel.Ctd.Dialogs.ServiceCommand;
using Talrarel.Ctd.Dialogs.Settings;
using Talrarel.Ctd.Messaging;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.Views.Data;
using Talrarel.Framework.Ioc;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd
{
    public sealed partial class MainWindow : RibbonWindow
    {
        #region Custom Commands

        /// <summary>
        /// Routed commands owned by this window; their handlers are the matching ...Executed and
        /// ...CanExecute methods further down in this class.
        /// </summary>
        public static readonly RoutedCommand SettingsCommand = new RoutedCommand("SettingsCommand", typeof (MainWindow));
        public static readonly RoutedCommand AboutCommand = new RoutedCommand("AboutCommand", typeof (MainWindow));
        public static readonly RoutedCommand HelpCommand = new RoutedCommand("HelpCommand", typeof (MainWindow));
        public static readonly RoutedCommand ShowFilesCommand = new RoutedCommand("ShowFilesCommand", typeof (MainWindow));
        public static readonly RoutedCommand ShowMapCommand = new RoutedCommand("ShowMapCommand", typeof (MainWindow));

        /// <summary>
        /// No CanExecute handler exists in this class for the zoom-to-world or zoom-to-filtered
        /// commands, only for zoom-to-selected.
        /// </summary>
        public static readonly RoutedCommand MapZoomToWorldCommand = new RoutedCommand("MapZoomToWorldCommand",
                                                                                       typeof (MainWindow));

        public static readonly RoutedCommand MapZoomToFilteredCommand =
            new RoutedCommand(
                "MapZoomToFilteredCommand",
                typeof (MainWindow));

        public static readonly RoutedCommand MapZoomToSelectedCommand =
            new RoutedCommand(
                "MapZoomToSelectedCommand",
                typeof (MainWindow));

        #endregion
        #region Initialization

        /// <summary>
        /// Container used to create most dialogs; SettingsCommandExecuted resolves through
        /// ViewModel.Resolver instead.
        /// </summary>
        private readonly IResolver _resolver;

        /// <summary>
        /// The resolver is stored before InitializeComponent, so it is already set if any event
        /// fires while the XAML loads.
        /// </summary>
        public MainWindow(IResolver resolver)
        {
            _resolver = resolver;

            InitializeComponent();

            // For some reason we need to do this
            if (AppSettings.MainWindowTop >= 0)
            {
                // A negative stored value counts as unset and leaves the XAML default in place;
                // for example, -1 for Top keeps the designed position while a saved Left of 200 is
                // still applied.
                Top = AppSettings.MainWindowTop;
            }

            if (AppSettings.MainWindowLeft >= 0)
            {
                Left = AppSettings.MainWindowLeft;
            }

            if (AppSettings.MainWindowWidth >= 0)
            {
                Width = AppSettings.MainWindowWidth;
            }

            if (AppSettings.MainWindowHeight >= 0)
            {
                Height = AppSettings.MainWindowHeight;
            }

            // The bounds are applied before the maximized state, so un-maximizing returns to the
            // saved normal-size rectangle.
            WindowState = AppSettings.MainWindowIsMaximized ? WindowState.Maximized : WindowState.Normal;

            // In the designer no real model is attached, so the handler is not hooked there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Moves the FocusLogger subscription from the old model to the new one, so a
                // replaced model stops calling into this window and the new model's requests are
                // handled.
                DataContextChanged += (sender, e) =>
                    {
                        var oldModel = e.OldValue as MainWindowModel;
                        if (oldModel != null)
                        {
                            oldModel.ErrorPopupsControlModel.FocusLogger -= FocusLogs;
                        }
                        var newModel = e.NewValue as MainWindowModel;
                        if (newModel != null)
                        {
                            newModel.ErrorPopupsControlModel.FocusLogger += FocusLogs;
                        }
                    };
            }
        }

        /// <summary>
        /// Unity property injection sets this after construction; the setter assigns DataContext,
        /// which fires the DataContextChanged handler above and hooks FocusLogger. The getter casts
        /// directly, so a DataContext of another type throws, while null gives null.
        /// </summary>
        [Dependency]
        public MainWindowModel ViewModel
        {
            get { return (MainWindowModel) DataContext; }
            set { DataContext = value; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Raised by the error popups model; selecting the devices tab also fires
        /// RibbonSelectedTabChanged, which moves _tabControl to the same index.
        /// </summary>
        private void FocusLogs(object sender, EventArgs e)
        {
            _ribbon.SelectedTab = _ribbonTabDevices;
        }

        /// <summary>
        /// Runs after closing has been allowed. It closes all other open application windows so
        /// that none outlives the main window, then stores geometry.
        /// </summary>
        private void FormClosed(object sender, EventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                window.Close();
            }

            // NOTE: This needs to be here for the app to close in a timely manner, when the output view maximized
            DataView.SaveControlSizes();

            // Save the size and position of the window
            if (WindowState != WindowState.Maximized)
            {
                // While maximized the stored bounds are left as they were, so the last normal-size
                // values survive and only the maximized flag below changes.
                AppSettings.MainWindowTop = Top;
                AppSettings.MainWindowLeft = Left;
                AppSettings.MainWindowWidth = Width;
                AppSettings.MainWindowHeight = Height;
            }
            AppSettings.MainWindowIsMaximized = WindowState == WindowState.Maximized;
        }

        private void FormClosing(object sender, CancelEventArgs e)
        {
            // The confirmation is skipped when a restart is pending, because that close is started
            // by the program after the settings or language change.
            if (!AppSettings.IsRestartRequired && AppSettings.ShowConfirmationDialogOnQuit)
            {
                // Do not close if the user doesn't confirm that he wants to close
                if (MessageBoxResult.Cancel == MessageBox.Show(this, Lang.MainWindow_Message_QuitApplication,
                                                             "CastAway™-CTD", MessageBoxButton.OKCancel,
                                                             MessageBoxImage.Question, MessageBoxResult.Cancel))
                {
                    // Cancelling here keeps the window open, and none of the shutdown steps below
                    // run.
                    e.Cancel = true;
                    return;
                }
            }

            // Set only once the close is certain, after the confirmation has passed.
            UiUtilities.IsMainFormClosedByTheUser = true;

            //allow half a second for the managers to shut down if they are still working
            ViewModel.CtdFileManager.StopWork();

            // Polls IsWorking up to 5 times, 100 ms apart, and returns as soon as the manager is
            // idle; if it is still busy after the last poll, closing goes ahead anyway.
            for (int i = 0; i < 5; i++)
            {
                if (!ViewModel.CtdFileManager.IsWorking)
                {
                    return;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Tab index 0 holds the map and index 1 the files list; every map command switches to 0
        /// and the files command switches to 1.
        /// </summary>
        private void ShowMapCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.DataViewModel.CurrentDataTabIndex = 0;
        }

        private void ShowMapCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled while the map tab is already showing.
            e.CanExecute = (ViewModel.DataViewModel.CurrentDataTabIndex != 0);
        }

        private void MapZoomToWorldCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.DataViewModel.CurrentDataTabIndex = 0;
            // The tab is switched first so that the zoom acts on the visible map.
            DataView.MapControl.ViewModel.ZoomWorld();
        }

        private void MapZoomToFilteredCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.DataViewModel.CurrentDataTabIndex = 0;
            // true here, for the filtered command; MapZoomToSelectedCommandExecuted passes false.
            DataView.MapControl.ViewModel.ZoomToSelectedOrFiltered(true);
        }

        private void MapZoomToSelectedCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when at least one selected file is mapped; an empty selection disables
            // the command.
            e.CanExecute = ViewModel.DataViewModel.SelectionControlModel.Files.Any(f => f.IsMapped);
        }

        private void ShowFilesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The list control's selection is synced with the files collection before the tab is
            // shown.
            ViewModel.DataViewModel.FilesControlModel.SyncControlSelectionWithFilesCollection();
            ViewModel.DataViewModel.CurrentDataTabIndex = 1;
        }

        private void ShowFilesCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ViewModel.DataViewModel.CurrentDataTabIndex != 1);
        }

        private void MapZoomToSelectedCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.DataViewModel.CurrentDataTabIndex = 0;
            DataView.MapControl.ViewModel.ZoomToSelectedOrFiltered(false);
        }

        private void AboutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Modal About dialog owned by this window.
            var dialog = _resolver.Resolve<AboutDialog>();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Help PDF lookup order, shown for culture "en-US":
        /// LanguagesFolder/&lt;prefix&gt;-en-US.pdf, then LanguagesFolder/&lt;prefix&gt;-en.pdf
        /// (first two letters of the culture), then CustomLanguagesFolder/&lt;prefix&gt;-en-US.pdf,
        /// and last LanguagesFolder/&lt;prefix&gt;.pdf, which is used without an existence check.
        /// </summary>
        private void ShowHelpFile()
        {
            // ReSharper disable RedundantAssignment - Resharper doesn't see the assigments inside the begin invoke
            string helpFile = Path.Combine(Constants.LanguagesFolder,
                                           Constants.HelpFileNamePrefix + "-" + Lang.CultureName + ".pdf");
            // ReSharper restore RedundantAssignment
            if (!File.Exists(helpFile))
            {
                // ReSharper disable RedundantAssignment - Resharper doesn't see the assigments inside the begin invoke
                helpFile = Path.Combine(Constants.LanguagesFolder, Constants.HelpFileNamePrefix + "-" +
                                                                   Lang.CultureName.Substring(0, 2) + ".pdf");
                // ReSharper restore RedundantAssignment
            }
            if (!File.Exists(helpFile))
            {
                // ReSharper disable RedundantAssignment - Resharper doesn't see the assigments inside the begin invoke
                helpFile = Path.Combine(Constants.CustomLanguagesFolder,
                                        Constants.HelpFileNamePrefix + "-" + Lang.CultureName + ".pdf");
                // ReSharper restore RedundantAssignment
            }
            if (!File.Exists(helpFile))
            {
                helpFile = Path.Combine(Constants.LanguagesFolder, Constants.HelpFileNamePrefix + ".pdf");
            }

            // The launch is queued on the dispatcher with the chosen path captured. Process.Start
            // with a document path opens it through its file association, and a Win32Exception,
            // for example when no viewer is registered, becomes an error box.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        System.Diagnostics.Process.Start(helpFile);
                    }
                    catch (Win32Exception)
                    {
                        MessageBox.Show(this, Lang.MainWindow_Message_ErrorDisplayingHelpFile,
                                        "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }));
        }

        private void HelpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Also called from FormActivated on the first run.
            ShowHelpFile();
        }

        private void SettingsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Holding Ctrl and Shift while invoking Settings, with service mode off, opens the
            // service command dialog instead of settings. Only a true dialog result turns service
            // mode on; false or null leaves it off.
            if (!AppSettings.IsServiceModeEnabled && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                var result = new ServiceCommandDialog
                    {
                        Owner = this
                    }.ShowDialog();
                if (result ?? false)
                {
                    ViewModel.IsServiceModeEnabled = true;
                }
            }
            else
            {
                // After the settings dialog closes, a pending restart shows a notice and closes
                // the window; FormClosing then skips the quit confirmation because
                // IsRestartRequired is set.
                var dialog = ViewModel.Resolver.Resolve<SettingsDialog>();
                dialog.Owner = this;
                dialog.ShowDialog();
                if (AppSettings.IsRestartRequired)
                {
                    MessageBox.Show(this, Lang.MainWindow_Message_TheApplicationWillNowRestart, "CastAway™-CTD",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                    Close();
                }
            }
        }

        #endregion
        #region File Drag and Drop

        /// <summary>
        /// Exposes the named data view, which the map commands and FormClosed use.
        /// </summary>
        public DataView DataView
        {
            get { return _dataView; }
        }

        private void FileDropped(object sender, DragEventArgs e)
        {
            // Repeats the DragOver checks, because a drop can arrive for data that the drag-over
            // did not accept.
            if (!FileDropAllowed(e.Data))
            {
                return;
            }

            string[] fileNames = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (fileNames == null)
            {
                return;
            }

            // Marked handled before the work is queued; BeginInvoke lets the drop event return
            // before any modal box or dialog opens.
            e.Handled = true;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only a drop of exactly one .lang file is treated as a language import, with
                    // Cancel as the default button. A .lang file dropped together with other files
                    // goes to the import dialog with the rest.
                    if (fileNames.Length == 1 && fileNames[0].EndsWith(".lang", StringComparison.OrdinalIgnoreCase))
                    {
                        if (
                            MessageBoxResult.Cancel ==
                            MessageBox.Show(this,
                                            Lang.MainWindow_Language_DoYouWantToImportLanguageFile + " " +
                                            Path.GetFileName(fileNames[0]), "CastAway™-CTD",
                                            MessageBoxButton.OKCancel, MessageBoxImage.Question,
                                            MessageBoxResult.Cancel))
                        {
                            return;
                        }
                        DoImportLanguageFile(fileNames[0]);
                        return;
                    }
                    ShowImportDialog(fileNames);
                }));
        }

        private static bool IsFileTypeSupported(string fileName)
        {
            // The extension keeps its leading dot and is lower-cased, so matching depends on the
            // CtdFileManager extension constants being lower-case; a name with no extension gives
            // an empty string and matches nothing.
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            return extension == CtdFileManager.CtdRawFileExtension || extension == CtdFileManager.CtdRawFileExtensionOld ||
                   extension == CtdFileManager.CtdProcessedFileExtension ||
                   extension == CtdFileManager.CtdProcessedFileExtensionOld || extension == ".zip";
        }

        private void FileDragOver(object sender, DragEventArgs e)
        {
            if (FileDropAllowed(e.Data))
            {
                // Copy is shown only for acceptable data; setting Handled keeps the default drag
                // handling from overriding the effect.
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private static bool FileDropAllowed(IDataObject data)
        {
            // Drops are refused while any other window, such as a dialog, is open alongside the
            // main window.
            if (Application.Current.Windows.Count > 1)
            {
                return false;
            }

            if (!data.GetDataPresent(DataFormats.FileDrop, true))
            {
                return false;
            }

            var fileNames = data.GetData(DataFormats.FileDrop, true) as string[];
            if (fileNames == null)
            {
                return false;
            }

            if (fileNames.Length == 1 && fileNames[0].EndsWith(".lang", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // The drop is accepted as a whole if at least one file has a supported type;
            // ShowImportDialog then reports when the dialog's file list ends up empty.
            return fileNames.Any(IsFileTypeSupported);
        }

        #endregion
        #region Menu Commands

        private void ExportCommandExecuted(object sender, RoutedEventArgs e1)
        {
            ExportDialog dialog = _resolver.Resolve<ExportDialog>();
            dialog.Owner = this;
            // When there is nothing to export, a message is shown instead; Close runs either way,
            // so a dialog that was never shown is closed too.
            if (dialog.ViewModel.FileSelectionForExportComboItems.Count == 0)
            {
                MessageBox.Show(this, Lang.Dialogs_Export_Message_NothingToExport, "CastAway™-CTD",
                                MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            else
            {
                dialog.ShowDialog();
            }
            dialog.Close();
        }

        private void SummaryExportCommandExecuted(object sender, RoutedEventArgs e1)
        {
            // Same flow as ExportCommandExecuted, using the summary export dialog.
            SummaryExportDialog dialog = _resolver.Resolve<SummaryExportDialog>();
            dialog.Owner = this;
            if (dialog.ViewModel.FileSelectionForExportComboItems.Count == 0)
            {
                MessageBox.Show(this, Lang.Dialogs_Export_Message_NothingToExport, "CastAway™-CTD",
                                MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            else
            {
                dialog.ShowDialog();
            }
            dialog.Close();
        }

        private void ImportCommandExecuted(object sender, RoutedEventArgs e1)
        {
            // The filter has two entries, zip files and the raw/processed types. The second one's
            // label lists only the current extensions, but its pattern also accepts the old ones,
            // e.g. "(*.a;*.b)|*.a;*.b;*.aOld;*.bOld".
            string extensions = "*" + CtdFileManager.CtdRawFileExtension + ";*" +
                                CtdFileManager.CtdProcessedFileExtension;
            string extensionsOld = "*" + CtdFileManager.CtdRawFileExtensionOld + ";*" +
                                   CtdFileManager.CtdProcessedFileExtensionOld;
            var dialog = new OpenFileDialog
                {
                    Filter =
                        Lang.Common_ZipFiles + " (*.zip)|*.zip|" + "CastAway™-CTD" + " (" + extensions + ")|" + extensions +
                        ";" + extensionsOld,
                    Multiselect = true, CheckFileExists = true, CheckPathExists = true
                };

            if (!dialog.ShowDialog(this) == true)
            {
                return;
            }

            ShowImportDialog(dialog.FileNames);
        }

        private void ShowImportDialog(string[] fileNames)
        {
            // Resolved outside the try block so that the finally block can always close it.
            ImportDialog dialog = _resolver.Resolve<ImportDialog>();
            try
            {
                // Importing before the initial database scan finishes is refused. It is raised as
                // an IOException so that the same catch block reports it as a message box.
                if (!ViewModel.CtdFileManager.InitialDatabaseScanCompleted)
                {
                    throw new IOException(Lang.MainWindow_Message_DatabaseScanStillInProgress);
                }

                dialog.Owner = this;

                dialog.SetFiles(fileNames);
                // SetFiles fills the dialog's Files list from the given names; if none of them end
                // up in the list, the dialog is not shown.
                if (dialog.ViewModel.Files.Count == 0)
                {
                    MessageBox.Show(this, Lang.Dialogs_Import_Message_NothingToImport, "CastAway™-CTD",
                                    MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    dialog.ShowDialog();
                }
            }
            catch (IOException ex)
            {
                MessageBox.Show(this, ex.Message, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            finally
            {
                dialog.Close();
            }
        }

        private void FormActivated(object sender, EventArgs e)
        {
            // Activation fires every time the window gains focus; the flag is cleared before the
            // help opens, so the help opens only on the first activation of the first run.
            if (AppSettings.IsFirstRun)
            {
                AppSettings.IsFirstRun = false;
                ShowHelpFile();
            }
        }

        private void ConnectionInProgressDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same tab switch as FocusLogs, reached by double-clicking the connection indicator.
            _ribbon.SelectedTab = _ribbonTabDevices;
        }

        private void ServiceModeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the indicator turns service mode off at once; the notice text is a
            // fixed literal rather than a Lang string.
            ViewModel.IsServiceModeEnabled = false;
            MessageBox.Show(this, "'Service Mode' is now OFF.", "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void RepairDeviceWithoutFirmwareMenuItemClicked(object sender, RoutedEventArgs e)
        {
            RepairDeviceWithoutFirmware();
        }

        private void RepairDeviceWithoutFirmwareIconClick(object sender, MouseButtonEventArgs e)
        {
            RepairDeviceWithoutFirmware();
        }

        /// <summary>
        /// Flow: stop if a repair is running, find the single device without firmware, confirm,
        /// pick a .ctdfw file, look the device up again and start the upgrade only if it is the
        /// same device. The second lookup is needed because devices can change while the dialogs
        /// are open.
        /// </summary>
        private void RepairDeviceWithoutFirmware()
        {
            // Returns silently here; RepairDeviceWithoutFirmwareGetDevice shows the please-wait
            // message for the same condition.
            if (ViewModel.IsUpgradingDeviceWithoutFirmware)
            {
                return;
            }

            var device = RepairDeviceWithoutFirmwareGetDevice();
            if (device == null)
            {
                return;
            }

            if (MessageBoxResult.Yes !=
                MessageBox.Show(this, Lang.MainWindow_RepairDevice_DoYouWantToRepairDevice, "CastAway™-CTD",
                                MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                return;
            }

            var dialog = new OpenFileDialog
                {
                    Filter = Lang.Common_CastAwayFirmwareFiles + " (*.ctdfw)|*.ctdfw",
                    Title = Lang.Common_SelectFirmwareFile,
                    Multiselect = false, CheckFileExists = true, CheckPathExists = true
                };

            Device device2;
            if (!dialog.ShowDialog(this) == true)
            {
                return;
            }

            device2 = RepairDeviceWithoutFirmwareGetDevice();
            if (device2 == null)
            {
                return;
            }

            // The two lookups are compared with !=; a different device aborts with a message
            // rather than flashing firmware to a device the user did not confirm.
            if (device != device2)
            {
                MessageBox.Show(this, Lang.MainWindow_RepairDevice_ActiveDeviceHasChanged,
                                "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            // The upgrade is started by device id with the chosen firmware path.
            ViewModel.DeviceManager.UpgradeFirmware(device.Id, dialog.FileName);
        }

        /// <summary>
        /// Returns a device only when no repair is running and exactly one device without firmware
        /// is listed; zero or several devices show a message and return null.
        /// </summary>
        private Device RepairDeviceWithoutFirmwareGetDevice()
        {
            if (ViewModel.IsUpgradingDeviceWithoutFirmware)
            {
                MessageBox.Show(this, Talrarel.Globals.Localization.Lang.MainWindow_RepairDevice_PleaseWaitForTheCurrentRepairOperationToFinish, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }


            var devices = ViewModel.DeviceManager.DevicesWithoutFirmware;

            var device = devices.FirstOrDefault();
            if (device == null)
            {
                MessageBox.Show(this, Talrarel.Globals.Localization.Lang.MainWindow_RepairDevice_DeviceNotFound, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }

            if (devices.Count > 1)
            {
                MessageBox.Show(this, Talrarel.Globals.Localization.Lang.MainWindow_RepairDevice_MultipleDevicesFound, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }

            return device;
        }

        private void DataBackupMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // A backup is refused until the initial database scan has completed.
            if (!ViewModel.CtdFileManager.InitialDatabaseScanCompleted)
            {
                MessageBox.Show(this, Lang.MainWindow_Message_DatabaseScanStillInProgress, Lang.Dialogs_DataBackup_Title,
                                MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            // The database model is disposed right after the emptiness check and is not held while
            // the dialogs are open.
            using (CtdDatabaseModel model = ViewModel.DatabaseConnector.GetCtdDatabaseModel())
            {
                if (!model.CtdFiles.Any())
                {
                    MessageBox.Show(this, Lang.Dialogs_DataBackup_Message_NoFilesToBackup, Lang.Dialogs_DataBackup_Title,
                                    MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            }

            const string prefix = "CastAway-CTD Backup - ";
            // The default name is the prefix followed by today's date as year-month-day with
            // invariant-culture digits, then .zip.
            string fileName = prefix  + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".zip";
            var dialog = new SaveFileDialog
                {
                    Title = Lang.Dialogs_DataBackup_Title,
                    Filter = "ZIP (*.zip)|*.zip",
                    FileName = fileName
                };

            // A null or false dialog result means the user cancelled.
            if (!(dialog.ShowDialog(this) ?? false))
            {
                return;
            }

            // Any existing file at the chosen path is removed first; a false return from
            // TryDeleteFile aborts before the backup starts.
            if (!CommonUtilities.TryDeleteFile(dialog.FileName))
            {
                MessageBox.Show(this, Lang.Common_Message_CannotRemoveExistingFile, Lang.Dialogs_DataBackup_Title,
                                MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            DataBackupDialog backupDialog = _resolver.Resolve<DataBackupDialog>();
            backupDialog.ViewModel.OutputPath = dialog.FileName;
            backupDialog.Owner = this;
            // The backup dialog takes over from here; this method does not wait for it to finish.
            backupDialog.BeginDataBackup();
        }

        private void MarkAllSelectedFilesAsDeletedMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Confirmation defaults to No, so pressing Enter does not mark files.
            if (MessageBoxResult.Yes !=
                MessageBox.Show(this, Lang.Dialogs_MarkAllSelectedFilesAsDeleted_Confirmation,
                                Lang.Dialogs_MarkAllSelectedFilesAsDeleted_Title,
                                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                return;
            }

            // The selected ids are copied into a list before the dialog runs, so selection changes
            // during the operation do not alter what is marked.
            List<Guid> fileIdsToDelete = ViewModel.DataViewModel.SelectionControlModel.Files.Select(f => f.Id).ToList();

            MarkMultipleFilesAsDeletedDialog dialog = _resolver.Resolve<MarkMultipleFilesAsDeletedDialog>();
            dialog.Owner = this;
            dialog.RunMarkFilesAsDeleted(fileIdsToDelete, true);
        }

        private void PurgeDeletedFilesMenuItemClicked(object sender, RoutedEventArgs e)
        {
            bool hasFilesMarkedForDeletion;
            using (CtdDatabaseModel model = ViewModel.DatabaseConnector.GetCtdDatabaseModel())
            {
                // The model is disposed before any dialog opens; only the boolean result is kept.
                hasFilesMarkedForDeletion = model.CtdFiles.Any(f => f.IsMarkedAsDeleted);
            }
            if(!hasFilesMarkedForDeletion)
            {
                MessageBox.Show(this, Lang.Dialogs_PurgeDeletedFiles_NoFilesToPurge, Lang.Dialogs_PurgeDeletedFiles_Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            // Second check after the emptiness test, again defaulting to No.
            if (MessageBoxResult.Yes !=
                MessageBox.Show(this, Lang.Dialogs_PurgeDeletedFiles_ConfirmPurge,
                                Lang.Dialogs_PurgeDeletedFiles_Title, MessageBoxButton.YesNo, MessageBoxImage.Stop,
                                MessageBoxResult.No))
            {
                return;
            }

            PurgeDeletedFilesDialog dialog = _resolver.Resolve<PurgeDeletedFilesDialog>();
            dialog.Owner = this;
            // The purge dialog runs the operation itself, with this window as owner.
            dialog.BeginPurgeDeletedFiles();
        }

        private void ImportLanguageFileMenuItemClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
                {
                    Filter = Lang.MainWindow_LanguageFile + " (*.lang)|*.lang",
                    Multiselect = false, CheckFileExists = true, CheckPathExists = true
                };

            if (!dialog.ShowDialog(this) == true)
            {
                return;
            }

            // Shares the import path used for a single dropped .lang file.
            DoImportLanguageFile(dialog.FileName);
        }

        private void DoImportLanguageFile(string fileName)
        {
            // The file keeps its name but goes into the custom languages folder; an existing file
            // of that name is replaced only after a Yes.
            string destinationFile = Path.Combine(Constants.CustomLanguagesFolder, Path.GetFileName(fileName));

            if (File.Exists(destinationFile))
            {
                if (
                    MessageBoxResult.Yes !=
                    MessageBox.Show(this,
                                    Lang.MainWindow_Language_LanguageFileExists,
                                    "CastAway™-CTD", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    return;
                }
            }

            bool hasFileSystemError = false;
            try
            {
                CommonUtilities.CreateFolderForFileIfNeeded(destinationFile);
                // The text is parsed and then written to the destination by Lang.ExportToCsv
                // rather than copied byte for byte, so a file that fails parsing writes nothing.
                var translationData = Lang.ParseTranslationData(File.ReadAllText(fileName));
                Lang.ExportToCsv(destinationFile, translationData);

                // The new language takes effect through a restart: the setting is stored, a notice
                // is shown and the window closes. Close is reached only on success.
                AppSettings.SetLanguageFile(destinationFile);

                MessageBox.Show(this, Lang.MainWindow_Message_TheApplicationWillNowRestart, "CastAway™-CTD",
                                MessageBoxButton.OK, MessageBoxImage.Information);

                Close();
            }
            catch (IOException)
            {
                hasFileSystemError = true;
            }
            catch (InvalidDataException)
            {
                hasFileSystemError = true;
            }

            if (hasFileSystemError)
            {
                MessageBox.Show(this, Lang.MainWindow_Language_ErrorImportingLanguageFile,
                                "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
        }

        private void RunTranslatorMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Launches the translator executable at the configured path.
            System.Diagnostics.Process.Start(Constants.TranslatorApplicationPath);
        }

        private void RibbonSelectedTabChanged(object sender, EventArgs e)
        {
            // The null check covers calls made before the _tabControl field is set. The content
            // tab follows the ribbon tab by position, so the two tab lists must stay in the same
            // order; a tab not found in Tabs gives -1, which clears the selection.
            if (_tabControl != null)
            {
                _tabControl.SelectedIndex = _ribbon.Tabs.IndexOf(_ribbon.SelectedTab);
            }
        }

        private void RibbonPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Suppress the wheel so that it doesn't change the ribbon tabs
            e.Handled = true;
        }

        #endregion
    }
}
