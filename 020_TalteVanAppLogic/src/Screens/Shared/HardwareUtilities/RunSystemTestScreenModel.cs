/*
 * Runs an instrument self-check as soon as the screen model is constructed. A background thread
 * stops any running sampling, makes sure the instrument setup names the RS2 application, collects
 * up to ten parsed samples over at most 15 seconds, and grades the battery, temperature and, where
 * present, compass readings. The result, the error text and a readable summary are published to
 * bindable properties on the UI dispatcher and stored as the app-wide last system test.
 * RequestCancel and Dispose set flags that the thread checks between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Rs2;
using CALDAREX.Yss;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public class RunSystemTestScreenModel : ScreenModelBase, IDisposable
    {
        /// <summary>
        /// Carries all instrument traffic; this class neither opens nor disposes it.
        /// </summary>
        private readonly C4ConnectionHolder _c4ConnectionHolder;

        private readonly Action _finishedCallback;

        /// <summary>
        /// Set by RequestCancel and read on the worker thread through IsFinished.
        /// </summary>
        private bool _cancelRequested;

        private bool _isDisposed;

        private SystemTest _result;

        public SystemTest Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        private string _error;

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        private string _resultText;

        public string ResultText
        {
            get => _resultText;
            private set => SetProperty(ref _resultText, value);
        }

        public BusyStatusModel BusyStatus { get; } = new BusyStatusModel();

        public RunSystemTestScreenModel(C4ConnectionHolder c4ConnectionHolder, Action finishedCallback)
            : base(Lang.Common_SystemTest)
        {
            _c4ConnectionHolder = c4ConnectionHolder;
            _finishedCallback = finishedCallback;

            // The busy state starts before the thread so the UI blocks at once. The thread's outer
            // finally always ends it, including after early returns.
            BusyStatus.StartUIBlockingOperation(Lang.Common_SystemTest_TestInProgress, false, null);

            // Run in background thread.
            new Thread(() =>
            {
                try
                {
                    var yssMaster = new YssMaster(_c4ConnectionHolder.C4Connection.Ycp);

                    YssSensorStatus sensorStatus = yssMaster.SensorStatus;

                    // A running sampling session is stopped before the setup is read and a new
                    // sampler is started.
                    if (sensorStatus.SamplingStatus == YssStatus.Sampling)
                    {
                        yssMaster.StopSampling(null);
                    }

                    if (IsFinished())
                    {
                        return;
                    }

                    // Reads the Setup variable with a 3000 timeout and writes it back only when
                    // the application name differs, so an instrument already set to RS2 gets no
                    // write.
                    var varValue = _c4ConnectionHolder.C4Connection.Ycp.GetVarValue("Setup", 3000);

                    if (varValue["DaqSetup.AppName"].Get<string>() != "RS2")
                    {
                        varValue["DaqSetup.AppName"].Set("RS2");
                        _c4ConnectionHolder.C4Connection.Ycp.SetVarValue("Setup", varValue, 3000);
                    }

                    if (IsFinished())
                    {
                        return;
                    }

                    // Filled by the sampler callback on another thread, so every access goes
                    // through syncRoot.
                    var samples = new List<AdpSample>();

                    var syncRoot = new object();

                    var yssDataSampler = new YssDataSampler(yssMaster);

                    yssDataSampler.Start();

                    AdcpSessionInfo sessionInfo;

                    try
                    {
                        // The parser is built from the structure of the data session's first
                        // table, and each raw sample is parsed as it arrives.
                        var sampleParser = new AdpSampleParser(yssDataSampler.DataSession.Tables[0].Structure);

                        sessionInfo = new AdcpSessionInfo(yssDataSampler.DataSession);

                        var c4OnSampleHandlerHelper = new C4OnSampleHandlerHelper(yssDataSampler, newSamples =>
                        {
                            lock (syncRoot)
                            {
                                foreach (var sample in newSamples)
                                {
                                    samples.Add(sampleParser.ParseSample(sample));
                                }
                            }
                        });

                        // Sample for maximum 15 seconds, trying to get 10 samples
                        for (int i = 0; i < 15; ++i)
                        {
                            Thread.Sleep(1000);

                            if (IsFinished())
                            {
                                return;
                            }

                            int sampleCount;

                            lock (syncRoot)
                            {
                                sampleCount = samples.Count;
                            }

                            // Progress follows whichever is further along, samples toward 10 or
                            // seconds toward 15. After the fifth sleep (i = 4) with 3 samples, it
                            // shows max(0.3, 0.267) = 30 percent.
                            double percentDone = 100 * System.Math.Max(sampleCount / 10.0, i / 15.0);

                            PlatformUtilities.DispatcherInvoke(() =>
                            {
                                BusyStatus.ProgressPercent = percentDone;
                            });

                            // Ten samples end the wait early; otherwise the loop stops after 15
                            // one-second sleeps.
                            if (sampleCount >= 10)
                            {
                                break;
                            }
                        }

                        c4OnSampleHandlerHelper.Dispose();
                    }
                    finally
                    {
                        // Runs on an early return from the loop as well, so the sampler is stopped
                        // when cancellation or disposal cuts sampling short.
                        if (yssDataSampler.IsRunning)
                        {
                            yssDataSampler.Stop(null);
                        }
                    }

                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        BusyStatus.ProgressPercent = -1;
                    });

                    List<AdpSample> samplesCopy;

                    lock (syncRoot)
                    {
                        // Copied under the lock because the list is shared with the sampler
                        // callback.
                        samplesCopy = new List<AdpSample>(samples);
                    }

                    SystemTest result = null;
                    string error = null;
                    string resultText = null;

                    // Fewer than ten samples produce only an error text and no SystemTest result.
                    if (samplesCopy.Count < 10)
                    {
                        error = Lang.Common_OperationFailed;
                    }
                    else
                    {
                        // Battery passes only if every sample is a number above 3.4 V; one NaN or
                        // low reading fails it. The lowest voltage is kept for the report.
                        bool allBatteryVoltagesGood = samples.All(s => !double.IsNaN(s.sensors.battery_V) && s.sensors.battery_V > 3.4);
                        float minBatteryVoltage = samples.Min(s => s.sensors.battery_V);

                        // Temperature passes only if every reading is a number above -50 °C.
                        bool allTemperatureSensorValuesGood = samples.All(s => !double.IsNaN(s.sensors.temperature_C) && s.sensors.temperature_C > -50);

                        SystemTestItemResult compassTestResult = SystemTestItemResult.NotPerformed;

                        // Without a compass, the compass item stays NotPerformed and does not
                        // fail.
                        if (sessionInfo.RiverSystem.HasCompass)
                        {
                            bool allHeadingPitchRollValuesGood = samples.All(s =>
                                !double.IsNaN(s.compass.heading_deg)
                                    && !double.IsNaN(s.compass.pitch_deg)
                                    && !double.IsNaN(s.compass.roll_deg));

                            compassTestResult = allHeadingPitchRollValuesGood ? SystemTestItemResult.Passed : SystemTestItemResult.Failed;
                        }

                        // The arguments are, in order: the timestamp, the serial number from the
                        // session, the battery, temperature and compass outcomes, one item always
                        // NotPerformed, and the minimum battery voltage.
                        result = new SystemTest(DateTime.UtcNow,
                            sessionInfo.SystemInfo.SerialNumber,
                            allBatteryVoltagesGood ? SystemTestItemResult.Passed : SystemTestItemResult.Failed,
                            allTemperatureSensorValuesGood ? SystemTestItemResult.Passed : SystemTestItemResult.Failed,
                            compassTestResult,
                            SystemTestItemResult.NotPerformed,
                            minBatteryVoltage);

                        // If only the temperature check fails, the text is the system-test label,
                        // the failed label and a colon, then a new line with " - ", the
                        // temperature-sensor label and the failed label. Passing items add
                        // nothing.
                        resultText = Lang.Common_SystemTest + " "
                            + (result.AllPerformedChecksPassed
                                ? Lang.Common_Passed
                                : (Lang.Common_Failed + ":"))
                            + (result.Battery != SystemTestItemResult.Failed ? "" :
                                ("\r\n - " + Lang.Common_SystemTest_Battery
                                    + " " + Lang.Common_Failed
                                    + $" ({Measurements.Voltage.ConvertToDisplayUnitAndFormatWithUnitName(result.BatteryVoltage)})"))
                            + (result.TemperatureSensor != SystemTestItemResult.Failed ? "" :
                                ("\r\n - " + Lang.Common_SystemTest_TemperatureSensor
                                    + " " + Lang.Common_Failed))
                            + (result.Compass != SystemTestItemResult.Failed ? "" :
                                ("\r\n - " + Lang.Common_SystemTest_Compass
                                    + " " + Lang.Common_Failed));
                    }

                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        Result = result;
                        Error = error;
                        ResultText = resultText;
                        // Blank is stored when no result was produced, so a run with too few
                        // samples replaces any earlier result in the shared context.
                        AppLogicContext.LastSystemTestPerformed = result ?? SystemTest.Blank;
                    });
                }
                catch (Exception e) when (C4Helper.IsCommonOrC4Exception(e))
                {
                    // Only common or C4 exceptions are turned into this message; Result and the
                    // shared last test stay unchanged.
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        Error = Lang.Common_CommunicationError;
                    });
                }
                finally
                {
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        BusyStatus.FinishUIBlockingOperation();
                    });
                }
            })
            { IsBackground = true }.Start();
        }

        public void RequestCancel()
        {
            // Only flags the request. The worker sees it at its next check, which can be up to
            // about a second later during sampling.
            _cancelRequested = true;
            BusyStatus.SetMessage(Lang.Common_Canceling);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // The callback runs on the dispatcher at most once, because the flag above stops
            // repeated calls.
            if (_finishedCallback != null)
            {
                PlatformUtilities.DispatcherInvoke(_finishedCallback);
            }
        }

        /// <summary>
        /// The worker checks this between its blocking steps; either flag makes it return without
        /// publishing a result.
        /// </summary>
        private bool IsFinished()
        {
            return _isDisposed || _cancelRequested;
        }
    }
}
