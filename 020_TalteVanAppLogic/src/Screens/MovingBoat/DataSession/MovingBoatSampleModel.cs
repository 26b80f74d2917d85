/*
 * Wraps one raw river sample and its calculation data as a row model of a moving-boat measurement.
 * It is built either from a saved sample configuration or from a stationary station, whose
 * calculation results supply the data. Setting bottom-track use raises a property change and
 * ConfigurationDataChanged, and ToRawSampleConfiguration turns the per-sample settings back into a
 * configuration. QC warning state builds up through AddQCWarningsLevel until ClearQCWarningsLevel
 * resets it.
 */
using System;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    /// <summary>
    /// One sample of a moving-boat measurement: the raw sample with its calculation data, its step
    /// type and the per-sample settings (bottom track use, disabled beam). In a stationary summary
    /// each sample stands for one station.
    /// </summary>
    public partial class MovingBoatSampleModel : ModelBase
    {
        /// <summary>
        /// Can be replaced by StationaryUpdateRealTimeStationarySample, so RiverData, SampleTime,
        /// IsMissing and TrackDistance read this field each time rather than caching it.
        /// </summary>
        private RiverData _riverData;
        private MovingBoatQCWarningsLevel _qcWarningsLevel;
        private bool _invalidBottomTrackOrGps;

        public MovingBoatSampleModel(MovingBoatAdcpMeasurementModel measurement, RiverSample rawSample, MovingBoatSampleConfiguration configuration)
        {
            Measurement = measurement;
            SampleNumber = configuration.SampleNumber;
            SampleType = configuration.SampleType;
            // Only the first disabled beam is kept, and -1 stands for none: indexes {2, 3} give 2,
            // an empty list gives -1.
            _riverData = new RiverData(rawSample, configuration.SampleType.ToMovingBoatStepType())
            {
                UseBottomTrack = configuration.UseBottomTrack,
                DisabledBeamIndex = configuration.DisabledBeamIndexes.Any() ? configuration.DisabledBeamIndexes.First() : -1
            };
        }

        public MovingBoatSampleModel(MovingBoatAdcpMeasurementModel measurement, StationModel station)
        {
            Measurement = measurement;
            StationaryStation = station;
            // In a stationary summary the station number serves as the sample number, and every
            // station counts as a transect section.
            SampleNumber = station.Station.StationNumber;
            SampleType = MovingBoatSampleType.TransectSection;
            _riverData = new RiverData(station.CalculationsResultsData.StationRiverSample, station.CalculationsResultsData.StationRiverMoving);
        }

        public event EventHandler<MovingBoatSampleConfigurationDataChangedEventArgs> ConfigurationDataChanged;

        public MovingBoatAdcpMeasurementModel Measurement { get; }
        public StationModel StationaryStation { get; }
        public int SampleNumber { get; }
        public MovingBoatSampleType SampleType { get; }
        public RiverData RiverData => _riverData;
        /// <summary>
        /// Null when the raw sample is missing.
        /// </summary>
        public DateTime? SampleTime => _riverData?.RawDataSample?.SampleTime;

        /// <summary>
        /// A sample without raw data (a gap in the recording) is shown but never saved.
        /// </summary>
        public bool IsMissing => _riverData?.RawDataSample == null;

        public bool UseBottomTrack
        {
            get => _riverData.UseBottomTrack;
            set
            {
                // An unchanged value returns here, so neither PropertyChanged nor
                // ConfigurationDataChanged fires.
                if (_riverData.UseBottomTrack == value)
                    return;
                _riverData.UseBottomTrack = value;
                NotifyPropertyChanged(nameof(UseBottomTrack));
                // Raised after the river data already holds the new value, so handlers read the
                // updated setting.
                ConfigurationDataChanged?.Invoke(this, new MovingBoatSampleConfigurationDataChangedEventArgs(this));
            }
        }

        public int DisabledBeamIndex => _riverData.DisabledBeamIndex;

        /// <summary>
        /// Horizontal chart position in display units: the station location in a stationary summary,
        /// otherwise the distance travelled at the end of the sample.
        /// </summary>
        public double TrackDistance => StationaryStation != null
            ? Measurements.Distance.ConvertToDisplayUnit(StationaryStation.Station.Location)
            : Measurements.Distance.ConvertToDisplayUnit(_riverData?.RiverMoving.PResult.SpatialTrack.EndDistanceTravelledInM ?? double.NaN);

        public MovingBoatQCWarningsLevel QCWarningsLevel
        {
            get => _qcWarningsLevel;
            private set => SetProperty(ref _qcWarningsLevel, value);
        }

        public bool InvalidBottomTrackOrGps
        {
            get => _invalidBottomTrackOrGps;
            private set => SetProperty(ref _invalidBottomTrackOrGps, value);
        }

        public RiverSample GetRiverSample() => _riverData?.RawDataSample;

        /// <summary>
        /// Keeps the most severe level of all warnings added since the last clear.
        /// </summary>
        public void AddQCWarningsLevel(MovingBoatQCWarningsLevel level, bool invalidBottomTrackOrGps)
        {
            // Relies on the enum order, where a larger value means more severe: adding a lower
            // level after a higher one leaves the higher level in place.
            if (level > QCWarningsLevel)
                QCWarningsLevel = level;
            // This flag is only ever set here; only ClearQCWarningsLevel turns it off again.
            if (invalidBottomTrackOrGps)
                InvalidBottomTrackOrGps = true;
        }

        public void ClearQCWarningsLevel()
        {
            QCWarningsLevel = MovingBoatQCWarningsLevel.None;
            InvalidBottomTrackOrGps = false;
        }

        public void StationaryUpdateRealTimeStationarySample(RiverData riverData)
        {
            // The whole river data is swapped, so every derived property may have changed, not
            // just one.
            _riverData = riverData;
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Passes null, which in INotifyPropertyChanged means that all properties have changed.
        /// </summary>
        public void NotifyAllPropertiesChanged() => NotifyPropertyChanged(null);

        /// <summary>
        /// This is the reverse of the first constructor's beam mapping: -1 becomes an empty array,
        /// and any other index becomes a one-element array.
        /// </summary>
        internal MovingBoatSampleConfiguration ToRawSampleConfiguration() =>
            new MovingBoatSampleConfiguration(SampleNumber, SampleType, UseBottomTrack,
                DisabledBeamIndex >= 0 ? new[] { DisabledBeamIndex } : new int[0]);
    }
}
