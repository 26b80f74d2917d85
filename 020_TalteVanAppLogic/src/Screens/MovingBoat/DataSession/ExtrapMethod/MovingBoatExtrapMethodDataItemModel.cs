/*
 * Bundles what an extrapolation-method view works from: a fixed set of river samples, a transect
 * setup, a river system and the model the data came from. Both public constructors pass their
 * inputs to the private constructor. One constructor takes a moving-boat measurement. The other
 * takes a stationary station's profile-averaging samples. Whichever source model was used is kept,
 * and the other reference is null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod
{
    public class MovingBoatExtrapMethodDataItemModel : ModelBase
    {
        #region Public Fields

        public ReadOnlyCollection<RiverData> Samples { get; }
        public TransectSetup TransectSetup { get; }
        public RiverSystem RiverSystem { get; }

        /// <summary>
        /// Null when the item was built from a stationary station.
        /// </summary>
        public MovingBoatAdcpMeasurementModel MovingBoatAdcpMeasurementModel { get; }
        /// <summary>
        /// Null when the item was built from a moving-boat measurement.
        /// </summary>
        public StationModel StationaryStationModel { get; }

        #endregion Public Fields
        #region Constructor

        /// <summary>
        /// Takes the RiverData of each sample, plus the measurement's own setup and river system.
        /// </summary>
        public MovingBoatExtrapMethodDataItemModel(MovingBoatAdcpMeasurementModel movingBoatAdcpMeasurementModel)
            : this(movingBoatAdcpMeasurementModel.Samples.Select(s => s.RiverData), movingBoatAdcpMeasurementModel.TransectSetup,
                movingBoatAdcpMeasurementModel.GetRiverSystem(), movingBoatAdcpMeasurementModel, null)
        {
        }

        /// <summary>
        /// Profile-averaging samples are wrapped as RiverData with the running step type. The
        /// setup and river system come from the session, not from the station.
        /// </summary>
        public MovingBoatExtrapMethodDataItemModel(StationaryDataSessionModel stationaryDataSessionModel, StationModel stationaryStationModel)
            : this(stationaryStationModel.CalculationsHelperData.SamplesUsedForProfileAveraging.Select(s => new RiverData(s.Key, s.Value,
                       ProcessRiverState.MovingBoatStepType.MovingBoatRunning)),
                stationaryDataSessionModel.DisplayHelperAdcpMeasurement.TransectSetup, stationaryDataSessionModel.AdcpSessionInfo.RiverSystem,
                null, stationaryStationModel)
        {
        }

        private MovingBoatExtrapMethodDataItemModel(IEnumerable<RiverData> samples, TransectSetup transectSetup, RiverSystem riverSystem, 
            MovingBoatAdcpMeasurementModel movingBoatAdcpMeasurementModel, StationModel stationModel)
        {
            // ToArray runs the projection once into a new array, so the collection stays fixed
            // even if the source sequence changes later.
            Samples = new ReadOnlyCollection<RiverData>(samples.ToArray());
            TransectSetup = transectSetup;
            RiverSystem = riverSystem;
            MovingBoatAdcpMeasurementModel = movingBoatAdcpMeasurementModel;
            StationaryStationModel = stationModel;
        }

        #endregion Constructor
    }
}
