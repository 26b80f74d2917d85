/*
 * Connects to a four-beam velocity-profiling instrument, or reads a recorded file from one, and
 * turns its samples into fixed-layout M9Sample records that callers receive through unsafe
 * pointers. Scan, ConnectCom or ConnectBle fill m_connectionInfo. Connect then opens the link,
 * configures the instrument for the selected DeviceMode and builds beam-to-instrument matrices,
 * and StartSampling queues live samples through OnSample. OpenFile fills the same queue and
 * matrices from a file instead. GetSample and GetRawSampleData drain that queue, and ConvertSample
 * sends each sample to one of three per-device converters that share the matrices and beam
 * elevations. Serialized structures, raw sample bytes, JSON dumps, clock, salinity and GPS-modem
 * packet helpers work over the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALDAREX.Ydf;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;
using CALDAREX.SessionModel;
using System.Threading;
using CALDAREX.Processing;
using CALDAREX.Systems.Rs2;
using CALDAREX.Collections;
using CALDAREX.Connect;
using CALDAREX.Connect.Modems;
using CALDAREX.Yss;
using Newtonsoft.Json;
using CALDAREX.Connect.Scanners;
using System.IO;
using SP5Resolver;
using static CALDAREX.Yim.YimCommon;


namespace CALDAREX.PRIVOTIX
{
    /// <summary>
    /// As a struct, each copy has its own scalar fields and array references, while reference-type
    /// objects such as the queue, scanned list and sampler are shared by copies made from the same
    /// value. Mutating methods must be called on a stored variable, not on a returned copy.
    /// Handlers bound to its methods run on a boxed copy, which Scan and StartSampling work around.
    /// It is unsafe because several methods take raw pointers to M9Sample records and caller
    /// buffers.
    /// </summary>
    unsafe public struct TaltevanConnectionHelper
    {
        /// <summary>
        /// SetDevice casts its integer straight to this enum, so 0, 1 and 2 select these modes in
        /// declaration order. The mode chooses the instrument setup in Connect and the converter in
        /// ConvertSample.
        /// </summary>
        internal enum DeviceMode
        {
            HydroSurveyor,
            RiverSurveyor,
            RS5
        }


        /// <summary>
        /// Address of the instrument to open. OnConnect sets it during Scan, and ConnectCom and
        /// ConnectBle set it themselves. Connect reads it, and SetRecordingFile does nothing while
        /// it is null.
        /// </summary>
        ConnectionInfo m_connectionInfo;
        Connection m_connection;
        YcpSystemInfo m_sysInfo;
        YcpMaster m_ycp;
        YssMaster m_yss;
        YssDataSampler m_sampler;
        YdfSampleStructure m_sampleStructure;
        DataSession m_datasession;
        /// <summary>
        /// Created only in RS5 mode, by Connect or OpenFile. ConvertSampleRS5 and the sample
        /// section of StructureAsJSON dereference it.
        /// </summary>
        AdpSampleParser rs5parser;

        /// <summary>
        /// Filled by OnSample while sampling live, or by OpenFile from a file. GetSample and
        /// GetRawSampleData dequeue from it, GetRawSampleDataSize peeks at it, and StructureAsJSON
        /// iterates it without removing anything.
        /// </summary>
        Queue<YdfSample> m_Samples;
        /// <summary>
        /// Serial numbers reported during Scan; Scan clears it at the start of each scan.
        /// </summary>
        List<string> m_scannedDevices;

        /// <summary>
        /// Passed as the sample duration in StartSampling, with no gap between samples.
        /// </summary>
        int sampleRate = 1000;
        double salinity = 0;
        /// <summary>
        /// Set by OnConnect when an acceptable sensor is found and by a successful Connect. Scan's
        /// polling loop and Disconnect's Close call both depend on it.
        /// </summary>
        bool connected = false;


        /// <summary>
        /// Windows entry point behind OutputDebugString below; it is not called on Unix platforms.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "OutputDebugString", CharSet =
System.Runtime.InteropServices.CharSet.Auto)]
static extern void OutputDebugStringWin32(string message);

        // Mono on Linux has no kernel32: there the message goes to the attached debugger's log.
        public static void OutputDebugString(string message)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Debugger.Log(0, null, message);
            else
                OutputDebugStringWin32(message);
        }

        public int tester;

        /// <summary>
        /// The argument fills the diagonal of the beam-set-1 matrix, so the default of 1 makes that
        /// slot an identity until Connect or OpenFile replace the array. Slots 0 and 2 are created
        /// 4x4 but nothing is set in them here. Eight angle slots hold four angles each for beam
        /// sets 0 and 2.
        /// </summary>
        public TaltevanConnectionHelper(int i = 1)
        {
            tester = -1;
            m_connectionInfo = null;
            m_connection = null;
            m_sysInfo = null;
            m_ycp = null;
            m_yss = null;
            m_sampler = null;
            m_sampleStructure = null;
            m_datasession = null;
            rs5parser = null;
            m_scannedDevices = new List<string>();
            m_Samples = new Queue<YdfSample>();
            beamToInstMatrix = new Matrix[3];
            beamToInstMatrix[0] = new Matrix(4, 4);
            beamToInstMatrix[1] = new Matrix(4, 4);
            beamToInstMatrix[2] = new Matrix(4, 4);
            beamToInstMatrix[1][0, 0] = i;
            beamToInstMatrix[1][1, 1] = i;
            beamToInstMatrix[1][2, 2] = i;
            beamToInstMatrix[1][3, 3] = i;
            beamElevations = new double[8];
            beamAzimuths = new double[8];
            deviceName = "";
            Platform.Init();
        }


        /// <summary>
        /// Selects the setup branch in Connect and the converter in ConvertSample. SetDevice and
        /// OpenFile may change it.
        /// </summary>
        DeviceMode m_device = DeviceMode.HydroSurveyor;
        /// <summary>
        /// Serial-number filter compared with ConnectionInfo.SerialNumber by OnConnect and
        /// ConnectBle; an empty string accepts any sensor.
        /// </summary>
        string deviceName = "";

        /// <summary>
        /// Builds the serial filter in the form the scanners report. SetDevice(2, 1234) gives
        /// "RS5-1234", SetDevice(1, 77) gives "RS 77", and a serial of 0 clears the filter so the
        /// first sensor found is taken.
        /// </summary>
        public void SetDevice(int device, int serialNo)
        {
            m_device = (DeviceMode)device;
            if (m_device == DeviceMode.RS5)
            {
                if (serialNo != 0)
                    deviceName = string.Format("RS5-{0}", serialNo);
                else
                    deviceName = "";
            }
            else
            {
                if (serialNo != 0)
                    deviceName = string.Format("RS {0}", serialNo);
                else
                    deviceName = "";
            }
        }

        /// <summary>
        /// Scanner callback. Only reports in the SensorFound state count, and every such serial is
        /// recorded in m_scannedDevices whether or not it is accepted.
        /// </summary>
        public void OnConnect(ConnectionInfo connectionInfo)
        {
            if (connectionInfo.State == ConnectionState.SensorFound)
            {
                Console.WriteLine(string.Format("{0} Serial: {1}", connectionInfo, connectionInfo.SerialNumber));
                Console.WriteLine("Instrument: " + connectionInfo.InstrumentType + " SubType:  " + connectionInfo.InstrumentSubType + " ");
                m_scannedDevices.Add(connectionInfo.SerialNumber);
                // With no filter the first sensor found wins. Otherwise only a sensor whose serial
                // equals deviceName sets connected and m_connectionInfo.
                if (deviceName == "")
                {
                    connected = true;
                    m_connectionInfo = connectionInfo;
                }
                else if (deviceName == connectionInfo.SerialNumber)
                {
                    connected = true;
                    m_connectionInfo = connectionInfo;
                }
            }
        }

        /// <summary>
        /// Only samples from the "AdpSample" table are queued. The handler runs on a boxed copy, so
        /// the enqueue reaches this instance through the shared Queue object. The structure it
        /// stores lands in the copy.
        /// </summary>
        public void OnSample(YdfSample sample)
        {
            if (sample.Table.Name == "AdpSample")
            {
                m_Samples.Enqueue(sample);
                if (m_sampleStructure == null)
                    m_sampleStructure = sample.Structure;
            }
        }

        /// <summary>
        /// Returns true once an acceptable sensor is found within scanForSecs seconds. It leaves
        /// m_connectionInfo ready for Connect but does not open the connection itself.
        /// </summary>
        public bool Scan(int scanForSecs)
        {
            m_scannedDevices.Clear();
            // Every transport type is enabled, and the scanner repeats its search every two
            // seconds until stopped.
            var scanner = new MultiConnectionScanner();
            scanner.Options = new ScanOptions
            {
                ScanBluetooth = true,
                ScanBluetoothLe = true,
                ScanSerialPorts = true,
                ScanTaltevan24 = true,
                ScanTcpSockets = true,
                ScanUsb = true,
                ScanInterval = TimeSpan.FromSeconds(2),
            };
            // A delegate to a struct's method holds a boxed copy of the struct: OnConnect records
            // what it finds there, and the copy is taken back when the scan ends.
            ScanConnectionHandler onConnect = OnConnect;
            scanner.OnConnection += onConnect;
            scanner.Start();
            var scanStart = DateTime.Now;
            while (true)
            {
                System.Threading.Thread.Sleep(10);
                // Polls the boxed copy every 10 ms, because that copy is the one OnConnect
                // changes.
                if (((TaltevanConnectionHelper)onConnect.Target).connected == true)
                    break;
                var runningTime = DateTime.Now - scanStart;
                if (runningTime.TotalSeconds >= scanForSecs)
                    break;
            }
            scanner.Stop(true);
            // Replaces this instance with the boxed copy, so connected and m_connectionInfo set
            // during the scan become visible here.
            this = (TaltevanConnectionHelper)onConnect.Target;
            return connected;
        }


        /// <summary>
        /// Builds a serial address without scanning, then opens it through Connect. For example,
        /// comIdx 3 gives "COM3" at 57600 baud.
        /// </summary>
        public bool ConnectCom(int comIdx)
        {
            string comStr = string.Format("COM{0}", comIdx);
            m_connectionInfo = new ConnectionInfo(new ConnectionAddress(ConnectionType.Serial, comStr, 0, 57600), DateTime.Now, ConnectionState.Detecting);
            return Connect();
        }

        /// <summary>
        /// Returns false when no matching BLE sensor reports within about five seconds. It rethrows
        /// any error the scanner records, and otherwise opens the found address through Connect.
        /// </summary>
        public bool ConnectBle()
        {
            ConnectionInfo sysAddr = null;
            Console.WriteLine("Looking for BLE system...");
            var scanner = new BluetoothLeScanner();
            // Copied to a local because a lambda inside a struct cannot capture this. sysAddr is
            // written by the callback and polled by the loop below.
            var target_name = deviceName;
            scanner.ScanConnectionHandler = (connection_info) =>
            {
                if (connection_info != null && connection_info.State == ConnectionState.SensorFound)
                {
                    if (target_name.Length == 0 || connection_info.SerialNumber == target_name)
                    {
                        sysAddr = connection_info;
                    }
                }
            };
            scanner.Start();
            // Gives up after BluetoothLeScanner.ConnectToSystem's default of 5000 ms.
            int startTime = Environment.TickCount;
            while (sysAddr == null)
            {
                Thread.Sleep(10);
                // A scanner failure ends the wait by throwing, instead of timing out.
                if (scanner.Error != null)
                    throw scanner.Error;
                if (Environment.TickCount - startTime > 5000)
                    break;
            }
            // The scanner is fully stopped before the connection is opened.
            scanner.Stop();
            scanner.WaitStopped();
            // On timeout m_connectionInfo keeps its earlier value.
            if (sysAddr == null)
                return false;
            Console.WriteLine(string.Format("  address: {0}", sysAddr.ConnectionAddress));
            m_connectionInfo = sysAddr;
            return Connect();
        }



        /// <summary>
        /// Needs m_connectionInfo to be set. Only a C4Exception from opening becomes false; other
        /// exceptions propagate. On success, m_ycp, m_yss, m_sampler, m_datasession,
        /// m_sampleStructure and the beam geometry are ready for StartSampling and the converters.
        /// </summary>
        public bool Connect()
        {
            try
            {
                m_connection = Connection.Connect(m_connectionInfo.ConnectionAddress);
            }
            catch (C4Exception ex)
            {
                Console.WriteLine(string.Format("C4Exception :{0}", ex));
                return false;
            }
            // A connection that returns but is not open gives false with connected still unset.
            if (!m_connection.IsOpen)
                return false;

            m_ycp = m_connection.Ycp;
            m_sysInfo = m_ycp.GetSystemInfo(4000);
            m_yss = new YssMaster(m_connection.Ycp);
            // Any running sampling is stopped before the sampler is built and the setup variables
            // change.
            m_yss.StopSampling(null);
            m_sampler = new YssDataSampler(m_yss);
            // SensorInfo is read only after PreStart.
            m_sampler.PreStart();
            YssSensorInfo yssInfo = m_sampler.SensorInfo;
            if (m_device == DeviceMode.HydroSurveyor)
            {
                // A HydroSurveyor-mode connection to a unit without the hydro option returns false
                // before any setup is written.
                bool hydroEnabled = yssInfo.SensorConfiguration["applicationOptions.enableHydro"].Get<bool>();
                if (!hydroEnabled)
                    return false;
                // Setup HydroSurveyor
                PeldetroValue setup = m_ycp.GetVarValue("Setup");
                setup["DaqSetup"]["AppName"].Set("Hydro");
                m_ycp.SetVarValue("Setup", setup);
            }
            else if (m_device == DeviceMode.RiverSurveyor)
            {
                // Setup RiverSurveyor
                PeldetroValue setup = m_ycp.GetVarValue("Setup");
                setup["DaqSetup"]["AppName"].Set("RS2");
                m_ycp.SetVarValue("Setup", setup);
            }
            else if (m_device == DeviceMode.RS5)
            {
                // The instrument clock is set to the host's local time. The parser is built from
                // the first table's structure, which ConvertSampleRS5 needs.
                m_yss.StopSampling(null);
                // Setup RiverSurveyor 5
                m_ycp.SetVarValue("Time", DateTime.Now);
                rs5parser = new AdpSampleParser(m_sampler.DataSession.Tables[0].Structure);
            }


            m_datasession = m_sampler.DataSession;
            // The matrix array is sized to the reported number of beam sets, replacing the
            // constructor's three slots.
            int ncnt = m_datasession.SensorConfiguration["Info"]["BeamSetInfo"].Count;
            beamToInstMatrix = new Matrix[ncnt];
            for (int i = 0; i < ncnt; i++)
            {
                // Beam sets 1 and 3 are skipped and their matrix slots stay null. Angles go to
                // slot j + i*2, so set 0 fills 0–3 and set 2 fills 4–7, the layout ConvertSample
                // indexes with bt_beam_set*2.
                if (i == 1 || i == 3)
                    continue;
                var info = m_datasession.SensorConfiguration["Info"]["BeamSetInfo"][i];
                float[] elev = new float[4];
                float[] azi = new float[4];
                for (int j = 0; j < 4; j++)
                {
                    // Angles are read in radians, with 0.1 used when a value is missing.
                    elev[j] = info.GetItemValue<float>(string.Format("beamElevation.{0}", j), "rad", 0.1f);
                    azi[j] = info.GetItemValue<float>(string.Format("beamAzimuth.{0}", j), "rad", 0.1f);
                    beamElevations[j + i * 2] = elev[j];
                    beamAzimuths[j + i * 2] = azi[j];
                }
                beamToInstMatrix[i] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elev, azi, SystemOrientation.Up);
            }
            // This structure is what ConvertRawToM9Sample rebuilds samples from and what
            // StructureToRaw serializes.
            m_sampleStructure = m_datasession.Tables[0].Structure;

            connected = true;
            return true;
        }

        /// <summary>
        /// Drops the protocol objects and closes the link only when the connected flag is set.
        /// m_sampler and m_connectionInfo are kept.
        /// </summary>
        public void Disconnect()
        {
            m_ycp = null;
            m_yss = null;
            m_sysInfo = null;
            if (connected)
                m_connection.Close();
            m_connection = null;
            connected = false;
        }

        /// <summary>
        /// Needs a prior successful Connect. Each call subscribes OnSample again, so handlers
        /// accumulate over repeated calls.
        /// </summary>
        public void StartSampling()
        {
            var st = new YssSampleTimings { sampleDuration = sampleRate, timeBetweenSamples = 0 };
            m_yss.SetSampleTimings(st, null);
            // As in Scan, the handler is bound to a boxed copy and reaches this instance only
            // through the shared sample queue.
            m_sampler.OnSample += OnSample;
            m_sampler.Start();
        }

        /// <summary>
        /// Safe to call before Connect or after Disconnect, since each object is checked for null
        /// first.
        /// </summary>
        public void StopSampling()
        {
            if (m_yss != null)
                m_yss.StopSampling(null);
            if (m_sampler != null)
                m_sampler.Stop(null);
        }

        /// <summary>
        /// Ignored until connection info exists. A running sampler is stopped, given the new path
        /// and restarted. A null or empty filename clears the recording path.
        /// </summary>
        public void SetRecordingFile(string filename)
        {
            if (m_connectionInfo == null)
                return;
            bool restart = m_sampler.IsRunning;
            if (restart)
                StopSampling();
            if (filename != null && filename.Length > 0)
                m_sampler.RecordingPath = filename;
            else
                m_sampler.RecordingPath = null;
            if (restart)
                m_sampler.Start();

        }

        /// <summary>
        /// Loads a recorded file instead of a live connection. It decides the device mode, builds
        /// beam matrices from the file's configuration and queues every sample of the first table.
        /// It returns false when loading fails or there are no tables.
        /// </summary>
        public bool OpenFile(string filename)
        {
            m_datasession = DataSession.LoadYdffFile(filename);
            if (m_datasession == null)
            {
                OutputDebugString("failed to create datasession");
                return false;
            }
            // An instrument type of "RS2" selects RS5 conversion. A first table named
            // "RiverSample" selects RiverSurveyor. Otherwise the mode from SetDevice, or the
            // default, stays.
            if (m_datasession.InstrumentInfo.InstrumentType.CompareTo("RS2") == 0)
                m_device = DeviceMode.RS5;
            else
            {
                if (m_datasession.Tables.Length != 0)
                {
                    if (m_datasession.Tables[0].Name == "RiverSample")
                        m_device = DeviceMode.RiverSurveyor;
                }
            }

            if (m_device == DeviceMode.RS5)
                rs5parser = new AdpSampleParser(m_datasession.Tables[0].Structure);
            else
                rs5parser = null;

            // The mode is already changed when this check returns false.
            if (m_datasession.Tables == null || m_datasession.Tables.Length == 0)
            {
                OutputDebugString("datasession has no sample tables");
                return false;
            }
            m_sampleStructure = m_datasession.Tables[0].Structure;
            int ncnt = m_datasession.SensorConfiguration["Info.BeamSetInfo"].Count;
            beamToInstMatrix = new Matrix[ncnt];
            int beamElevatedCount = 0;
            for (int i = 0; i < ncnt; i++)
            {
                var info = m_datasession.SensorConfiguration["Info.BeamSetInfo"][i];
                // Only beam sets with at least four beams get a matrix. Others leave a null slot.
                if ((int)info["BeamCount"] >= 4)
                {
                    float[] elev = new float[4];
                    float[] azi = new float[4];
                    for (int j = 0; j < 4; j++)
                    {
                        elev[j] = info.GetItemValue<float>(string.Format("beamElevation.{0}", j), "rad", 0.1f);
                        azi[j] = info.GetItemValue<float>(string.Format("beamAzimuth.{0}", j), "rad", 0.1f);
                        // Angles are packed in order of appearance and capped at eight, so the
                        // first two qualifying beam sets fill slots 0–3 and 4–7.
                        if (beamElevatedCount < 8)
                        {
                            beamElevations[beamElevatedCount] = elev[j];
                            beamAzimuths[beamElevatedCount] = azi[j];
                            ++beamElevatedCount;
                        }
                    }
                    beamToInstMatrix[i] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elev, azi, SystemOrientation.Up);
                }
            }
            // Anything queued earlier is discarded before the file's samples are added.
            m_Samples.Clear();
            foreach (YdfSample sample in m_datasession.Tables[0].Samples)
                m_Samples.Enqueue(sample);
            return true;
        }

        Matrix[] beamToInstMatrix;
        double[] beamElevations;
        double[] beamAzimuths;
        /// <summary>
        /// Both caller buffers need at least twelve entries. Stored slots 0–3 go to indices 0–3 and
        /// slots 4–7 go to indices 8–11, while 4–7 are not written.
        /// </summary>
        public void GetBeamAngles(double* elevation, double* azimuth)
        {
            for (int i = 0; i < 4; i++)
            {
                elevation[i] = beamElevations[i];
                azimuth[i] = beamAzimuths[i];
            }
            for (int i = 4; i < 8; i++)
            {
                elevation[i+4] = beamElevations[i];
                azimuth[i+4] = beamAzimuths[i];
            }
        }
        /// <summary>
        /// Reads indices 0–3 for beam set 0 and 8–11 for beam set 2, the same layout GetBeamAngles
        /// writes. It stores the values, then rebuilds matrix slots 0 and 2 from them.
        /// </summary>
        public void SetBeamAngles(double* elevation, double* azimuth)
        {
            float[] elevationF = new float[4];
            float[] azimuthF = new float[4];
            // Set beam to world matricise.
            for (int i = 0; i < 4; i++)
            {
                elevationF[i] =(float) (beamElevations[i] = elevation[i]);
                azimuthF[i] = (float)(beamAzimuths[i] = azimuth[i]);
            }
            try
            {
                beamToInstMatrix[0] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elevationF, azimuthF, SystemOrientation.Up);
            }
            catch (Exception ex)
            {
                // If the matrix cannot be built, elevations are refilled via SetAll with 0.43633
                // and azimuths set to 0, π/2, π and 3π/2. The stored angle arrays are replaced
                // with those defaults.
                elevationF.SetAll(0.43633f, 0, -1);
                var azimuths = new float[] { 0, (float)(Math.PI / 2), (float)(Math.PI), (float)(3 * Math.PI / 2) };
                beamElevations = Array.ConvertAll(elevationF, x => (double)x);
                beamAzimuths = Array.ConvertAll(azimuths, x => (double)x);
                beamToInstMatrix[0] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elevationF, azimuths, SystemOrientation.Up);
            }
            for (int i = 4; i < 8; i++)
            {
                elevationF[i - 4] = (float)(beamElevations[i] = elevation[i+4]);
                azimuthF[i - 4] = (float)(beamAzimuths[i] = azimuth[i+4]);
            }
            try
            {
                beamToInstMatrix[2] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elevationF, azimuthF, SystemOrientation.Up);
            }
            catch (Exception ex)
            {
                // Same fallback for beam set 2, with azimuths offset by π/4: π/4, 3π/4, 5π/4 and
                // 7π/4.
                elevationF.SetAll(0.43633f, 0, -1);
                var azimuths = new float[] { (float)(Math.PI / 4), (float)(Math.PI * 3 / 4), (float)((Math.PI * 5 / 4)), (float)(Math.PI * 7 / 4) };
                beamElevations = Array.ConvertAll(elevationF, x=>(double)x);
                beamAzimuths = Array.ConvertAll(azimuths, x => (double)x);
                beamToInstMatrix[2] = Processing.CoordinateSystems.SetupBeamToXyzMatrix(4, elevationF, azimuths, SystemOrientation.Up);
            }
        }



        /// <summary>
        /// Packs four values into 8-bit lanes with element 0 in the lowest byte. Because values are
        /// added and not masked, a value above 255 carries into the next lane up.
        /// </summary>
        internal ulong EncodeCell(UInt16[] vel)
        {
            UInt64 velCells = 0;
            for (int i = 0; i < 4; ++i)
            {
                velCells <<= 8;
                velCells += (UInt64)vel[3 - i];
            }
            return velCells;
        }
        /// <summary>
        /// Each value is reinterpreted as UInt16 before the add, so -1 adds 0xFFFF. The lanes are
        /// still shifted by only 8 bits.
        /// </summary>
        internal ulong EncodeCell(short[] vel)
        {
            UInt64 velCells = 0;
            for (int i = 0; i < 4; ++i)
            {
                velCells <<= 8;
                velCells += (UInt16)vel[3 - i];
            }
            return velCells;
        }
        /// <summary>
        /// Rounds each value to Int16 and packs it into a 16-bit lane, element 0 lowest, with
        /// negatives in two's complement. For example, {1, -1, 0, 2} gives 0x00020000FFFF0001.
        /// </summary>
        internal ulong EncodeCell(float[] vel)
        {
            UInt64 velCells = 0;
            for (int i = 0; i < 4; ++i)
            {
                UInt16 v = (UInt16)(Int16)System.Math.Round(vel[3 - i]);
                velCells <<= 16;
                velCells += (UInt64)v;
            }
            return velCells;
        }

        /// <summary>
        /// HydroSurveyor converter. It reads flat dotted fields of the sample, scales angles and
        /// temperature by 100 and voltages by 1000, and fills bottom-track velocities into btVel in
        /// mm/s. It returns false when the profile or GPS burst is missing.
        /// </summary>
        internal bool ConvertSampleHS(YdfSample sample, M9Sample* m9Sample, float[] btVel)
        {
            (*m9Sample).sos = (UInt16)sample.ReadFieldOrDefault(0, "Sensors.SoundSpeed", "m/s");
            (*m9Sample).pitch = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Pitch", "deg").ToDouble() * 100.0);
            (*m9Sample).roll = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Roll", "deg").ToDouble() * 100.0);
            (*m9Sample).heading = (UInt16)(sample.ReadFieldOrDefault(-1, "Sensors.Heading", "deg").ToDouble() * 100.0);
            (*m9Sample).tempurature = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Temp", "C").ToDouble() * 100.0);
            (*m9Sample).batteryV = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Batt", "v").ToDouble() * 1000.0);
            (*m9Sample).vbRange = sample.ReadFieldOrDefault(0, "VB.Range", "m").ToFloat();

            (*m9Sample).pcmV = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Pcm-MinVoltage", "v").ToDouble() * 1000.0);
            (*m9Sample).baseV = (Int16)(sample.ReadFieldOrDefault(0, "Sensors.Base-MinVoltage", "v").ToDouble() * 1000.0);
            (*m9Sample).beam_set = (byte)(sample.ReadField("ADP.BeamSetId"));
            (*m9Sample).profile_type = (byte)(sample.ReadField("ADP.ProfileType"));
            (*m9Sample).cell_len = (UInt16)(sample.ReadField("ADP.CellSize", "mm"));

            (*m9Sample).blanking_len = (Int16)(sample.ReadField("ADP.BlankingDistance", "mm"));
            (*m9Sample).coords = COORDINATES.COOR_INST;

            (*m9Sample).bt_beam_set = (byte)(sample.ReadField("BT.BeamSetId"));
            (*m9Sample).beam1Range = (float)sample.ReadField("BT.Range", "m", 0);
            (*m9Sample).beam2Range = (float)sample.ReadField("BT.Range", "m", 1);
            (*m9Sample).beam3Range = (float)sample.ReadField("BT.Range", "m", 2);
            (*m9Sample).beam4Range = (float)sample.ReadField("BT.Range", "m", 3);
            // btVel is left in beam coordinates here; ConvertSample transforms it afterwards.
            for (int i = 0; i < 4; ++i)
            {
                btVel[i] = (float)sample.ReadField("BT.vel", "mm/s", i);
            }
            (*m9Sample).trans_len = (UInt16)(sample.ReadField("ADP.PulseLength", "mm"));
            (*m9Sample).transDepth = (UInt16)(sample.ReadField("ADP.BlankingDistance", "mm"));
            (*m9Sample).beam1BtNoise = (float)sample.ReadField("Noise.BtNoiseLevel", "", 0); ;
            (*m9Sample).beam2BtNoise = (float)sample.ReadField("Noise.BtNoiseLevel", "", 1); ;
            (*m9Sample).beam3BtNoise = (float)sample.ReadField("Noise.BtNoiseLevel", "", 2); ;
            (*m9Sample).beam4BtNoise = (float)sample.ReadField("Noise.BtNoiseLevel", "", 3); ;
            (*m9Sample).beam1AdpNoise = (float)sample.ReadField("Noise.AdpNoiseLevel", "", 0); ;
            (*m9Sample).beam2AdpNoise = (float)sample.ReadField("Noise.AdpNoiseLevel", "", 1); ;
            (*m9Sample).beam3AdpNoise = (float)sample.ReadField("Noise.AdpNoiseLevel", "", 2); ;
            (*m9Sample).beam4AdpNoise = (float)sample.ReadField("Noise.AdpNoiseLevel", "", 3); ;
            (*m9Sample).beam1Intens = ((float)sample.ReadField("BT.Strength", "", 0)) - (*m9Sample).beam1BtNoise;
            (*m9Sample).beam2Intens = ((float)sample.ReadField("BT.Strength", "", 1)) - (*m9Sample).beam2BtNoise;
            (*m9Sample).beam3Intens = ((float)sample.ReadField("BT.Strength", "", 2)) - (*m9Sample).beam3BtNoise;
            (*m9Sample).beam4Intens = ((float)sample.ReadField("BT.Strength", "", 3)) - (*m9Sample).beam4BtNoise;

            // Without an "ADPProfile" burst the conversion fails before any cells or GPS are
            // written.
            int burstIndex = NamedObjectArrayExtensions.IndexOfName(sample.Bursts, "ADPProfile");
            if (burstIndex < 0)
                return false;
            var profileBurst = sample.Bursts[burstIndex];

            (*m9Sample).no_cells = (byte)profileBurst.SampleCount;
            // Cells beyond maxCells are dropped even though no_cells keeps the full count.
            for (int i = 0; i < (*m9Sample).no_cells && i < (*m9Sample).maxCells; ++i)
            {
                YdfSample cell = profileBurst.Samples[i];
                float[] vel = cell.ReadFieldArray<float>(cell.Structure.GetFieldAccess("Vel", "mm/s"), 4);
                UInt16[] amp = cell.ReadFieldArray<UInt16>(cell.Structure.GetFieldAccess("Amp"), 4);
                // The matrix is chosen by the sample's beam-set id, so that slot must have been
                // built by Connect, OpenFile or SetBeamAngles.
                vel = Processing.CoordinateSystems.TransformVelocity(vel, beamToInstMatrix[(*m9Sample).beam_set]);
                (*m9Sample).vels[i] = EncodeCell(vel);
                (*m9Sample).amps[i] = EncodeCell(amp);
            }

            // In this mode a missing GPS burst fails the whole sample, whereas ConvertSampleRS
            // only sets gpsCnt to 0.
            burstIndex = NamedObjectArrayExtensions.IndexOfName(sample.Bursts, "GpsNavData");
            if (burstIndex < 0)
                return false;
            var gpsBurst = sample.Bursts[burstIndex];
            (*m9Sample).gpsCnt = (byte)gpsBurst.SampleCount;
            // These three values are read once per sample and copied into every GPS fix below.
            var hdop = (double)sample.ReadFieldOrDefault(0, "GPS.GgaHorizDilution");
            var geoidH = (double)sample.ReadFieldOrDefault(0, "GPS.GgaHeightOfGeoid");
            var satCnt = (int)sample.ReadFieldOrDefault(0, "GPS.GgaSateliteCount");
            (*m9Sample).latitude = (double)sample.ReadFieldOrDefault(0, "GPS.GgaLatitude");
            (*m9Sample).longitude = (double)sample.ReadFieldOrDefault(0, "GPS.GgaLongitude");
            (*m9Sample).latitude = Math.Floor((*m9Sample).latitude / 100) + ((*m9Sample).latitude % 100 / 60);
            (*m9Sample).longitude = Math.Floor((*m9Sample).longitude / 100) + ((*m9Sample).longitude % 100 / 60);
            // The two lines above turn the GGA ddmm.mmmm form into degrees: 4530.0 gives 45 +
            // 30/60 = 45.5. Each hemisphere field is read with 0x4E or 0x45 as its default and
            // compared with that same value, so a missing field keeps the sign positive.
            if (sample.ReadFieldOrDefault((ushort)0x4E, "GPS.GgaNs") != (ushort)0x4E)
                (*m9Sample).latitude = -(*m9Sample).latitude;
            if (sample.ReadFieldOrDefault((ushort)0x45, "GPS.GgaEw") != (ushort)0x45)
                (*m9Sample).longitude = -(*m9Sample).longitude;
            // Per-fix latitude and longitude are copied as stored, without the degree conversion
            // above. The fix time is the timestamp times 1000, truncated to int.
            for (int i = 0; i < (*m9Sample).gpsCnt && i < (*m9Sample).maxGPS; ++i)
            {
                YdfSample gpsSample = gpsBurst.Samples[i];
                (*m9Sample).gps[i].GPSTime = (int)(gpsSample.ReadField("GgaTimeStamp").ToDouble() * 1000);
                (*m9Sample).gps[i].latitude = (double)gpsSample.ReadField("GgaLatitude");
                (*m9Sample).gps[i].longitude = (double)gpsSample.ReadField("GgaLongitude");
                (*m9Sample).gps[i].altitude = (double)gpsSample.ReadField("GgaAltitude");
                (*m9Sample).gps[i].quality = (int)gpsSample.ReadField("GgaQuality");
                (*m9Sample).gps[i].geoidH = geoidH;
                (*m9Sample).gps[i].satCnt = satCnt;
                (*m9Sample).gps[i].hdop = hdop;
            }
            return true;
        }

        /// <summary>
        /// Wraps an angle into 0–360 and scales it to hundredths. For example, -30 becomes 330 and
        /// then 33000.
        /// </summary>
        internal UInt16 DegToUshort(double val)
        {
            while (val < 0.0)
                val += 360.0;
            while (val > 360.0)
                val -= 360.0;
            return (UInt16)(val * 100);
        }

        /// <summary>
        /// Wraps an angle into −180 to 180 and scales it to hundredths. For example, 190 becomes
        /// −170 and then −17000.
        /// </summary>
        internal Int16 DegToShort(double val)
        {
            while (val < -180.0)
                val += 360.0;
            while (val > 180.0)
                val -= 360.0;
            return (Int16)(val * 100);
        }


        /// <summary>
        /// RiverSurveyor converter. Values come from named bursts, and a missing burst zeroes its
        /// fields instead of failing. Only the cells burst is required. Battery voltage and
        /// bottom-track intensities are written as 0.
        /// </summary>
        internal bool ConvertSampleRS(YdfSample sample, M9Sample* m9Sample, float[] btVel)
        {
            YdfSample adpSensor = null;
            YdfSample adpProfile = null;
            YdfSample vbSample = null;
            YdfSample btSample = null;
            YdfSample pcmSample = null;

            YdfBurstData adpCellsBurst = null;
            // Only bursts with at least one sample are considered. Most keep just their first
            // sample.
            for (int i = 0; i < sample.Bursts.Length; ++i)
            {
                var n = sample.Bursts[i].Name;
                if (sample.Bursts[i].SampleCount >= 1)
                {
                    if (n == "AdpSensors")
                        adpSensor = sample.Bursts[i].Samples[0];
                    else if (n == "DepthSounder")
                        vbSample = sample.Bursts[i].Samples[0];
                    else if (n == "AdpProfile")
                        adpProfile = sample.Bursts[i].Samples[0];
                    else if (n == "AdpCells")
                        adpCellsBurst = sample.Bursts[i];
                    else if (n == "AdpBtrack")
                        btSample = sample.Bursts[i].Samples[0];
                    else if (n == "PcmStats")
                        pcmSample = sample.Bursts[i].Samples[0];
                }
            }
            if (adpSensor != null)
            {
                (*m9Sample).sos = (UInt16)adpSensor.ReadFieldOrDefault((ushort)0, 
                    "SoundSpeed", "m/s");
                (*m9Sample).pitch = DegToShort(adpSensor.ReadFieldOrDefault(0, "Pitch", "deg").ToDouble());
                (*m9Sample).roll = DegToShort(adpSensor.ReadFieldOrDefault(0, "Roll", "deg").ToDouble());
                (*m9Sample).heading = DegToUshort(adpSensor.ReadFieldOrDefault(-1, 
                    "Heading", "deg").ToDouble());
                (*m9Sample).tempurature = (Int16)(adpSensor.ReadFieldOrDefault((ushort)0, "Temperature", "C").ToDouble() * 100.0);
            }
            else
            {
                (*m9Sample).sos  = 0;
                (*m9Sample).pitch = 0;
                (*m9Sample).roll = 0;
                (*m9Sample).heading = 0;
                (*m9Sample).tempurature = 0;
            }
            (*m9Sample).batteryV = 0;
 
            // Range is read without units and divided by 1000.
            if (vbSample != null)
            {
                (*m9Sample).vbRange = vbSample.ReadFieldOrDefault((ushort)0, 
                    "Range").ToFloat() / 1000;
                (*m9Sample).vbIntensity = vbSample.ReadFieldOrDefault((ushort)0, 
                    "Strength").ToFloat();
            }
            else
            {
                (*m9Sample).vbRange = 0;
                (*m9Sample).vbIntensity = 0;
            }


            if (pcmSample != null)
            {
                (*m9Sample).pcmV = (Int16)(pcmSample.ReadFieldOrDefault((ushort)0, "Pcm-MinVoltage", "v").ToDouble() * 1000.0);
                (*m9Sample).baseV = (Int16)(pcmSample.ReadFieldOrDefault((ushort)0, "Base-MinVoltage", "v").ToDouble() * 1000.0);
            }
            else
            {
                (*m9Sample).pcmV = 0;
                (*m9Sample).baseV = 0;
            }

            // A transducer type of 0 maps to beam set 0 and anything else to beam set 2, the two
            // slots that Connect builds matrices for.
            if (adpProfile != null)
            {
                (*m9Sample).beam_set = (byte)((byte)adpProfile.ReadField("TransducerType") == 0 ? 0 : 2);
                (*m9Sample).cell_len = (UInt16)(adpProfile.ReadField("CellSize", "mm"));
                (*m9Sample).blanking_len = (Int16)(adpProfile.ReadField("BlankDistance", "mm"));
                (*m9Sample).trans_len = (UInt16)(adpProfile.ReadField("TransmitLength", "mm"));
                (*m9Sample).transDepth = (UInt16)(adpProfile.ReadField("BlankDistance", "mm"));
            }
            else
            {
                (*m9Sample).beam_set = 0;
                (*m9Sample).cell_len = 0;
                (*m9Sample).blanking_len = 0;
                (*m9Sample).trans_len = 0;
                (*m9Sample).transDepth = 0;
            }

            (*m9Sample).profile_type = 0;
            (*m9Sample).coords = COORDINATES.COOR_INST;

            if (btSample != null)
            {
                (*m9Sample).bt_beam_set = (byte)((byte)btSample.ReadFieldOrDefault((ushort)0, "TransducerType") == 0 ? 0 : 2);
                (*m9Sample).beam1Range = (float)((double)btSample.ReadFieldOrDefault((ushort)0, 
                    "BeamRange", "", 0) / 1000.0f);
                (*m9Sample).beam2Range = (float)((double)btSample.ReadFieldOrDefault((ushort)0,
                    "BeamRange", "", 1) / 1000.0f);
                (*m9Sample).beam3Range = (float)((double)btSample.ReadFieldOrDefault((ushort)0,
                    "BeamRange", "", 2) / 1000.0f);
                (*m9Sample).beam4Range = (float)((double)btSample.ReadFieldOrDefault((ushort)0,
                    "BeamRange", "", 3) / 1000.0f);
                for (int i = 0; i < 4; ++i)
                {
                    btVel[i] = (float)btSample.ReadField("AdpBtrack.vel","",i);
                }
            }
            else
            {
                (*m9Sample).bt_beam_set = 0;
                (*m9Sample).beam1Range = 0;
                (*m9Sample).beam2Range = 0;
                (*m9Sample).beam3Range = 0;
                (*m9Sample).beam4Range = 0;
                // Without bottom track, btVel is zeroed so ConvertSample transforms zeros.
                btVel[0] = btVel[1] = btVel[2] = btVel[3] = 0;
            }
            (*m9Sample).beam1Intens = (*m9Sample).beam2Intens = (*m9Sample).beam3Intens = (*m9Sample).beam4Intens = 0;
            

            // Without the cells burst the sample is rejected, even if sensors and bottom track
            // were filled.
            int burstIndex = NamedObjectArrayExtensions.IndexOfName(sample.Bursts, "ADPCells");
            if (burstIndex < 0)
                return false;
            var profileBurst = sample.Bursts[burstIndex];

            (*m9Sample).no_cells = (byte)profileBurst.SampleCount;
            for (int i = 0; i < (*m9Sample).no_cells && i < (*m9Sample).maxCells; ++i)
            {
                YdfSample cell = profileBurst.Samples[i];
                float[] vel = cell.ReadFieldArray<float>(cell.Structure.GetFieldAccess("Vel"), 4);
                UInt16[] amp = cell.ReadFieldArray<UInt16>(cell.Structure.GetFieldAccess("Amp"), 4);
                vel = Processing.CoordinateSystems.TransformVelocity(vel, beamToInstMatrix[(*m9Sample).beam_set]);
                (*m9Sample).vels[i] = EncodeCell(vel);
                (*m9Sample).amps[i] = EncodeCell(amp);
            }

            // Both the "GpsNav" fix burst and the "Gps" sensor burst are needed. If either is
            // missing, the sample succeeds with gpsCnt 0 and the earlier position fields are left
            // unset.
            burstIndex = NamedObjectArrayExtensions.IndexOfName(sample.Bursts, "GpsNav");
            if (burstIndex < 0)
            {
                (*m9Sample).gpsCnt = 0;
                return true;
            }
            var gpsBurst = sample.Bursts[burstIndex];

            burstIndex = NamedObjectArrayExtensions.IndexOfName(sample.Bursts, "Gps");
            if (burstIndex < 0)
            {
                (*m9Sample).gpsCnt = 0;
                return true;
            }
            var gpsSens = sample.Bursts[burstIndex].Samples[0];
            (*m9Sample).gpsCnt = (byte)gpsBurst.SampleCount;
            if ((*m9Sample).gpsCnt > 0)
            {
                // hdop is read from the parent sample's dotted field, while geoid height,
                // satellite count and position come from the first "Gps" sample.
                var hdop = (double)sample.ReadFieldOrDefault((ushort)0, "GPS.GgaHorizDilution");
                var geoidH = (double)gpsSens.ReadFieldOrDefault((ushort)0, "GgaHeightOfGeoid");
                var satCnt = (int)gpsSens.ReadFieldOrDefault((ushort)0, "GgaSateliteCount");
                (*m9Sample).latitude = (double)gpsSens.ReadFieldOrDefault((ushort)0, "GgaLatitude");
                (*m9Sample).longitude = (double)gpsSens.ReadFieldOrDefault((ushort)0, "GgaLongtitude");
                for (int i = 0; i < (*m9Sample).gpsCnt && i < (*m9Sample).maxGPS; ++i)
                {
                    var gpsS = (DateTime)(gpsBurst.Samples[i].ReadField("GgaTimeStamp"));
                    // Time is packed as hhmmss: 13:45:07 gives 134507.
                    var gpsInt = (gpsS.Hour * 10000) + (gpsS.Minute * 100) + gpsS.Second;
                    (*m9Sample).gps[i].GPSTime = gpsInt;
                    (*m9Sample).gps[i].latitude = (double)gpsBurst.Samples[i].ReadField("GgaLatitude");
                    (*m9Sample).gps[i].longitude = (double)gpsBurst.Samples[i].ReadField("GgaLongitude");
                    (*m9Sample).gps[i].altitude = (double)gpsBurst.Samples[i].ReadField("GgaAltitude");
                    (*m9Sample).gps[i].quality = (int)gpsBurst.Samples[i].ReadField("GgaQuality");
                    (*m9Sample).gps[i].geoidH = geoidH;
                    (*m9Sample).gps[i].satCnt = satCnt;
                    (*m9Sample).gps[i].hdop = hdop;
                }
            }
            return true;
        }

        /// <summary>
        /// A positive pulse lag gives no lag. With a code length above 1, a negative pulse lag
        /// doubles the correlation lag and a zero pulse lag keeps it. Short codes keep the
        /// correlation lag. For example, pulseLag -1, codeLength 3 and correlationLag 0.2 give 0.4.
        /// </summary>
        private double GetProcessingLag(double pulseLag, double codeLength, double correlationLag)
        {
            if (pulseLag > 0)
                return 0.0;             // FM Markers.. depth is important and not lag
            else if (codeLength > 1)    // Mid/Long profiles
                return (pulseLag < 0) ? 2 * correlationLag : correlationLag;
            else
                return correlationLag;  // Short profiles
        }

        /// <summary>
        /// Copies a float array into a new double array of the same length; an empty input gives an
        /// empty result.
        /// </summary>
        private double[] F2DCast(float[] f)
        {
            double[] result = new double[f.Length];
            for (int i = 0; i < f.Length; ++i)
                result[i] = f[i];
            return result;
        }

        /// <summary>
        /// Returns row index of a two-dimensional array as a new array. A 4x10 array gives ten
        /// values.
        /// </summary>
        private double[] Slice(double[,] arr, int index)
        {
            return Enumerable.Range(0, arr.GetUpperBound(1) + 1)
                   .Select(j => arr[index, j])
                   .ToArray();
        }

        /// <summary>
        /// Builds one resolver input from the profileIndex-th pair of ADP settings and cell
        /// profiles, 0 to 3. It reorganizes the per-cell, per-beam data into per-beam rows and adds
        /// expected velocity std and ste from a performance model.
        /// </summary>
        private SP5Profile ConstructExternalResolverProfileFromAdpProfile(AdpSample adpSample, int profileIndex, ProfileType profileType)
        {
            var adps = new AdpSample.ADP[] { adpSample.adp_0, adpSample.adp_1, adpSample.adp_2, adpSample.adp_3 };
            var adpProfiles = new AdpSample.AdpProfile[4][] { adpSample.adpProfile_0, adpSample.adpProfile_1, adpSample.adpProfile_2, adpSample.adpProfile_3 };

            var adpProf = adpProfiles[profileIndex];
            var adp = adps[profileIndex];

            var processinLag = GetProcessingLag(adp.pulseLag_m, adp.codeLength, adp.correlationLag_m);
            // FM profiles, marked by a positive pulse lag, use a resolver cell size of 1; others
            // use 4.
            var cellSize = (adp.pulseLag_m > 0) ? 1 : 4; // For FM.. set SP5 processing cellsize to 1. Otherwise.. 4.
            var beamAngleRad = (Double)0.4363323129985824;
            var cosBeam = System.Math.Cos(beamAngleRad);
            var perfModel = new SP5Resolver.SP5PerformanceModel(
                3000000,
                cellSize,
                0.0,
                cosBeam,
                adp.pings,
                adp.codeLength,
                adp.codeSeparation,
                adp.codeRepetitions,
                adp.blankingDistance_m,
                adp.pulseLength_m,
                adp.correlationLag_m,
                adp.pulseLag_m,
                adp.cellSize_m,
                adp.cellStart_m,
                adp.velAmbiguity_mps
            );

            SP5Profile.BeamProfile[] beamProfileArray = new SP5Profile.BeamProfile[4];

            // Arrays are beam by cell, so each beam's row can be sliced into a BeamProfile.
            double[,] snrArray = new double[4, adpProf.Length];
            double[,] velArray = new double[4, adpProf.Length];
            double[,] velStdArray = new double[4, adpProf.Length];
            double[,] corrArray = new double[4, adpProf.Length];
            double[,] eBstd = new double[4, adpProf.Length];
            double[,] eBste = new double[4, adpProf.Length];

            for (var k = 0; k < adpProf.Length; k++)
            {
                for (var i = 0; i < 4; i++)
                {
                    snrArray[i, k] = (Double)adpProf[k].snr_db[i];
                    velArray[i, k] = (Double)adpProf[k].vel_mps[i];
                    velStdArray[i, k] = (Double)adpProf[k].velStd_mps[i];
                    var corrPct = (Double)adpProf[k].corScore_pct[i];
                    corrArray[i, k] = corrPct;
                    // Only the model gets the correlation times 100; corrArray keeps the value as
                    // read.
                    corrPct = corrPct * 100;
                    // A model failure for one beam and cell sets that entry's expected std and ste
                    // to 0, without dropping the profile.
                    try
                    {
                        eBstd[i, k] = perfModel.ComputeExpectedBeamVelocitySTD(corrPct);
                        eBste[i, k] = perfModel.ComputeExpectedBeamVelocitySTE(corrPct);
                    }
                    catch (Exception e)
                    {
                        eBstd[i, k] = 0;
                        eBste[i, k] = 0;
                    }
                }
            }

            for (int i = 0; i < 4; i++)
                beamProfileArray[i] = new SP5Profile.BeamProfile(Slice(snrArray, i), Slice(velArray, i), Slice(velStdArray, i), Slice(corrArray, i), Slice(eBstd, i), Slice(eBste, i));

            int pingCount = adp.pings;
            int beamSetId = adp.beamSetId;
            int codeLen = adp.codeLength;
            int codeSep = adp.codeSeparation;
            int codeRep = adp.codeRepetitions;
            double blankingDistance = adp.blankingDistance_m;
            double pulseLength = adp.pulseLength_m;
            double processingLag = processinLag;

            // The profile is marked as already resolved and velocity-combined, using the
            // processing lag computed above.
            return new SP5Profile(pingCount, beamSetId, codeLen, codeSep, codeRep, blankingDistance, pulseLength, adp.pulseLag_m, processingLag, adp.correlationLag_m,
                                         adp.cellSize_m, adp.cellStart_m, adp.velAmbiguity_mps, profileType, ResolveLevel.Resolved, CombineLevel.Velocity, beamProfileArray);
        }

        /// <summary>
        /// Picks a single depth for the resolver, from bottom-track beam ranges when bottom track
        /// has good pings and otherwise from the vertical beam. It returns 2e+30 when neither
        /// applies. beamDepths returns the four bottom-track ranges, or 2e+30 in each slot.
        /// </summary>
        private void FindProfileDepth(AdpSample adpSample, out Double depth, out Double[] beamDepths)
        {
            var currentActiveBeamConfig = 0;
            var errVal = 2e+30;
            var lastGoodDepth = errVal;
            var depthToUse = errVal;
            var btSample = adpSample.bt_0;
            var brs = new double[] { errVal, errVal, errVal, errVal };

            if (btSample.goodPings[0] > 0)
            {
                brs = F2DCast(btSample.range_m);
                var goodBrs = brs.Where(r => r < errVal).ToArray();
                // With four usable ranges the second smallest is taken. For example, {3.1, 2.0,
                // 3.3, 3.2} gives 3.1. With no usable range, Min throws, and ConvertSampleRS5
                // turns that into false.
                if (goodBrs.Length >= 4)
                    depthToUse = goodBrs.OrderBy(v => v).Skip(1).First(); // second min on assumption that minimum is FM marker reflection
                else
                    depthToUse = goodBrs.Min();
            }
            else if (adpSample.vb.goodPings > 0)
            {
                depthToUse = adpSample.vb.range_m;
            }

            // The beam-config and last-good-depth state start fresh on each call, so the depth
            // returned is the one chosen above, or 2e+30 when none was.
            if (depthToUse >= errVal)
            {
                currentActiveBeamConfig = Math.Max(0, currentActiveBeamConfig - 1);
                depthToUse = lastGoodDepth;
            }
            else
            {
                currentActiveBeamConfig = Math.Min(3, currentActiveBeamConfig + 1);
                if ((currentActiveBeamConfig < 3) && (lastGoodDepth < errVal))
                    depthToUse = lastGoodDepth;
                else
                    lastGoodDepth = depthToUse;
            }
            depth = depthToUse;
            beamDepths = brs;
        }

        /// <summary>
        /// RS5 converter. It parses the raw sample, copies sensors, bottom track and GPS, and
        /// merges the four profiles into one through SP5Resolver. It returns false on a parse
        /// failure, any resolver exception, a null result or zero cells. It needs rs5parser, which
        /// only RS5 mode creates.
        /// </summary>
        internal bool ConvertSampleRS5(YdfSample sample, M9Sample* m9Sample, float[] btVel)
        {
            AdpSample adpSample = rs5parser.ParseSample(sample);
            if (adpSample == null)
                return false;
            (*m9Sample).sample_no = (Int16)adpSample.sampleNumber;
            (*m9Sample).sos = (UInt16)adpSample.sensors.soundSpeed_mps;
            (*m9Sample).tempurature = (Int16)(adpSample.sensors.temperature_C * 100.0);
            (*m9Sample).batteryV = (Int16)(adpSample.sensors.battery_V * 1000.0);
            (*m9Sample).pitch = (Int16)(adpSample.compass.pitch_deg * 100.0);
            (*m9Sample).roll = (Int16)(adpSample.compass.roll_deg * 100.0);
            (*m9Sample).heading = (UInt16)(adpSample.compass.heading_deg * 100.0);

            (*m9Sample).vbRange = adpSample.vb.range_m;
            (*m9Sample).vbIntensity = adpSample.vb.strength_dB;
            (*m9Sample).beam1Range = adpSample.bt_0.range_m[0];
            (*m9Sample).beam2Range = adpSample.bt_0.range_m[1];
            (*m9Sample).beam3Range = adpSample.bt_0.range_m[2];
            (*m9Sample).beam4Range = adpSample.bt_0.range_m[3];
            (*m9Sample).beam1Intens = adpSample.bt_0.strength_dB[0];
            (*m9Sample).beam2Intens = adpSample.bt_0.strength_dB[1];
            (*m9Sample).beam3Intens = adpSample.bt_0.strength_dB[2];
            (*m9Sample).beam4Intens = adpSample.bt_0.strength_dB[3];
            // Bottom-track velocity is converted from m/s to mm/s to match the other converters'
            // btVel.
            for (int i = 0; i < 4; ++i)
            {
                btVel[i] = (float)(adpSample.bt_0.vel_mps[i] * 1000);
            }
            (*m9Sample).beam1BtNoise = adpSample.noise.beamNoise[0];
            (*m9Sample).beam2BtNoise = adpSample.noise.beamNoise[1];
            (*m9Sample).beam3BtNoise = adpSample.noise.beamNoise[2];
            (*m9Sample).beam4BtNoise = adpSample.noise.beamNoise[3];
            (*m9Sample).beam1AdpNoise = adpSample.noise.beamNoise[0];
            (*m9Sample).beam2AdpNoise = adpSample.noise.beamNoise[1];
            (*m9Sample).beam3AdpNoise = adpSample.noise.beamNoise[2];
            (*m9Sample).beam4AdpNoise = adpSample.noise.beamNoise[3];

            // The same beam-noise array fills both the bottom-track and profile noise fields
            // above. The sample-level position, hdop and quality come from raw sample fields,
            // defaulting to 0.
            var gpsRecords = adpSample.gpsRecord;
            (*m9Sample).gpsCnt = (byte)gpsRecords.Length;
            (*m9Sample).latitude = (double)sample.ReadFieldOrDefault((ushort)0,
                    "Gps.Latitude");
            (*m9Sample).longitude = (double)sample.ReadFieldOrDefault((ushort)0,
                    "Gps.Longtitude");
            var hdop = (float)sample.ReadFieldOrDefault((ushort)0,
                    "Gps.Hdop");
            var gpsQuality = (int)sample.ReadFieldOrDefault((ushort)0,
                    "Gps.Quality");
                // The satellite count is the number of satellite entries and is copied into every
                // fix.
                var satCount = adpSample.gpsSat.Length;
            // Time is packed as hhmmssmmm: 13:45:07.250 gives 134507250.
            for (int i = 0; i < (*m9Sample).gpsCnt && i < (*m9Sample).maxGPS; ++i)
            {
                var gpsSample = gpsRecords[i];
                (*m9Sample).gps[i].GPSTime = gpsSample.utcTime.Hour * 10000000 + gpsSample.utcTime.Minute * 100000 + gpsSample.utcTime.Second * 1000 + gpsSample.utcTime.Millisecond;
                (*m9Sample).gps[i].latitude = gpsSample.latitude_deg;
                (*m9Sample).gps[i].longitude = gpsSample.longtitude_deg;
                (*m9Sample).gps[i].altitude = gpsSample.heightMsl_m;
                (*m9Sample).gps[i].quality = gpsQuality;
                (*m9Sample).gps[i].geoidH = gpsSample.heightEllipsoid_m;
                (*m9Sample).gps[i].satCnt = satCount;
                (*m9Sample).gps[i].hdop = hdop;
            }

            SP5Profile sp5Profile = null;
            try
            {
                FindProfileDepth(adpSample, out Double depth, out Double[] beamDepths);
                var btDepthMedian = depth;

                SP5Resolver.SP5ResolverSettings resolverSettings = new SP5ResolverSettings(
                    beamAngle_rad: (Double)0.4363323129985824,
                    windowSize: 1,
                    heightMeters: 0.1, // 10 cm high
                    profileClippingLimit: 2,
                    flowAngleThreshold: 3,
                    flowSpeedThreshold: 1.13,
                    flowSpeedThresholdCated: 0.7,
                    qThreshold: 0.01, // 1%
                    qThresholdCated: 0.01, // 1% 
                    eThreshold: 1e-3, // 0.1 %
                    eThresholdCated: 1e-3, // 0.1 %
                    rStepMmCat: 2.0, // 2 %
                    rStepPctCat: 2.0, // 2 %
                    nStepPctCat: 1.0, // 1 % 
                    missingDataHandlingOptions: MissingDataHandlingOptions.InterpolateAndLogOthers
                    );
                // Profiles 0 to 3 become fixed, dynamic, shallow and hi-res. They are passed to
                // the resolver in the order fixed, dynamic, hi-res, shallow.
                var fpProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 0, ProfileType.Fixed);
                var lpProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 1, ProfileType.Dynamic);
                var hbpProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 2, ProfileType.Shallow);
                var mpProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 3, ProfileType.HiRes);
                sp5Profile = SP5Resolver.SP5Resolver.GetUnifiedProfile(resolverSettings, beamDepths, btDepthMedian, fpProfile, lpProfile, mpProfile, hbpProfile);
            }
            catch (Exception e)
            {
                return false;
            }
            if (sp5Profile == null)
                return false;
            (*m9Sample).beam_set = (byte)sp5Profile.BeamSetId;
            (*m9Sample).bt_beam_set = (byte)sp5Profile.BeamSetId;
            (*m9Sample).profile_type = 0;
            (*m9Sample).cell_len = (UInt16)(sp5Profile.CellSize * 1000.0);
            (*m9Sample).blanking_len = (Int16)(sp5Profile.BlankingDistance * 1000.0);
            // A negative blanking distance is stored as 0; sizes are otherwise converted from
            // metres to millimetres.
            if (sp5Profile.BlankingDistance < 0) (*m9Sample).blanking_len = 0;
            (*m9Sample).trans_len = (UInt16)(sp5Profile.PulseLength * 1000.0);
            (*m9Sample).transDepth = (UInt16)0;
            (*m9Sample).coords = COORDINATES.COOR_INST;

            (*m9Sample).no_cells = (byte)sp5Profile.NumberOfCells;
            // A unified profile with no cells fails the sample.
            if ((*m9Sample).no_cells == 0) return false;
            for (int i = 0; i < (*m9Sample).no_cells && i < (*m9Sample).maxCells; ++i)
            {
                float[] vel = new float[4];
                float[] amp = new float[4];
                // Each cell takes one velocity and one SNR value per beam from the unified
                // profile. The SNR stands in for amplitude.
                for (int j = 0; j < vel.Length; ++j)
                {
                    vel[j] = (float)sp5Profile.BeamProfiles[j].Velocity[i];
                    amp[j] = (float)sp5Profile.BeamProfiles[j].SNR[i];
                }
                // Velocities are transformed in m/s and then scaled to mm/s. Here amplitudes are
                // floats, so EncodeCell packs them in 16-bit lanes, unlike the 8-bit lanes the
                // other converters use.
                vel = Processing.CoordinateSystems.TransformVelocity(vel, beamToInstMatrix[(*m9Sample).beam_set]);
                for (int j = 0; j < vel.Length; ++j)
                {
                    vel[j] *= 1000; // To mm/s 
                }
                (*m9Sample).vels[i] = EncodeCell(vel);
                (*m9Sample).amps[i] = EncodeCell(amp);
            }


            return true;
        }
        /// <summary>
        /// Shared entry for live, file and raw samples. It fills the sample number and time, runs
        /// the converter for the current mode, then converts bottom-track velocities and ranges
        /// using the bottom-track beam set.
        /// </summary>
        internal bool ConvertSample(YdfSample sample, M9Sample* m9Sample)
        {
            // The caller must pass a record whose version is 0 or less; any positive version is
            // refused before anything is written.
            if ((*m9Sample).version > 0)
                return false;

            (*m9Sample).sample_no = (Int16)sample.ReadFieldOrDefault((ushort)0, "SampleNumber");
            // Time becomes milliseconds since 1970-01-01 from the DateTime ticks. For example,
            // 1970-01-01 00:00:01 gives 1000.
            DateTime xtime = sample.ReadFieldOrDefault((ushort)0, "SampleTime").ToDateTime();
            DateTime unix = new DateTime(1970, 1, 1);
            (*m9Sample).time = (xtime.Ticks - unix.Ticks) / TimeSpan.TicksPerMillisecond;

            // Starts at zero so a converter that does not fill it yields zero bottom-track
            // velocity.
            float[] btVel = new float[4] { 0, 0, 0, 0 };
            if (m_device == DeviceMode.HydroSurveyor)
            {
                if (!ConvertSampleHS(sample, m9Sample, btVel))
                    return false;
            }
            else if (m_device == DeviceMode.RiverSurveyor)
            {
                if (!ConvertSampleRS(sample, m9Sample, btVel))
                    return false;

            }
            else if (m_device == DeviceMode.RS5)
            {
                if (!ConvertSampleRS5(sample, m9Sample, btVel))
                    return false;
            }

            // btVel is transformed with the matrix of bt_beam_set and truncated to int. Each range
            // is then divided by the cosine of that beam's elevation at slot bt_beam_set*2 + beam.
            // For example, 10 m with elevation 0.5 rad becomes about 11.39 m.
            btVel = Processing.CoordinateSystems.TransformVelocity(btVel, beamToInstMatrix[(*m9Sample).bt_beam_set]);
            (*m9Sample).beam1Vel = (int)btVel[0];
            (*m9Sample).beam2Vel = (int)btVel[1];
            (*m9Sample).beam3Vel = (int)btVel[2];
            (*m9Sample).beam4Vel = (int)btVel[3];

            (*m9Sample).beam1Range = (float)((*m9Sample).beam1Range / Math.Cos(beamElevations[(*m9Sample).bt_beam_set * 2]));
            (*m9Sample).beam2Range = (float)((*m9Sample).beam2Range / Math.Cos(beamElevations[(*m9Sample).bt_beam_set * 2 + 1]));
            (*m9Sample).beam3Range = (float)((*m9Sample).beam3Range / Math.Cos(beamElevations[(*m9Sample).bt_beam_set * 2 + 2]));
            (*m9Sample).beam4Range = (float)((*m9Sample).beam4Range / Math.Cos(beamElevations[(*m9Sample).bt_beam_set * 2 + 3]));

            return true;
        }


        /// <summary>
        /// Returns false on an empty queue. A dequeued sample is consumed even if its conversion
        /// fails.
        /// </summary>
        public bool GetSample(M9Sample* m9Sample)
        {
            if (m_Samples.Count() == 0)
                return false;
            YdfSample sample = m_Samples.Dequeue();
            if (sample == null)
                return false;
            return ConvertSample(sample, m9Sample);
        }

        /// <summary>
        /// Size GetRawSampleData needs for the next sample: each raw block plus a 4-byte length.
        /// For example, a 100-byte sample with 20- and 0-byte bursts gives 104 + 24 + 4 = 132. Peek
        /// throws on an empty queue.
        /// </summary>
        public int GetRawSampleDataSize()
        {
            YdfSample sample = m_Samples.Peek();
            int size = sample.RawData.Count() + 4;
            if (sample.Bursts != null)
            {
                foreach (YdfBurstData burst in sample.Bursts)
                {
                    size += burst.RawData.Count() + 4;
                }
            }
            return size;
        }

        public int GetSampleCount()
        {
            return m_Samples.Count();
        }


        /// <summary>
        /// Dequeues the next sample and copies it into the caller's buffer as length-prefixed
        /// blocks, the sample first and then each burst. It returns false if the buffer is too
        /// small, and the sample is consumed either way.
        /// </summary>
        public bool GetRawSampleData(byte* rawData, int bufferSize)
        {
            if (rawData == null || bufferSize == 0)
                return false;
            YdfSample sample = m_Samples.Dequeue();
            if (sample == null)
                return false;
            byte[] data = null;
            int pos = 0, cnt = 0;
            var buffer = new BinaryStreamBuffer();

            sample.RawData.GetRawBuffer(out data, out pos, out cnt);
            // Each block is an int byte count followed by that many bytes. ConvertRawToM9Sample
            // reads this layout.
            buffer.Write(cnt);
            buffer.Write(data, pos, cnt);
            if (sample.Bursts != null)
            {
                foreach (YdfBurstData burst in sample.Bursts)
                {
                    burst.RawData.GetRawBuffer(out data, out pos, out cnt);
                    buffer.Write(cnt);
                    buffer.Write(data, pos, cnt);
                }
            }

            if (buffer.Size <= bufferSize)
            {
                for (int i = 0; i < buffer.Size; ++i)
                {
                    rawData[i] = buffer.Data.Read<byte>(i);
                }
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Rebuilds a sample from the GetRawSampleData layout and converts it. m_sampleStructure
        /// must already match the sender's structure, set by Connect, OpenFile or
        /// initalizeStruture.
        /// </summary>
        public bool ConvertRawToM9Sample(ref byte[] rawData, int rawSize, M9Sample* m9Sample)
        {
            if (rawData == null || rawSize == 0 || m9Sample == null)
                return false;

            YdfSample sample = new YdfSample(m_sampleStructure);
            var buffer = new BinaryStreamBuffer(rawData, 0, rawSize);
            int cnt = buffer.Read<int>();
            byte[] data = new byte[cnt];
            buffer.Read(data, 0, cnt);

            sample.RawData.Write(0 , data, 0, cnt);
            if (sample.Bursts != null)
            {
                foreach (YdfBurstData burst in sample.Bursts)
                {
                    // Reading stops early when the data runs out. Remaining bursts and zero-length
                    // blocks keep their default raw data.
                    if (buffer.BytesLeft < 0)
                        break;
                    cnt = buffer.Read<int>();
                    if (cnt != 0)
                    {
                        if (buffer.BytesLeft < cnt)
                            break;
                        data = new byte[cnt];
                        buffer.Read(data, 0, cnt);
                        burst.RawData = new ByteArrayView(data, 0, cnt);
                    }
                }
            }
            return ConvertSample(sample, m9Sample);
        }

        /// <summary>
        /// Reads a structure in the order StructureToRaw writes it: the structure, an int
        /// substructure count with that many nested structures, then an int burst count with that
        /// many. Each nested structure is read by this same method.
        /// </summary>
        public YdfSampleStructure initalizeStruture(ref BinaryStreamBuffer buffer)
        {
            YdfSampleStructure[] BurstStructures = null;
            YdfSampleStructure[] SubStructures = null;
            YdfSampleStructure newStr;
            YdfSampleStructure templateStruture = YdfSampleStructure.ReadFromBuffer(buffer);
            var subStructureCount = buffer.Read<Int32>(); // SubStructureCount in buffer format.
            if(subStructureCount != 0)
            {
                SubStructures = new YdfSampleStructure[subStructureCount];
                for (int i = 0; i < subStructureCount; i++)
                    SubStructures[i] = initalizeStruture(ref buffer);
            }
            var burstCount = buffer.Read<Int32>();
            // With a zero count, substructures stay null but bursts become an empty array.
            BurstStructures = new YdfSampleStructure[burstCount];
            if (burstCount != 0)
            {
                BurstStructures = new YdfSampleStructure[burstCount];
                for (int i = 0; i < burstCount; i++)
                    BurstStructures[i] = initalizeStruture(ref buffer);
            }
            newStr = new YdfSampleStructure(templateStruture.Name, templateStruture.Type, templateStruture.Sin, templateStruture.Fields, SubStructures, BurstStructures);

            return newStr;
        }

        /// <summary>
        /// Lets another instance receive StructureToRaw output and then decode raw samples through
        /// ConvertRawToM9Sample. It returns true whenever parsing does not throw.
        /// </summary>
        public bool initalizeStruture(ref byte[] rawData, int rawSize)
        {
            var buffer = new BinaryStreamBuffer(rawData, 0, rawSize);
            m_sampleStructure = initalizeStruture(ref buffer);
            return true; 
        }

        /// <summary>
        /// Writes a structure, then its substructures and bursts, each preceded by an int count. A
        /// null list writes a count of 0, so null and empty read back alike.
        /// </summary>
        public void StructureToRaw(ref BinaryStreamBuffer buf1, YdfSampleStructure sampleStruct)
        {
            sampleStruct.WriteToBuffer(buf1);
            if (sampleStruct.SubStructures != null)
            {
                buf1.Write(sampleStruct.SubStructures.Length);
                if (sampleStruct.SubStructures != null)
                    foreach (var subStr in sampleStruct.SubStructures)
                    {
                        StructureToRaw(ref buf1, subStr);
                    }
            }
            else buf1.Write((int)0);
            if (sampleStruct.BurstStructures != null)
            {
                buf1.Write(sampleStruct.BurstStructures.Length);
                foreach (var subStr in sampleStruct.BurstStructures)
                {
                    StructureToRaw(ref buf1, subStr);
                }
            }
            else buf1.Write((int)0);
        }

        /// <summary>
        /// Serializes m_sampleStructure, which must be set first.
        /// </summary>
        public BinaryStreamBuffer StructureToRaw()
        {
            var buf1 = new BinaryStreamBuffer();
            StructureToRaw(ref buf1, m_sampleStructure);
            return buf1;
        }


        /// <summary>
        /// Writes a structure as a JSON object of its name, type, Sin and field descriptors.
        /// Substructures go under "Subs" and bursts under "Bursts", each omitted when null or
        /// empty.
        /// </summary>
        internal void StructureAsJSON(YdfSampleStructure struc, JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("Name");
            writer.WriteValue(struc.Name);
            writer.WritePropertyName("Type");
            writer.WriteValue(struc.Type);
            writer.WritePropertyName("Sin");
            writer.WriteValue(struc.Sin);
            writer.WritePropertyName("Fields");
            writer.WriteStartArray();
            foreach (var field in struc.Fields)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("Name");
                writer.WriteValue(field.Name);
                writer.WritePropertyName("DataType");
                writer.WriteValue((int)field.DataType);
                writer.WritePropertyName("Units");
                writer.WriteValue(field.UnitName);
                writer.WritePropertyName("Mul");
                writer.WriteValue(field.UnitsMultiplier);
                writer.WritePropertyName("Count");
                writer.WriteValue(field.ElementCount);
                writer.WritePropertyName("Bad");
                writer.WriteValue(field.BadDataByte);
                writer.WritePropertyName("BitCount");
                writer.WriteValue(field.BitCount);
                writer.WritePropertyName("Dleb");
                writer.WriteValue(field.DlebWidth);
                writer.WritePropertyName("Bytes");
                writer.WriteValue(field.ElementSize);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
            if (struc.SubStructures != null && struc.SubStructures.Count() > 0)
            {
                writer.WritePropertyName("Subs");
                writer.WriteStartArray();
                foreach (var sub in struc.SubStructures)
                {
                    StructureAsJSON(sub, writer);
                }
                writer.WriteEndArray();
            }
            if (struc.BurstStructures != null && struc.BurstStructures.Count() > 0)
            {
                writer.WritePropertyName("Bursts");
                writer.WriteStartArray();
                foreach (var burst in struc.BurstStructures)
                {
                    StructureAsJSON(burst, writer);
                }
                writer.WriteEndArray();
            }
            writer.WriteEndObject();
}

        /// <summary>
        /// Writes one profile's name, cell count and velocities. Each cell's four velocities become
        /// a string such as "(0.1_0.2_0.3_0.4)".
        /// </summary>
        internal void RS5ProfileToJSON(AdpSample.AdpProfile[] ADPProf, string name, JsonWriter writer)
        {
            int PCount = 0;
            writer.WriteStartObject();
            writer.WritePropertyName("Name");
            writer.WriteValue(name);

            int cellcount = (byte)ADPProf.Length;
            writer.WritePropertyName("CellCount");
            writer.WriteValue(cellcount);
            writer.WritePropertyName("vel_mps");
            writer.WriteStartArray();

            foreach (AdpSample.AdpProfile profAccess in ADPProf)
            {
                float[] velA = profAccess.vel_mps;
                string vell = ("(" + velA[0] + "_" + velA[1] + "_" + velA[2] + "_" + velA[3] + ")");
                writer.WriteValue(vell);
                PCount++;
            }

            writer.WriteEndArray();
            writer.WriteEndObject();

        }


        /// <summary>
        /// Writes one parsed RS5 sample: number, time, heading, pitch, roll, the
        /// instrument-to-world matrix and the four profiles under "ADPs".
        /// </summary>
        internal void RS5ToJSON(AdpSample adpSample, JsonWriter writer)
        {
            var adpProfiles = new AdpSample.AdpProfile[4][] { adpSample.adpProfile_0, adpSample.adpProfile_1, adpSample.adpProfile_2, adpSample.adpProfile_3 };

            String[] ProfileNames = new string [4] {"adpSample.adpProfile_0" , "adpSample.adpProfile_1", "adpSample.adpProfile_2", "adpSample.adpProfile_3"};

            int PCount = 0;


            writer.WriteStartObject();
            writer.WritePropertyName("Sample");
            writer.WriteValue(adpSample.sampleNumber);
            writer.WritePropertyName("Time");
            writer.WriteValue(adpSample.sampleTime);

            writer.WritePropertyName("Heading");
            writer.WriteValue(adpSample.compass.heading_deg);
            writer.WritePropertyName("Pitch");
            writer.WriteValue(adpSample.compass.pitch_deg);
            writer.WritePropertyName("Roll");
            writer.WriteValue(adpSample.compass.roll_deg);

            writer.WritePropertyName("Inst2WorldMtx");
            // Heading, pitch and roll are converted from degrees to radians; 90 degrees becomes
            // π/2.
            Matrix m = Processing.CoordinateSystems.SetupXyzToEnuMatrixFromHpr((float)(adpSample.compass.heading_deg * Math.PI / 180.0), (float)(adpSample.compass.pitch_deg * Math.PI / 180.0), (float)(adpSample.compass.roll_deg * Math.PI / 180.0));
            string matrix = "[";
            // The matrix is flattened row by row into one string, with each element followed by a
            // comma.
            for (int i = m.Data.GetLowerBound(0); i <= m.Data.GetUpperBound(0); i++)
            {
                for (int j = m.Data.GetLowerBound(1); j <= m.Data.GetUpperBound(1); j++)
                {
                    var p = m.Data[i, j];
                    matrix = matrix + p.ToString() + ",";
                }
            }

            matrix += "]";
            writer.WriteValue(matrix);

            writer.WritePropertyName("ADPs");
            writer.WriteStartArray();

            // A profile that throws is logged and skipped, and the rest are still written.
            foreach (AdpSample.AdpProfile[] ADPProf in adpProfiles)
            {
                try
                {
                    this.RS5ProfileToJSON(ADPProf, ProfileNames[PCount], writer);
                }
                catch (Exception e)
                {
                    OutputDebugString(e.Message);
                }
                PCount++;
            }
            writer.WriteEndArray();
            writer.WriteEndObject();

        }

        /// <summary>
        /// Needs a live connection, since m_ycp is used without a check.
        /// </summary>
        public bool SetSalinity(double sal)
        {
            salinity = sal;
            m_ycp.SetVarValue("Salinity", sal);
            return true;
        }

        /// <summary>
        /// Converts Unix milliseconds to a DateTime before sending it. For example, 1000 gives
        /// 1970-01-01 00:00:01.
        /// </summary>
        public bool SetTime(long unixMs)
        {
            DateTime epoch = new DateTime(1970, 1, 1);
            epoch = epoch.AddMilliseconds(unixMs);
            m_ycp.SetVarValue("Time", epoch);
            return true;
        }
        /// <summary>
        /// Waits up to responseTimeoutMs for modem packets and counts all it receives. It stops
        /// early at the first GPS response not starting with "$&gt;JRTK" and returns its text in
        /// response. A timeout of 0 returns 0 at once.
        /// </summary>
        public int ListenForPackets(ushort responseTimeoutMs, out string response)
        {
            response = "";
            if (responseTimeoutMs == 0)
                return 0;
            int gpsPacketCount = 0;

            YcpPacket gpsPacket = null;
            var gpsTimeOut = Environment.TickCount + responseTimeoutMs;
            // The deadline and remaining time are compared as unsigned tick counts; each wait uses
            // only the time still left.
            while ((uint)gpsTimeOut > (uint)Environment.TickCount)
            {
                var remaining = (uint)gpsTimeOut - (uint)Environment.TickCount;
                gpsPacket = m_ycp.WaitForPacket((byte)YcpPacketType.Taltevan24ModemPacket, (int)remaining);
                if (gpsPacket != null)
                {
                    ++gpsPacketCount;
                    var subType = gpsPacket.SubType;
                    var size = gpsPacket.Data.Size;
                    if (subType == (byte)kTaltevan24ModemSubPackets.kSt24_GpsResponse)
                    {
                        // The response text is the payload after its first four bytes, decoded as
                        // ASCII.
                        var chars = new byte[size - 4];
                        gpsPacket.Data.CurrentPosition = 4;
                        gpsPacket.Data.ReadArray(chars, 0, chars.Length);
                        if (!(chars.Length >= 6 && chars[0] == '$' && chars[1] == '>' && chars[2] == 'J' && chars[3] == 'R' && chars[4] == 'T' && chars[5] == 'K'))
                        {
                            response = Encoding.ASCII.GetString(chars);
                            return gpsPacketCount;
                        }
                    }
                    else if (subType == (byte)kTaltevan24ModemSubPackets.kSt24_NetState)
                    {
                        OutputDebugString("St24 NetState msg");
                    }
                    else
                    {
                        OutputDebugString(string.Format("Unhandled messge format:{0}", subType));
                    }
                }
            }
            return gpsPacketCount;
        }
        /// <summary>
        /// Sends a command as a GPS-command subpacket. The payload is the destination, command, a
        /// UInt16 1, the timeout and the expected response prefix, in that order. Replies are
        /// collected by ListenForPackets.
        /// </summary>
        public void SendGpsCommand(ushort gpsDestination, string command, ushort responseTimeoutMs, string responsePrefix)
        {
            var buffer = new BinaryStreamBuffer();

            buffer.Write(gpsDestination);
            buffer.Write(command);
            buffer.Write((UInt16)1);
            buffer.Write(responseTimeoutMs);
            buffer.Write(responsePrefix);
            m_ycp.WritePacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)kTaltevan24ModemSubPackets.kSt24_GpsCommand, buffer.Data);
        }


        /// <summary>
        /// Sends a fixed 4-byte value as packet type 1, subtype 1, and returns true if any type-1
        /// packet arrives within 6000 ms.
        /// </summary>
        public bool WakeUp()
        {
            var buffer = new BinaryStreamBuffer(4);
            buffer.Write((UInt32)0x1234ABCD);
            m_ycp.WritePacket((byte)1, (byte)1, buffer.Data);
            var packet = m_ycp.WaitForPacket((byte)1, 6000);
            if (packet != null)
                return true;
            else return false;
        }

        /// <summary>
        /// Builds indented JSON of the structures, taken from every table of the data session or
        /// else from m_sampleStructure. In RS5 mode it also adds the parsed queued samples.
        /// </summary>
        public string StructureAsJSON()
        {
            OutputDebugString("StructureAsJSON");
            StringBuilder sb = new StringBuilder();
            JsonWriter writer = new JsonTextWriter(new StringWriter(sb));
            writer.Formatting = Newtonsoft.Json.Formatting.Indented;
            writer.WriteStartObject();

            if (m_datasession != null)
            {
                writer.WritePropertyName("Structures");
                writer.WriteStartArray();
                foreach (var dtable in m_datasession.Tables)
                {
                    StructureAsJSON(dtable.Structure, writer);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WritePropertyName("Structures");
                writer.WriteStartArray();
                StructureAsJSON(m_sampleStructure, writer);
                writer.WriteEndArray();
            }
            // Samples are added only when the queue is not empty and rs5parser exists. The queue
            // is read without removing anything, and a sample that fails to parse or write is
            // skipped.
            if (m_Samples.Count > 0)
                if (rs5parser != null)
                {
                    writer.WritePropertyName("Samples");
                    writer.WriteStartArray();
                    foreach (YdfSample samp in m_Samples)
                    {

                        AdpSample adpSample = null;
                        try
                        {
                            adpSample = rs5parser.ParseSample(samp);
                        }
                        catch (Exception sane) { adpSample = null; }
                        if (adpSample != null)
                        {
                            try
                            {
                                RS5ToJSON(adpSample, writer);
                            }
                            catch (Exception e)
                            {
                                OutputDebugString(e.Message);
                            }
                        }
                    }
                    writer.WriteEndArray();
                }
            writer.WriteEndObject();
            return sb.ToString();
        }
    }

}
