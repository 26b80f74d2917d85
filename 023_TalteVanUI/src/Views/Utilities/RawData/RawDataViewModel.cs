/*
 * Feeds a live raw-data screen from the probe. The constructor creates seven chart series and
 * starts a background thread. Roughly every 250 ms, that thread switches the probe to data
 * collection and takes the newest queued sample. Through AppContext.SafeInvoke, it appends the
 * sample's converted values to the series and then publishes it as Sample. Dispose only raises a
 * flag that the loop checks; the thread ends after its current pass and then turns the probe off,
 * unless SetKeepProbeOnForQuickRestartOfScreen was called first.
 */
using System;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using TalteVan.Globals.Common;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.UI.Views.Utilities.RawData
{
    public class RawDataViewModel : ModelBase, IDisposable
    {
        #region Private Variables - Initialize on Create

        private Sample _sample;
        /// <summary>
        /// Read only in the worker's finally block after the loop ends, so setting it after that
        /// point has no effect.
        /// </summary>
        private bool _keepProbeOnForQuickRestartOfScreen;
        /// <summary>
        /// Polled at the top of each pass; once set, the worker finishes the pass it is in and
        /// exits.
        /// </summary>
        private bool _isDisposed;

        #endregion

        #region Public Properties

        public Sample Sample
        {
            get
            {
                return _sample;
            }
            private set
            {
                SetProperty(ref _sample, value, "Sample");
            }
        }
        public SimpleChartDisplayInfo Velocities { get; private set; }
        public SimpleChartDisplayInfo Snrs { get; private set; }
        public SimpleChartDisplayInfo Temperature { get; private set; }
        public SimpleChartDisplayInfo Tilt { get; private set; }
        public SimpleChartDisplayInfo VelocityAngle { get; private set; }
        public SimpleChartDisplayInfo BatteryVoltage { get; private set; }
        public SimpleChartDisplayInfo Pressure { get; private set; }

        #endregion

        #region Constructors

        public RawDataViewModel()
        {
            // The label sets match the appended values: the X, Y and Z velocity components and
            // three beam SNRs; the other series get one value per sample.
            Velocities = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Velocities,
                                                                Measurements.WaterSpeed, .1, 40,
                                                                UIConstants.XyzLabels);
            Snrs = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Snrs,
                                                        Measurements.Snr, 3d, 40,
                                                        UIConstants.BeamLabels);
            Temperature = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Temperature,
                                                                Measurements.Temperature, 3, 40);
            Tilt = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Tilt,
                                                        Measurements.Angle, 3, 40);
            VelocityAngle = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_VelocityAngle,
                                                        Measurements.Angle, 3, 40);
            BatteryVoltage = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_BatteryVoltage,
                                                        Measurements.Voltage, 1, 40);
            Pressure = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Pressure,
                                                                Measurements.Pressure, 0.05, 40);

            new Thread(() =>
            {
                // In test mode the thread exits before the try, so the probe mode is never
                // touched, either on or off.
                if (UITesting.IsInTestMode) return;
                try
                {
                    while(!_isDisposed)
                    {
                        // Each pass reassigns the settings and the mode rather than setting them
                        // once, so a change made elsewhere is overwritten within one pass.
                        AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
                        AppContext.ProbeCommunicator.Mode = ProbeOperationMode.DataCollection;
                        Thread.Sleep(250);

                        // Only the newest queued sample is charted; older ones returned by the
                        // same call are skipped, and a pass with none appends nothing.
                        var latestSample = AppContext.ProbeCommunicator.GetQueuedDataCollectionData().LastOrDefault();
                        if (latestSample != null)
                        {
                            // All chart appends and the Sample change happen inside this one
                            // delegate, with Sample set last, so its change notification follows
                            // the updated series.
                            AppContext.SafeInvoke(() =>
                            {
                                // Values are converted to display units before they are appended,
                                // so the charts show display units rather than raw probe units.
                                Velocities.Data.Append(Measurements.WaterSpeed.MultiConvertToDisplayUnit(
                                    latestSample.Adv.Velocity.X,
                                    latestSample.Adv.Velocity.Y,
                                    latestSample.Adv.Velocity.Z));
                                Snrs.Data.Append(Measurements.Snr.MultiConvertToDisplayUnit(
                                    latestSample.Adv.Snr.Beam0,
                                    latestSample.Adv.Snr.Beam1,
                                    latestSample.Adv.Snr.Beam2));
                                Temperature.Data.Append(Measurements.Temperature.MultiConvertToDisplayUnit(
                                    latestSample.Sensors.Temperature));
                                // Tilt is computed from the accelerometer reading, not read
                                // directly from the sample.
                                Tilt.Data.Append(Measurements.Angle.MultiConvertToDisplayUnit(
                                    FrameworkUtilities.ComputeTilt(latestSample.Sensors.Accelerometer)));
                                VelocityAngle.Data.Append(Measurements.Angle.MultiConvertToDisplayUnit(
                                    latestSample.Adv.Velocity.XyAngle()));
                                BatteryVoltage.Data.Append(Measurements.Voltage.MultiConvertToDisplayUnit(
                                    latestSample.Sensors.Voltage));
                                Pressure.Data.Append(Measurements.Pressure.MultiConvertToDisplayUnit(
                                    latestSample.Sensors.Pressure));
                                Sample = latestSample;
                            });
                        }
                    }
                }
                finally
                {
                    // Runs when the loop ends or when a probe call throws, so on either path the
                    // probe is switched off unless it was kept on.
                    if (!_keepProbeOnForQuickRestartOfScreen) AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
                }
            }) { IsBackground = true }.Start();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Call before Dispose to leave the probe in data-collection mode when the screen closes.
        /// </summary>
        public void SetKeepProbeOnForQuickRestartOfScreen()
        {
            _keepProbeOnForQuickRestartOfScreen = true;
        }

        public void Dispose()
        {
            // Repeated calls do nothing. Dispose does not wait for the worker, so the probe may
            // stay on for up to one more pass.
            if (_isDisposed) return; _isDisposed = true;
        }

        #endregion
    }
}
