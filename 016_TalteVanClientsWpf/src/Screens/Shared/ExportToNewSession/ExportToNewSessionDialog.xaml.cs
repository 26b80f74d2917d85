/*
 * Lets the user pick ADCP measurements from a moving-boat session and write them to a new packed
 * session file. SelectionChanged keeps the model's SelectedMeasurements list of display names
 * current. Export maps those names to measurement IDs, asks for a target file and runs the export
 * on a worker thread. On success it offers to open the containing folder in Windows Explorer.
 * Errors from the export are shown in a message box, and the dialog stays open.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.ExportToNewSession;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Data;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Localization;


namespace TalteVan.Clients.Wpf.Screens.Shared.ExportToNewSession
{
    public partial class ExportToNewSessionDialog : SmartDialogWithModel<ExportToNewSessionScreenModel>
    {
        public ExportToNewSessionDialog(MovingBoatDataSession dataSession)
        {
            InitializeComponent();
            ViewModel = new ExportToNewSessionScreenModel(dataSession);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void Export(object sender, RoutedEventArgs e)
        {
            // The measurement list is read before the save dialog opens. Selected display names
            // are later matched against this list.
            var measurements = ViewModel.DataSession.ListAdcpMeasurements();
            // The background task uses this local reference instead of reading ViewModel from the
            // worker thread.
            var dataSessionCached = ViewModel.DataSession;
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = $"{Lang.Wpf_SaveAsDialog_SupportedFilesFormat}|*{DataCollectionProcess.MovingBoat.GetPackedFileExtension()}",
                FileName = AppLogicSettings.FileNamingConvention.GetFileName(ViewModel.DataSession.GetTransectSetupTemplate().SiteInformation)
            };

            // A cancelled or closed save dialog returns null or false, so nothing is exported.
            if (saveFileDialog.ShowDialog(this) != true) return;

            // Each selected display name is turned into the ID of the first measurement with that
            // name. First throws if a name has no match, and this happens before the try block.
            var measurementsToExport = ViewModel.SelectedMeasurements.Select(n => measurements.First(m => m.DisplayName == n).MeasurementId).ToArray();
            try
            {
                // The export runs off the UI thread. The dialog's UI stays responsive while the
                // await waits for the file to be written.
                await Task.Run(() =>
                {
                    dataSessionCached.ExportToNewSessionFile(saveFileDialog.FileName, measurementsToExport);
                });
            }
            catch (Exception ex)
            {
                // After a failed export the handler returns, so no success prompt is shown.
                await this.ShowErrorMessageBox(ex);
                return;
            }

            // The message reports how many measurements were selected and the saved file's name.
            // Answering anything but Yes ends the handler.
            var result = System.Windows.MessageBox.Show(this,
                string.Format(Lang.Exporter_ExportSuccess, ViewModel.SelectedMeasurements.Count, Path.GetFileName(saveFileDialog.FileName)),
                string.Empty, MessageBoxButton.YesNo);

            if (result != MessageBoxResult.Yes) return;

            OpenInWindowsExplorer(Path.GetDirectoryName(saveFileDialog.FileName));
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The model is handed a new read-only snapshot of the list box selection, not a live
            // view of it.
            ViewModel.SelectedMeasurements = new ReadOnlyCollection<string>(((ListBox)sender).SelectedItems.Cast<string>().ToArray());
        }

        private static void OpenInWindowsExplorer(string path)
        {
            // Forward slashes become backslashes before the path goes to explorer.exe.
            path = path.Replace("/", "\\");
            var startInfo = new ProcessStartInfo("explorer.exe")
            {
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true
            };
            // An existing directory is opened itself through the shell "open" verb.
            if (Directory.Exists(path))
            {
                startInfo.FileName = path;
                startInfo.Verb = "open";
            }
            else
            {
                // Any other path is passed to explorer with /select, so explorer shows its parent
                // folder with the item highlighted.
                startInfo.Arguments = $"/select, \"{new FileInfo(path).FullName}\"";
            }

            // Exceptions that PlatformUtilities.IsCommonException accepts are swallowed when the
            // process fails to start. Any other exception propagates.
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e) when (Globals.PlatformUtilities.IsCommonException(e))
            {
            }
        }
    }
}
