/*
 * Wraps one station's calculation helper data for the stationary data session and keeps the
 * station's use flag in step across the backing field, the Station object and the results table
 * setup. Setting UseStation writes the new value to all three, then notifies the owning data
 * session. UpdateStationNumber swaps in a changed clone of Station instead of mutating it, then
 * raises a change notification for Station.
 */
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.Mvvm;
using Station = TalteVan.Framework.Data.Stationary.Station;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession
{
    /// <summary>
    /// View Model class that represents a station. Contains all the inforamtion
    /// pertaining to a station, including station type (standard or edge), station
    /// number, station calculations and results, and more.
    /// </summary>
    public class StationModel : ModelBase
    {
        private readonly StationaryDataSessionModel _dataSession;

        private bool _useStation;

        public StationModel(StationaryCalculationsHelperStationData calculationsHelperData, StationaryDataSessionModel dataSession)
        {
            Station = calculationsHelperData.Station;
            CalculationsHelperData = calculationsHelperData;
            _dataSession = dataSession;
            // The flag starts from the station's saved value, so the first read matches the
            // Station until a setter call changes it.
            _useStation = Station.UseStation;
        }

        public Station Station { get; private set; }

        public StationaryCalculationsHelperStationData CalculationsHelperData { get; }

        public StationTable CalculationsResultsData => CalculationsHelperData.StationTableItem;

        public bool UseStation
        {
            get => _useStation;
            set
            {
                // SetProperty returns false when the value is unchanged, so repeated assignments
                // skip the writes and the session callback.
                if (!SetProperty(ref _useStation, value))
                {
                    return;
                }

                Station.UseStation = _useStation;
                CalculationsResultsData.StationSetup.Active = _useStation;

                // The session is notified last, so it sees the station and results setup already
                // updated.
                _dataSession.UseStationUpdated(this);
            }
        }

        public void UpdateStationNumber(int newStationNumber)
        {
            if (Station.StationNumber == newStationNumber)
            {
                return;
            }

            Station = Station.CloneWithChanges(stationNumber: newStationNumber);

            NotifyPropertyChanged(nameof(Station));
        }
    }
}
