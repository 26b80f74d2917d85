/*
 * Code-behind for the FlowTracker1 import dialog. It lets the user pick one .wad file or a folder
 * and hands the path to the view model. The file is processed by the model directly, and the
 * folder is scanned by the model in the background. The dialog keeps the newest log entry
 * selected, and it disposes the model on cancel so a running folder scan stops at its next item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Utilities;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace TalteVan.UI.Views.FlowTracker1Import
{
    public partial class FlowTracker1ImportDialog : SmartDialogWithModelBase<FlowTracker1ImportDialogModel>
    {
        public FlowTracker1ImportDialog()
        {
            this.InitializeComponent();
            this.ViewModel = new FlowTracker1ImportDialogModel();
            // The model inserts log entries at index 0, so selecting the first item keeps the
            // newest message selected.
            this.ViewModel.Log.CollectionChanged += (sender, args) =>
                {
                    _log.SelectedItem = this.ViewModel.Log.FirstOrDefault();
                };
        }

        void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Disposing sets the model's stop flag, which the folder scan checks before each file
            // and subfolder.
            this.ViewModel.Dispose();
            this.Close();
        }

        void ImportFile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = TalteVan.Localization.Lang.PC_OpenFile_WadFile + "|*.wad";

            // ShowDialog returns a nullable bool; both null and false mean no file was chosen.
            var result = openFileDialog.ShowDialog(Window.GetWindow(this));
            if (result == null || result.Value == false)
                return;

            this.ViewModel.ProcessFile(openFileDialog.FileName);
        }

        void ImportFolder(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;
            // The browser opens at the last folder used, and a newly chosen folder is saved before
            // processing starts.
            folderBrowserDialog.SelectedPath = AppSettings.ImportFt1FilePath;

            if (folderBrowserDialog.ShowDialog(new Win32Window(this)) != DialogResult.OK)
                return;

            AppSettings.ImportFt1FilePath = folderBrowserDialog.SelectedPath;
            AppSettings.Save();

            this.ViewModel.ProcessFolder(folderBrowserDialog.SelectedPath);
        }

        private void Ft1OptionClicked(object sender, RoutedEventArgs e)
        {
            // Both option handlers apply the same rule: IsRunning is true only while neither
            // engine option is set.
            if (ViewModel.UseFlowTracker1Engine || ViewModel.UseFlowTracker2Engine)
            {
                ViewModel.IsRunning = false;
            }
            else
            {
                ViewModel.IsRunning = true;
            }
        }

        private void Ft2OptionClicked(object sender, RoutedEventArgs e)
        {
            if (ViewModel.UseFlowTracker1Engine || ViewModel.UseFlowTracker2Engine)
            {
                ViewModel.IsRunning = false;
            }
            else
            {
                ViewModel.IsRunning = true;
            }
        }
    }
}
