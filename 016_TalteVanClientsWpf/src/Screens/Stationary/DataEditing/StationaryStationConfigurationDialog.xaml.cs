/*
 * A dialog that edits one station through StationConfigurationScreenModel and returns the edited
 * station as its result. OK validates and then closes with the model's GetResult. The
 * extrapolation button opens a sub-dialog and copies its settings and apply-to-all choice back
 * into the model. The add-end-edge button closes this dialog and then, from a worker thread, asks
 * the main window to add an edge station. Previous and Next move the model between stations.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Shared.DataEditing;
using TalteVan.Clients.Wpf.Screens.Main;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.AppLogic;
using TalteVan.Globals;
using TalteVan.Localization;
using Station = TalteVan.Framework.Data.Stationary.Station;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    public partial class StationaryStationConfigurationDialog : SmartDialogWithModelAndResult<StationConfigurationScreenModel, Station>
    {
        public StationaryStationConfigurationDialog(Station station, bool allowAddEdgeWithOtherStation, bool showAddEndEdgeButton, System.Collections.Generic.IList<Station> allStations, TalteVan.Framework.Data.Stationary.GpsProjectionLine gpsProjectionLine, bool isStationaryTemplate, DischargeMethod dischargeMethod)
        {
            InitializeComponent();
            ViewModel = new StationConfigurationScreenModel(station, allowAddEdgeWithOtherStation, allStations, gpsProjectionLine, isStationaryTemplate, dischargeMethod);

            // Callers can hide the end-edge button; AllStationsDialog hides it on both its add and
            // edit paths.
            if (!showAddEndEdgeButton)
            {
                _addEndEdgeButton.Visibility = Visibility.Collapsed;
            }
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed field shows its own error and keeps the dialog open; a failed station
                // check shows the screen's message.
                if (!ViewModel.Validate())
                {
                    if (ViewModel.LastContextValidationErrorMessage != null)
                        await this.ShowErrorMessageBox(ViewModel.LastContextValidationErrorMessage);
                    return;
                }

                // The caller receives this station from ShowAsync; the callers in
                // AllStationsDialog read a null result as a cancel.
                Close(ViewModel.GetResult());
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }

        private void AddEndEdge(object sender, RoutedEventArgs e)
        {
            // The dialog closes first, with no GetResult call. The add then runs on a worker
            // thread so this handler returns at once.
            Close();
            Task.Run(() =>
            {
                // Wait up to 3 seconds in case the station being edited is still sampling.
                var endTime = DateTime.UtcNow.AddSeconds(3);
                // Polls every 20 ms. The wait ends when the driver reports no operation in
                // progress, when there is no driver (null counts as idle), or after 3 seconds,
                // whichever comes first; after the deadline it goes on anyway.
                while (DateTime.UtcNow < endTime && (AppLogicContext.Connection.ConnectionDriver?.IsSamplingOrUtilitiesOperationInProgress ?? false))
                {
                    System.Threading.Thread.Sleep(20);
                }

                // Moves back to the UI thread, because the main window and its data session are UI
                // objects.
                PlatformUtilities.DispatcherInvoke(() =>
                {
                    var mainWindow = WpfContext.MainWindow;
                    var dataSession = (StationaryDataSessionModel)WpfContext.MainWindow.ViewModel.DataSession;
                    var firstStation = dataSession.Stations.FirstOrDefault();
                    // With no stations yet the end edge is a left bank, otherwise it is the
                    // opposite bank of the first station.
                    var stationType = firstStation == null ? Framework.Data.Stationary.StationType.LeftBank : firstStation.Station.StationType.GetOtherBank();
                    mainWindow.StationaryAddStation(stationType);
                });
            });
        }

        private async void ExtrapolationConfiguration(object sender, RoutedEventArgs e)
        {
            // The second argument is true only when an existing station is being edited, not when
            // a new one is being added.
            var dialog = new ExtrapolationConfigurationDialog(ViewModel.ExtrapolationConfiguration, !ViewModel.IsAddingNewStation);
            // The sub-dialog starts from the apply-to-all choice already held by this model.
            dialog.ViewModel.ApplyToAll.SelectedNativeValue = ViewModel.ExtrapolationConfigurationApplyToAll;
            await dialog.ShowAsync(this);

            // A null result leaves the current configuration as it is.
            if (dialog.ViewModel.GetResult() != null)
            {
                ViewModel.ExtrapolationConfiguration = dialog.ViewModel.GetResult();
            }

            // The apply-to-all choice is copied back even when no configuration came back.
            ViewModel.ExtrapolationConfigurationApplyToAll = dialog.ViewModel.ApplyToAll.SelectedNativeValue;
        }

        private void Previous(object sender, RoutedEventArgs e)
        {
            ViewModel.PreviousStation();
        }

        private void Next(object sender, RoutedEventArgs e)
        {
            ViewModel.NextStation();
        }
    }
}
