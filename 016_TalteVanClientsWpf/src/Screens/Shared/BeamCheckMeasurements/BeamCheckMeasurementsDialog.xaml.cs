/*
 * Code-behind for a dialog that lists and charts beam check files from the data session passed to
 * the constructor, which builds the model from it. Remove deletes the selected paths after
 * confirmation and reselects the first remaining one. Export writes the selected files' bytes to
 * disk, and the ShowBeam handlers set the model's beam index.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TalteVan.AppLogic.Screens.Shared.BeamCheckMeasurements;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Localization;
using WinForms = System.Windows.Forms;


namespace TalteVan.Clients.Wpf.Screens.Shared.BeamCheckMeasurements
{
    public partial class BeamCheckMeasurementsDialog : SmartDialogWithModel<BeamCheckMeasurementsScreenModel>
    {
        public BeamCheckMeasurementsDialog(Framework.Data.SessionStorage.DataSession dataSession)
        {
            InitializeComponent();
            ViewModel = new BeamCheckMeasurementsScreenModel(dataSession);

            // Zoom-to-all goes at index 0 with a separator at 1, so it heads the menu above the
            // XAML-defined items; legend and copy-to-clipboard are appended below, each after a
            // separator.
            _contextMenu.Items.Insert(0, ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _contextMenu.Items.Insert(1, new Separator());
            _contextMenu.Items.Add(new Separator());
            _contextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
            _contextMenu.Items.Add(new Separator());
            _contextMenu.Items.Add(CopyToClipboardContextMenuItem.GetCopyToClipboardContextMenuItem(chart));
        }

        private async void Remove(object sender, RoutedEventArgs e)
        {
            // Copies the selection into an array so that deletions changing the list cannot alter
            // the set being processed.
            var selectedItems = _fileNamesListView.SelectedItems.Cast<string>().ToArray().Select(si => si).ToArray();
            if (!selectedItems.Any()) return;

            // The text is singular or plural by count; a null result or any button other than OK
            // cancels.
            if ((await MessageBoxEx.ShowAsync(this, (selectedItems.Length == 1) ?
                Lang.Common_ConfirmDeletionOfSelectedItem : Lang.Common_ConfirmDeletionOfSelectedItems,
                Lang.Common_Warning, 0, -1, null,
                MessageBoxEx.OkCancelButtons))?.ButtonText != Lang.Common_Ok)
                return;

            try
            {
                // An exception stops the loop, so items after the failing one stay; the error is
                // shown and selection is still reset.
                foreach (var f in selectedItems)
                    ViewModel.DeleteBeamCheck(f);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }

            // Runs after success or failure; with no paths left the selection becomes null.
            ViewModel.SelectedBeamCheckPath = ViewModel.BeamCheckPaths.FirstOrDefault();
        }

        private async void Export(object sender, RoutedEventArgs e)
        {
            var selectedItems = _fileNamesListView.SelectedItems.Cast<string>().ToArray().Select(si => si).ToArray();
            if (!selectedItems.Any()) return;

            try
            {
                // One file gets a save dialog so it can be renamed; several go to a chosen folder
                // under their own names, overwriting existing files.
                if (selectedItems.Length == 1)
                {
                    string fileName = selectedItems.First();
                    SaveFileDialog dlg = new SaveFileDialog
                    {
                        Filter = $"{Lang.SharedEditing_SitePhotos.Replace("|", "_")}|*.jpg",
                        FileName = Path.GetFileName(fileName),
                        CheckPathExists = true
                    };

                    // ShowDialog returns a nullable bool, so both false and null abort the export.
                    if (true != dlg.ShowDialog(this)) return;

                    File.WriteAllBytes(dlg.FileName, ViewModel.DataSession.GetBinary(fileName));
                }
                else
                {
                    WinForms.FolderBrowserDialog dlg = new WinForms.FolderBrowserDialog();
                    if (WinForms.DialogResult.OK != dlg.ShowDialog(new Win32Window(this))) return;

                    foreach (var f in selectedItems)
                        File.WriteAllBytes(Path.Combine(dlg.SelectedPath, Path.GetFileName(f)),
                            ViewModel.DataSession.GetBinary(f));
                }
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }

        private void ShowAllBeams(object sender, RoutedEventArgs e)
        {
            // -1 shows all beams; Beam1 to Beam5 map to zero-based indices 0 to 4.
            ViewModel.SelectedBeam = -1;
        }

        private void ShowBeam1(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedBeam = 0;
        }

        private void ShowBeam2(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedBeam = 1;
        }

        private void ShowBeam3(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedBeam = 2;
        }

        private void ShowBeam4(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedBeam = 3;
        }

        private void ShowBeam5(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedBeam = 4;
        }
    }
}
