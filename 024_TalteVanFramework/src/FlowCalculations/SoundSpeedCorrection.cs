/*
 * Builds a corrected copy of a DataFile in which each sample's recorded sound speed is replaced by
 * one taken from the configuration or computed from salinity and temperature. Velocities, peak
 * positions and profile ranges are scaled by the ratio of the new speed to the recorded one. The
 * constructor does all the work in a fixed order: copy configuration, properties and handheld
 * info; correct each station's point measurements; copy supplemental data and correct beam checks;
 * then recalculate. Corrected details and beam checks are kept in two Guid-keyed dictionaries and
 * served through two public lookup methods whose signatures match the provider delegates given to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.QualityControl;

namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Each instance corrects one DataFile once, in its constructor, and afterwards only answers
    /// lookups.
    /// </summary>
    public class SoundSpeedCorrection
    {
        #region Fields
        /// <summary>
        /// Fixed depth in metres used by the public two-argument GetSoundSpeedMps. With the 0.016
        /// depth coefficient it adds 0.016 m/s.
        /// </summary>
        private const double Depth0 = 1d;
        private readonly DataFile _dataFile;
        /// <summary>
        /// Maps the Id of each newly created PointMeasurement to its corrected details.
        /// Measurements whose details were null have no entry.
        /// </summary>
        private readonly Dictionary<Guid, PointMeasurementDetails> _correctedDetailsDictionary;
        /// <summary>
        /// Supplies the original details for a measurement. A null result makes the measurement go
        /// into the corrected file uncorrected.
        /// </summary>
        private readonly Func<PointMeasurement, PointMeasurementDetails> _pointMeasurementDetailsProvider;
        /// <summary>
        /// Maps an original BeamCheckSummary Id to its corrected BeamCheck; the corrected check is
        /// built with that same Id.
        /// </summary>
        private readonly Dictionary<Guid, BeamCheck> _correctedBeamCheckDictionary;
        /// <summary>
        /// Supplies the original BeamCheck for a summary. A null result leaves the summary copied
        /// unchanged.
        /// </summary>
        private readonly Func<BeamCheckSummary, BeamCheck> _beamCheckProvider;
        #endregion

        #region Constructor
        public SoundSpeedCorrection(DataFile dataFile, Func<PointMeasurement, PointMeasurementDetails> pointMeasurementDetailsProvider, 
            Func<BeamCheckSummary, BeamCheck> beamCheckProvider)
        {
            _dataFile = dataFile;
            _pointMeasurementDetailsProvider = pointMeasurementDetailsProvider;
            _correctedDetailsDictionary = new Dictionary<Guid, PointMeasurementDetails>();
            _beamCheckProvider = beamCheckProvider;
            _correctedBeamCheckDictionary = new Dictionary<Guid, BeamCheck>();

            // The serialize round trip gives the corrected file its own configuration and
            // properties objects. This configuration is the one passed to every correction step,
            // so the sound speed, salinity and temperature settings come from it.
            var configuration = new DataCollectionConfiguration(dataFile.Configuration.Serialize());
            var properties = new DataFileProperties(dataFile.Properties.Serialize());
            CorrectedDataFile = new DataFile(properties, configuration);
            CorrectedDataFile.HandheldInfo = new HandheldInfo(dataFile.HandheldInfo.Serialize());

            // Stations are added in their original order, so station indices match between the two
            // files.
            for (var stationNum = 0; stationNum < dataFile.Stations.Count(); stationNum++)
            {
                CorrectedDataFile.Stations.Add(CorrectStation(dataFile.Stations[stationNum], configuration));
            }

            // Runs before Recalculate, so the beam checks are already in the corrected file when
            // it is recalculated.
            CopyDataFileSupplementalDataAndBeamCheck(CorrectedDataFile);

            // Last step: flow results are recomputed from the corrected velocities, or the file is
            // flagged if validation fails.
            Recalculate(CorrectedDataFile);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public DataFile CorrectedDataFile { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null for a null summary or for one whose beam check was not corrected, for
        /// example because the original provider returned null.
        /// </summary>
        public BeamCheck CorrectedBeamCheckProvider(BeamCheckSummary beamCheckSummary)
        {
            BeamCheck retVal = null;

            if (beamCheckSummary != null && _correctedBeamCheckDictionary.ContainsKey(beamCheckSummary.Id))
            {
                retVal = _correctedBeamCheckDictionary[beamCheckSummary.Id];
            }

            return retVal;
        }
        /// <summary>
        /// Looks up by the Id of a measurement in CorrectedDataFile. A measurement reused from the
        /// original file because its details were null has no entry, so null is returned.
        /// </summary>
        public PointMeasurementDetails CorrectedPointMeasurementDetailsProvider(PointMeasurement pointMeasurement)
        {
            PointMeasurementDetails retVal = null;

            if (pointMeasurement != null && _correctedDetailsDictionary.ContainsKey(pointMeasurement.Id))
            {
                retVal = _correctedDetailsDictionary[pointMeasurement.Id];
            }

            return retVal;
        }
        /// <summary>
        /// Sound speed in m/s for salinity in parts per thousand and temperature in °C, at a depth
        /// of 1 m.
        /// </summary>
        public static double GetSoundSpeedMps(double salPpt, double tempDeg)
        {
            return GetSoundSpeedMps(salPpt, tempDeg, Depth0);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Supplemental records are copied through Serialize, so the corrected file gets its own
        /// instances. A null collection on the source is skipped.
        /// </summary>
        private void CopyDataFileSupplementalDataAndBeamCheck(DataFile correctedDataFile)
        {
            if (_dataFile.SupplementalData != null)
            {
                foreach (var oldSupplemental in _dataFile.SupplementalData)
                {
                    correctedDataFile.SupplementalData.Add(new SupplementalDataRecord(oldSupplemental.Serialize()));
                }
            }

            if (_dataFile.BeamChecks != null)
            {
                foreach (var oldBeamCheckSummary in _dataFile.BeamChecks)
                {
                    var oldBeamCheck = _beamCheckProvider(oldBeamCheckSummary);
                    var correctedBeamCheck = CorrectBeamCheck(oldBeamCheck, correctedDataFile.Configuration);
                    // A null result means there was nothing to correct, so the original summary is
                    // copied as it stands. Otherwise the summary is rebuilt from the corrected
                    // beam check, and the check is registered for lookup.
                    if (correctedBeamCheck == null)
                    {
                        correctedDataFile.BeamChecks.Add(new BeamCheckSummary(oldBeamCheckSummary.Serialize()));
                    }
                    else
                    {
                        _correctedBeamCheckDictionary[oldBeamCheckSummary.Id] = correctedBeamCheck;                       
                        correctedDataFile.BeamChecks.Add(new BeamCheckSummary(correctedBeamCheck));
                    }
                }
            }
        }
        /// <summary>
        /// If the provider returns null details, the same PointMeasurement object goes into the
        /// corrected station rather than a copy. Otherwise a new measurement keeps fractional
        /// depth, distance from bottom, times and handheld info, carries the corrected details, and
        /// is registered in the details dictionary.
        /// </summary>
        private PointMeasurement CorrectPointMeasurement(PointMeasurement pIn, DataCollectionConfiguration configuration)
        {
            var correctedDetails = CorrectPointMeasurementDetails(_pointMeasurementDetailsProvider(pIn), configuration);
            if (correctedDetails == null)
            {
                return pIn;
            }

            var pm = new PointMeasurement(pIn.FractionalDepth, pIn.DistanceFromBottom, pIn.StartTime, pIn.EndTime, correctedDetails, pIn.HandheldInfo);
            _correctedDetailsDictionary[pm.Id] = correctedDetails;

            return pm;

        }
        /// <summary>
        /// Clones the station with Clone(false) and appends each measurement, corrected where
        /// possible, in original order. A station without measurements returns the bare clone.
        /// </summary>
        private Station CorrectStation(Station station, DataCollectionConfiguration configuration)
        {
            var retVal = station.Clone(false);

            if (station.PointMeasurements.Count == 0)
            {
                return retVal;
            }

            foreach (var measurement in station.PointMeasurements)
            {
                retVal.PointMeasurements.Add(CorrectPointMeasurement(measurement, configuration));
            }

            return retVal;
        }
        /// <summary>
        /// Only the velocity is scaled; SNR and correlation score pass through. For example, a
        /// ratio of 1440/1450 ≈ 0.9931 turns 0.5 into about 0.4966.
        /// </summary>
        private static AdvData CorrectAdvData(AdvData dataIn, double soundSpeedCorrection)
        {
            var velocity = new XyzData(dataIn.Velocity.X * soundSpeedCorrection,
                dataIn.Velocity.Y * soundSpeedCorrection, dataIn.Velocity.Z * soundSpeedCorrection);
            return new AdvData(velocity, dataIn.Snr, dataIn.CorrelationScore);

        }
        /// <summary>
        /// Rebuilds a beam check from corrected diagnostics samples and recomputes its warnings
        /// with the configuration's SNR threshold, so the warnings describe the corrected samples.
        /// Null input gives null.
        /// </summary>
        private static BeamCheck CorrectBeamCheck(BeamCheck beamCheckIn, DataCollectionConfiguration configuration)
        {
            BeamCheck retVal = null;
            if (beamCheckIn != null)
            {
                var handheldInfo = new HandheldInfo(beamCheckIn.HandheldInfo.Serialize());
                var probeInfo = new ProbeInfo(beamCheckIn.ProbeInfo.Serialize());
                var samples = new List<DiagnosticsSample>();
                foreach (var sample in beamCheckIn.Samples)
                {
                    samples.Add(CorrectDiagnosticsSample(sample,configuration));
                }

                var warnings = AutomatedBeamCheck.GetWarnings(configuration.QualityControl.SnrThreshold, samples, probeInfo);

                retVal = new BeamCheck(beamCheckIn.Id, handheldInfo, probeInfo, samples, warnings);
            }
            return retVal;
        }
        private static DiagnosticsSample CorrectDiagnosticsSample(DiagnosticsSample sample, DataCollectionConfiguration configuration)
        {
            // Each diagnostics sample gets its own ratio from its own recorded sound speed and
            // temperature.
            var newSoundSpeed = DetermineNewSoundSpeed(configuration, sample.Sensors.Temperature);

            // A NaN ratio falls back to 1, as in CorrectPointMeasurementDetails.
            var soundSpeedCorrection = newSoundSpeed / sample.Sensors.SoundSpeed;
            if (double.IsNaN(soundSpeedCorrection)) soundSpeedCorrection = 1d;
            var beams = new List<DiagnosticsBeamData>();
            foreach (var beam in sample.Beams)
            {
                // Noise level and peak level are kept. Only peak position, a position along the
                // beam, is scaled. Profile values are copied into a new array.
                var stats = new BeamStatistics(beam.Statistics.NoiseLevel, beam.Statistics.PeakPosition * soundSpeedCorrection, beam.Statistics.PeakLevel);
                beams.Add(new DiagnosticsBeamData(stats, beam.Profile.ToArray()));
            }

            // Time and boundary are kept. Velocity, sensor data and profile range are all
            // corrected with this sample's ratio.
            return new DiagnosticsSample(sample.Time, CorrectAdvData(sample.Adv, soundSpeedCorrection),
                CorrectSensorData(sample.Sensors, configuration.Temperature, newSoundSpeed), sample.Boundary, CorrectProfileRange(sample.ProfileRange, soundSpeedCorrection), beams);                
        }        
        /// <summary>
        /// Returns null for null input, which makes CorrectPointMeasurement keep the original
        /// measurement.
        /// </summary>
        private static PointMeasurementDetails CorrectPointMeasurementDetails(PointMeasurementDetails pointMeasurementDetailsIn, DataCollectionConfiguration configuration)
        {
            const double depth0 = 1;

            var samples = new List<Sample>();
            if (pointMeasurementDetailsIn == null)
            {
                return null;
            }

            foreach (var sample in pointMeasurementDetailsIn.Samples)
            {
                // The new speed is computed per sample, so with no configured speed or temperature
                // each sample uses its own measured temperature.
                var newSoundSpeed = DetermineNewSoundSpeed(configuration, sample.Sensors.Temperature);

                var soundSpeedCorrection = newSoundSpeed / sample.Sensors.SoundSpeed;
                // A NaN ratio, for example from a NaN recorded or new speed, becomes depth0, whose
                // value 1 leaves the sample unscaled.
                if (double.IsNaN(soundSpeedCorrection)) soundSpeedCorrection = depth0;

                samples.Add(new Sample(sample.Time, CorrectAdvData(sample.Adv, soundSpeedCorrection), 
                    CorrectSensorData(sample.Sensors, configuration.Temperature, newSoundSpeed)));
            }

            var newSamples = new ReadOnlyCollection<Sample>(samples.ToArray());


            // The point's diagnostics sample is corrected with the same rules as beam check
            // samples.
            var diag = CorrectDiagnosticsSample(pointMeasurementDetailsIn.Diagnostics, configuration);

            // The corrected configuration replaces the original one. Id, sampling rate, handheld
            // and probe info, air pressure and site location are carried over.
            var retVal = new PointMeasurementDetails(pointMeasurementDetailsIn.Id, pointMeasurementDetailsIn.SamplingRate,
                newSamples, diag, pointMeasurementDetailsIn.HandheldInfo, pointMeasurementDetailsIn.ProbeInfo, configuration, pointMeasurementDetailsIn.AirPressure, pointMeasurementDetailsIn.SiteLocation);

            return retVal;            
        }
        /// <summary>
        /// Scales each range value; for example, ratio 0.99 turns [0.1, 0.5] into [0.099, 0.495].
        /// Empty input gives an empty array.
        /// </summary>
        private static double[] CorrectProfileRange(IEnumerable<double> profileRange, double soundSpeedCorrection)
        {
            var range = profileRange.ToArray();
            var retVal = new double[range.Length];
            for (var i = 0; i < range.Length; i++)
            {
                retVal[i] = range[i]*soundSpeedCorrection;
            }
            return retVal;
        }
        /// <summary>
        /// Temperature becomes the configured one unless that is NaN. Sound speed becomes the new
        /// speed. Pressure, voltage and accelerometer are kept.
        /// </summary>
        private static SensorData CorrectSensorData(SensorData dataIn, double configurationTemperature, double soundSpeed)
        {
            return new SensorData(double.IsNaN(configurationTemperature) ? dataIn.Temperature : configurationTemperature,
                soundSpeed, dataIn.Pressure, dataIn.Voltage, dataIn.Accelerometer);
        }
        /// <summary>
        /// NaN means "not set". Priority: configured sound speed if set; otherwise salinity with
        /// the configured temperature; otherwise salinity with the measured temperature.
        /// </summary>
        private static double DetermineNewSoundSpeed(DataCollectionConfiguration configuration, double measuredTemperature)
        {
            double newSoundSpeed;
            if (!double.IsNaN(configuration.SoundSpeed))
            {
                newSoundSpeed = configuration.SoundSpeed;
            }
            else if (double.IsNaN(configuration.Temperature))
            {
                newSoundSpeed = GetSoundSpeedMps(configuration.Salinity, measuredTemperature);
            }
            else
            {
                newSoundSpeed = GetSoundSpeedMps(configuration.Salinity, configuration.Temperature);
            }

            return newSoundSpeed;
        }
        /// <summary>
        /// Cubic in temperature, plus a salinity term centred on 35 ppt and a linear depth term.
        /// Example at 10 °C, 0 ppt, 1 m: 1449.2 + 40.79 − 43.4 + 0.016 = 1446.606 m/s.
        /// </summary>
        private static double GetSoundSpeedMps(double salPpt, double tempDeg, double depthM)
        {
            const double c0 = 1449.2;
            const double c1 = 4.6;
            const double c2 = -0.055;
            const double c3 = 0.00029;
            const double c4 = 1.34;
            const double c5 = 0.01;
            const double c6 = 0.016;
            const double c7 = 35.0;
            var soundSpeed = c0 + tempDeg*(c1 + tempDeg*(c2 + tempDeg*c3)) + (c4 - c5*tempDeg)*(salPpt - c7)
                             + c6*depthM;

            return soundSpeed;
        }
        /// <summary>
        /// Recalculation runs only when FlowCalculationsMain.ValidationWillPass accepts the file.
        /// Otherwise ValidationFailed is OR-ed into the existing warnings, keeping any already set.
        /// </summary>
        private static void Recalculate(DataFile correctedDataFile)
        {
            if (FlowCalculationsMain.ValidationWillPass(correctedDataFile))
            {
                CalculationsHelper.DataFileRecalculateAll(correctedDataFile);
            }
            else
            {
                correctedDataFile.Calculations.Warnings |= QualityControlWarnings.ValidationFailed;
            }
        }
        #endregion
    }
}
