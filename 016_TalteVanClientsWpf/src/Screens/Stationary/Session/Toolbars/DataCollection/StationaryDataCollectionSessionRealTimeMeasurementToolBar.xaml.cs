/*
 * Drives the toolbar shown during real-time station data collection, either on a button press or
 * automatically once sampling has used up its samples. Whenever the data context changes, the
 * constructor moves the view model's property-change handler from the old model to the new one.
 * The handler watches the remaining-sample count and starts the finish flow itself. Finishing
 * saves the station and shows its result dialog. If the user accepts, another station may be
 * added; if the user rejects, the station is removed and a copy of it is offered for re-entry.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Stationary.Session.StationResult;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.ToolBars.DataCollection
{
    /// <summary>
    /// Interaction logic for StationaryDataCollectionSessionRealTimeMeasurementToolBar.xaml
    /// </summary>
    public partial class StationaryDataCollectionSessionRealTimeMeasurementToolBar : UserControlBase<StationaryDataSessionModel>
    {
        public StationaryDataCollectionSessionRealTimeMeasurementToolBar()
        {
            InitializeComponent();

            // Unhooking the old model first stops a replaced view model from still triggering this
            // toolbar's finish flow.
            DataContextChanged += (sender, args) =>
            {
                if (args.OldValue is StationaryDataSessionModel oldViewModel)
                    oldViewModel.PropertyChanged -= ViewModelPropertyChanged;

                if (args.NewValue is StationaryDataSessionModel newViewModel)
                    newViewModel.PropertyChanged += ViewModelPropertyChanged;
            };
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All five conditions must hold, so automatic finishing only happens in sampling mode,
            // during active real-time collection, once RealTimeNumberOfSamplesLeft reaches zero.
            if (e.PropertyName.IsNullOrValue(nameof(StationaryDataSessionModel.RealTimeNumberOfSamplesLeft))
                    && ViewModel.IsDataCollection
                    && ViewModel.IsRealTimeDataCollectionActive
                    && ViewModel.DataCollectionMode == StationaryDataCollectionMode.DataCollectionSampling
                    && ViewModel.RealTimeNumberOfSamplesLeft == 0)
            {
                // The handler ignores its event arguments, so passing null from this automatic
                // path is harmless.
                FinishStationDataCollection(this, null);
            }
        }

        private void CancelStationDataCollection(object sender, RoutedEventArgs e)
        {
            // Ends collection without saving, and skips the result dialog and station bookkeeping
            // done by the finish path.
            ViewModel.FinishStationDataCollection(saveData: false);
        }

        private async void FinishStationDataCollection(object sender, RoutedEventArgs e)
        {
            // The index and model are read before finishing, so the same station is shown, removed
            // or cloned afterwards.
            var stationIndex = ViewModel.RealTimeStationIndex;
            var stationModel = ViewModel.Stations[stationIndex];

            ViewModel.FinishStationDataCollection(saveData: true);

            if (await new StationResultDialog(ViewModel.Stations[stationIndex]).ShowAsync(WpfContext.MainWindow))
            {
                // After an accepted result, the add-station flow opens only while fewer than two
                // bank stations exist.
                if (ViewModel.Stations.Count(st => st.Station.StationType.IsBank()) < 2)
                    WpfContext.MainWindow.StationaryAddStation();
            }
            else
            {
                // A rejected result drops the station and reopens add-station with a changed clone
                // of its settings.
                ViewModel.RemoveStation(stationIndex);

                WpfContext.MainWindow.StationaryAddStation(
                    stationModel.Station.CloneWithChanges());
            }
        }
    }
}
