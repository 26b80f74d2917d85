/*
 * Runs one point measurement on a background thread that the constructor starts. Until Start sets
 * the started flag, the thread keeps the probe in diagnostics mode and publishes probe info, probe
 * depth and the latest diagnostics sample about four times a second. After Start, the probe
 * switches to data collection, and each batch of queued samples is added to Data and to the seven
 * charts on the UI thread. Sampling ends when the time left reaches zero, a stop is requested or
 * the model is disposed. When the loops exit, a finally block turns the probe off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.Views.Utilities.PressureSensor;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
    /// <summary>
    /// One point measurement: while preparing, the probe sends diagnostics (tilt, probe depth);
    /// after Start it samples for the file's averaging time, or until a stop is requested, and
    /// then the mode turns Done.
    /// </summary>
    public class PointMeasurementViewModel : ModelBase, IDisposable
    {
        private OperationMode _operationMode = OperationMode.Preparing;
        private int _timeLeft = int.MaxValue;
        private Sample _currentSample;
        private DiagnosticsSample _diagnostics;
        private double _probeDepth = double.NaN;
        /// <summary>
        /// Start, RequestStopSampling and Dispose set these flags, and the background thread polls
        /// them on each pass; volatile makes each poll read the latest write.
        /// </summary>
        private volatile bool _isStarted;
        private volatile bool _isStopRequested;
        private volatile bool _isDisposed;

        private readonly SimpleChartDisplayInfo _velocities;
        private readonly SimpleChartDisplayInfo _snrs;
        private readonly SimpleChartDisplayInfo _temperature;
        private readonly SimpleChartDisplayInfo _tilt;
        private readonly SimpleChartDisplayInfo _velocityAngle;
        private readonly SimpleChartDisplayInfo _batteryVoltage;
        private readonly SimpleChartDisplayInfo _pressure;

        public PointMeasurementViewModel()
        {
            Data = new List<Sample>();
            var averagingTime = AppContext.DataCollectionModel.DataFile.Configuration.AveragingTime;
            // The averaging time is truncated to whole seconds, so 40.9 s gives 40, and each chart
            // is built with this count.
            var expectedSamples = (int)averagingTime.TotalSeconds;
            ChartFields = new[]
            {
                _velocities = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Velocities, Measurements.WaterSpeed, .1, expectedSamples, UIConstants.XyzLabels),
                _snrs = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Snrs, Measurements.Snr, 3d, expectedSamples, UIConstants.BeamLabels),
                _temperature = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Temperature, Measurements.Temperature, 3, expectedSamples),
                _tilt = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Tilt, Measurements.Angle, 3, expectedSamples),
                _velocityAngle = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_VelocityAngle, Measurements.Angle, 3, expectedSamples),
                _batteryVoltage = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_BatteryVoltage, Measurements.Voltage, 1, expectedSamples),
                _pressure = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Pressure, Measurements.Pressure, 0.05, expectedSamples),
            };

            // The thread is a background thread, so it does not keep the process alive. It gets
            // the averaging time captured here, so later changes to the file's configuration don't
            // reach it.
            new Thread(() => Run(averagingTime)) { IsBackground = true }.Start();
        }

        public IList<SimpleChartDisplayInfo> ChartFields { get; private set; }

        /// <summary>Samples collected since Start, changed on the UI thread only.</summary>
        public List<Sample> Data { get; private set; }

        public ProbeInfo ProbeInfo { get; private set; }

        public OperationMode OperationMode
        {
            get { return _operationMode; }
            private set { SetProperty(ref _operationMode, value, "OperationMode"); }
        }

        /// <summary>Whole seconds of sampling left; int.MaxValue until the first sample arrives.</summary>
        public int TimeLeft
        {
            get { return _timeLeft; }
            private set { SetProperty(ref _timeLeft, value, "TimeLeft"); }
        }

        public Sample CurrentSample
        {
            get { return _currentSample; }
            private set { SetProperty(ref _currentSample, value, "CurrentSample"); }
        }

        /// <summary>The latest diagnostics sample taken before sampling started.</summary>
        public DiagnosticsSample Diagnostics
        {
            get { return _diagnostics; }
            private set { SetProperty(ref _diagnostics, value, "Diagnostics"); }
        }

        /// <summary>Probe depth from the pressure sensor, NaN when it can't be computed.</summary>
        public double ProbeDepth
        {
            get { return _probeDepth; }
            private set { SetProperty(ref _probeDepth, value, "ProbeDepth"); }
        }

        public void Start()
        {
            _isStarted = true;
            OperationMode = OperationMode.Running;
        }

        public void RequestStopSampling()
        {
            _isStopRequested = true;
        }

        public void Dispose()
        {
            _isDisposed = true;
        }

        private void Run(TimeSpan averagingTime)
        {
            // In test mode the thread returns at once, so the probe is never touched and the mode
            // stays Preparing.
            if (UITesting.IsInTestMode) return;
            var probe = AppContext.ProbeCommunicator;
            try
            {
                // This is the preparing loop: settings and diagnostics mode are sent again on
                // every pass, about every 250 ms, until Start or Dispose.
                while (!_isDisposed && !_isStarted)
                {
                    probe.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
                    probe.Mode = ProbeOperationMode.Diagnostics;
                    Thread.Sleep(250);
                    var diagnostics = probe.GetQueuedDiagnosticsData().LastOrDefault();
                    var probeInfo = probe.GetProbeInfo();
                    // A pass with no queued diagnostics or no probe info publishes nothing and
                    // tries again.
                    if (diagnostics == null || probeInfo == null) continue;
                    var depth = new PressureSensorMeasurementDetails(DateTime.UtcNow, diagnostics.Sensors.Pressure, FrameworkSettings.LastAirPressureOrNan,
                        probe.Salinity, diagnostics.Sensors.Temperature, probeInfo, diagnostics.Sensors.Accelerometer, double.NaN,
                        PressureSensorOperations.GetSiteLocationForRealtimePressureToDepthConversion(), FrameworkSettings.ProbeOffsetFromWadingRodBottom).ComputedProbeDepth;
                    // Probe info, depth and diagnostics are set together through the UI thread,
                    // since their setters raise property changes.
                    AppContext.SafeInvoke(() =>
                    {
                        ProbeInfo = probeInfo;
                        ProbeDepth = depth;
                        Diagnostics = diagnostics;
                    });
                }

                // Leaving the first loop because of Dispose also reaches this line, but the second
                // loop's condition then fails at once.
                probe.Mode = ProbeOperationMode.DataCollection;
                var done = false;
                while (!_isDisposed && !_isStopRequested && !done)
                {
                    Thread.Sleep(250);
                    var samples = probe.GetQueuedDataCollectionData();
                    // Empty batches are skipped, so TimeLeft keeps its last value, which is
                    // int.MaxValue before the first sample.
                    if (!samples.Any()) continue;
                    var samplingRate = probe.SamplingRate;
                    AppContext.SafeInvoke(() =>
                    {
                        foreach (var s in samples)
                        {
                            Data.Add(s);
                            _velocities.Data.Append(Measurements.WaterSpeed.MultiConvertToDisplayUnit(s.Adv.Velocity.X, s.Adv.Velocity.Y, s.Adv.Velocity.Z));
                            _snrs.Data.Append(Measurements.Snr.MultiConvertToDisplayUnit(s.Adv.Snr.Beam0, s.Adv.Snr.Beam1, s.Adv.Snr.Beam2));
                            _temperature.Data.Append(Measurements.Temperature.MultiConvertToDisplayUnit(s.Sensors.Temperature));
                            _tilt.Data.Append(Measurements.Angle.MultiConvertToDisplayUnit(FrameworkUtilities.ComputeTilt(s.Sensors.Accelerometer)));
                            _velocityAngle.Data.Append(Measurements.Angle.MultiConvertToDisplayUnit(s.Adv.Velocity.XyAngle()));
                            _batteryVoltage.Data.Append(Measurements.Voltage.MultiConvertToDisplayUnit(s.Sensors.Voltage));
                            _pressure.Data.Append(Measurements.Pressure.MultiConvertToDisplayUnit(s.Sensors.Pressure));
                        }
                        CurrentSample = samples.Last();
                        // Seconds left are the averaging time minus samples so far divided by the
                        // sampling rate, rounded up and floored at 0. With 40 s at 2 samples per
                        // second, 50 samples give ceil(40 − 25) = 15, and 80 samples give 0, which
                        // marks the run done.
                        TimeLeft = Math.Max(0, (int)Math.Ceiling(averagingTime.TotalSeconds - Data.Count / samplingRate));
                        // The loop condition checks done, so the loop ends once it has been set to
                        // true.
                        done = TimeLeft == 0;
                    });
                }

                // Done is set only when at least one sample was gathered and the model was not
                // disposed; a stop before any sample leaves the mode Running.
                if (!_isDisposed && Data.Any())
                    AppContext.SafeInvoke(() => OperationMode = OperationMode.Done);
            }
            finally
            {
                // This also runs when an exception leaves either loop, so the probe is switched
                // off before the exception propagates.
                probe.Mode = ProbeOperationMode.Off;
            }
        }
    }
}
