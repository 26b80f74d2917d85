/*
 * Runs a background thread that powers a probe on, opens its serial port, checks its identity and
 * may upgrade its firmware. The thread then writes the setup, reads the probe's info and streams
 * diagnostics or data samples into two bounded queues that callers drain. Callers steer the thread
 * only through Mode: each set signals an auto-reset event that the worker waits on at the start of
 * every pass. Every pass begins by clearing state and powering the probe off, so any error or mode
 * change restarts the whole sequence from power-on. The setting properties and both queues share
 * one lock, and Dispose ends the loop by setting a flag and switching Mode to Off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CALDAREX;
using CALDAREX.IO;
using CALDAREX.Fls;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Adv;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using TalteVan.Framework.HardwareDriver.C4Lib;
using CALDAREX.Yss;
using CALDAREX.Peldetro;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Communication.Probe
{
    public sealed partial class ProbeCommunicator : IDisposable
    {
        /// <summary>
        /// Caps on the two queues. When a queue is full, the oldest entry is dropped before the new
        /// one is added, so callers that poll slowly lose old samples, not new ones.
        /// </summary>
        private const int MaxDiagnosticsDataQueue = 20;
        private const int MaxDataCollectionDataQueue = 500;

        private ProbeOperationMode _mode;
        /// <summary>
        /// Defaults until set: velocity range index 0, salinity 0, sampling rate 2 Hz, and NaN for
        /// temperature and sound speed, which ConfigureProbe treats as "use measured" and "0"
        /// respectively.
        /// </summary>
        private int _velocityRange;
        private double _salinity;
        private double _samplingRate = 2;
        private double _temperature = double.NaN;
        private double _soundSpeed = double.NaN;

        private Data.Probe.ProbeInfo _probeInfo;
        private DiagnosticsSample _lastDiagnosticsSample;
        /// <summary>
        /// Both queues are read and written only under _syncRoot, because the worker fills them
        /// while caller threads drain them.
        /// </summary>
        private readonly Queue<DiagnosticsSample> _diagnosticsDataQueue = new Queue<DiagnosticsSample>(MaxDiagnosticsDataQueue);
        private readonly Queue<Data.Probe.Sample> _dataCollectionDataQueue = new Queue<Data.Probe.Sample>(MaxDataCollectionDataQueue);

        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne in the worker. A Set made while the
        /// worker is busy stays pending and makes the next pass start at once.
        /// </summary>
        private readonly EventWaitHandle _modeChangeEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        private readonly object _syncRoot = new object();
        private bool _isDisposed;

        /// <summary>
        /// The worker thread starts inside the constructor, so PlatformDependencies must be ready
        /// for use before this call returns.
        /// </summary>
        public ProbeCommunicator(IProbeCommunicatorPlatformDependencies platformDependencies)
        {
            PlatformDependencies = platformDependencies;

            // A background thread does not keep the process alive on its own.
            var thread = new Thread(Worker) { IsBackground = true };
            if (PlatformDependencies.IsRunningOnDesktop)
            {
                thread.Priority = ThreadPriority.AboveNormal;
            }
            thread.Start();
        }

        public IProbeCommunicatorPlatformDependencies PlatformDependencies
        {
            get;
            private set;
        }

        public ProbeOperationMode Mode
        {
            get { return _mode; }
            // Setting the same mode again does not call the CPU-speed hook, but it still signals
            // the event, which can queue another full pass of the worker.
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    // The hook gets true for any mode other than Off.
                    PlatformDependencies.CpuSpeedDriverProbeClient(_mode != ProbeOperationMode.Off);
                }
                _modeChangeEvent.Set();
            }
        }

        public double Salinity
        {
            get { lock (_syncRoot) { return _salinity; } }
            // A new salinity, like the other settings below, only reaches the probe the next time
            // ConfigureProbe runs on a new pass. Setting it does not signal the worker.
            set
            {
                lock (_syncRoot)
                {
                    if (Double.IsNaN(value))
                        throw new ArgumentException("Salinity is a required setting and cannot be NaN");

                    if (_salinity == value) return;
                    _salinity = value;
                }
            }
        }

        /// <summary>
        /// NaN is allowed here and tells ConfigureProbe to let the probe use its measured
        /// temperature.
        /// </summary>
        public double Temperature
        {
            get { lock (_syncRoot) { return _temperature; } }
            set { lock (_syncRoot) { if (_temperature != value) _temperature = value; } }
        }

        public double SoundSpeed
        {
            get { lock (_syncRoot) { return _soundSpeed; } }
            set { lock (_syncRoot) { if (_soundSpeed != value) _soundSpeed = value; } }
        }

        public double SamplingRate
        {
            get { lock (_syncRoot) { return _samplingRate; } }
            set
            {
                lock (_syncRoot)
                {
                    // Accepted range is 0.1 to 100 inclusive, so 0.05 throws and 100 is accepted.
                    if (value < 0.1 || value > 100) throw new ArgumentException();
                    if (_samplingRate == value) return;
                    _samplingRate = value;
                }
            }
        }

        public int VelocityRange
        {
            get { lock (_syncRoot) { return _velocityRange; } }
            set
            {
                lock (_syncRoot)
                {
                    // Only index values 0 to 5 are accepted, and the value is sent to the probe as
                    // given.
                    if (value < 0 || value > 5) throw new ArgumentException();
                    if (_velocityRange == value) return;
                    _velocityRange = value;
                }
            }
        }

        /// <summary>
        /// Returns null until a pass reaches the info read, and again at the start of each new
        /// pass. It is read without the lock.
        /// </summary>
        public Data.Probe.ProbeInfo GetProbeInfo()
        {
            return _probeInfo;
        }

        /// <summary>
        /// Holds the newest diagnostics row, which may still be set while the queue has been
        /// drained. It is reset to null at the start of each pass.
        /// </summary>
        public DiagnosticsSample GetLatestDiagnostics()
        {
            return _lastDiagnosticsSample;
        }

        /// <summary>
        /// Copies and clears under one lock, so each queued sample is handed out once, oldest
        /// first. When nothing is queued, it returns an empty array.
        /// </summary>
        public DiagnosticsSample[] GetQueuedDiagnosticsData()
        {
            lock (_syncRoot)
            {
                var ret = _diagnosticsDataQueue.ToArray();
                _diagnosticsDataQueue.Clear();
                return ret;
            }
        }

        public Data.Probe.Sample[] GetQueuedDataCollectionData()
        {
            lock (_syncRoot)
            {
                var ret = _dataCollectionDataQueue.ToArray();
                _dataCollectionDataQueue.Clear();
                return ret;
            }
        }

        #region Worker thread

        /// <summary>
        /// This runs once on the worker thread: startup delays, a port check, and then the pass
        /// loop until Dispose.
        /// </summary>
        private void Worker()
        {
            // The startup delays apply only when not running on the lab variant; on desktop the
            // two delays add up to 6 seconds. The cancel callback is checked against _isDisposed.
            if (!PlatformDependencies.IsLabAdv)
            {
                GlobalUtilities.SleepWithCancel(3000, () => _isDisposed);
            }
            ICommunicationStreamRS232 port = null;
            try
            {
                if (PlatformDependencies.IsRunningOnDesktop && !PlatformDependencies.IsLabAdv)
                {
                    GlobalUtilities.SleepWithCancel(3000, () => _isDisposed);
                }

                port = OpenProbePort();
                // The port is opened and closed right away as a check. If it fails, the method
                // returns before the outer try, so that block's finally, which powers the probe
                // off and forces Mode to Off, does not run.
                PlatformDependencies.ClosePort(port);
            }
            catch (Exception err)
            {
                PlatformDependencies.SendSystemNotification("Error opening Probe serial port: " + GlobalUtilities.GetCompactFrameworkDisplayInfo(err), 10000);
                return;
            }

            try //finally to turn off
            {
                // Read on this thread only: the port is closed and reopened on every pass, which a
                // background reader would go on reading.
                var ycpMaster = new YcpMaster(null, false);
                var yssMaster = new YssMaster(ycpMaster);

                // The lambda captures the local port, so it closes whichever port the latest pass
                // opened. Nulling port stops the finally block from closing it a second time.
                Action probeArmCleanup = () =>
                                             {
                                                 PlatformDependencies.ProbePowerOff();
                                                 if (port != null)
                                                 {
                                                     if (PlatformDependencies.IsRunningOnDesktop)
                                                     {
                                                         try
                                                         {
                                                             yssMaster.StopSampling(null);
                                                         }
                                                         catch (Exception)
                                                         {
                                                             //ignore any errors, including the exception "Null modem probably missing"
                                                         }
                                                     }
                                                     PlatformDependencies.ClosePort(port);
                                                     port = null;
                                                 }
                                             };

                while (!_isDisposed)
                {
                    // Each pass starts from empty state, so callers see null info and empty queues
                    // while the probe is being reinitialised.
                    _probeInfo = null;
                    _lastDiagnosticsSample = null;
                    lock (_syncRoot)
                    {
                        _diagnosticsDataQueue.Clear();
                        _dataCollectionDataQueue.Clear();
                    }

                    probeArmCleanup();
                    // The wait is the 500 ms value of the data queue cap, so changing that cap
                    // also changes this delay.
                    Thread.Sleep(MaxDataCollectionDataQueue); //give the driver and windows time for the power-off to take effect
                    _modeChangeEvent.WaitOne();

                    // Mode is read again after the attach check, so an Off that arrives during the
                    // check skips power-on.
                    if (_mode == ProbeOperationMode.Off) continue;

                    var probePresent = PlatformDependencies.CheckProbeAttached();

                    if (_mode == ProbeOperationMode.Off) continue;
                    if (!probePresent)
                    {
                        PlatformDependencies.SendSystemNotification(Lang.HH_ProbeCommunication_ProbeNotConnected, 600);

                        //let's make sure to not recycle off/on quickly - so the user message stays for a little while
                        _modeChangeEvent.Set();
                        continue;
                    }

                    PlatformDependencies.ProbePowerOn();

                    try
                    {
                        // YcpMaster and YssMaster live across passes, and only their stream is
                        // replaced with the newly opened port.
                        port = OpenProbePort();
                        ycpMaster.Stream = port;
                    }
                    catch (Exception err)
                    {
                        PlatformDependencies.SendSystemNotification("Error opening Probe serial port: " + GlobalUtilities.GetCompactFrameworkDisplayInfo(err), 10000);
                        continue;
                    }

                    try
                    {
                        // The forced path passes null system info, which works because a forced
                        // upgrade skips every comparison that reads it. Setting Mode to Off
                        // signals the event, so the next pass wakes at once, sees Off and then
                        // waits.
                        if (_mode == ProbeOperationMode.ForceFirmwareUpgrade)
                        {
                            PerformUpgradeIfNeeded(ycpMaster, true, null);
                            Mode = ProbeOperationMode.Off;
                            continue;
                        }

                        // On the device, the code waits for the same packet type before and after
                        // FlsRunFirmware, with 2000 ms for each wait.
                        if (!PlatformDependencies.IsRunningOnDesktop)
                        {
                            ycpMaster.WaitForPacket((byte)0x01, 2000);
                            ycpMaster.SendCommand("FlsRunFirmware");
                            ycpMaster.WaitForPacket((byte)0x01, 2000);
                        }

                        var systemInfo = ycpMaster.GetSystemInfo(3000);

                        // A probe that gives no system info within 3000 ms becomes an IOException
                        // for the catch below.
                        if (systemInfo == null) throw new IOException("Probe not found");

                        // On desktop, a reply naming YBOOT ends the pass without signalling the
                        // event, so unless Mode is set again meanwhile, the next pass waits for a
                        // new Mode set.
                        if (PlatformDependencies.IsRunningOnDesktop && systemInfo.InstrumentType.Equals("YBOOT", StringComparison.OrdinalIgnoreCase))
                        {
                            PlatformDependencies.SendSystemNotification(Lang.HH_Other_PleaseWait + " (YBOOT)");
                            ycpMaster.SendCommand("FlsRunFirmware"); // ack packets don't always get through
                            ycpMaster.WaitForPacket((byte)0x01, 2000);
                            continue; //Let the emulator do its thing...
                        }

                        VerifySystemInfo(systemInfo);
                        PerformUpgradeIfNeeded(ycpMaster, false, systemInfo);

                        // This version check runs after the upgrade attempt, but on a desktop that
                        // is not the lab variant, anything other than version 19 fails the pass.
                        if (systemInfo.InstrumentVersion != 19 && PlatformDependencies.IsRunningOnDesktop && !PlatformDependencies.IsLabAdv)
                        {
                            PlatformDependencies.SendSystemNotification("Invalid Probe Emulator version", 1000);
                            throw new IOException("Invalid Probe Emulator version");
                        }

                        if (_mode == ProbeOperationMode.Off) continue; //turning off - skip ahead
                        yssMaster.StopSampling(null);
                        #region config - system set commands w/ thread interrupt support

                        ConfigureProbe(ycpMaster, yssMaster);

                        #endregion //end system set commands w/ thread interrupt support

                        if (_mode == ProbeOperationMode.Off) continue; //turning off - skip ahead
                        // _probeInfo must be set before sampling starts, because every parse
                        // method reads its NumberOfBeams.
                        _probeInfo = GetProbeInfoInternal(yssMaster);
                        PlatformDependencies.SetMostRecentProbeInfoForCrashReportingPurposes(
                            "Serial number: " + _probeInfo.SerialNumber + "\r\n" +
                            "Number of beams: " + _probeInfo.NumberOfBeams.ToString(NumberFormatInfo.InvariantInfo) + "\r\n" +
                            "FirmwareVersion: " + _probeInfo.FirmwareVersion.ToString(NumberFormatInfo.InvariantInfo) + "\r\n");

                        // The beam matrix check runs only for three-beam probes.
                        if (_probeInfo.NumberOfBeams == 3) Check2D3DBeamMatrixAndFixItIfNeeded(ycpMaster);                        

                        #region main sampling loop

                        if (_mode == ProbeOperationMode.Off) continue; //turning off - skip ahead
                        // A new sampler is made on each pass, and the finally below stops it on
                        // every exit path, errors included.
                        var yssSystem = new YssBasicDataSampler(yssMaster);
                        yssSystem.PreStart();
                        
                        try //finally to stop sampling
                        {
                            var advSession = new AdvDataSession(yssSystem.DataSession);
                            var diagnosticsTable = advSession.AuxTable;
                            var sampleTable = advSession.SampleTable;
                            // Index of the next unread row in the aux table. It goes back to 0
                            // whenever the table is cleared.
                            var diagnosticsSampleIndex = 0;

                            // DateTime.MinValue means no wait is pending. The reader lambda resets
                            // it after consuming rows, so the wait loop below ends once data has
                            // arrived.
                            var diagnosticsSampleTimeoutTime = DateTime.MinValue;
                            Action checkReadAndEnqueueDiagnosticsData = () =>
                            {
                                while (diagnosticsSampleIndex < diagnosticsTable.SampleCount)
                                {
                                    var diagnosticsSample = GetDiagnosticsSample(diagnosticsTable[diagnosticsSampleIndex], diagnosticsTable.YdfTable[diagnosticsSampleIndex]);                                    
                                    _lastDiagnosticsSample = diagnosticsSample;
                                    lock (_syncRoot)
                                    {
                                        if (_diagnosticsDataQueue.Count >= MaxDiagnosticsDataQueue) _diagnosticsDataQueue.Dequeue();
                                        _diagnosticsDataQueue.Enqueue(diagnosticsSample);
                                    }
                                    diagnosticsSampleIndex += 1;
                                    diagnosticsSampleTimeoutTime = DateTime.MinValue;
                                }
                                // The table is trimmed after more than 100 rows have been read.
                                // For example, at index 101 all rows are removed and reading
                                // restarts at row 0.
                                if (diagnosticsSampleIndex > 100)
                                {
                                    diagnosticsTable.RemoveAllData();
                                    diagnosticsSampleIndex = 0;
                                }
                            };

                            // In Diagnostics mode this loop repeats single samples until the mode
                            // changes. In DataCollection it runs only until the first diagnostics
                            // row arrives, so that mode starts with at least one diagnostics
                            // sample.
                            while (_mode != ProbeOperationMode.Off &&
                                   (_mode == ProbeOperationMode.Diagnostics || _lastDiagnosticsSample == null))
                            {
                                yssMaster.ReadSensorStatus(null);
                                if (yssMaster.SensorStatus.SamplingStatus != YssStatus.Sampling)
                                {
                                    // A one-sample run is started only when the probe is not
                                    // already sampling. It is given 2 seconds to deliver a row
                                    // before the outer loop checks the status again.
                                    yssMaster.StartSample(1, null);
                                    diagnosticsSampleTimeoutTime = DateTime.UtcNow.AddMilliseconds(2000); //2 seconds startup delay
                                }
                                while (DateTime.UtcNow < diagnosticsSampleTimeoutTime)
                                {
                                    yssSystem.ReadSamples(10);
                                    if (diagnosticsSampleIndex < diagnosticsTable.SampleCount)
                                    {
                                        checkReadAndEnqueueDiagnosticsData();
                                        break;
                                    }
                                }
                            }

                            // This loop keeps reading until the probe reports it is no longer
                            // sampling, so a one-sample run has finished before continuous
                            // sampling starts.
                            while (_mode != ProbeOperationMode.Off)
                            {
                                yssSystem.ReadSamples(1000);
                                checkReadAndEnqueueDiagnosticsData();
                                yssMaster.ReadSensorStatus(null);
                                if (yssMaster.SensorStatus.SamplingStatus != YssStatus.Sampling) break;
                            }

                            if (_mode == ProbeOperationMode.DataCollection)
                            {
                                // Continuous sampling runs until Mode leaves DataCollection. Here
                                // i plays the same role for the sample table that
                                // diagnosticsSampleIndex plays for the aux table.
                                yssMaster.StartSampling(null);
                                var i = 0;
                                var dataSampleTimeout = DateTime.UtcNow.AddSeconds(5);
                                while (_mode == ProbeOperationMode.DataCollection)
                                {
                                    if (!yssSystem.ReadSamples())
                                    {
                                        // Only on desktop does 5 seconds without data end the pass
                                        // with an error. On the device the loop keeps retrying
                                        // every 10 ms.
                                        if (PlatformDependencies.IsRunningOnDesktop && DateTime.UtcNow > dataSampleTimeout)
                                        {
                                            throw new IOException(Lang.HH_ProbeCommunication_ProbeCommunicationError);
                                        }
                                        Thread.Sleep(10);
                                        continue;
                                    }
                                    // Each successful read pushes the no-data deadline 5 seconds
                                    // forward.
                                    dataSampleTimeout = DateTime.UtcNow.AddSeconds(5);
                                    for (; i < sampleTable.SampleCount; i++)
                                    {
                                        var dataCollectionSample = GetDataCollectionSample(sampleTable[i], sampleTable.YdfTable[i]);
                                        lock (_syncRoot)
                                        {
                                            // The queue is capped at 500 samples; at 500, the
                                            // oldest sample is dropped before the new one is
                                            // added.
                                            if (_dataCollectionDataQueue.Count >= MaxDataCollectionDataQueue) _dataCollectionDataQueue.Dequeue();
                                            _dataCollectionDataQueue.Enqueue(dataCollectionSample);
                                        }
                                    }
                                    if (i > 100)
                                    {
                                        sampleTable.RemoveAllData();
                                        i = 0;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            yssSystem.Stop();
                        }

                        #endregion //end main sampling loop
                    }
                    catch (Exception err)
                    {
                        // On desktop, an InvalidOperationException is replaced by a C4Exception,
                        // so the filter below treats it as a handled communication error.
                        if (PlatformDependencies.IsRunningOnDesktop && err is InvalidOperationException)
                        {
                            err = new C4Exception("Null modem probably missing");
                            PlatformDependencies.SendSystemNotification(GlobalUtilities.GetCompactFrameworkDisplayInfo(err), 1750);
                        }

                        // A bare throw rethrows the original exception to the outer catch, which
                        // wraps it and leaves the thread after the finally block runs.
                        if (!GlobalUtilities.IsCommonException(err) && !(err is C4Exception)) throw;

                        if (err is C4Exception && PlatformDependencies.GetEnableDiagnostics())
                        {
                            PlatformDependencies.SendSystemNotification(Lang.HH_ProbeCommunication_ProbeCommunicationError + "\r\n\r\n" +
                                GlobalUtilities.GetCompactFrameworkDisplayInfo(err), 1750);
                        }
                        else if (PlatformDependencies.IsLabAdv)
                        {
                            PlatformDependencies.SendSystemNotification(Lang.HH_ProbeCommunication_ProbeCommunicationError, 3000);
                        }
                        // The error is handled by signalling the event, so the next pass powers
                        // off, waits 500 ms and starts over without a new Mode set.
                        _modeChangeEvent.Set(); //redo everything since something went wrong talking to the probe
                    }
                }
                // This runs after Dispose ends the loop, so the probe is powered off and the port
                // closed before the finally block.
                probeArmCleanup(); //one more time because of shutdown
            }
            catch (Exception err)
            {
                PlatformDependencies.SendSystemNotification("Probe driver error:" + GlobalUtilities.GetCompactFrameworkDisplayInfo(err));
                throw new IOException("Probe Communication Error", err);
            }
            finally //turn off the probe
            {
                // After a normal exit the cleanup has already nulled port, so a port is closed
                // here only when an exception left one open.
                if (port != null) PlatformDependencies.ClosePort(port);
                PlatformDependencies.ProbePowerOff();
                // Forcing Off here also signals the event and turns the CPU-speed hook off if the
                // mode was anything else.
                Mode = ProbeOperationMode.Off;
            }
        }

        /// <summary>
        /// All three identity fields must match, ignoring case; any mismatch throws an IOException,
        /// which fails the current pass.
        /// </summary>
        private void VerifySystemInfo(YcpSystemInfo systemInfo)
        {
            if (!systemInfo.InstrumentFamily.Equals("TalteVan", StringComparison.OrdinalIgnoreCase) ||
                !systemInfo.InstrumentType.Equals("ADV", StringComparison.OrdinalIgnoreCase) ||
                !systemInfo.InstrumentSubType.Equals("Mini", StringComparison.OrdinalIgnoreCase))
                throw new IOException("Invalid Probe SystemInfo");
        }

        /// <summary>
        /// Reads the sensor info once and builds every ProbeInfo field from it. The version number
        /// becomes major and minor digits, so 123 gives "1.23" and 19 gives "0.19".
        /// </summary>
        private Data.Probe.ProbeInfo GetProbeInfoInternal(YssMaster yssMaster)
        {
            var sensorInfo = new YssSensorInfo();
            yssMaster.UpdateSensorInfo(sensorInfo);
            
            var friendlyName = sensorInfo.SystemInfo.InstrumentFriendlyName;
            var serialNumber = sensorInfo.SystemInfo.SerialNumber;
            var firmwareVersionInteger = sensorInfo.SystemInfo.InstrumentVersion;
            var versionString = string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}", firmwareVersionInteger / 100, firmwareVersionInteger % 100);
            
            var beamCount = sensorInfo.SensorConfiguration["Info.advInfo.BeamCount"].Get<int>();
            // A beam count other than 2 or 3 only raises a notification. Building the info still
            // goes on with that count.
            if (beamCount != 2 && beamCount != 3) PlatformDependencies.SendSystemNotification("Probe number of beams not valid: " + beamCount.ToString(NumberFormatInfo.InvariantInfo));

            // Noise level and peak level are read per beam index, but the peak position is read as
            // one value and shared by every beam.
            var beamStatistics = Enumerable.Range(0, beamCount).Select(ix => new Data.Probe.BeamStatistics(
                sensorInfo.SensorConfiguration["Info.advInfo.NominalNoiseLevel"][ix].Get<Single>().ToCleanDouble(),
                LengthMeasurementType.MeterUnit.ConvertToBaseUnit(
                    sensorInfo.SensorConfiguration["Info.advInfo.NominalPeakPosition"].Get<Single>("m").ToCleanDouble()),
                sensorInfo.SensorConfiguration["Info.advInfo.NominalPeakLevel"][ix].Get<Single>("dB").ToCleanDouble())).ToArray();

            var mountingLocation = false;
            var headBottomZOffset = XyzData.UndefinedValue;
            var headBottomZ = double.NaN;
            // Version 19 gets fixed offsets and a drag factor of 1. Versions 120 and up read them
            // from the configuration. Any other version keeps false, the undefined offset and NaN.
            if (firmwareVersionInteger == 19)
            {
                mountingLocation = true;
                headBottomZOffset = new XyzData(-0.03, 0, -0.02);
                headBottomZ = -0.04;
            }
            else if (firmwareVersionInteger >= 120)
            {
                mountingLocation = sensorInfo.SensorConfiguration["Info.instrumentOptions.pressure"].Get<int>() != 0;
                headBottomZOffset = new XyzData(
                    sensorInfo.SensorConfiguration["Info.pressureInfo.sensor2AdvOffset"][0].Get<Single>("m").ToCleanDouble(),
                    sensorInfo.SensorConfiguration["Info.pressureInfo.sensor2AdvOffset"][1].Get<Single>("m").ToCleanDouble(),
                    sensorInfo.SensorConfiguration["Info.pressureInfo.sensor2AdvOffset"][2].Get<Single>("m").ToCleanDouble());
                headBottomZ = sensorInfo.SensorConfiguration["Info.advInfo.headBottomZOffset"].Get<Single>("m").ToCleanDouble();
            }


            // The drag factor is read only from version 123 up, and a stored 0 becomes NaN. For
            // example, a version 121 probe with the pressure option set has mountingLocation true
            // but a NaN drag factor, which triggers the warning below.
            var headDragFactor = double.NaN;
            if (firmwareVersionInteger == 19)
            {
                headDragFactor = 1;
            }
            else if (firmwareVersionInteger >= 123)
            {
                headDragFactor = sensorInfo.SensorConfiguration["Info.pressureInfo.headDragFactor"].Get<Single>().ToCleanDouble();
                if (headDragFactor == 0) headDragFactor = double.NaN;
            }

            // Missing values only raise a notification. ProbeInfo is still returned with NaN
            // fields.
            if (mountingLocation &&
                (Double.IsNaN(headDragFactor)
                 || Double.IsNaN(headBottomZOffset.X) || Double.IsNaN(headBottomZOffset.Y) || Double.IsNaN(headBottomZOffset.Z)
                 || Double.IsNaN(headBottomZ)))
                PlatformDependencies.SendSystemNotification("Probe hardware configuration invalid - missing PS info", 10000);
    
            return new Data.Probe.ProbeInfo(friendlyName, serialNumber, versionString, beamCount, beamStatistics, mountingLocation,
                headBottomZOffset, headDragFactor, headBottomZ, sensorInfo.SensorConfiguration.ParseStructures());
        }

        /// <summary>
        /// Reads the Setup variable, edits its fields and writes it back in one SetVarValue with a
        /// 3000 ms timeout. Each property is read once through its locked getter.
        /// </summary>
        private void ConfigureProbe(YcpMaster ycpMaster, YssMaster yssMaster)
        {
            var setupVarValue = ycpMaster.GetVarValue("Setup");

            setupVarValue["UserSetup.UseMeasuredSalinity"].Set(0);
            setupVarValue["UserSetup.UserSalinity"].Set("ppt", Salinity);

            // Temperature is read once, so the flag and the value sent stay consistent even if the
            // property changes while this runs.
            var fixedTemperature = Temperature;
            setupVarValue["UserSetup.UseMeasuredTemperature"].Set(double.IsNaN(fixedTemperature) ? (Int32)1 : (Int32)0);
            if (!double.IsNaN(fixedTemperature))
                setupVarValue["UserSetup.UserTemperature"].Set("C", TemperatureMeasurementType.CelsiusUnit.ConvertFromBaseUnit(fixedTemperature));

            var fixedSoundSpeed = SoundSpeed;
            // A NaN sound speed is sent as 0 m/s; any other value is converted from the base unit
            // to m/s.
            setupVarValue["UserSetup.FixedSoundSpeed"].Set("m/s", Double.IsNaN(fixedSoundSpeed) ? 0 : SpeedMeasurementType.MetersPerSecondUnit.ConvertFromBaseUnit(fixedSoundSpeed));

            setupVarValue["UserSetup.CoordinateSystem"].Set((Int32)1);
            setupVarValue["UserSetup.SamplingRate"].Set("Hz", SamplingRate);
            setupVarValue["UserSetup.PingsPerSample"].Set((Int32)0);
            setupVarValue["UserSetup.VelocityRangeIndex"].Set(VelocityRange);

            ycpMaster.SetVarValue("Setup", setupVarValue, 3000);
        }

        /// <summary>
        /// Velocities arrive in cm/s and are divided by 100, so 25 becomes 0.25 m/s before
        /// conversion to the base unit. Correlation percent becomes a fraction, so 87 becomes 0.87.
        /// </summary>
        private Data.Probe.AdvData ParseNativeAdvData(Single[] velocityCms, Single[] snrDb, Single[] correlationScorePercent)
        {
            // With two beams, every third component is NaN and index 2 of each array is never
            // read.
            return new Data.Probe.AdvData(
                new XyzData(
                    SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((velocityCms[0] / 100f).ToCleanDouble()),
                    SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((velocityCms[1] / 100f).ToCleanDouble()),
                    _probeInfo.NumberOfBeams == 2 ? double.NaN : SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((velocityCms[2] / 100f).ToCleanDouble())),
                new BeamData(
                    (snrDb[0]).ToCleanDouble(),
                    (snrDb[1]).ToCleanDouble(),
                     _probeInfo.NumberOfBeams == 2 ? double.NaN : (snrDb[2]).ToCleanDouble()),
                new BeamData(
                    (correlationScorePercent[0]).ToCleanDouble()/100,
                    (correlationScorePercent[1]).ToCleanDouble()/100,
                    _probeInfo.NumberOfBeams == 2 ? double.NaN : (correlationScorePercent[2]).ToCleanDouble()/100)
                    );
        }

        private Data.Probe.SensorData ParseNativeSensorData(Single temperatureC, Single soundSpeedMps, Single pressureDbar, Single voltageV, Single[] accelerometer)
        {
            return new Data.Probe.SensorData(
                TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit((temperatureC).ToCleanDouble()),
                SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((soundSpeedMps).ToCleanDouble()),
                PressureMeasurementType.DecibarUnit.ConvertToBaseUnit((pressureDbar).ToCleanDouble()),
                VoltageMeasurementType.VoltUnit.ConvertToBaseUnit((voltageV).ToCleanDouble()),
                new XyzData((accelerometer[0]).ToCleanDouble(), (accelerometer[1]).ToCleanDouble(), (accelerometer[2]).ToCleanDouble()));
        }

        private Single[] GetCorrelationScoreFromRawSample(YdfSample rawNativeSample)
        {
            // Missing raw data, or a field with no data, gives three NaN scores, which then appear
            // as NaN correlations.
            if (rawNativeSample == null) return new Single[]{Single.NaN,Single.NaN,Single.NaN};
            var corScoreField = rawNativeSample.Structure.GetFieldAccessOrNullAccess("ADV.CorScore", "%");
            var corScoreDirectFieldAccess = corScoreField.DirectDataAccess;
            if (corScoreDirectFieldAccess.DataType == PeldetroDataType.NoData) return new Single[] { Single.NaN, Single.NaN, Single.NaN };
            return new[]
                       {
                           (Single)rawNativeSample.ReadField(corScoreField, 0),
                           (Single)rawNativeSample.ReadField(corScoreField, 1),
                           _probeInfo.NumberOfBeams == 2 ? Single.NaN : (Single)rawNativeSample.ReadField(corScoreField, 2)
                       };
        }

        /// <summary>
        /// The timestamp is the UTC time at which the row is converted on the worker thread.
        /// </summary>
        private Data.Probe.Sample GetDataCollectionSample(AdvSample nativeSample, YdfSample rawNativeSample)
        {
            var timeStamp = DateTime.UtcNow;

            return new Data.Probe.Sample(
                timeStamp,
                ParseNativeAdvData(nativeSample.velCms, nativeSample.snrDb, GetCorrelationScoreFromRawSample(rawNativeSample)),
                ParseNativeSensorData(nativeSample.tempC, nativeSample.soundSpeedMps, nativeSample.pressureDbar, nativeSample.voltageV, nativeSample.accelerometer));
        }

        private DiagnosticsSample GetDiagnosticsSample(AuxSample nativeSample, YdfSample rawNativeSample)
        {
            var timeStamp = DateTime.UtcNow;

            var boundaryData = new BoundaryData(
                LengthMeasurementType.MeterUnit.ConvertToBaseUnit((nativeSample.boundaryRangeCm / 100f).ToCleanDouble()),
                SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((nativeSample.velocityAmbiguityCms / 100f).ToCleanDouble()),
                SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit((nativeSample.maxPingPrecisionCms / 100f).ToCleanDouble()));

            // Every point of the range profile is converted from cm to meters and then to the base
            // length unit.
            var measurement = nativeSample.rangeProfileCm.Select(v => LengthMeasurementType.MeterUnit.ConvertToBaseUnit((v / 100f).ToCleanDouble())).ToArray();

            // One entry is built per beam, using NumberOfBeams from _probeInfo, so the native
            // arrays need at least that many elements.
            var diagnosticsBeamData = Enumerable.Range(0, _probeInfo.NumberOfBeams).Select(ix => new DiagnosticsBeamData(
                new Data.Probe.BeamStatistics(
                    nativeSample.noiseLevel[ix].ToCleanDouble(),
                    LengthMeasurementType.MeterUnit.ConvertToBaseUnit((nativeSample.peakPositionCm[ix] / 100f).ToCleanDouble()),
                    nativeSample.peakLevelDb[ix].ToCleanDouble()),
                nativeSample.snrProfilesDb[ix].Select(v => v.ToCleanDouble()).ToArray())).ToArray();

            return new DiagnosticsSample(timeStamp,
                ParseNativeAdvData(nativeSample.velCms, nativeSample.snrDb, GetCorrelationScoreFromRawSample(rawNativeSample)),
                ParseNativeSensorData(nativeSample.tempC, nativeSample.soundSpeedMps, nativeSample.pressureDbar, nativeSample.voltageV, nativeSample.accelerometer),
                boundaryData, measurement, diagnosticsBeamData);
        }

        /// <summary>
        /// The target version comes from the firmware file name, which must be "v" followed by an
        /// integer, so "v125.bin" gives 125. Any name that does not fit skips the upgrade silently.
        /// </summary>
        private void PerformUpgradeIfNeeded(YcpMaster ycpMaster, Boolean forceUpgrade, YcpSystemInfo systemInfo)
        {
            var filePath = PlatformDependencies.GetProbeFirmwarePath();

            if (String.IsNullOrEmpty(filePath)) return; //no probe firmware...
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            if (!fileName.StartsWith("v", StringComparison.OrdinalIgnoreCase)) return; //not a probe firmware file...

            int version;
            if (!fileName.Substring(1).Int32TryParse(NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out version)) return; //can't parse

            // Without forcing, a probe on version 125 gets no upgrade, and so does one on 19. A
            // probe newer than the file only triggers a notification: with file v125, a probe on
            // 123 is upgraded and one on 130 is not.
            if (!forceUpgrade)
            {
                if (systemInfo.InstrumentVersion == version) return; //already have desired version...
                if (systemInfo.InstrumentVersion == 19) return; //never upgrade old probes...
                if (systemInfo.InstrumentVersion > version)
                {
                    PlatformDependencies.SendSystemNotification(Lang.HH_ProbeUpgrade_NewerProbeFirmwareDetected);
                    return; //not upgrading...
                }
            }

            PlatformDependencies.SendSystemNotification(Lang.HH_ProbeUpgrade_UpgradingProbeFirmware);
            var firmwareLoader = new FirmwareLoader(ycpMaster);
            try
            {
                // In the forced path, the packet wait is tried once and any failure is ignored
                // before loading starts.
                if (forceUpgrade)
                {
                    try
                    {
                        ycpMaster.WaitForPacket((byte)0x01, 2000);
                    }
                    catch
                    {
                    }
                }
                firmwareLoader.UpgradeFirmware(filePath, new ProbeUpgradeStatusHandler(this, PlatformDependencies));
                PlatformDependencies.SendSystemNotification(Lang.SS_Common_Done);
            }
            catch (Exception err)
            {
                // Upgrade failures are reported and swallowed, so the caller's pass goes on as if
                // the upgrade had returned.
                PlatformDependencies.SendSystemNotification(GlobalUtilities.GetCompactFrameworkDisplayInfo(err));
            }
        }

        /// <summary>
        /// Reads matrix elements 6 to 8 from the Info variable. If each is within 0.001 of 0, 0 and
        /// 4, it sets elements 6 and 7 to -2, writes Info back and sends SaveCfg; otherwise nothing
        /// is sent.
        /// </summary>
        private void Check2D3DBeamMatrixAndFixItIfNeeded(YcpMaster ycpMaster)
        {
            var infoVarValue = ycpMaster.GetVarValue("Info");
            var matrixStructure = infoVarValue["advInfo.xformMat"];
            var matrixLast3Numbers = Enumerable.Range(6,3).Select(ix=>matrixStructure[ix].Get<double>()).ToArray();
            var matrixLast3NumbersCheckIfRepairNeeded = new[]{0,0,4.0};
            if (Enumerable.Range(0, 3).All(ix => Math.Abs(matrixLast3Numbers[ix] - matrixLast3NumbersCheckIfRepairNeeded[ix]) < 0.001))
            {
                matrixStructure[6].Set(-2.0); //tweaks
                matrixStructure[7].Set(-2.0);
                ycpMaster.SendCommand("SystemAccess", "147");
                ycpMaster.SetVarValue("Info", infoVarValue, 3000);
                ycpMaster.SendCommand("SaveCfg");
            }
        }

        #endregion

        private ICommunicationStreamRS232 OpenProbePort()
        {
            return PlatformDependencies.OpenProbePort();
        }

        /// <summary>
        /// Setting the flag before Mode means the worker, woken by the mode change, ends its loop
        /// instead of starting a new pass. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            Mode = ProbeOperationMode.Off;
        }
    }
}
