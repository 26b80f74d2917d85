/*
 * Manages a session's site photos in a dialog. Add reads JPEG files, resizes them and stores them
 * through the model. Export writes selected stored photos either to one chosen file or into a
 * chosen folder. Remove asks for confirmation, deletes the selected photos through the model and
 * then reselects the first remaining photo. Each handler catches exceptions and shows them in an
 * error message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.SitePhotos;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Shared.SitePhotos
{
    public partial class SitePhotosDialog : SmartDialogWithModel<SitePhotosScreenModel>
    {
        public SitePhotosDialog(DataSession dataSession)
        {
            InitializeComponent();
            ViewModel = new SitePhotosScreenModel(dataSession);
        }

        private async void Remove(object sender, RoutedEventArgs e)
        {
            // The selection is copied into an array before anything is deleted, so the loop below
            // does not enumerate a selection that changes as items are removed. An empty selection
            // returns without a prompt.
            var selectedItems = _fileNamesListView.SelectedItems.Cast<string>().ToArray().Select(si => si).ToArray();
            if (!selectedItems.Any())
                return;

            // The singular or plural warning text follows the selection count. A null result, or
            // any button other than OK, cancels the removal.
            if (((await MessageBoxEx.ShowAsync(this,
                    selectedItems.Length == 1 ? Lang.Common_ConfirmDeletionOfSelectedItem : Lang.Common_ConfirmDeletionOfSelectedItems,
                    Lang.Common_Warning, 0, -1, icon: MessageBoxIcon.CustomOrNone, buttons: MessageBoxEx.OkCancelButtons))?.ButtonText != Lang.Common_Ok))
            {
                return;
            }

            // An exception stops the loop. Photos deleted before the failure stay deleted, and
            // later ones are left in place.
            try
            {
                foreach (var f in selectedItems)
                    ViewModel.DeletePhoto(f);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageBox(ex);
            }

            // This runs even after a failed deletion. It selects the first remaining photo, or
            // null when none are left.
            ViewModel.SelectedPhotoPath = ViewModel.PhotoPaths.FirstOrDefault();
        }

        private async void Export(object sender, RoutedEventArgs e)
        {
            // Takes the same snapshot of the selection as Remove. An empty selection exports
            // nothing.
            var selectedItems = _fileNamesListView.SelectedItems.Cast<string>().ToArray().Select(si => si).ToArray();
            if (!selectedItems.Any())
                return;

            try
            {
                // One selected photo gets a save-file dialog prefilled with its file name. Two or
                // more photos go into a chosen folder, each under its own file name.
                if (selectedItems.Length == 1)
                {
                    var filePath = selectedItems.First();
                    var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = $"{Lang.SharedEditing_SitePhotos.Replace("|", "_")}|*.jpg",
                        FileName = Path.GetFileName(filePath),
                        CheckPathExists = true
                    };

                    if (saveFileDialog.ShowDialog(this) != true)
                        return;

                    // The photo bytes come from the session by their stored path. WriteAllBytes
                    // replaces an existing file.
                    File.WriteAllBytes(saveFileDialog.FileName, ViewModel.DataSession.GetBinary(filePath));
                }
                else
                {
                    var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    // The WPF window is wrapped in Win32Window so the WinForms folder browser can
                    // use it as its owner.
                    if (System.Windows.Forms.DialogResult.OK != folderDialog.ShowDialog(new Win32Window(this)))
                        return;

                    foreach (var filePath in selectedItems)
                    {
                        // Selected photos with the same file name write to the same target, and
                        // the later one overwrites the earlier.
                        File.WriteAllBytes(Path.Combine(folderDialog.SelectedPath, Path.GetFileName(filePath)), ViewModel.DataSession.GetBinary(filePath));
                    }
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageBox(ex);
            }
        }

        private async void Add(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = $"{Lang.SharedEditing_SitePhotos.Replace("|", "_")}|*.jpg",
                    CheckFileExists = true,
                    Multiselect = true
                };

                if (openFileDialog.ShowDialog(this) != true)
                    return;

                // A failure on any file stops the loop. Files processed before it have already
                // been added.
                foreach (var filePath in openFileDialog.FileNames)
                {
                    // Each file is resized by WpfUtilities.ResizeSitePhoto before the model stores
                    // it under its original file name.
                    var imageBytes = WpfUtilities.ResizeSitePhoto(File.ReadAllBytes(filePath));
                    ViewModel.AddPhoto(imageBytes, Path.GetFileName(filePath));
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageBox(ex);
            }
        }
    }
}
