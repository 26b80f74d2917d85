/*
 * A dialog that lists the stations of a measurement and lets the user add, edit and delete them
 * through an AllStationsScreenModel built from the given stations and discharge method. Adding and
 * editing both open StationaryStationConfigurationDialog with the model's current station list and
 * discharge method. The station that dialog returns goes to the model, and the index the model
 * returns becomes the list selection. A null result means the user cancelled, and the list is left
 * as it was. A double-click edits only when exactly one station is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Main;
using TalteVan.Framework.Data.Stationary;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    public partial class AllStationsDialog : SmartDialogWithModel<AllStationsScreenModel>
    {
        public AllStationsDialog(IEnumerable<Station> stations, DischargeMethod dischargeMethod)
        {
            InitializeComponent();

            ViewModel = new AllStationsScreenModel(stations, dischargeMethod);
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stations are checked by the screen model; an invalid list keeps the dialog
                // open with its message.
                await CloseAsync();
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }

        private void StationsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private async void AddStation(object sender, RoutedEventArgs e)
        {
            var blankStation = Station.Blank;
            // The blank station gets the default averaging interval so the new-station dialog
            // opens with that value filled in.
            var dummyStation = blankStation.CloneWithChanges(stationAveragingInterval: AppLogic.AppLogicSettings.StationaryDefaultAveragingInterval);
            // The other arguments allow an edge with another station, hide the add-end-edge
            // button, pass no projection line and mark the station as a template.
            var newStation = await new StationaryStationConfigurationDialog(dummyStation, true, false, ViewModel.Stations, null, true, ViewModel.DischargeMethod).ShowAsync(Window.GetWindow(this));
            if (newStation == null)
            {
                return;
            }

            // The model returns the position of the added station, so the new entry ends up
            // selected.
            _stations.SelectedIndex = ViewModel.AddStation(newStation);
        }

        private async void DeleteSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                // ToArray takes a copy of the selection, because SelectedItems is live and the
                // next line clears it.
                var stations = _stations.SelectedItems.OfType<Station>().ToArray();
                _stations.SelectedIndex = -1;

                ViewModel.RemoveStations(stations);
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), ex);
            }
        }

        private async void EditStation(object sender, RoutedEventArgs e)
        {
            var originalStation = _stations.SelectedValue as Station;
            var dialog = new StationaryStationConfigurationDialog(originalStation, true, false, ViewModel.Stations, null, true, ViewModel.DischargeMethod);
            var editedDummyStation = await dialog.ShowAsync(Window.GetWindow(this));
            if (editedDummyStation == null)
            {
                return;
            }

            // Sends the original and edited station, plus the five apply-to-all choices made in
            // the dialog, to the model; the index it returns is selected.
            _stations.SelectedIndex = ViewModel.UpdateStation(originalStation, editedDummyStation, dialog.ViewModel.TransducerDepthApplyToAll, dialog.ViewModel.UserWaterDepthApplyToAll, dialog.ViewModel.ScreeningDistanceApplyToAll, dialog.ViewModel.VelocityMethodApplyToAll, dialog.ViewModel.ExtrapolationConfigurationApplyToAll);
        }

        private void StationsDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // This requires exactly one selection because EditStation works on SelectedValue,
            // which names only a single station.
            if (_stations.SelectedItems.Count == 1)
            {
                EditStation(sender, e);
            }
        }
    }
}
