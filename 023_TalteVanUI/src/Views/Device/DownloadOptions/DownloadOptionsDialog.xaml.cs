/*
 * Code-behind for the download options dialog. It creates a fresh model that loads the saved
 * settings and lets the user pick a folder. On OK it saves the settings and closes with the model
 * as the result. ShowAsync skips the dialog when the saved preference says not to show it, and
 * returns the loaded model directly.
 */
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Mvvm.SharedModels;
using TalteVan.UI.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace TalteVan.UI.Views.Device.DownloadOptions
{
    /// <summary>
    /// Interaction logic for DownloadOptionsDialog.xaml
    /// </summary>
    public partial class DownloadOptionsDialog : SmartDialogWithModelBaseAsync<DownloadOptionsDialogModel>
    {
        public DownloadOptionsDialog()
        {
            InitializeComponent();
            ViewModel = new DownloadOptionsDialogModel();
        }

        private void DownloadLocationClick(object sender, RoutedEventArgs e)
        {
            var download = new FolderBrowserDialog()
            {
                SelectedPath = ViewModel.DownloadLocation,
                Description = Localization.Lang.PC_DownloadOptions_DownloadLocation
            };
            // Only an OK result replaces the location, so cancelling the folder picker keeps the
            // previous value.
            if (download.ShowDialog(new Win32Window(this)) == System.Windows.Forms.DialogResult.OK)
                ViewModel.DownloadLocation = download.SelectedPath;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Settings are saved before closing, so the stored values match the model handed back
            // to the caller.
            ViewModel.SaveSettings();
            Close(ViewModel);
        }

        public override async Task<DownloadOptionsDialogModel> ShowAsync(Window owner)
        {
            if (ViewModel.DoNotShowThisDialogAgain)
                return ViewModel;
            return await base.ShowAsync(owner);
        }
    }
}
