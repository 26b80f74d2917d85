/*
 * Handles the stationary session toolbar commands that open the extrapolation-method dialog, the
 * discharge summary report and the Matlab export. The extrapolation handler first checks the
 * selected station and shows a message instead of the dialog when that station is disabled or is a
 * bank or island. The export rebuilds the display helper objects and wraps the session in a
 * moving-boat measurement model. It then writes to a folder chosen from the session, and reports
 * the exporter's returned text.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Stationary.Session.ExtrapMethod;
using TalteVan.Clients.Wpf.Screens.Stationary.Reporting;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.ToolBars
{
    /// <summary>
    ///     Interaction logic for StationaryToolBar.xaml
    /// </summary>
    public partial class StationaryToolBar : UserControlBase<StationaryDataSessionModel>
    {
        public StationaryToolBar()
        {
            InitializeComponent();
        }

        private async void ExtrapMethod(Object sender, RoutedEventArgs e)
        {
            // The view model is read into a local once, so the null check and every later use
            // refer to the same instance.
            var viewModel = ViewModel;

            if (viewModel == null)
                return;

            // The selected sample index from the display helper is used directly as the index into
            // Stations.
            var sampleIndex = viewModel.DisplayHelperAdcpMeasurement.SelectedSampleIndex;

            if (!viewModel.Stations[sampleIndex].UseStation)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_SelectedStationIsDisbled,
                    icon: MessageBoxIcon.CustomOrNone);
                return;
            }

            if (viewModel.Stations[sampleIndex].Station.StationType.IsBankOrIsland())
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_SelectedStationIsBankOrIsland,
                    icon: MessageBoxIcon.CustomOrNone);
                return;
            }

            // The dialog opens only for an enabled station that is neither a bank nor an island.
            await new StationaryExtrapMethodDialog(viewModel).ShowAsync(Window.GetWindow(this));
        }

        private async void SummaryReport(Object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            await new StationaryDischargeSummaryReportDialog(ViewModel).ShowAsync(Window.GetWindow(this));
        }

        private async void MatlabStationaryExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Display helpers are rebuilt before the measurement model is built from this view
            // model.
            ViewModel.RecreateDisplayHelperObjects();

            var movingBoatMeasurement = new MovingBoatAdcpMeasurementModel(ViewModel,
                ViewModel.AdcpSessionInfo, ViewModel.RawSession.Properties.DataCollectionLocalTimeUtcOffset);

            // A temporary session exports to its suggested save-as folder; otherwise files go
            // beside the session file, in the directory of SessionPath.
            var path = ViewModel.RawSession.TemporarySessionSuggestedSaveAsDestinationFolder ??
                       global::System.IO.Path.GetDirectoryName(ViewModel.RawSession.SessionPath);

            // Everything is exported, and existing files are written again rather than skipped.
            var errorsAndWarnings = await MatlabExporter.ExportStationaryDataToMatlab(
                Window.GetWindow(this), movingBoatMeasurement, ViewModel.Title, path, exportAll: true, skipFilesThatArePresent: false);

            if (errorsAndWarnings == null) return; // export was cancelled by user

            // The exporter's errors and warnings text is appended on a new line after the success
            // label, so one message shows both.
            var success = Lang.Wpf_Main_ToolBar_MatlabExportSuccessfullySavedTo + ": \r\n" + errorsAndWarnings;
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), success);
        }
    }
}
