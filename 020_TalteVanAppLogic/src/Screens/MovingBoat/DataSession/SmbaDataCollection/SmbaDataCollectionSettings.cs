/*
 * Immutable snapshot of an SMBA collection run: how many stations, how many samples each, and
 * which station comes next. Progress is recorded by creating a new instance.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaDataCollection
{
    public class SmbaDataCollectionSettings
    {
        public SmbaDataCollectionSettings(int numberOfSmbaStations, int numberOfSamplesPerStation, int currentStationIndex)
        {
            NumberOfSmbaStations = numberOfSmbaStations;
            NumberOfSamplesPerStation = numberOfSamplesPerStation;
            CurrentStationIndex = currentStationIndex;
        }

        public int NumberOfSmbaStations { get; }
        public int NumberOfSamplesPerStation { get; }
        public int CurrentStationIndex { get; }
        /// <summary>
        /// One-based station number for display, derived from the zero-based index. For example,
        /// index 2 gives station 3.
        /// </summary>
        public int CurrentStationNumber => CurrentStationIndex + 1;
    }
}
