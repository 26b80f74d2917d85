/*
 * Streams pressure-sensor readings from the probe into four charts: pressure, probe depth, total
 * depth and temperature. The constructor fixes site location, salinity and air pressure once. It
 * then starts a background thread that repeatedly puts the probe into data collection mode, takes
 * the latest queued sample, feeds a despiker and hands chart updates to the UI thread. Dispose
 * sets a flag that ends the loop, and the thread then switches the probe off.
 */
using System;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorCharts
{
    public class PressureSensorChartsViewModel : ModelBase, IDisposable
    {
        private Sample _sample;
        /// <summary>
        /// Checked by the polling loop before each pass; once true, the loop exits after its
        /// current iteration.
        /// </summary>
        private bool _isDisposed;

        public PressureSensorChartsViewModel()
        {
            GpsPosition = PressureSensorOperations.GetSiteLocationForRealtimePressureToDepthConversion();
            // Salinity is 0 when no data file is loaded.
            Salinity = AppContext.DataCollectionModel.DataFile == null ? 0 : AppContext.DataCollectionModel.DataFile.Configuration.Salinity;
            AirPressure = FrameworkSettings.LastAirPressureOrNan;
            Pressure = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Pressure, Measurements.Pressure, 0.05, 40);
            InstrumentDepth = new SimpleChartDisplayInfo(Lang.HH_Utilities_PressureSensorCharts_ProbeDepth, Measurements.Depth, 0.05, 40);
            TotalDepth = new SimpleChartDisplayInfo(Lang.HH_Utilities_PressureSensorCharts_TotalDepth, Measurements.Depth, 0.05, 40);
            Temperature = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Temperature, Measurements.Temperature, 3, 40);
            new Thread(() =>
                {
                    // In test mode the thread returns before the try block, so the probe mode is
                    // never changed or reset.
                    if (UITesting.IsInTestMode)
                    {
                        return;
                    }
                    try
                    {
                        VelocityDespikerForPressureCorrection despiker = new VelocityDespikerForPressureCorrection();
                        while (!_isDisposed)
                        {
                            Sample sample;
                            // Settings and mode are reapplied on every pass, and the 250 ms wait
                            // before querying limits polling to at most about four passes a
                            // second.
                            AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
                            AppContext.ProbeCommunicator.Mode = ProbeOperationMode.DataCollection;
                            System.Threading.Thread.Sleep(250);
                            ProbeInfo probeInfo = AppContext.ProbeCommunicator.GetProbeInfo();
                            // A pass with no probe info or an empty queue appends nothing;
                            // otherwise only the last returned sample is used.
                            if (probeInfo != null && (sample = AppContext.ProbeCommunicator.GetQueuedDataCollectionData().LastOrDefault()) != null)
                            {
                                despiker.AddSample(sample);
                                // sample and probeInfo are declared inside the loop, so each
                                // queued callback captures its own pass's values;
                                // DespikedWaterSpeed is read when the callback runs.
                                AppContext.SafeInvoke(() =>
                                    {
                                        Pressure.Data.Append(Measurements.Pressure.MultiConvertToDisplayUnit(sample.Sensors.Pressure));
                                        // Combines pressure, stored air pressure, salinity,
                                        // temperature, acceleration, despiked speed, site position
                                        // and probe offset into the computed probe and total
                                        // depths charted next.
                                        PressureSensorMeasurementDetails measurement = new PressureSensorMeasurementDetails(DateTime.UtcNow, sample.Sensors.Pressure, AirPressure, Salinity, sample.Sensors.Temperature, probeInfo, sample.Sensors.Accelerometer, despiker.DespikedWaterSpeed, GpsPosition, FrameworkSettings.ProbeOffsetFromWadingRodBottom);
                                        InstrumentDepth.Data.Append(Measurements.Depth.MultiConvertToDisplayUnit(measurement.ComputedProbeDepth));
                                        TotalDepth.Data.Append(Measurements.Depth.MultiConvertToDisplayUnit(measurement.ComputedTotalDepth));
                                        Temperature.Data.Append(Measurements.Temperature.MultiConvertToDisplayUnit(sample.Sensors.Temperature));
                                        // Set last, so listeners see Sample change after all four
                                        // charts have their new point.
                                        Sample = sample;
                                    });
                            }
                        }
                    }
                    finally
                    {
                        // Runs when the loop ends or throws, turning the probe off.
                        AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
                    }
                })
            {
                // As a background thread, the loop does not keep the process alive.
                IsBackground = true
            }
                .Start();
        }

        public Sample Sample
        {
            get => _sample;
            private set => SetProperty(ref _sample, value);
        }

        public GpsRecord GpsPosition { get; private set; }
        
        public double Salinity { get; private set; }

        public double AirPressure { get; private set; }

        public SimpleChartDisplayInfo Pressure { get; private set; }

        public SimpleChartDisplayInfo InstrumentDepth { get; private set; }

        public SimpleChartDisplayInfo TotalDepth { get; private set; }

        public SimpleChartDisplayInfo Temperature { get; private set; }

        /// <summary>
        /// Repeated calls do nothing; the thread notices the flag only after finishing its current
        /// sleep and query.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
        }
    }
}
