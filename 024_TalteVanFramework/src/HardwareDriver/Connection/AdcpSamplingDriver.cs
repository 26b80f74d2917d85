/*
 * Runs real-time ADCP sampling on a background worker thread while callers start, stop and drain
 * samples through the public methods. Callers set or clear SamplingConfiguration, and the worker
 * polls it once a second: it configures the instrument, runs a sampler, parses the raw samples
 * into SampleDetails and appends them to a shared pending list. It tears down each pass when the
 * configuration reference changes. Recording either starts with the session or later through a hot
 * swap of the sampler, and the worker publishes GlobalStopSamplingFunc so that StopSampling can
 * close the recording and get its paths. _syncLock guards the pending list, and a worker-local
 * lock guards the sampler handoff, the JSON writer and the raw samples that have not been parsed
 * yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Rs2;
using CALDAREX.Yss;
using CALDAREX.Peldetro;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    public class AdcpSamplingDriver : IDisposable
    {
        private readonly ConnectionDriver _connectionDriver;
        private readonly C4ConnectionHolder _c4ConnectionHolder;
        /// <summary>
        /// Shared by every instance: a new worker waits until the previous driver's worker clears
        /// this in its outer finally block before it claims the slot and talks to the instrument.
        /// </summary>
        private static AdcpSamplingDriver _activeWorker;
        protected ConnectionDriver GetConnectionDriver()
        {
            return _connectionDriver;
        }
        /// <summary>
        /// Published by the worker only while a recording exists; invoking it detaches the
        /// recording path from the sampler, closes the JSON log and returns the recorded paths, or
        /// null when nothing is recorded.
        /// </summary>
        protected Func<AdcpDataPaths> GlobalStopSamplingFunc { get; set; } //ydffDataPath, jsonLogDataPath

        /// <summary>
        /// While true and the sampler has no recording path, the worker drops parsed samples
        /// instead of publishing them, and it performs the hot swap to a recording sampler.
        /// </summary>
        protected bool EnableRecordingAfterSamplingInProgressRequested { get; set; }

        /// <summary>
        /// Parsed samples waiting for ReadSamples; every access holds _syncLock because the worker
        /// thread appends while callers read or clear.
        /// </summary>
        private readonly List<SampleDetails> _pendingSamples = new List<SampleDetails>();
        private readonly object _syncLock = new object();

        /// <summary>
        /// NaN and ProfileType.Invalid mean that no stationary depth lock was requested;
        /// StartSampling resets both for each session.
        /// </summary>
        private double _stationaryRecordingDepthLock = double.NaN;
        private ProfileType _stationaryRecordingProfileTypeLock = ProfileType.Invalid;

        /// <summary>
        /// The worker thread only starts when a connection holder is given; without one, nothing in
        /// this class fills the pending list.
        /// </summary>
        public AdcpSamplingDriver(ConnectionDriver connectionDriver, C4ConnectionHolder c4ConnectionHolder)
        {
            _connectionDriver = connectionDriver;
            _c4ConnectionHolder = c4ConnectionHolder;

            if (_c4ConnectionHolder != null)
            {
                var thread = new Thread(CommunicationWorker) {IsBackground = true};
                thread.Start();
            }
        }
        #region Public
        /// <summary>
        /// Sampling means only that a configuration is set; the worker and AppendPendingSamples
        /// compare that configuration by reference to tell sessions apart.
        /// </summary>
        public bool IsSampling => SamplingConfiguration != null;
        public AdcpSessionInfo AdcpSessionInfo => _connectionDriver.AdcpSessionInfo;
        protected AdcpSamplingConfiguration SamplingConfiguration { get; private set; }
        /// <summary>
        /// Any stop func left from an earlier recording is invoked first, and the paths it returns
        /// are not kept. The stored clone becomes the identity of this session for the worker's
        /// reference checks.
        /// </summary>
        public void StartSampling(AdcpSamplingConfiguration samplingConfiguration)
        {
            PlatformUtilities.DispatcherVerifyAccess();
            if(IsDisposed) {throw new InvalidOperationException("Driver disposed");}
            if(IsSampling) {throw new InvalidOperationException("Already sampling");}

            GlobalStopSamplingFunc?.Invoke();

            EnableRecordingAfterSamplingInProgressRequested = false;
            _stationaryRecordingDepthLock = double.NaN;
            _stationaryRecordingProfileTypeLock = ProfileType.Invalid;

            SamplingConfiguration = samplingConfiguration.Clone();
        }
        /// <summary>
        /// Returns the recorded paths, or null when nothing was recorded or discardRecordedData
        /// deleted the files.
        /// </summary>
        public virtual AdcpDataPaths StopSampling(bool discardRecordedData)
        {
            PlatformUtilities.DispatcherVerifyAccess();
            if(IsDisposed) { throw new InvalidOperationException("Driver disposed"); }
            if(!IsSampling){ throw new InvalidOperationException("Not sampling"); }

            // The func is read before the configuration is cleared, because the worker's finally
            // block nulls the property once it notices the session ended.
            var stopSamplingFunc = GlobalStopSamplingFunc;
            // Clearing the configuration is the stop signal that the worker's inner loop checks on
            // every pass.
            SamplingConfiguration = null;
            var recordedPaths = stopSamplingFunc?.Invoke();
            if (discardRecordedData && recordedPaths != null)
            {
                recordedPaths.DiscardFiles();
                recordedPaths = null;
            }

            // Samples parsed for this session that arrive later are rejected by
            // AppendPendingSamples, because the session's configuration reference no longer
            // matches.
            lock (_syncLock)
            {
                _pendingSamples.Clear();
            }
            return recordedPaths;
        }

        /// <summary>
        /// Asks the running worker to start recording mid-session. With a positive depth, the
        /// worker first sets that reference depth on the instrument and waits until samples report
        /// it. Samples collected before the swap are cleared and not published.
        /// </summary>
        public void StartRecordingAfterNoRecordingSamplingStarted(double stationaryRecordingDepthLock = double.NaN, ProfileType stationaryRecordingProfileLock = ProfileType.Invalid)
        {
            PlatformUtilities.DispatcherVerifyAccess();
            // Zero or a negative depth means no lock: for example, 0 or -1 becomes NaN, and the
            // worker skips the reference-depth wait and swaps at once.
            if (stationaryRecordingDepthLock <= 0)
            {
                stationaryRecordingDepthLock = double.NaN;
            }

            if (IsDisposed) {throw new InvalidOperationException("Driver disposed"); }
            if (!IsSampling) { throw new InvalidOperationException("Not sampling"); }

            lock (_syncLock)
            {
                _pendingSamples.Clear();
                _stationaryRecordingDepthLock = stationaryRecordingDepthLock;
                _stationaryRecordingProfileTypeLock = stationaryRecordingProfileLock;
                EnableRecordingAfterSamplingInProgressRequested = true;
            }
        }

        protected void ClearPendingSamples()
        {
            lock (_syncLock)
            {
                _pendingSamples.Clear();
            }
        }

        /// <summary>
        /// The batch is turned into a list once so that the lock holds only for AddRange. A batch
        /// whose configuration is not the current one by reference, such as one from a stopped or
        /// restarted session, is silently dropped.
        /// </summary>
        protected void AppendPendingSamples(AdcpSamplingConfiguration configuration, IEnumerable<SampleDetails> samples)
        {
            var list = samples as IList<SampleDetails> ?? samples.ToList();
            if (!list.Any()) { return;}

            lock (_syncLock)
            {
                if (IsSampling && ReferenceEquals(configuration, SamplingConfiguration))
                {
                    _pendingSamples.AddRange(list);
                }
            }
        }

        public bool CheckHasPendingSamples()
        {
            lock (_syncLock)
            {
                return _pendingSamples.Any();
            }
        }

        /// <summary>
        /// Copy and clear happen under one lock, so each sample that is appended concurrently lands
        /// either in this result or in the next one. When nothing is pending, the result is an
        /// empty array.
        /// </summary>
        public SampleDetails[] ReadSamples()
        {
            if(IsDisposed) { throw new InvalidOperationException("Driver disposed"); }
            if(!IsSampling) { throw new InvalidOperationException("Not sampling"); }

            lock (_syncLock)
            {
                var ret = _pendingSamples.ToArray();
                _pendingSamples.Clear();
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// The outer loop makes one attempt per pass. It stops the instrument, configures it for
        /// the current session, and runs the sampler until the session changes or an error occurs.
        /// Instrument errors are logged and the pass is retried after a second.
        /// </summary>
        private void CommunicationWorker()
        {
            try
            {
                // Counts 100 ms waits, so the waiting message is logged every 50 waits, about
                // every 5 seconds.
                int limiter = 0;
                while (_activeWorker != null)
                {
                    Thread.Sleep(100);
                    limiter++;
                    if (limiter%50 == 0)
                    {
                        GlobalEventLogger.AddLog("REAL-TIME SAMPLING DRIVER - Waiting for previous worker to finish");
                    }
                }
                _activeWorker = this;
                // Shared by this loop, NewSamplesHandler and the stop funcs. It guards
                // pendingSamplerSamples, the sampler variable and jsonLogWriter.
                var communicationWorkerSyncLock = new object();
                // Holds the configuration for which at least one raw sample has arrived. The
                // sampler restarts that reset it to null allow the same session to be restarted on
                // a later pass.
                AdcpSamplingConfiguration lastSampleSamplingConfiguration = null;
                while (!IsDisposed)
                {
                    try
                    {
                        Thread.Sleep(1000);
                        var ycpMaster = new YssMaster(_c4ConnectionHolder.C4Connection.Ycp);
                        // The instrument is stopped at the start of every pass, because
                        // configuring it fails while it is still sampling.
                        ycpMaster.StopSampling(null);
                        if (IsDisposed) {continue;}
                        var currentSamplingConfiguration = SamplingConfiguration;
                        // Example: session A receives samples, then a connection error reaches the
                        // outer catch. The next pass sees the same A reference and waits, until
                        // StartSampling installs a new configuration.
                        if(lastSampleSamplingConfiguration != null && 
                           ReferenceEquals(currentSamplingConfiguration, lastSampleSamplingConfiguration))
                        {
                            currentSamplingConfiguration = null; //restart impossible as we already collected some samples
                        }
                        // Also reached while idle with no configuration, so the pass repeats every
                        // 1.5 s (the 1 s sleep plus 0.5 s) and writes the same log line.
                        if(currentSamplingConfiguration == null)
                        {
                            GlobalEventLogger.AddLog("Cannot restart sampling as some samples already collected for this transect...");
                            Thread.Sleep(500);
                            continue;
                        }
                        try
                        {
                            ConfigureInstrument(_c4ConnectionHolder.C4Connection.Ycp, ycpMaster, currentSamplingConfiguration);
                            _connectionDriver.UpdateAdcpSessionInfo(_c4ConnectionHolder);
                            // NaN clears any reference depth left from an earlier session before
                            // sampling starts.
                            ConfigureStationaryDepthLock(ycpMaster, double.NaN);
                        }
                        catch (CALDAREX.C4Exception ce) when(ce.Message?.Contains("while sampling") == true)
                        {
                            ycpMaster.StopSampling(null);
                            continue;
                        }
                        catch (InvalidOperationException) //sampling stopped
                        {
                            ycpMaster.StopSampling(null);
                            continue;
                        }


                        var adcpSessionInfo = _connectionDriver.AdcpSessionInfo;
                        // Raw AdpSample records go from the handler to this loop, guarded by
                        // communicationWorkerSyncLock.
                        var pendingSamplerSamples = new List<CALDAREX.Ydf.YdfSample>();
                        var sampler = new YssDataSampler(ycpMaster);

                        // Both helpers use this same local function, so samples from the
                        // hot-swapped sampler fill the same buffer. Each arrival marks the session
                        // as having samples, which blocks a restart of the same configuration.
                        void NewSamplesHandler(IList<CALDAREX.Ydf.YdfSample> newSamples)
                        {
                            lock (communicationWorkerSyncLock)
                            {
                                lastSampleSamplingConfiguration = currentSamplingConfiguration;
                                pendingSamplerSamples.AddRange(newSamples);
                            }
                        }

                        // The helper forwards only AdpSample records and tracks the last sample
                        // number and smart-pulse depth that the depth-lock wait reads.
                        var sampleNumberAndDepthHelper = new C4OnSampleHandlerHelper(sampler, NewSamplesHandler);
                        
                        sampler.TrackMissingSamples = true;
                        sampler.Start();
                        
                        try
                        {
                            // Built from the first table structure of the initial sampler and
                            // reused after a hot swap.
                            var rs2SampleParser = new CALDAREX.Systems.Rs2.AdpSampleParser(sampler.DataSession.Tables[0].Structure);
                            var adcpSampleParser = new Framework.Calculations.AdpSampleParser(adcpSessionInfo);
                            // Stays Invalid unless a stationary depth lock sets it; every parsed
                            // sample receives it.
                            var profileType = ProfileType.Invalid;
                            // Each sample is processed with the one parsed before it, across
                            // batches and across the hot swap.
                            RiverSample previousSample = null;

                            AdcpJsonLogDataWriter jsonLogWriter = null;
                            if (currentSamplingConfiguration.EnableRecording)
                            {
                                var recordingPaths = AdcpDataPaths.CreateInTemporaryStorage();
                                sampler.RecordingPath = recordingPaths.YdffDataPath;
                                jsonLogWriter = new AdcpJsonLogDataWriter(recordingPaths.JsonLogDataPath);
                                // The lambda captures the variables, not their values, so it sees
                                // the sampler and writer current at the time it is called. It
                                // returns the same paths object on each call.
                                GlobalStopSamplingFunc = new Func<AdcpDataPaths>(() =>
                                {
                                    lock (communicationWorkerSyncLock)
                                    {
                                        if (currentSamplingConfiguration == null || !currentSamplingConfiguration.EnableRecording)
                                        {
                                            return null;
                                        }

                                        sampler.RecordingPath = null;
                                        jsonLogWriter?.Dispose();
                                        jsonLogWriter = null;
                                        return recordingPaths;
                                    }
                                });
                            }

                            // Runs until disposal or until SamplingConfiguration no longer
                            // references this pass's configuration, which happens on stop or on a
                            // new start. Exceptions leave through the finally block to the outer
                            // catch.
                            while (true)
                            {
                                if (IsDisposed) {break;}
                                if(!ReferenceEquals(currentSamplingConfiguration, SamplingConfiguration)){break;}

                                //send rtcm corrections, if any, to adcp
                                var pendingRtcmCorrectionBytes = _connectionDriver.NetworkRtkGetPendingCorrections();
                                // Failures from the instrument library while sending corrections
                                // are ignored, so a lost correction does not end the session; the
                                // send waits up to 4000 ms for a byte result.
                                if (pendingRtcmCorrectionBytes.Any())
                                {
                                    try
                                    {
                                        _c4ConnectionHolder.C4Connection.Ycp.SendCommand("RTK_RtcmStream", pendingRtcmCorrectionBytes);
                                        _c4ConnectionHolder.C4Connection.Ycp.WaitForResultPacket(CALDAREX.Peldetro.PeldetroDataType.Byte, 4000);
                                    }
                                    catch (Exception e) when(C4Helper.IsC4Exception(e))
                                    {                                       
                                    }
                                }

                                //handle missing frames, if any, in this sampling. 
                                sampler.HandleMissingFrames();

                                // Only fires while the sampler is not recording, so a session that
                                // began with recording never hot-swaps, and its samples pass the
                                // filter below.
                                if (EnableRecordingAfterSamplingInProgressRequested && 
                                    string.IsNullOrEmpty(sampler.RecordingPath))
                                {
                                    var stationaryRecordingDepthLock = _stationaryRecordingDepthLock;
                                    //need to start recording now...
                                    if (!double.IsNaN(stationaryRecordingDepthLock))
                                    {
                                        // Sets the requested reference depth; the sampler is then
                                        // restarted so that new samples report the change.
                                        ConfigureStationaryDepthLock(ycpMaster, stationaryRecordingDepthLock);

                                        //restart sampler to force adcp so we get feedback on stationary recording depth change
                                        //these sample may be skipped (that is ok)
                                        try
                                        {
                                            // The body runs at most once; the loop only lets
                                            // disposal skip the restart.
                                            while (true)
                                            {
                                                if (IsDisposed) {break;}
                                                sampler.Stop(null);
                                                sampler.Start();
                                                break;
                                            }
                                        }
                                        catch (CALDAREX.C4Exception)
                                        {
                                            // Resetting this lets the next outer pass restart the
                                            // same session after the rethrow.
                                            lastSampleSamplingConfiguration = null;
                                            throw;
                                        }

                                        profileType = _stationaryRecordingProfileTypeLock;
                                        int lastSampleNumber = sampleNumberAndDepthHelper.LastSampleNumber;
                                        var lastSampleNumberChangeTime = DateTime.UtcNow;

                                        // Polls every 100 ms until a new sample reports the
                                        // requested depth. Example: with a lock of 3.0, a sample
                                        // reporting 2.9995 differs by 0.0005, which is under
                                        // 0.001, so recording starts. Disposal or a changed
                                        // configuration also leaves the loop and falls through to
                                        // the swap below.
                                        while (true)
                                        {                                   
                                            if (IsDisposed) {break;}
                                            if (!ReferenceEquals(currentSamplingConfiguration, SamplingConfiguration)) { break; }
                                            Thread.Sleep(100);

                                            var currentSampleNumber = sampleNumberAndDepthHelper.LastSampleNumber;
                                            var currentDepth = sampleNumberAndDepthHelper.LastSampleSmartPulseDepth;

                                            if (lastSampleNumber == currentSampleNumber)
                                            {
                                                // A sample number unchanged for more than 6 s counts
                                                // as a stall. The sampler is stopped, then after a 3
                                                // s wait that disposal can cut short it is started
                                                // again, and the timer restarts.
                                                if (lastSampleNumberChangeTime.AddSeconds(6) < DateTime.UtcNow)
                                                {
                                                    //not changing...
                                                    try
                                                    {
                                                        while (!IsDisposed)
                                                        {
                                                            if (IsDisposed == false)
                                                            {
                                                                sampler.Stop(null);
                                                            }
                                                            GlobalUtilities.SleepWithCancel(3000, () => IsDisposed == true);
                                                            if (IsDisposed == false)
                                                            {
                                                                sampler.Start();
                                                            }
                                                            lastSampleNumberChangeTime = DateTime.UtcNow;
                                                            break;
                                                        }
                                                    }
                                                    catch (CALDAREX.C4Exception)
                                                    {
                                                        lastSampleSamplingConfiguration = null;
                                                        throw;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lastSampleNumber = currentSampleNumber;
                                                lastSampleNumberChangeTime = DateTime.UtcNow;

                                                //if depth is expected depth we are good to start recording...
                                                if (!double.IsNaN(currentDepth) && Math.Abs(currentDepth - stationaryRecordingDepthLock) < 0.001)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }



                                    //perform "hot swap" of sampler to start recording and flush current pending samples...   
                                    var recordingPaths = AdcpDataPaths.CreateInTemporaryStorage();
                                    sampler.Detach();
                                    sampleNumberAndDepthHelper.Dispose();

                                    var newSampler = new YssDataSampler(ycpMaster);
                                    newSampler.RecordingPath = recordingPaths.YdffDataPath;
                                    newSampler.TrackMissingSamples = true;
                                    sampleNumberAndDepthHelper = new C4OnSampleHandlerHelper(newSampler, NewSamplesHandler);
                                    var oldSampler = sampler;

                                    // Under the worker lock, the new sampler, the JSON writer and
                                    // the stop func replace the old ones together. Raw samples
                                    // from before recording that were not parsed yet are dropped.
                                    lock (communicationWorkerSyncLock)
                                    {
                                        sampler = newSampler;
                                        jsonLogWriter = new AdcpJsonLogDataWriter(recordingPaths.JsonLogDataPath);
                                        pendingSamplerSamples.Clear();
                                        // Unlike the first stop func, this one does not check
                                        // EnableRecording, because recording was explicitly
                                        // requested.
                                        GlobalStopSamplingFunc = new Func<AdcpDataPaths>(() =>
                                        {
                                            lock (communicationWorkerSyncLock)
                                            {
                                                if (currentSamplingConfiguration == null)
                                                {
                                                    return null;
                                                }

                                                sampler.RecordingPath = null;
                                                jsonLogWriter?.Dispose();
                                                jsonLogWriter = null;
                                                return recordingPaths;
                                            }
                                        });
                                    }
                                    // The new sampler takes over the old sampler's sensor info and
                                    // sample tables. Parsed samples from before the swap are then
                                    // removed from the shared list.
                                    newSampler.Attach(oldSampler.SensorInfo, oldSampler.SensorInfo.SampleTables);
                                    lock (_syncLock)
                                    {
                                        _pendingSamples.Clear();
                                    }
                                }

                                //check if we got any new samples
                                SampleDetails[] newSamples;
                                // Parsing holds the worker lock, so the handler cannot add samples
                                // during the loop, and clearing the buffer afterwards loses none.
                                lock (communicationWorkerSyncLock)
                                {
                                    //parse sample data
                                    newSamples = new SampleDetails[pendingSamplerSamples.Count];
                                    for (int newSampleIndex = 0; newSampleIndex < newSamples.Length; newSampleIndex++)
                                    {
                                        var riverSample = adcpSampleParser.ProcessAdpSample(rs2SampleParser.ParseSample(pendingSamplerSamples[newSampleIndex]), previousSample, profileType);
                                        previousSample = riverSample;
                                        newSamples[newSampleIndex] = new SampleDetails(adcpSessionInfo, riverSample);
                                    }
                                    pendingSamplerSamples.Clear();
                                }

                                // With nothing new, the loop sleeps 100 ms and polls again.
                                if(newSamples.Length == 0) { Thread.Sleep(100); continue;}
                                var filteredNewSamples = new List<SampleDetails>();
                                foreach (var sample in newSamples)
                                {
                                    // Takes the last $GPGGA sentence of the sample, matched
                                    // without regard to case. The last GPS location is updated
                                    // even for samples that the filter below drops, but only when
                                    // both end coordinates are valid and such a sentence exists.
                                    var ggaString = sample.RiverSample.RawGpsData?.LastOrDefault(d => d.StartsWith("$GPGGA,", StringComparison.OrdinalIgnoreCase));
                                    if (!double.IsNaN(sample.RiverSample.Gps.EndLatitude) && !double.IsNaN(sample.RiverSample.Gps.EndLongitude) && ggaString != null)
                                    {
                                        _connectionDriver.SetLastGpsLocationAndGgaString(sample.RiverSample.Gps.EndLatitude, sample.RiverSample.Gps.EndLongitude, ggaString);
                                    }

                                    if (IsSampling)
                                    {
                                        // Drops samples while a recording request is pending and
                                        // the sampler is not recording yet, so that published
                                        // samples start with the recording.
                                        if (!EnableRecordingAfterSamplingInProgressRequested || !string.IsNullOrEmpty(sampler.RecordingPath))
                                        {
                                            filteredNewSamples.Add(sample);
                                        }
                                    }
                                }

                                if (filteredNewSamples.Any())
                                {
                                    AppendPendingSamples(currentSamplingConfiguration, filteredNewSamples);

                                    if (jsonLogWriter != null)
                                    {
                                        // The stop func may dispose and null the writer on the
                                        // caller's thread, so the write repeats the null check
                                        // inside the lock.
                                        lock (communicationWorkerSyncLock)
                                        {
                                            jsonLogWriter?.WriteSamples(filteredNewSamples);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The property is cleared before the call so that neither
                            // StartSampling nor StopSampling calls this func later; the paths it
                            // returns are not used here.
                            if (GlobalStopSamplingFunc != null)
                            {
                                var globalStopSamplingFunc = GlobalStopSamplingFunc;
                                GlobalStopSamplingFunc = null;
                                globalStopSamplingFunc?.Invoke();
                            }

                            if (sampler.IsRunning)
                            {
                                sampler.Stop(null);
                            }
                            // Detaches the current helper from the sampler that was active when
                            // the pass ended.
                            sampleNumberAndDepthHelper.Dispose();
                        }
                    }
                    catch (Exception e) when (HardwareDriver.C4Lib.C4Helper.IsCommonOrC4Exception(e))
                    {
                        GlobalEventLogger.AddLog(e);
                        Thread.Sleep(1000);
                    }
                    catch (Exception) when (IsDisposed) { }
                }
            }
            finally
            {
                // Releasing the slot lets the next driver's worker stop waiting.
                _activeWorker = null;
            }
        }

        /// <summary>
        /// Writes the session settings into the instrument's Setup, then its smart-pulse settings
        /// into RiverSetup. With no temperature override, measured temperature is used; with no
        /// sound-speed override, 0 is written. Override values are converted from base units to °C
        /// and m/s. In manual mode, PC maps to 1 and BB to 2; any other type leaves the method,
        /// cell size and cell count at -1. Example: manual BB with cell size 0.25 and cell count 0
        /// gives method 2, size 0.25 m and count -1.
        /// </summary>
        private void ConfigureInstrument(CALDAREX.Ycp.YcpMaster ycpMaster, YssMaster yssMaster, AdcpSamplingConfiguration samplingConfiguration)
        {
            var value = ycpMaster.GetVarValue("Setup");
            ycpMaster.SetVarValue("Time", DateTime.UtcNow);

            value["DaqSetup.AppName"].Set("RS2");
            value["UserSetup.UseMeasuredSalinity"].Set(0);
            value["UserSetup.UserSalinity"].Set("ppt", samplingConfiguration.Salinity);
            value["UserSetup.UseMeasuredTemperature"].Set(double.IsNaN(samplingConfiguration.TemperatureOverride) ? 1 : 0);
            if (!double.IsNaN(samplingConfiguration.TemperatureOverride))
            {
                value["UserSetup.UserTemperature"].Set("C", TemperatureMeasurementType.CelsiusUnit.ConvertFromBaseUnit(samplingConfiguration.TemperatureOverride));
            }
            value["UserSetup.FixedSoundSpeed"].Set("m/s", double.IsNaN(samplingConfiguration.SoundSpeedOverride) ? 0 : SpeedMeasurementType.MetersPerSecondUnit.ConvertFromBaseUnit(samplingConfiguration.SoundSpeedOverride));

            var advancedDataCollectionSettings = samplingConfiguration.AdvancedDataCollectionSettings;
            value["DebugSetup.RawModeBt"].Set(advancedDataCollectionSettings.BottomTrackRawMode);
            ycpMaster.SetVarValue("Setup", value);

            int smartPulseBeamSetId = -1; // -1: Use Current, 1: Beam1Set, 2: Beam2Set, 
            int smartPulseProfileMethod = -1; // 0: CS, 1: PC, 2: BB
            double smartPulseCellSize = -1;
            int smartPulseCellCount = -1;

            if(advancedDataCollectionSettings.ManualModeEnabled) 
            {
                if (advancedDataCollectionSettings.ManualModeProfileMethod == ProfileType.PC)
                {
                    smartPulseProfileMethod = 1;
                }
                else if (advancedDataCollectionSettings.ManualModeProfileMethod == ProfileType.BB)
                {
                    smartPulseProfileMethod = 2;
                }

                if (smartPulseProfileMethod != -1 && !double.IsNaN(advancedDataCollectionSettings.ManualModeCellSize))
                {
                    smartPulseCellSize = advancedDataCollectionSettings.ManualModeCellSize;
                    if (advancedDataCollectionSettings.ManualModeCellCount > 0)
                    {
                        smartPulseCellCount = advancedDataCollectionSettings.ManualModeCellCount;
                    }
                }
            }

            PeldetroValue riverSetup = null;
            Exception ex = null;
            // The read runs on each of the three passes unless a failure happens after disposal.
            // riverSetup keeps the last value that was read and ex keeps the last failure; the
            // exception is thrown only when no pass produced a value.
            for (int attempt = 0; attempt <= 2; attempt++) //attempt 3 times
            {
                try
                {
                    riverSetup = yssMaster.Ycp.GetVarValue("RiverSetup");
                }
                catch (Exception e) when(HardwareDriver.C4Lib.C4Helper.IsCommonOrC4Exception(e))
                {
                    ex = e;
                    if (IsDisposed)
                    {
                        break;
                    }
                }
            }
            if (riverSetup == null) { throw ex ?? new IOException("Error getting RiverSetup"); }
            riverSetup["smartPulse.profilerBeamSetId"].Set(smartPulseBeamSetId);
            riverSetup["smartPulse.profileMethod"].Set(smartPulseProfileMethod);
            riverSetup["smartPulse.cellSize"].Set("m", smartPulseCellSize);
            riverSetup["smartPulse.cellCount"].Set(smartPulseCellCount);
            yssMaster.Ycp.SetVarValue("riverSetup", riverSetup);
        }

        /// <summary>
        /// NaN writes -1, which the worker uses after each configuration to clear any lock. Any
        /// other depth is written in metres as a float; for example, 2.5 becomes 2.5f.
        /// </summary>
        private void ConfigureStationaryDepthLock(YssMaster yssMaster, double depthLock)
        {
            PeldetroValue riverSetup = null;
            Exception ex = null;
            // Same retry rule as in ConfigureInstrument: the read runs on all three passes unless
            // a failure happens after disposal.
            for (int attempt = 0; attempt <= 2; attempt++) //attempt 3 times
            {
                try
                {
                    riverSetup = yssMaster.Ycp.GetVarValue("RiverSetup");
                }
                catch (Exception e) when (HardwareDriver.C4Lib.C4Helper.IsCommonOrC4Exception(e))
                {
                    ex = e;
                    if (IsDisposed)
                    {
                        break;
                    }
                }
            }

            if (riverSetup == null) { throw ex ?? new IOException("Error getting RiverSetup"); }
            riverSetup["smartPulse.referenceDepth"].Set("m", double.IsNaN(depthLock) ? -1 : (float)depthLock);
            yssMaster.Ycp.SetVarValue("riverSetup", riverSetup);
        }

        #region IDisposable

        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Sampling is stopped, with its recording discarded, before IsDisposed is set, because
        /// StopSampling refuses a disposed driver. Setting the flag then makes the worker loops
        /// exit at their next check. Repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if(IsDisposed){ return; }

            if(IsSampling) { StopSampling(true); }
            IsDisposed = true;
            if(_c4ConnectionHolder != null) {_connectionDriver.ReleaseC4ConnectionHolder(_c4ConnectionHolder);}
            _connectionDriver.ReleaseSamplingDriver(this);
        }

        #endregion
    }
}
