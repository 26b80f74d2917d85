/*
 * Takes one pressure reading from the probe on a background thread that starts in the constructor.
 * The thread polls queued probe samples about every 250 ms. It publishes the newest accelerometer
 * value, collects samples once the stage has left Preparing, and averages them into Result. All
 * property changes are sent through AppContext.SafeInvoke. The thread ends when the stage reaches
 * Done or Cancelled, when Dispose sets the flag, or when pressure is missing. On every exit it
 * switches the probe Off.
 */
using System;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using Thread = System.Threading.Thread;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading
{
    public class PressureSensorInstantReadingViewModel : ModelBase, IDisposable
    {
        /// <summary>
        /// Decides whether this is a calibration in air, which uses the measured pressure as its
        /// own air pressure.
        /// </summary>
        private readonly InstantReadingType _readingType;

        private InstantReadingStage _instantReadingStage;

        private XyzData _lastAccelerometer = XyzData.UndefinedValue;

        private PressureSensorMeasurementDetails _result;

        /// <summary>
        /// Set by Dispose and checked at the top of each loop pass.
        /// </summary>
        private bool _isDisposed;

        public PressureSensorInstantReadingViewModel(InstantReadingType readingType)
        {
            _readingType = readingType;

            // In test mode no thread starts and the probe is left alone.
            if (UITesting.IsInTestMode)
            {
                return;
            }

            new Thread(() =>
            {
                try
                {
                    var data = new System.Collections.Generic.List<Sample>();

                    var despiker = new VelocityDespikerForPressureCorrection();

                    // Settings and mode are applied again on every pass, before the probe is read.
                    while (!_isDisposed && _instantReadingStage != InstantReadingStage.Done && _instantReadingStage != InstantReadingStage.Cancelled)
                    {
                        AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);

                        AppContext.ProbeCommunicator.Mode = ProbeOperationMode.DataCollection;

                        Thread.Sleep(250);

                        // Checking again after the sleep stops a cancel made during the sleep from
                        // collecting one more batch.
                        if (_instantReadingStage == InstantReadingStage.Cancelled)
                        {
                            break;
                        }

                        Sample[] samples = AppContext.ProbeCommunicator.GetQueuedDataCollectionData();

                        if (samples.Any())
                        {
                            // The accelerometer is updated even while Preparing, so the user sees
                            // live orientation before the reading starts.
                            Action probeDataRetrieved = () => LastAccelerometer = samples.Last().Sensors.Accelerometer;

                            AppContext.SafeInvoke(probeDataRetrieved);
                        }

                        // Samples read while Preparing are used only for the accelerometer, not
                        // added to the reading.
                        if (_instantReadingStage == InstantReadingStage.Preparing)
                        {
                            continue;
                        }

                        var probeInfo = AppContext.ProbeCommunicator.GetProbeInfo();

                        if (probeInfo != null && samples.Any())
                        {
                            // The stage moves to CollectingData only on the first pass that has
                            // both probe info and samples.
                            if (_instantReadingStage != InstantReadingStage.CollectingData)
                            {
                                Action pressureDataRetrieved = () => InstantReadingStage = InstantReadingStage.CollectingData;

                                AppContext.SafeInvoke(pressureDataRetrieved);
                            }

                            // A single NaN pressure in the batch cancels the whole reading and
                            // ends the loop.
                            if (samples.Any(r => double.IsNaN(r.Sensors.Pressure)))
                            {
                                GlobalHardwareControl.SendSystemNotification(Lang.HH_Other_PressureSensorMissing);

                                Action readingCancelled = () => InstantReadingStage = InstantReadingStage.Cancelled;

                                AppContext.SafeInvoke(readingCancelled);

                                break;
                            }

                            // The data list grows across passes, so the averages below cover every
                            // sample since collecting began.
                            data.AddRange(samples);

                            foreach (var sample in samples)
                            {
                                despiker.AddSample(sample);
                            }

                            // At least 6 samples are needed, and for readings other than
                            // the calibration in air a despiked water speed is also needed.
                            if (data.Count < 6 || _readingType != InstantReadingType.Calibration && double.IsNaN(despiker.DespikedWaterSpeed))
                            {
                                continue;
                            }

                            // Pressure, temperature and accelerometer are averaged over all
                            // collected samples. For example, six samples at 101.0 through 101.5
                            // give 101.25. A calibration also stores that average as the air
                            // pressure, and other readings use the last saved air pressure.
                            // Setting Done ends the reading for the view.
                            Action resultGenerated = () =>
                            {
                                double avg = data.Average(r => r.Sensors.Pressure);

                                Result = new PressureSensorMeasurementDetails(DateTime.UtcNow,
                                    avg,
                                    _readingType == InstantReadingType.Calibration ? avg : FrameworkSettings.LastAirPressureOrNan,
                                    AppContext.ProbeCommunicator.Salinity,
                                    data.Average(r => r.Sensors.Temperature),
                                    probeInfo,
                                    new XyzData(data.Average(r => r.Sensors.Accelerometer.X),
                                        data.Average(r => r.Sensors.Accelerometer.Y),
                                        data.Average(r => r.Sensors.Accelerometer.Z)),
                                    despiker.DespikedWaterSpeed,
                                    PressureSensorOperations.GetSiteLocationForRealtimePressureToDepthConversion(),
                                    FrameworkSettings.ProbeOffsetFromWadingRodBottom);

                                InstantReadingStage = InstantReadingStage.Done;
                            };

                            AppContext.SafeInvoke(resultGenerated);

                            // Leaving the loop after one result makes each view model produce at
                            // most one reading.
                            break;
                        }
                    }
                }
                finally
                {
                    // The probe is always set back to Off, including on a break, on dispose or
                    // after an exception.
                    AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
                }

            }) { IsBackground = true }.Start();
        }

        public InstantReadingStage InstantReadingStage
        {
            get { return _instantReadingStage; }
            set { SetProperty(ref _instantReadingStage, value); }
        }

        public XyzData LastAccelerometer
        {
            get { return _lastAccelerometer; }
            set { SetProperty(ref _lastAccelerometer, value); }
        }

        public PressureSensorMeasurementDetails Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        /// <summary>
        /// Only sets the flag. The running thread sees it on its next check and then turns the
        /// probe off in its finally block.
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
