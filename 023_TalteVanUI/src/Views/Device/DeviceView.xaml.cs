/*
 * Code-behind for a view that browses the files of a connected handheld through the view model's
 * HandheldCommunicator, with actions to download, delete, upload firmware or localization files,
 * run admin-mode commands and collect crash reports. Shared state lives on the view model:
 * RemotePath is the folder being shown, FolderItems is its listing, and IsAdminModeOn switches
 * between the data folder and the whole device. Navigation always goes through ChangeRemotePath,
 * which sets RemotePath and then calls PopulateFiles. Each long operation opens a task with
 * TaskManager.StartTask, passing RequestTaskCancellation so the task UI can stop the transfer, and
 * closes it with EndTask in a finally block. Failures go to AppContext.MessageLogger and are not
 * passed to callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using TalteVan.Framework.Communication;
using TalteVan.Framework.Communication.Handheld;
using TalteVan.Framework.Communication.Handheld.Commands;
using TalteVan.Framework.Communication.Handheld.Commands.Data;
using TalteVan.Localization;
using TalteVan.UI.Controls.InputBox;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm.SharedModels;
using TalteVan.UI.Mvvm.SharedModels.Device;
using TalteVan.UI.Utilities;
using TalteVan.UI.Mvvm;
using Talrarel.Framework.UI.Collections;
using TalteVan.UI.Views.Device.DownloadOptions;
using TalteVan.UI.Views.Device.Templates;


namespace TalteVan.UI.Views.Device
{
    /// <summary>
    ///     Interaction logic for DeviceView.xaml
    /// </summary>
    public partial class DeviceView : UserControlBase<DeviceViewModel>
    {
        public DeviceView()
        {
            InitializeComponent();
            // Runs on every DataContext change. Each non-null view model gets a new
            // PropertyChanged handler. The first listing and the crash-report check run only if
            // the device is already Ready at that moment.
            DataContextChanged += async delegate
            {
                if (ViewModel != null)
                {
                    // When DeviceStatus becomes NotConnected, the handler closes the content view
                    // and tells the user. It reads the ViewModel property when the event fires,
                    // not a captured copy.
                    ViewModel.HandheldCommunicator.PropertyChanged += (sender1, e) =>
                    {
                        // The view may have lost its view model by the time the communicator
                        // raises the event.
                        if (ViewModel == null)
                            return;
                        if (e.PropertyName == "DeviceStatus" && ViewModel.HandheldCommunicator.DeviceStatus == DeviceStatus.NotConnected)
                        {
                            AppContext.MainWindow.ViewModel.CloseContentView();
                            MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_DeviceDisconnected, Lang.SS_Common_Information, MessageBoxIcon.CustomOrNone);
                        }
                    };
                    
                    if (ViewModel.HandheldCommunicator.DeviceStatus == DeviceStatus.Ready)
                        await PopulateFilesAndCheckForCrashReports();
                }
            };
        }


        /// <summary>
        /// A double-click on a folder row opens that folder. A double-click on a file row starts
        /// the normal download flow.
        /// </summary>
        private async void DataGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var fileItem = (FolderItemModel)((DataGrid)sender).SelectedItem;
            if (fileItem == null)
                return;
            // Joins the current path and the item name with exactly one slash. For example, "/" +
            // "A" gives "/A", and "/Data" + "A" gives "/Data/A".
            string fileItemPath = ViewModel.RemotePath + (ViewModel.RemotePath.EndsWith("/") ? "" : "/") + fileItem.NativeInfo.Name;
            if (fileItem.NativeInfo.IsDirectory)
            {
                await ChangeRemotePath(fileItemPath);
                return;
            }

            // DownloadClick works on every item marked IsSelected, not on this row alone. It is
            // the same set the Download button uses.
            DownloadClick(this, e);   // Same as download
        }

        private void TemplateClick(object sender, RoutedEventArgs e)
        {
            new TemplatesDialog(ViewModel.HandheldCommunicator).Show(Window.GetWindow(this));
        }
        
        private async void CustomLocalizationClick(object sender, RoutedEventArgs e)
        {
            // The .lang file is sent under its bare local file name. The file dialog starts in the
            // custom languages folder.
            await UploadFile(Lang.PC_Device_CustomLocalization, Lang.PC_Device_CustomLocalizationFilterDescriptor + "|*.lang", LangOperations.CustomLanguagesFolder);
        }

        /// <summary>
        /// Asks for raw system-command parameters, sends them, shows any text reply, and keeps
        /// IsAdminModeOn in step when the command was ADMINMODE.
        /// </summary>
        private async Task SystemCommand()
        {
            try
            {
                // The validator rejects blank input with "*Required". A null result means the user
                // cancelled.
                var cmdString = await InputBoxEx.Show(Window.GetWindow(this), "Enter SysCmd parameters", null, false, true, (v) => string.IsNullOrWhiteSpace(v) ? "*Required" : null);
                if (cmdString == null)
                    return;

                // A "~" at the end of a line joins that line to the next with no space, and other
                // line breaks become spaces. For example, "A ~\r\nB\r\nC" gives tokens [A, B, C],
                // and "A~\r\nB" gives the single token "AB".
                var cmdParams = cmdString.Replace("~\r\n", "").Replace("\r\n", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                var systemCommand = new SystemCommand(cmdParams);
                // A false result turns the command's Error text into an IOException, which the
                // catch below logs.
                var success = await ViewModel.HandheldCommunicator.ProcessCommandAsync(systemCommand);
                if (!success)
                    throw new IOException(systemCommand.Error);

                if (!string.IsNullOrWhiteSpace(systemCommand.Response))
                {
                    // Button 0 copies the response to the clipboard, and it is also the default.
                    var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this), systemCommand.Response, "SysCmd response",
                                                              icon: MessageBoxIcon.CustomOrNone, buttons: new[] { "Copy to Clipboard", "Close" }, defaultButton: 0);
                    if (result == null)
                        return;

                    if (result.ButtonIndex == 0)
                        Clipboard.SetText(systemCommand.Response);

                    // The view model can be cleared while the message box is open, so it is
                    // checked again before the admin state is touched.
                    if (ViewModel == null)
                        return;

                    // The first token is compared without regard to case. Only a reply of exactly
                    // "ON" or "OFF" changes state, and only when it differs from the current flag,
                    // so a repeated ON does not navigate again.
                    if (systemCommand.CompletedSuccessfully && cmdParams.Any() && cmdParams.First().Equals("ADMINMODE", StringComparison.OrdinalIgnoreCase))
                    {
                        if (systemCommand.Response.Equals("ON", StringComparison.OrdinalIgnoreCase) && !ViewModel.IsAdminModeOn)
                        {
                            ViewModel.IsAdminModeOn = true;

                            // Admin mode browses the device from its root.
                            await ChangeRemotePath("/");
                        }
                        if (systemCommand.Response.Equals("OFF", StringComparison.OrdinalIgnoreCase) && ViewModel.IsAdminModeOn)
                        {
                            ViewModel.IsAdminModeOn = false;
                            // Leaving admin mode returns the view to the data files folder.
                            await ChangeRemotePath(CommunicationUtilities.DataFilesFolderPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged with its message, including a command the device
                // refused.
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.SS_Common_OperationFailed + ": " + ex.Message, ex);
            }
        }

        private async void UpgradeClick(object sender, RoutedEventArgs e)
        {
            // Only the Control and Shift bits are tested, so Ctrl+Shift+Alt also opens the system
            // command prompt. Any other modifier state uploads firmware, with the file dialog
            // starting in the Handheld folder next to the executable.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
                await SystemCommand();
            else
                await UploadFile(Lang.SS_Common_Upgrade, Lang.PC_Device_FlowTrackerFirmware + "|*.ft_firmware",
                                 Path.Combine(Globals.GlobalConstants.ApplicationExeFolder, "Handheld"));
        }



        /// <summary>
        /// Shared by the firmware and localization uploads. The chosen file is read fully into
        /// memory and sent under its bare file name, with no remote folder. PutFile progress is
        /// passed to the task.
        /// </summary>
        private async Task UploadFile(string taskName, string filter, string initialDirectory)
        {
            var openDialog = new OpenFileDialog { Filter = filter, InitialDirectory = initialDirectory };
            if (openDialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // The view model can be gone after the modal file dialog closes.
            if (ViewModel == null)
                return;

            var task = ViewModel.TaskManager.StartTask(taskName, ViewModel.HandheldCommunicator.RequestTaskCancellation);

            try
            {
                try
                {
                    await ViewModel.HandheldCommunicator.PutFile(Path.GetFileName(openDialog.FileName), File.ReadAllBytes(openDialog.FileName), (percent) => task.ReportProgress(percent));
                }
                catch (Exception ex)
                {
                    // Transfer failures are logged here, and the outer finally still ends the
                    // task.
                    AppContext.MessageLogger.ProcessLog(Lang.SS_Common_Upgrade, Lang.SS_Common_OperationFailed, ex);
                }
            }
            finally
            {
                task.EndTask();
            }
        }

        private async void FolderUpClick(object sender, RoutedEventArgs e)
        {
            // Path.GetDirectoryName returns backslashes on Windows, so they are turned back into
            // slashes. For example, "/Data/Sub" becomes "\Data" and then "/Data". The root check
            // uses DisplayPath rather than RemotePath.
            if (ViewModel.DisplayPath != "/")
                await ChangeRemotePath(Path.GetDirectoryName(ViewModel.RemotePath).Replace("\\", "/"));
        }

        /// <summary>
        /// Works in three phases. First it scans the selection recursively to build file and folder
        /// lists and a byte total. Then it downloads each file to a local path chosen by the dialog
        /// options. Finally it can delete the selected items from the device.
        /// </summary>
        private async void DownloadClick(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.HasSelection)
                return;

            // A null result means the options dialog was cancelled.
            var options = await new DownloadOptionsDialog().ShowAsync(Window.GetWindow(this));
            if (options == null)
               return;

            if (ViewModel == null)
                return;

            var task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Download, ViewModel.HandheldCommunicator.RequestTaskCancellation);

            try
            {
                // Make a list of local and remote path names for all files and folders that need to be downloaded
                var deviceInfo = ViewModel.HandheldCommunicator.GetConnectionTimeDeviceInfo();
                // Maps a remote path to a local path. In admin mode the whole remote path is
                // appended to "AdminMode". Otherwise the data-folder prefix is removed first, so
                // "<data>/sub/a.csv" becomes "sub/a.csv". That gives "a.csv" for Flat, "sub/a.csv"
                // for SameAsDevice, and "<serial>/sub/a.csv" for ByDeviceSerialNumber, each under
                // DownloadLocation. Unknown values fall back to Flat.
                Func<string, string> buildLocalPath = (remotePath) =>
                {
                    if (ViewModel.IsAdminModeOn)
                        return Path.Combine(options.DownloadLocation, "AdminMode" + remotePath);
                    if (remotePath.StartsWith(CommunicationUtilities.DataFilesFolderPath + "/"))
                        remotePath = remotePath.Substring((CommunicationUtilities.DataFilesFolderPath + "/").Length);
                    switch (options.FolderOrganization)
                    {
                        case DownloadFolderOrganization.Flat:
                            return Path.Combine(options.DownloadLocation, Path.GetFileName(remotePath));
                        case DownloadFolderOrganization.SameAsDevice:
                            return Path.Combine(options.DownloadLocation, remotePath);
                        case DownloadFolderOrganization.ByDeviceSerialNumber:
                            // Without connection-time device info, files go into an "Unknown"
                            // subfolder.
                            return Path.Combine(options.DownloadLocation, deviceInfo == null ? "Unknown" : deviceInfo.DeviceSerialNumber, remotePath);
                        default:
                            return Path.Combine(options.DownloadLocation, Path.GetFileName(remotePath));
                    }
                };
                // Every local path is checked against DownloadLocation. A name that resolves
                // outside it, such as one containing "..", throws an IOException and aborts the
                // whole download.
                Func<string, string> getLocalPath = (remotePath) => EnsureInsideFolder(options.DownloadLocation, buildLocalPath(remotePath));
                var filesToDownload = new List<string>();
                var filesToSkip = new List<string>();
                var foldersToDownload = new List<string>();
                // Only files that will really be fetched add to this total. It is the denominator
                // for the overall progress.
                var bytesToDownload = 0L;
                // Sorts one batch of items. Folders are queued to be listed later. A file is
                // skipped only when a local copy exists and the option is Skip; otherwise it is
                // counted for download. File.Exists is evaluated first, so getLocalPath, and its
                // folder check, runs for every file during the scan.
                Action<string, ICollection<DeviceFolderItemInfo>> processItems = (remoteFolder, items) =>
                {
                    foreach (var item in items)
                    {
                        // Remote paths here join with a slash unless the parent is the root "/".
                        var itemRemotePath = remoteFolder + (remoteFolder == "/" ? "" : "/") + item.Name;

                        if (item.IsDirectory)
                            foldersToDownload.Add(itemRemotePath);
                        else
                        {
                            if (File.Exists(getLocalPath(itemRemotePath)) && options.ConflictResolution == DownloadConflictResolution.Skip)
                                filesToSkip.Add(itemRemotePath);
                            else
                            {
                                filesToDownload.Add(itemRemotePath);
                                bytesToDownload += item.Size;
                            }
                        }
                    }
                    // Shows the running counts while the scan is still in progress.
                    task.ReportProgress(0, Lang.PC_Device_Scanning + "\r\n\r\n" + 
                                           Lang.PC_Device_Scanning_Folders + ": " + foldersToDownload.Count.ToString(NumberFormatInfo.CurrentInfo) + "\r\n" +
                                           Lang.PC_Device_Scanning_FilesToDownload + ": " + filesToDownload.Count.ToString(NumberFormatInfo.CurrentInfo) + "\r\n" +
                                           Lang.PC_Device_Scanning_DownloadSize + ": " + UIUtilities.FormatByteSize(bytesToDownload) +
                                           (!filesToSkip.Any() ? "" : ("\r\n\r\n" + Lang.PC_Device_Scanning_FilesToSkip + ": " + filesToSkip.Count.ToString(NumberFormatInfo.CurrentInfo))) +
                                           "\r\n");
                };
                // A breadth-first walk. When j is -1, the selected items from the current listing
                // are processed without a device call. Each later index lists one queued folder,
                // whose subfolders are added to the list and so extend the loop. For example,
                // selecting folder A that contains B queues A at j=-1, lists A and queues B at
                // j=0, then lists B at j=1.
                for (int j = -1; j < foldersToDownload.Count; j++)
                {
                    // Cancellation is checked once per folder before its listing starts.
                    if (task.CancellationRequested) throw new TaskCanceledException();

                    if (j == -1)
                    {
                        processItems(ViewModel.RemotePath, ViewModel.FolderItems.Where(f => f.IsSelected).Select(fi => fi.NativeInfo).ToArray());
                        continue;
                    }

                    var folder1 = foldersToDownload[j];
                    // Dir can deliver items in several batches through this callback. A cancelled
                    // task is passed on to the communicator so the listing stops.
                    await ViewModel.HandheldCommunicator.Dir(folder1, (percent, message, info) =>
                    {
                        if (task.CancellationRequested)
                            ViewModel.HandheldCommunicator.RequestTaskCancellation();
                        processItems(folder1, info);
                    });
                }
                // Reached when every file was skipped or the selection held only empty folders.
                // The return still runs the finally that ends the task.
                if (!filesToDownload.Any())
                {
                    MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_Scanning_NothingToDownload, Lang.SS_Common_Warning, MessageBoxIcon.Warning);
                    return;
                }


                // Download all files
                var bytesDownloaded = 0L;
                for (var i = 0; i < filesToDownload.Count; i++)
                {
                    var remotePath = filesToDownload[i];
                    var localPath = getLocalPath(remotePath);

                    // Overall progress counts bytes, not files. For example, with 1000 bytes
                    // queued and 400 already written, it shows 40% and "2/3" before the second of
                    // three files starts.
                    task.ReportProgress(100.0 * bytesDownloaded / bytesToDownload, (i + 1).ToString(NumberFormatInfo.CurrentInfo) + "/" + filesToDownload.Count.ToString(NumberFormatInfo.CurrentInfo));
                    if (task.CancellationRequested) throw new TaskCanceledException();

                    // Used to measure how long the current file has been transferring.
                    var fileDownloadStartTime = DateTime.UtcNow;
                    var buffer = await ViewModel.HandheldCommunicator.GetFile(remotePath, (progressPercent, progressMessage, progressBytes) =>
                    {
                        if (task.CancellationRequested)
                            ViewModel.HandheldCommunicator.RequestTaskCancellation();
                        var timeElapsed = DateTime.UtcNow - fileDownloadStartTime;
                        var progressPercentFormatted = UIUtilities.FormatProgressPercent(progressPercent, timeElapsed);
                        // Adds the bytes received so far in this file to the completed total. A
                        // single-file download shows the communicator's own message. Otherwise it
                        // shows "i/n", plus the formatted percent once the file has taken 2.5
                        // seconds or more.
                        task.ReportProgress(100.0 * (bytesDownloaded + progressBytes) / bytesToDownload, filesToDownload.Count == 1 ? progressMessage :
                                                                                                             ((i + 1).ToString(NumberFormatInfo.CurrentInfo) + "/" + filesToDownload.Count.ToString(NumberFormatInfo.CurrentInfo) +
                                                                                                              (timeElapsed.TotalSeconds < 2.5 ? "" : (" (" + progressPercentFormatted + ")"))));
                    });
                    // The total advances by the size actually received, which can differ from the
                    // size the listing reported.
                    bytesDownloaded += buffer.Length;

                    // KeepBoth starts the suffix at 2. If "log.csv" exists, the new file
                    // becomes "log_2.csv", then "log_3.csv", and so on. The invariant format keeps
                    // the digits Western in every culture.
                    if (File.Exists(localPath) && options.ConflictResolution == DownloadConflictResolution.KeepBoth)
                    {
                        var localPath2 = localPath; var index = 1;
                        while (File.Exists(localPath2))
                        {
                            index++;
                            // Path.GetExtension gives "" for a name without an extension, so
                            // "notes" becomes "notes_2".
                            localPath2 = localPath.Substring(0, localPath.Length - Path.GetExtension(localPath).Length) + "_" + index.ToString(NumberFormatInfo.InvariantInfo) + Path.GetExtension(localPath);
                        }
                        localPath = localPath2;
                    }
                    
                    // Nested layouts need their parent folders created before the write. With any
                    // resolution other than Skip or KeepBoth, WriteAllBytes replaces an existing
                    // file.
                    Globals.GlobalUtilities.CreateFolderForFileIfNeeded(localPath);
                    File.WriteAllBytes(localPath, buffer);
                }

                // Delete the selected items from the device
                if (options.RemoveDownloadedFilesFromDevice && !ViewModel.IsAdminModeOn)
                    foreach (var folderItem in ViewModel.FolderItems.Where(f => f.IsSelected).ToArray())
                    {
                        // Only the top-level selected entries get a DelCommand, one each. Each is
                        // also removed from FolderItems, so the listing stays current without a
                        // new Dir call. Nothing is deleted in admin mode.
                        var remotePath = ViewModel.RemotePath + (ViewModel.RemotePath == "/" ? "" : "/") + folderItem.NativeInfo.Name;
                        await ViewModel.HandheldCommunicator.ProcessCommandAsync(new DelCommand(remotePath));

                        ViewModel.FolderItems.Remove(folderItem);
                    }

                // The beep plays only when every phase finished without an exception.
                SystemSounds.Beep.Play();
            }
            catch (Exception ex)
            {
                // Cancellation (TaskCanceledException) and path-check failures end up here as
                // well. Files written before the failure stay on disk.
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.SS_Common_OperationFailed, ex);
            }
            finally
            {
                task.EndTask();
            }
        }

        private async void DeleteClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.HasSelection)
            {
                // Handheld only deletes one file at a time
                var selectedFolderItems = ViewModel.FolderItems.Where(f => f.IsSelected).ToArray();

                // A single selected file is named in the prompt. For example, one file "a.csv"
                // gives the single-file text plus "a.csv", while one folder or two items of any
                // kind give the generic multiple-item text.
                var deleteConfirmation = (selectedFolderItems.Length == 1 && !selectedFolderItems.First().NativeInfo.IsDirectory) ?
                    (Lang.PC_Device_DeleteSingleFileConfirmation + " " + selectedFolderItems.First().NativeInfo.Name) :
                    Lang.PC_Device_DeleteMultipleConfirmation;

                // Cancel, at index 1, is the default, so only an explicit OK at index 0 deletes.
                var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this), deleteConfirmation, Lang.SS_Common_Warning,
                                                          buttons: new[] { Lang.SS_Common_Ok, Lang.SS_Common_Cancel }, defaultButton: 1, icon: MessageBoxIcon.Warning);
                if (result == null) return;
                if (result.ButtonIndex != 0) return;

                if (ViewModel == null)
                    return;

                var task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Delete, ViewModel.HandheldCommunicator.RequestTaskCancellation);
                try
                {
                    // Items are deleted one command at a time, in selection order. If an item
                    // fails, the loop stops there, and the items before it stay removed from both
                    // the device and the list. Progress is (i+1)*100/n, so the second of four
                    // items shows 50%.
                    for (var i = 0; i < selectedFolderItems.Length; i++)
                    {
                        var folderItem = selectedFolderItems[i];
                        var remotePath = ViewModel.RemotePath + (ViewModel.RemotePath.EndsWith("/") ? "" : "/") + folderItem.NativeInfo.Name;

                        await ViewModel.HandheldCommunicator.ProcessCommandAsync(new DelCommand(remotePath));
                        ViewModel.FolderItems.Remove(folderItem);

                        task.ReportProgress((i + 1) * 100.0 / selectedFolderItems.Length, UserInterfaceTaskManager.FormatProcessedItemsOfTotalText(i + 1, selectedFolderItems.Length));
                    }
                }
                catch (Exception ex)
                {
                    AppContext.MessageLogger.ProcessLog(Lang.SS_Common_Delete, Lang.SS_Common_OperationFailed, ex);
                }
                finally
                {
                    task.EndTask();
                }
            }
        }

        private async void AdminModeMakeDirClick(object sender, RoutedEventArgs e)
        {
            // The validator rejects blank names. A null result means the user cancelled and
            // nothing happens.
            var folderName = await InputBoxEx.Show(Window.GetWindow(this), "Folder Name: ", (v) => string.IsNullOrWhiteSpace(v) ? "*Required" : null);
            if(folderName != null)
            {
                var task = ViewModel.TaskManager.StartTask("MakeDir", ViewModel.HandheldCommunicator.RequestTaskCancellation);
                try
                {
                    // The name is appended to the current folder exactly as typed.
                    var remotePath = ViewModel.RemotePath + (ViewModel.RemotePath.EndsWith("/") ? "" : "/") + folderName;

                    var makeDirCommand = new MakeDirCommand(remotePath);
                    var success = await ViewModel.HandheldCommunicator.ProcessCommandAsync(makeDirCommand);
                    if (!success)
                        throw new IOException(makeDirCommand.Error);
                }
                catch (Exception ex)
                {
                    AppContext.MessageLogger.ProcessLog("MakeDir", Lang.SS_Common_OperationFailed, ex);
                }
                finally
                {
                    task.EndTask();
                }
                // The folder is listed again whether or not MakeDir succeeded.
                await PopulateFiles();
            }
        }

        /// <summary>
        /// Unlike UploadFile, the target path includes the current RemotePath, and the dialog does
        /// not filter by file type. The folder is listed again afterwards to show the result.
        /// </summary>
        private async void AdminModeUploadClick(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog();
            if (openDialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            if (ViewModel == null)
                return;

            var remotePath = ViewModel.RemotePath + (ViewModel.RemotePath.EndsWith("/") ? "" : "/") + Path.GetFileName(openDialog.FileName);

            var task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Upload, ViewModel.HandheldCommunicator.RequestTaskCancellation);

            try
            {
                await ViewModel.HandheldCommunicator.PutFile(remotePath, File.ReadAllBytes(openDialog.FileName), (percent) => task.ReportProgress(percent));
            }
            catch(Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.SS_Common_Upload, Lang.SS_Common_OperationFailed + ": " + ex.Message, ex);
            }
            finally
            {
                task.EndTask();
            }

            await PopulateFiles();
        }

        /// <summary>
        /// Acts only in admin mode with exactly one selected item. A selected folder is ignored
        /// without any message.
        /// </summary>
        private async void AdminModeRunClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsAdminModeOn && ViewModel.HasSelection)
            {
                if (ViewModel.FolderItems.Count(f => f.IsSelected) > 1)
                {
                    MessageBoxEx.Show(Window.GetWindow(this), "Select a single file please", "Error", MessageBoxIcon.Error);
                    return;
                }
                var selectedFolderItem = ViewModel.FolderItems.First(f => f.IsSelected);
                if (!selectedFolderItem.NativeInfo.IsDirectory)
                {
                    // Cancel, at index 1, is the default, so the file runs only after an explicit
                    // OK.
                    var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this), "Run file: " + selectedFolderItem.NativeInfo.Name, "Confirmation",
                        buttons: new[] { "OK", "Cancel" }, defaultButton: 1, icon: MessageBoxIcon.Question);
                    if (result == null) return;

                    if (ViewModel == null)
                        return;

                    if (result.ButtonIndex == 0)
                    {
                    var task = ViewModel.TaskManager.StartTask("Run", ViewModel.HandheldCommunicator.RequestTaskCancellation);
                    try
                    {
                        var remotePath = ViewModel.RemotePath + (ViewModel.RemotePath.EndsWith("/") ? "" : "/") + selectedFolderItem.NativeInfo.Name;

                        var runCommand = new RunCommand(remotePath);
                        await ViewModel.HandheldCommunicator.ProcessCommandAsync(runCommand);
                    }
                    catch (Exception ex)
                    {
                        AppContext.MessageLogger.ProcessLog("Run", Lang.SS_Common_OperationFailed + ": " + ex.Message, ex);
                    }
                    finally
                    {
                        task.EndTask();
                    }
                    }

                }

                }
            }

        private async void AdminModeExitClick(object sender, RoutedEventArgs e)
        {
            // Sends the same command the SysCmd prompt would send for "ADMINMODE OFF".
            var systemCommand = new SystemCommand(new [] {"ADMINMODE", "OFF"});
            var task = ViewModel.TaskManager.StartTask("Exit AdminMode", ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                var result = await ViewModel.HandheldCommunicator.ProcessCommandAsync(systemCommand);
                if (!result)
                    throw new IOException(systemCommand.Error);
            }
            catch (Exception ex)
            {
                // On failure it returns before any state change, and the finally still ends the
                // task first.
                AppContext.MessageLogger.ProcessLog("Exit AdminMode: " + ex.Message, Lang.SS_Common_OperationFailed, ex);
                return;
            }
            finally
            {
                task.EndTask();
            }

            // The flag is cleared and the view returns to the data folder only when the device
            // answers "OFF", ignoring case.
            if (systemCommand.Response.Equals("OFF", StringComparison.OrdinalIgnoreCase))
            {
                ViewModel.IsAdminModeOn = false;
                await ChangeRemotePath(CommunicationUtilities.DataFilesFolderPath);
            }
        }


        /// <summary>
        /// RemotePath must be set before PopulateFiles, because PopulateFiles lists whatever
        /// RemotePath holds.
        /// </summary>
        public async Task ChangeRemotePath(string remotePath)
        {
            ViewModel.RemotePath = remotePath;
            await PopulateFiles();
        }

        /// <summary>
        /// Lists the current folder, then, if the setting allows, looks for files in the device's
        /// FT_Data/CrashReports folder. If any are found, it asks the user whether to download them
        /// all, email them, and then delete them from the device.
        /// </summary>
        public async Task PopulateFilesAndCheckForCrashReports()
        {
            await PopulateFiles();

            if (!AppSettings.CheckForCrashReports)
                return;

            // Starts as an empty array, so the later Any check has something to test.
            var files = new DeviceFolderItemInfo[0];
            var task = ViewModel.TaskManager.StartTask(Lang.PC_Device_CheckingForCrashReports, ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                // This Dir callback only reports progress. The items come from the awaited result.
                files = await ViewModel.HandheldCommunicator.Dir("FT_Data/CrashReports", (progressPercent, progressMessage, worker) =>
                {
                    task.ReportProgress(progressPercent);
                });
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.SS_Common_Error, ex);
                return;
            }
            finally
            {
                task.EndTask();
            }

            if (!files.Any())
                return;

            var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                                                      Lang.PC_Device_CrashReportsFoundSubmitToSupport,
                                                      Lang.SS_Common_Question, buttons: new[] { Lang.SS_Common_Yes, Lang.SS_Common_No, Lang.SS_DoNotShowAgain }, 
                                                      defaultButton: 0, icon: MessageBoxIcon.Question);
            // A dismissed dialog or No ends the check. "Do not show again", at index 2, turns the
            // setting off and saves it.
            if (result == null || result.ButtonIndex == 1 || ViewModel == null)
                return;

            if (result.ButtonIndex == 2)
            {
                AppSettings.CheckForCrashReports = false;
                AppSettings.Save();
                return;
            }

            // Parallel to files: entry i holds the bytes of files[i].
            var fileContents = new byte[files.Length][];
                                    
            task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Download, ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                // Download all crash reports
                for (var i = 0; i < files.Length; i++)
                {
                    var remotePath = "FT_Data/CrashReports/" + files[i].Name;

                    if (task.CancellationRequested) throw new TaskCanceledException();

                    // Progress is set before each file starts, so three files show 0%, 33% and
                    // 66%.
                    task.ReportProgress(100.0 * i / files.Length, (i + 1).ToString(NumberFormatInfo.CurrentInfo) + "/" + files.Length.ToString(NumberFormatInfo.CurrentInfo));

                    var buffer = await ViewModel.HandheldCommunicator.GetFile(remotePath, (progressPercent, progressMessage, progressBytes) =>
                    {
                        if (task.CancellationRequested)
                            ViewModel.HandheldCommunicator.RequestTaskCancellation();
                    });
                    fileContents[i] = buffer;
                }
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.SS_Common_Error, ex);
                return;
            }
            finally
            {
                task.EndTask();
            }

            // Email all crash reports, then remove them from the device
            try
            {
                var info = ViewModel.HandheldCommunicator.GetConnectionTimeDeviceInfo();
                // The subject is "Handheld_v" + firmware version + "_" + serial, or
                // "Handheld_UnknownDevice" when no connection-time info exists.
                var subject = "Handheld_" + (info == null ? "UnknownDevice" : ("v" + info.DeviceFirmwareVersion + "_" + info.DeviceSerialNumber));

                // Device files are deleted only after this email call returns without throwing.
                // The first failed delete throws and skips the remaining ones.
                await UIUtilities.EmailCrashReports(Window.GetWindow(this), subject, files.Select(cr => cr.Name).ToArray(), fileContents);

                foreach (var crashReport in files)
                {
                    var success = await ViewModel.HandheldCommunicator.ProcessCommandAsync(new DelCommand("FT_Data/CrashReports/" + crashReport.Name));
                    if (!success)
                        throw new IOException("Could not delete file from device");
                }
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.SS_Common_Error, ex);
            }
        }

        /// <summary>
        /// Clears the listing, then lets Dir add items in batches as they arrive. On an error the
        /// items received so far stay in the list, and the logged message says the list is partial.
        /// </summary>
        public async Task PopulateFiles()
        {
            try
            {
                // Cleared first so entries from the previous folder never mix with the new one.
                ViewModel.FolderItems.ClearEx();

                var task = ViewModel.TaskManager.StartTask(Lang.PC_Device_GettingListOfFiles, ViewModel.HandheldCommunicator.RequestTaskCancellation);
                try
                {
                    await ViewModel.HandheldCommunicator.Dir(ViewModel.RemotePath, (progressPercent, progressMessage, folderItems) =>
                    {
                        foreach (var deviceFolderItemInfo in folderItems)
                            ViewModel.FolderItems.Add(new FolderItemModel(deviceFolderItemInfo));
                        task.ReportProgress(progressPercent, progressMessage);
                    });
                }
                finally
                {
                    task.EndTask();
                }
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.PC_Device_ErrorGettingListOfFiles +
                                                                          (ViewModel.FolderItems.Any() ? " - " + Lang.PC_Device_PartialListOfFilesRetrieved : ""), ex);
            }
        }
        
        /// <summary>
        /// Resolves both paths to full form. An empty base means the current directory. A trailing
        /// separator is added to the base so that "C:\Dl" does not accept "C:\Dl2\x". The
        /// comparison ignores case. On success the unresolved path is returned unchanged.
        /// </summary>
        private static string EnsureInsideFolder(string baseFolder, string path)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Path is outside the download folder: " + path);
            return path;
        }

        private void DisconnectClick(object sender, RoutedEventArgs e)
        {
            // In admin mode the user must leave admin mode first. Otherwise the content view is
            // closed.
            if (ViewModel.IsAdminModeOn)
            {
                MessageBoxEx.Show(Window.GetWindow(this), "Exit AdminMode first");
                return;
            }
            AppContext.MainWindow.ViewModel.CloseContentView();
        }
    }
}
