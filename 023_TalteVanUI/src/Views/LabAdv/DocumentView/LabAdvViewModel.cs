/*
 * Runs a background thread that polls the probe every 250 ms for queued samples. Each batch is
 * extended with pressure corrected by the measured air pressure and a depth derived from it,
 * written to the optional logger on that thread, then charted on the UI dispatcher. The Operation
 * property drives calibration: entering PressureSensorCalibration starts collecting raw pressures,
 * and leaving it turns them into the air pressure used for later corrections. Dispose sets a flag
 * that ends the polling loop, and Show checks the same flag before charting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using Taltevan.Framework.Utilities.PressureToDepthConversion;
using TalteVan.Localization;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.UI.Views.LabAdv.DocumentView.Charting;
using TalteVan.UI.Views.LabAdv.DocumentView.Info;
using TalteVan.UI.Views.LabAdv.Tools;
using TalteVan.Units;

namespace TalteVan.UI.Views.LabAdv.DocumentView
{
    /// <summary>
    /// The lab document: runs the probe in data collection mode with the configuration, charts the
    /// live samples, logs them to the configured folder and calibrates the pressure sensor in air.
    /// Samples are shown and logged only for a probe whose serial number holds a lab licence.
    /// </summary>
    public class LabAdvViewModel : ModelBase, IDisposable
    {
        /// <summary>
        /// Read by the polling thread and written from the UI, so a batch may still be tagged with
        /// the previous operation just after a change.
        /// </summary>
        private LabAdvViewOperation _operation;
        private bool _isPressureSensorCalibrationPostponed;
        private bool _isDisposed;
        private Framework.Data.Probe.ProbeInfo _probeInfo;
        private readonly LabAdvDataLogger _dataLogger;
        /// <summary>
        /// Filled on the polling thread and cleared or averaged from the Operation setter, so every
        /// access takes a lock on this list.
        /// </summary>
        private readonly List<double> _airPressureReadings = new List<double>();
        /// <summary>
        /// NaN until a calibration ends with at least one reading, so corrected pressure and depth
        /// are NaN before then.
        /// </summary>
        private double _airPressure = double.NaN;
        /// <summary>
        /// Null until the first calibration ends with readings; PressureSensorCalibrationAgeMinutes
        /// reads it.
        /// </summary>
        private DateTime? _airPressureTime;

        public LabAdvViewModel(LabAdvConfiguration configuration)
        {
            Configuration = configuration;
            ProbeCommunicator = new LabAdvProbeCommunicatorModel(configuration);
            Info = new InfoControlModel(this);

            var single = new[] { "" };
            var black = new[] { System.Drawing.Color.Black };
            Velocity = new ChartControlModel(Lang.PC_LabAdv_CorrectedVelocity, Measurements.WaterSpeed, LabAdvUtilities.XyzNames, LabAdvUtilities.XyzColors);
            Snr = new ChartControlModel(Lang.SS_Measurements_Snr, Measurements.Snr, LabAdvUtilities.BeamNames, LabAdvUtilities.BeamColors);
            Amplitude = new ChartControlModel(Lang.PC_LabAdv_ComputedAmplitude, Measurements.Counts, LabAdvUtilities.BeamNames, LabAdvUtilities.BeamColors);
            CorrelationScore = new ChartControlModel(Lang.PC_LabAdv_CorrelationScore, Measurements.FractionPercent, LabAdvUtilities.BeamNames, LabAdvUtilities.BeamColors);
            Temperature = new ChartControlModel(Lang.SS_Measurements_Temperature, Measurements.Temperature, single, black);
            // The depth chart is shown only when the pressure sensor is used, since depth comes
            // from the corrected pressure.
            Depth = new ChartControlModel(Lang.SS_Measurements_Depth, Measurements.Depth, single, black) { IsVisible = configuration.UsePressureSensor };
            Accelerometer = new ChartControlModel(Lang.PC_LabAdv_Accelerometer, Measurements.Counts, LabAdvUtilities.XyzNames, LabAdvUtilities.XyzColors);
            // Fixes the order in which the charts are listed.
            Charts = new ReadOnlyCollection<ChartControlModel>(new[] { Velocity, Snr, Amplitude, CorrelationScore, Temperature, Depth, Accelerometer });

            // Without a logging folder the logger stays null, and the null-conditional calls later
            // skip logging.
            if (!string.IsNullOrEmpty(configuration.FileLoggingLocation))
                _dataLogger = new LabAdvDataLogger(this);

            // With the pressure sensor in use, the run starts by calibrating it in air.
            _operation = configuration.UsePressureSensor ? LabAdvViewOperation.PrePressureSensorCalibration : LabAdvViewOperation.DataCollection;

            // Started last so that every chart, the logger and the starting operation are set
            // before the thread reads them.
            new Thread(ReadSamples) { IsBackground = true }.Start();
        }

        public LabAdvConfiguration Configuration { get; private set; }

        public LabAdvProbeCommunicatorModel ProbeCommunicator { get; private set; }

        public InfoControlModel Info { get; private set; }

        public ChartControlModel Velocity { get; private set; }
        public ChartControlModel Snr { get; private set; }
        public ChartControlModel Amplitude { get; private set; }
        public ChartControlModel CorrelationScore { get; private set; }
        public ChartControlModel Temperature { get; private set; }
        public ChartControlModel Depth { get; private set; }
        public ChartControlModel Accelerometer { get; private set; }

        public ReadOnlyCollection<ChartControlModel> Charts { get; private set; }

        public LabAdvViewOperation Operation
        {
            get { return _operation; }
            set
            {
                // Kept to learn whether a calibration has just ended, because SetProperty
                // overwrites the field.
                var previous = _operation;
                if (!SetProperty(ref _operation, value))
                    return;
                if (value == LabAdvViewOperation.PressureSensorCalibration)
                {
                    lock (_airPressureReadings)
                        _airPressureReadings.Clear();
                }
                else if (previous == LabAdvViewOperation.PressureSensorCalibration)
                {
                    // The air pressure is the mean of the readings taken while calibrating.
                    lock (_airPressureReadings)
                    {
                        // If calibration ends with no readings, the earlier air pressure and its
                        // time stay as they were. For example, readings 10.1 and 10.3 give an air
                        // pressure of 10.2.
                        if (_airPressureReadings.Any())
                        {
                            _airPressure = _airPressureReadings.Average();
                            _airPressureTime = DateTime.UtcNow;
                        }
                    }
                }
                // Due depends on the operation, so it is raised on every change.
                NotifyPropertyChanged(nameof(IsPressureSensorCalibrationDue));
            }
        }

        public bool IsPressureSensorCalibrationPostponed
        {
            get { return _isPressureSensorCalibrationPostponed; }
            set
            {
                // Due depends on this flag as well.
                if (SetProperty(ref _isPressureSensorCalibrationPostponed, value))
                    NotifyPropertyChanged(nameof(IsPressureSensorCalibrationDue));
            }
        }

        /// <summary>
        /// The calibration is due when the sensor is used and the last one is older than the
        /// configured interval, unless the user postponed it.
        /// </summary>
        public bool IsPressureSensorCalibrationDue
        {
            get
            {
                // Due also requires the DataCollection operation, so it is never raised while
                // calibrating. Before the first calibration the age is int.MaxValue, which exceeds
                // any smaller interval.
                return Configuration.UsePressureSensor && !_isPressureSensorCalibrationPostponed &&
                       _operation == LabAdvViewOperation.DataCollection &&
                       PressureSensorCalibrationAgeMinutes > Configuration.PressureSensorCalibrationIntervalMinutes;
            }
        }

        /// <summary>
        /// int.MaxValue before the first calibration.
        /// </summary>
        public int PressureSensorCalibrationAgeMinutes
        {
            // The cast truncates: 90 seconds gives 1 minute.
            get { return _airPressureTime == null ? int.MaxValue : (int)(DateTime.UtcNow - _airPressureTime.Value).TotalMinutes; }
        }

        public Framework.Data.Probe.ProbeInfo GetProbeInfo()
        {
            return _probeInfo;
        }

        private void ReadSamples()
        {
            // Checked once together with the first probe info and then reused for every later
            // batch.
            bool hasLicense = false;
            try
            {
                while (!_isDisposed)
                {
                    // Set again on every pass through the loop, not only once before it.
                    ProbeCommunicator.Driver.Mode = ProbeOperationMode.DataCollection;
                    Thread.Sleep(250);

                    Sample[] samples = ProbeCommunicator.Driver.GetQueuedDataCollectionData();
                    if (!samples.Any())
                        continue;

                    // Probe info is fetched only after samples arrive; until it is known, batches
                    // are dropped and it is requested again.
                    if (_probeInfo == null)
                    {
                        _probeInfo = ProbeCommunicator.Driver.GetProbeInfo();
                        if (_probeInfo == null)
                            continue;

                        hasLicense = LabAdvLicenseManager.CheckLicense(_probeInfo.SerialNumber);
                    }

                    // Without a licence, a notification is sent for each batch that arrives, and
                    // the samples are discarded.
                    if (!hasLicense)
                    {
                        ProbeCommunicator.Driver.PlatformDependencies.SendSystemNotification(Lang.PC_LabAdv_NoLicenseForAdv + " " + _probeInfo.SerialNumber);
                        continue;
                    }

                    // Captured once so that all samples in a batch carry the same operation.
                    var operation = _operation;
                    var extendedSamples = samples.Select(s => Extend(operation, s)).ToArray();
                    foreach (var sample in extendedSamples)
                        _dataLogger?.WriteSample(sample);

                    // Charts are updated on the UI thread; logging has already happened here on
                    // the worker thread.
                    AppContext.Dispatcher.BeginInvoke((Action)(() => Show(extendedSamples)));
                }
            }
            finally
            {
                // Runs even when the loop ends with an exception, leaving the probe switched off.
                ProbeCommunicator.Driver.Mode = ProbeOperationMode.Off;
            }
        }

        private LabAdvExtendedSample Extend(LabAdvViewOperation operation, Sample sample)
        {
            double rawPressure = sample.Sensors.Pressure;
            // Only samples taken while calibrating feed the air pressure average.
            if (operation == LabAdvViewOperation.PressureSensorCalibration)
            {
                lock (_airPressureReadings)
                    _airPressureReadings.Add(rawPressure);
            }

            // Raw pressure minus air pressure. For example, a raw 12.0 with an air pressure of
            // 10.2 gives 1.8.
            double correctedPressure = rawPressure - _airPressure;
            // A NaN override means the measured water temperature is used in the depth
            // calculation.
            double temperature = double.IsNaN(Configuration.TemperatureOverride) ? sample.Sensors.Temperature : Configuration.TemperatureOverride;
            double depth = Wgs84PressureToDepthWithDensityAndWaterSpeed.PerformCalculation(Configuration.Salinity, temperature, correctedPressure,
                Configuration.SiteLatitude, Configuration.SiteAltitude, 0);
            return new LabAdvExtendedSample(operation, sample, correctedPressure, depth, PressureSensorCalibrationAgeMinutes);
        }

        private void Show(IEnumerable<LabAdvExtendedSample> samples)
        {
            // A batch queued with BeginInvoke can run after Dispose, so it is dropped here.
            if (_isDisposed)
                return;
            foreach (var sample in samples)
            {
                var adv = sample.RawSample.Adv;
                var sensors = sample.RawSample.Sensors;
                // The mounting correction scales only the velocity chart; the logged samples are
                // not changed by it.
                double correction = Configuration.MountingCorrection;
                Velocity.AddData(new[] { adv.Velocity.X * correction, adv.Velocity.Y * correction, adv.Velocity.Z * correction });
                Snr.AddData(new[] { adv.Snr.Beam0, adv.Snr.Beam1, adv.Snr.Beam2 });
                // Amplitude is derived from each beam's SNR, using the probe info and the beam
                // index 0 to 2.
                Amplitude.AddData(new[] { adv.Snr.Beam0, adv.Snr.Beam1, adv.Snr.Beam2 }.Select((snr, ix) => LabAdvUtilities.SnrToAmplitude(snr, _probeInfo, ix)).ToArray());
                CorrelationScore.AddData(new[] { adv.CorrelationScore.Beam0, adv.CorrelationScore.Beam1, adv.CorrelationScore.Beam2 });
                Temperature.AddData(new[] { sensors.Temperature });
                Depth.AddData(new[] { sample.Depth });
                Accelerometer.AddData(new[] { sensors.Accelerometer.X, sensors.Accelerometer.Y, sensors.Accelerometer.Z });
                Info.AddData(sample.RawSample);
            }
            // The calibration age grows with time, so Due is raised again after every batch to
            // keep the UI current.
            NotifyPropertyChanged(nameof(IsPressureSensorCalibrationDue));
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // Setting the flag ends the polling loop after its current pass, and the loop then
            // switches the probe off.
            _isDisposed = true;

            ProbeCommunicator.Dispose();
            _dataLogger?.Dispose();
        }
    }
}
