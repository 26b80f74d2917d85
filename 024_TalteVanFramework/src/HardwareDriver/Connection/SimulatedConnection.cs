/*
 * Replays a recorded session as if an instrument were connected. The constructor loads the
 * recorded samples and session information up front and reports Connected only when at least one
 * sample was read; otherwise it logs a readable message and stays Disconnected.
 * CreateSamplingDriver hands out one SimulatedSamplingDriver at a time. Its background thread
 * loops over the loaded samples, pushes each to the pending samples, updates the connection's last
 * GPS position and, once recording starts, writes each sample to a .jsonlog in temporary storage.
 * The C4 utility calls throw, since there is no instrument link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    /// <summary>
    /// A connection without an instrument: it replays the samples of a recorded .jsonlog file
    /// (session configuration followed by river samples) at the pace they were recorded, over and
    /// over. Sampling and recording work as with a real instrument; utilities do not.
    /// </summary>
    public class SimulatedConnection : ConnectionDriver
    {
        /// <summary>
        /// Guards _samplingDriver only. It is separate from the base class's lock.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly IReadOnlyList<RiverSample> _samples;
        private SimulatedSamplingDriver _samplingDriver;

        /// <param name="openJsonLogStream">Opens the recorded .jsonlog data to replay.</param>
        public SimulatedConnection(Func<Stream> openJsonLogStream)
            : base(false, false)
        {
            // Stays the device name if loading fails. On success it is replaced by the recorded
            // serial number.
            DeviceName = "Simulated";
            AddConnectionMessage(Lang.Enum_ConnectionStatus_AttemptingToEstablishConnection);
            try
            {
                AdcpData data;
                using (var stream = openJsonLogStream())
                {
                    data = AdcpDataReader.LoadFromJsonLog(stream, true);
                }
                // An empty recording is turned into a load failure, so a Connected simulation
                // always has a sample at index 0 to replay.
                if (data.Samples.Count == 0)
                    throw new IOException("No samples to simulate.");

                _samples = data.Samples;
                AdcpSessionInfo = data.AdcpSessionInfo;
                DeviceName = AdcpSessionInfo.SystemInfo.SerialNumber;
                AddConnectionMessage(Lang.Enum_ConnectionStatus_Connected);
                Status = new ConnectionStatus(ConnectionState.Connected);
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
                // Status is left at the base class's initial Disconnected, and _samples stays
                // null.
                AddConnectionMessage(FrameworkUtilities.GetUserFriendlyMessage(ex));
            }
        }

        public override bool IsC4ConnectionBased => false;

        public override bool IsSamplingOrUtilitiesOperationInProgress
        {
            get
            {
                lock (_syncRoot)
                {
                    // Counts as busy as soon as a sampling driver is handed out, whether or not
                    // sampling has started.
                    return _samplingDriver != null;
                }
            }
        }

        public override C4ConnectionHolder AcquireC4ConnectionHolder()
        {
            throw new IOException(Lang.Common_SimulatedConnectionDoesNotSupportUtilities);
        }

        public override void ReleaseC4ConnectionHolder(C4ConnectionHolder holder)
        {
            throw new InvalidOperationException();
        }

        public override void UpdateAdcpSessionInfo(C4ConnectionHolder c4ConnectionHolder)
        {
            throw new InvalidOperationException();
        }

        public override AdcpSamplingDriver CreateSamplingDriver()
        {
            lock (_syncRoot)
            {
                // Only one sampling driver may exist at a time. The caller must release it before
                // asking for another.
                if (_samplingDriver != null)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                _samplingDriver = new SimulatedSamplingDriver(this, _samples);
                return _samplingDriver;
            }
        }

        public override void ReleaseSamplingDriver(AdcpSamplingDriver samplingDriver)
        {
            lock (_syncRoot)
            {
                // Only the driver handed out can release it. A stale or foreign driver throws, and
                // the current one stays registered.
                if (samplingDriver != _samplingDriver)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                _samplingDriver = null;
            }
        }

        /// <summary>
        /// Feeds the recorded samples to the caller while sampling, waiting between two samples
        /// as long as the recording did (at most 5 s), and records them when asked to.
        /// </summary>
        private class SimulatedSamplingDriver : AdcpSamplingDriver
        {
            private readonly IReadOnlyList<RiverSample> _samples;
            private readonly object _recordingSyncRoot = new object();

            public SimulatedSamplingDriver(ConnectionDriver connectionDriver, IReadOnlyList<RiverSample> samples)
                : base(connectionDriver, null)
            {
                _samples = samples;
                new Thread(ReplayWorker) { IsBackground = true }.Start();
            }

            private void ReplayWorker()
            {
                // Read once per driver, so every replayed sample carries the same session
                // information.
                var sessionInfo = GetConnectionDriver().AdcpSessionInfo;
                AdcpSamplingConfiguration lastConfiguration = null;
                AdcpJsonLogDataWriter writer = null;
                var index = 0;
                while (!IsDisposed)
                {
                    var configuration = SamplingConfiguration;
                    if (configuration == null)
                    {
                        // Polls every 100 ms until a sampling configuration is set.
                        Thread.Sleep(100);
                        continue;
                    }

                    // Compared by reference, so each new configuration object starts a new session
                    // even if its values are unchanged.
                    if (!ReferenceEquals(configuration, lastConfiguration))
                    {
                        // A new sampling session starts from the first recorded sample.
                        lastConfiguration = configuration;
                        index = 0;
                        if (configuration.EnableRecording)
                            writer = StartRecording();
                    }
                    else if (writer == null && EnableRecordingAfterSamplingInProgressRequested)
                    {
                        writer = StartRecording();
                    }

                    // index wraps with the modulo below and _samples is never empty, so this
                    // access stays in range.
                    var recordedSample = _samples[index];
                    var sample = new SampleDetails(sessionInfo, recordedSample);
                    var ggaString = recordedSample.RawGpsData?.LastOrDefault(d => d.StartsWith("$GPGGA,", StringComparison.OrdinalIgnoreCase));
                    if (!double.IsNaN(recordedSample.Gps.EndLatitude) && !double.IsNaN(recordedSample.Gps.EndLongitude) && ggaString != null)
                    {
                        // Updated only when the sample has both end coordinates and a GGA
                        // sentence, so a sample without a fix keeps the previous position.
                        GetConnectionDriver().SetLastGpsLocationAndGgaString(recordedSample.Gps.EndLatitude, recordedSample.Gps.EndLongitude, ggaString);
                    }

                    // As with an instrument, samples taken after recording was requested but
                    // before it started are not handed on.
                    if (!EnableRecordingAfterSamplingInProgressRequested || writer != null)
                    {
                        AppendPendingSamples(configuration, new[] { sample });
                        lock (_recordingSyncRoot)
                        {
                            // Takes the same lock the stop function uses to dispose the writer. A
                            // sample is written only while the configuration it was replayed under
                            // is still the current one.
                            if (ReferenceEquals(SamplingConfiguration, configuration))
                                writer?.WriteSample(sample);
                        }
                    }

                    index = (index + 1) % _samples.Count;
                    // Example: samples stamped 10:00:00 and 10:00:02 give a 2 s wait. Wrapping
                    // back to the first sample waits 1 s. A negative gap, or one over 5 s, also
                    // falls back to 1 s.
                    var wait = index == 0 ? TimeSpan.FromSeconds(1) : _samples[index].SampleTime - recordedSample.SampleTime;
                    if (wait < TimeSpan.Zero || wait > TimeSpan.FromSeconds(5))
                        wait = TimeSpan.FromSeconds(1);
                    Thread.Sleep(wait);
                    // If the configuration changed during the wait, the writer is dropped. A
                    // following session that does not record then does not write into the previous
                    // session's file.
                    if (!ReferenceEquals(SamplingConfiguration, lastConfiguration))
                        writer = null;
                }
            }

            /// <summary>
            /// Opens a .jsonlog recording in temporary storage; StopSampling closes it and hands
            /// back its path.
            /// </summary>
            private AdcpJsonLogDataWriter StartRecording()
            {
                // The path set is captured by the stop function below, which returns it after
                // closing the file.
                var paths = AdcpDataPaths.CreateInTemporaryStorage(false, true);
                var writer = new AdcpJsonLogDataWriter(paths.JsonLogDataPath);
                GlobalStopSamplingFunc = () =>
                {
                    lock (_recordingSyncRoot)
                    {
                        // Cleared first, so the function returns the paths for this recording only
                        // once.
                        GlobalStopSamplingFunc = null;
                        writer.Dispose();
                        return paths;
                    }
                };
                return writer;
            }
        }
    }
}
