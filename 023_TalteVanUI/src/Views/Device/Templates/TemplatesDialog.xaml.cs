/*
 * Shows the templates kept on a connected handheld and lets the user upload or delete them.
 * Listing, uploading and deleting each run as a task of the view model's task manager, so progress
 * appears in the status bar and a cancel request goes to the communicator. Each operation ends its
 * task in a finally block and logs failures rather than throwing. The list is filled when the
 * dialog loads and again after each upload attempt.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using TalteVan.Framework.Communication.Handheld.Commands;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Mvvm.SharedModels.Device;
using TalteVan.UI.Utilities;

namespace TalteVan.UI.Views.Device.Templates
{
    /// <summary>
    /// The handheld's discharge and general templates: lists them, uploads a template file (the
    /// handheld files it under the mode written inside it) and deletes the selected ones.
    /// </summary>
    public partial class TemplatesDialog : SmartDialogWithModelBase<TemplatesDialogModel>
    {
        public TemplatesDialog(HandheldCommunicatorModel handheldCommunicator)
        {
            InitializeComponent();
            ViewModel = new TemplatesDialogModel(handheldCommunicator);
            // The list is fetched once the dialog has loaded, not in the constructor.
            Loaded += async (sender, e) => await PopulateTemplates();
        }

        /// <summary>
        /// The handheld keeps each mode's templates in its own folder of its settings folder.
        /// </summary>
        public static string GetRemoteTemplatesFolder(DataCollectionMode mode)
        {
            // Only the last segment of the local settings folder path is used, joined by forward
            // slashes to the templates folder name and the mode's enum name. A settings folder
            // ending in "Settings" gives "Settings/<templates folder>/Discharge".
            return Path.GetFileName(GlobalConstants.ApplicationSettingsFolder) + "/" + HandheldDataFolderOrganization.ConfigurationTemplatesFolderName + "/" + mode;
        }

        private async Task PopulateTemplates()
        {
            var task = ViewModel.TaskManager.StartTask(Lang.PC_Device_GettingListOfFiles, ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                // The list is emptied item by item, then refilled from both modes, discharge
                // first.
                ViewModel.TemplateItems.ClearEx();
                foreach (var mode in new[] { DataCollectionMode.Discharge, DataCollectionMode.General })
                {
                    // Only the percentage of the listing progress is passed on to the task.
                    var files = await ViewModel.HandheldCommunicator.Dir(GetRemoteTemplatesFolder(mode), (progressPercent, progressMessage, info) => task.ReportProgress(progressPercent));
                    // Directory entries are skipped.
                    foreach (var file in files.Where(f => !f.IsDirectory))
                        ViewModel.TemplateItems.Add(new TemplatesDialogItemModel(file, mode));
                }
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.PC_Device_Title, Lang.PC_Device_ErrorGettingListOfFiles, ex);
            }
            finally
            {
                task.EndTask();
            }
        }

        private async void UploadClick(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog { Filter = Lang.PC_OpenFile_TemplateFile + "|*.ft_template", CheckFileExists = true };
            if (openDialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            var task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Upload, ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                // The whole local file is read into memory first, and the handheld receives only
                // its file name, not its local path.
                await ViewModel.HandheldCommunicator.PutFile(Path.GetFileName(openDialog.FileName), File.ReadAllBytes(openDialog.FileName), percent => task.ReportProgress(percent));
            }
            catch (Exception ex)
            {
                AppContext.MessageLogger.ProcessLog(Lang.SS_Common_Upload, Lang.SS_Common_OperationFailed + ": " + ex.Message, ex);
            }
            finally
            {
                task.EndTask();
            }
            // This runs after the upload task has ended, whether or not the upload succeeded, and
            // it starts its own task.
            await PopulateTemplates();
        }

        private async void DeleteClick(object sender, RoutedEventArgs e)
        {
            var task = ViewModel.TaskManager.StartTask(Lang.SS_Common_Delete, ViewModel.HandheldCommunicator.RequestTaskCancellation);
            try
            {
                // ToArray takes a snapshot because items are removed from the collection inside
                // the loop. Each item leaves the list only after its delete command completes, so
                // if one command fails the loop stops and that item and the later ones stay
                // listed.
                foreach (var item in ViewModel.TemplateItems.Where(t => t.IsSelected).ToArray())
                {
                    await ViewModel.HandheldCommunicator.ProcessCommandAsync(new DelCommand(GetRemoteTemplatesFolder(item.DischargeGeneralMode) + "/" + item.NativeInfo.Name));
                    ViewModel.TemplateItems.Remove(item);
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

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
