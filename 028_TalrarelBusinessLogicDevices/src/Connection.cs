/*
 * Manages one serial-port link to an instrument through the C3 SDK. The constructor opens a
 * Components3.ComPort, builds a RealtimeSession that shares a fresh DataSession, and then fills
 * DeviceInfo through RefreshDeviceInfoSnapshot. Later calls send named commands or string commands
 * through RealTimeSession.ycp and wait for result packets. Many commands raise the link to
 * _originalBaudRate for the transfer and then drop it back to 9600. A few operations close the SDK
 * session and ComPort so they can talk through a plain System.IO.Ports.SerialPort, and must
 * reconnect with ConnectRealTimeSession before the SDK can be used again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Windows;
using Taltevan.C3;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;

namespace Talrarel.BusinessLogic.Devices
{
    #region Public Methods

    /// <summary>
    /// Owns the SDK session for one instrument. If construction fails, Dispose runs before the
    /// exception is rethrown, so a caller that gets an exception has no live object to close. A
    /// caller that gets an instance must call Dispose to close the session.
    /// </summary>
    public sealed class Connection : IDisposable
    {
        /// <summary>
        /// Sentinel values that GetRealTimeResults compares against each velocity it reads. A
        /// velocity equal to either one becomes double.NaN instead of being multiplied by 0.001.
        /// </summary>
        private const double BadLong = 2.13906217487451E+08;
        private const double BadShort = 32639;

        /// <summary>
        /// Root folder passed to GlobalUtilities.GetDownloadFileLocation to turn a recorder file
        /// name into a local path. The size of that local file decides whether a recorder file is
        /// listed as new and whether DownloadFile skips the transfer.
        /// </summary>
        private readonly string _downloadedFilesFolder = null;
        private Components3.ComPort _comPort = null;
        /// <summary>
        /// Read by ConnectRealTimeSession. While it is true, the session is built with
        /// AutoUpdateFileList = false.
        /// </summary>
        private bool _isRecorderFull = false;

        /// <summary>
        /// Baud rate that ComPort reports right after a successful connect and EnableSplitter call.
        /// It stays 0 until that happens, and ChangeBaudRateToOriginalBaudRate restores it.
        /// </summary>
        private UInt32 _originalBaudRate = 0;
        /// <summary>
        /// Makes Dispose run its body once. The constructor's failure path and a later caller may
        /// both call it.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Order matters here: settings are stored before ConnectRealTimeSession reads them, and
        /// the snapshot is read only after the link is up. When detectSystemInYBoot is true the
        /// snapshot step is skipped, so DeviceInfo stays null and methods that read DeviceInfo
        /// cannot be used on that instance.
        /// </summary>
        public Connection(
            string downloadedFilesFolder,
            ConnectionInfo connectionInfo,
            int maxBaudRate,
            bool detectSystemInYBoot,
            bool isRecorderFull)
        {
            try
            {
                _downloadedFilesFolder = downloadedFilesFolder;
                ConnectionInfo = connectionInfo;
                // Set to true before the first connect, so the first session starts with file-list
                // updates off. It is cleared below only when the snapshot shows room on the
                // recorder.
                _isRecorderFull = true;
                MaxBaudRate = maxBaudRate;
                IsRecorderErrorDetected = false;
                HasRecorderBeenChecked = false;

                DetectSystemInYBoot = detectSystemInYBoot;

                // ConnectRealTimeSession also assigns RealTimeSession itself. It throws if the
                // port cannot be opened or Connect returns false.
                RealTimeSession = ConnectRealTimeSession();
                if (RealTimeSession.IsConnected)
                {
                    try
                    {
                        if (!DetectSystemInYBoot)
                        {
                            // Reconnects, checks instrument type and serial number, and builds
                            // DeviceInfo. Any failure there comes back as a
                            // NonfatalApplicationException, after a firmware reset has been tried.
                            RefreshDeviceInfoSnapshot();

                            // Re-connect auto update file list if connected back, recorder is not full and there was no error
                            if (_isRecorderFull && !IsRecorderErrorDetected &&
                                    DeviceInfo != null && DeviceInfo.FreeMemoryPercent > 5 && DeviceInfo.NewFiles.Count < 1000)
                            {
                                _isRecorderFull = false;
                                RealTimeSession.AutoUpdateFileList = true;
                                RealTimeSession.Reconnect();
                            }

                            // Show message about recorder error
                            if (RealTimeSession.yfs == null &&
                                    DeviceInfo != null &&
                                    DeviceInfo.DeviceConfiguration != null &&
                                    DeviceInfo.DeviceConfiguration.IsRecorderEnabled &&
                                    !_isRecorderFull)
                                MessageBox.Show(Lang.Exceptions_RecorderError);

                            if (DeviceInfo == null)
                                throw new NonfatalApplicationException(Lang.Exceptions_ErrorReadingInstrumentType);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every inner failure, including a NonfatalApplicationException, is
                        // rewrapped with only its message. The outer catch then disposes and
                        // rethrows it.
                        throw new NonfatalApplicationException(ex.Message);
                    }
                }
            }
            catch
            {
                // Closes the session if it got connected before the failure, so the COM port is
                // not left held by a half-built object. The bare throw keeps the original stack
                // trace.
                Dispose();
                throw;
            }
        }

        public ConnectionInfo ConnectionInfo { get; private set; }
        public RealtimeSession RealTimeSession { get; private set; }
        /// <summary>
        /// Replaced on each RefreshDeviceInfoSnapshot call and set to null when the configuration
        /// read gives null. StartDaq, UpdateDeviceConfiguration and the constructor's checks read
        /// it.
        /// </summary>
        public DeviceInfoSnapshot DeviceInfo { get; private set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Created anew on each ConnectRealTimeSession call with ComputeDerivedData off. Its
        /// Settings object is handed to the RealtimeSession as well, so a reconnect starts with
        /// empty tables.
        /// </summary>
        private DataSession DataSession { get; set; }

        /// <summary>
        /// Passed to the session as FastBaud on every connect.
        /// </summary>
        private int MaxBaudRate { get; set; }
        /// <summary>
        /// When true, the constructor connects but does not read or validate the device snapshot.
        /// </summary>
        private bool DetectSystemInYBoot { get; set; }

        /// <summary>
        /// Set by GetNewFilesList when the raw serial check finds an error text or the enumeration
        /// reply times out. Once set, GetNewFilesList returns an empty list early and later
        /// sessions are built without file-list updates. The value is also copied into each
        /// DeviceInfoSnapshot.
        /// </summary>
        public bool IsRecorderErrorDetected { get; private set; }
        /// <summary>
        /// GetNewFilesList runs the raw serial check only while this is false.
        /// DoesRecorderHaveErrors sets it after reading a response.
        /// </summary>
        private bool HasRecorderBeenChecked { get; set; }
        /// <summary>
        /// Assigning a different port only swaps the reference. The previous port is not closed by
        /// this setter.
        /// </summary>
        public Components3.ComPort ComPort
        {
            get { return _comPort; }
            set
            {
                if (ReferenceEquals(_comPort, value))
                    return;

                _comPort = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Connect SDK to instrument via COM port. Check newly downloaded files if instrument is recorder instrument.
        /// </summary>
        /// <returns></returns>
        private RealtimeSession ConnectRealTimeSession()
        {
            // A new DataSession per call means any reconnect through this method drops the tables
            // filled by the previous session.
            DataSession = new DataSession { Settings = new AppSettings(), ComputeDerivedData = false };
            //  1) Open the communication channel / com port with C3 SDK
            ComPort = new Components3.ComPortClass { BaudRate = (UInt16)ConnectionInfo.BaudRate };
            // A failed open throws a bare IOException. In the constructor it triggers Dispose and
            // the rethrow.
            if (!ComPort.Open((UInt16)ConnectionInfo.ComportNumber))
                throw new System.IO.IOException();
            // 2) sets up for a real time connection -- expects a data stream
            if (!_isRecorderFull && !IsRecorderErrorDetected)
            {
                RealTimeSession = new RealtimeSession
                {
                    AsciiMode = false,
                    AutoAttachDaq = true,
                    AutoDetectYcpSensor = true,
                    AutoUpdateFileList = true,
                    AutoUpdateGateList = false,
                    AutoUpdateSensorInfo = true,
                    AutoUpdateTime = true,
                    Settings = DataSession.Settings,
                    DataSession = DataSession,
                    FastBaud = (UInt32)MaxBaudRate
                };
            }
            else
            {
                RealTimeSession = new RealtimeSession
                {
                    AsciiMode = false,
                    AutoAttachDaq = true,
                    AutoDetectYcpSensor = true,
                    AutoUpdateFileList = false,
                    AutoUpdateGateList = false,
                    AutoUpdateSensorInfo = true,
                    AutoUpdateTime = true,
                    Settings = DataSession.Settings,
                    DataSession = DataSession,
                    FastBaud = (UInt32)MaxBaudRate
                };
            }

            var connected = false;
            try
            {
                // connect to the instrument via a com port
                connected = RealTimeSession.Connect(ComPort, ConnectionInfo.ComportNumber.ToString(NumberFormatInfo.InvariantInfo), null);
                // If SystemInfo is missing after Connect, a firmware reset is tried. If SystemInfo
                // is present, no reset is sent and the step counts as done. A failed reset only
                // shows a message, and connecting goes on.
                var wasFirmwareReset = false;
                if (RealTimeSession.ycp.SystemInfo == null)
                {
                    wasFirmwareReset = RealTimeSession.ResetFirmware();
                }
                else
                {
                    wasFirmwareReset = true;
                }
                if (!wasFirmwareReset)
                {
                    MessageBox.Show(Lang.Exceptions_ErrorResettingFirmware);
                }
            }
            catch (Exception ex)
            {
                throw new NonfatalApplicationException(ex.Message);
            }

            // Checked after the try block so that a plain false from Connect gives the localized
            // cannot-connect IOException rather than a wrapped one.
            if (!connected)
            {
                throw new System.IO.IOException(Lang.Exceptions_Cannotconnect);
            }

            if (RealTimeSession.IsConnected)
            {
                try
                {
                    // The splitter is enabled before the baud rate is captured, so
                    // _originalBaudRate is whatever ComPort reports after this call.
                    RealTimeSession.ycp.EnableSplitter(512000);
                    _originalBaudRate = ComPort.BaudRate;
                    return RealTimeSession;
                }
                catch (Exception ex)
                {
                    throw new NonfatalApplicationException(ex.Message);
                }
            }

            // Reached when Connect returned true but the session does not report itself connected.
            // The caller then gets null back.
            return null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start daq of the instrument
        /// </summary>
        /// <param name="statusHandler"></param>
        /// <returns></returns>
        public bool StartDaq(OperationStatusHandler statusHandler)
        {
            // The Setup structure is rewritten only when daqSetup.AppName differs from "USW". The
            // write goes at the original baud rate and the link then drops to 9600. Read and write
            // buffers are cleared before starting, so stale packets are not taken as the reply to
            // "start".
            try
            {
                var setup = RealTimeSession.sensorInfo.get_Structures("Setup");
                var newName = (string)(setup.Get("daqSetup.AppName", "", 1));
                if (newName != "USW")
                {
                    ChangeBaudRateToOriginalBaudRate();
                    setup.Set("daqSetup.AppName", "", "USW");
                    if (!RealTimeSession.ycp.SetVarValue("Setup", setup))
                        throw new System.IO.IOException(Lang.Exceptions_ErrorUpdatingSetup);
                    ChangeBaudRateTo9600();
                }
                RealTimeSession.ycp.ClearReadBuffer();
                RealTimeSession.ycp.FlushWriteBuffer();
                RealTimeSession.SetStatusHandler(statusHandler);
                // DeviceInfo must have been filled, which a connection made in YBoot detection
                // mode does not do. Versions above 2200 use the "start" string command. Older ones
                // call RealtimeSession.StartDaq with UInt32.MaxValue.
                if (DeviceInfo.DeviceConfiguration.InstrumentVersion > 2200)
                {
                    if (RealTimeSession.ycp.SendStringCommand("start", "", "", ""))
                    {
                        // Waits up to 5000 ms for the reply. LastError code 514 is let through as
                        // success (see the inline note), and any other error is reported to the
                        // handler and thrown.
                        RealTimeSession.ycp.WaitForResultPacket(1, 5000);
                        if (RealTimeSession.ycp.LastError.IsError && RealTimeSession.ycp.LastError.Code != 514
                            /*514 - The operation that was trying to be executed is not permitted or the system is busy*/)
                        {
                            statusHandler.Error(RealTimeSession.ycp.LastError.Code, RealTimeSession.ycp.LastError.Message);
                            throw new NonfatalApplicationException(RealTimeSession.ycp.LastError.Message);
                        }
                        return true;
                    }

                }
                else
                {
                    RealTimeSession.StartDaq(UInt32.MaxValue);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions that IsCommonC3Exception accepts become a false result. All others,
                // including the NonfatalApplicationException thrown above if it is not accepted,
                // propagate.
                if (ex.IsCommonC3Exception())
                    return false;
                else
                    throw;
            }
            // Reached when SendStringCommand returns false on the newer-version path.
            return false;
        }

        /// <summary>
        /// Stop daq of the instrument
        /// </summary>
        public void StopDaq()
        {
            // Sends "stop" and waits up to 2000 ms. LastError codes 0 and 514 are accepted.
            // Buffers are then cleared, and the link drops to 9600 only if it is currently faster.
            try
            {
                RealTimeSession.ycp.SendStringCommand("stop", "", "", "");
                RealTimeSession.ycp.WaitForResultPacket(1, 2000);
                if (RealTimeSession.ycp.LastError.IsError && RealTimeSession.ycp.LastError.Code != 0 && RealTimeSession.ycp.LastError.Code != 514
                    /*514 - The operation that was trying to be executed is not permitted or the system is busy*/)
                {
                    throw new NonfatalApplicationException(RealTimeSession.ycp.LastError.Message);
                }

                RealTimeSession.ycp.ClearReadBuffer();
                RealTimeSession.ycp.FlushWriteBuffer();
                if (ComPort.BaudRate > 9600)
                {
                    ChangeBaudRateTo9600();
                }
            }
            catch (Exception ex)
            {
                // Common C3 exceptions are swallowed, so StopDaq gives the caller no signal that
                // the stop failed in that case.
                if (ex.IsCommonC3Exception())
                    return;
                throw;
            }
        }

        /// <summary>
        /// Refresh device information
        /// </summary>
        public void RefreshDeviceInfoSnapshot()
        {
            // Reconnect runs first so SystemInfo and sensorInfo hold fresh values before the
            // checks. The checks run in a fixed order: configuration read, side-looker subtype,
            // supported type, then serial number equal to ConnectionInfo.SerialNumber.
            RealTimeSession.Reconnect();
            try
            {
                // Check instrument type is not SL
                var deviceConfiguration = GetDeviceConfiguration();
                var serialNumber = RealTimeSession.ycp.SystemInfo.SerialNumber;
                if (GlobalUtilities.CheckInstrumentIsSideLooker(RealTimeSession.ycp.SystemInfo.InstrumentSubType))
                    throw new NonfatalApplicationException(Lang.Exceptions_WrongInstrumentSL);
                // Check instrument type is supported and serial number was expected
                if (!GlobalUtilities.CheckInstrumentIsSupported(RealTimeSession.ycp.SystemInfo.InstrumentType) || serialNumber != ConnectionInfo.SerialNumber)
                    throw new NonfatalApplicationException(Lang.Exceptions_Wronginstrumenttype);
               
                // Read other values from instrument
                var isDaqRunning = !RealTimeSession.IsDaqStopped;
                // isBatteryExternal stays false and batteryVoltage, set below, stays -1. The
                // snapshot receives these fixed values, and no battery read happens in this
                // method.
                var isBatteryExternal = false;
                double freeMemoryBytes = 0;
                var freeMemoryPercent = 0d;
                var freeMemoryMb = 0d;
                var boardVersion = InstrumentBoardVersion.Unknown;

                var info = RealTimeSession.sensorInfo.get_Structures("Info");
                // Revision 0 maps to I6AndEarlier and 1 maps to I7. Any other byte leaves the
                // version Unknown.
                var dspBoardRevision = (byte)(info.Get("systemComponentInfo.dspBoardRevision", "", 4));
                if (dspBoardRevision == 0)
                {
                    boardVersion = InstrumentBoardVersion.I6AndEarlier;
                }
                else if (dspBoardRevision == 1)
                {
                    boardVersion = InstrumentBoardVersion.I7;
                }

                var filesOfDevice = new List<DeviceFileInfo>();
                // With a yfs object, free space comes from the SDK. Example: FreeSpace
                // 1,073,741,824 of TotalSpace 4,294,967,296 gives 25 % and 1024 MB. Without one,
                // GetNewFilesList takes its raw-command path.
                if (RealTimeSession.yfs != null)
                {
                    freeMemoryBytes = RealTimeSession.yfs.FreeSpace;
                    freeMemoryPercent = 100 * (freeMemoryBytes / RealTimeSession.yfs.TotalSpace);
                    freeMemoryMb = freeMemoryBytes / 1048576d;

                    filesOfDevice = GetNewFilesList(false);
                }
                else
                {
                    filesOfDevice = GetNewFilesList(true);
                }
                var batteryVoltage = -1.0;

                // Without yfs, free space is estimated against the fixed total in totalSpace, and
                // each file under 50,000 bytes counts as 1,000,000. Example: files of 20,000 and
                // 3,000,000 bytes give totalSize 4,000,000, free 4,078,501,444 bytes, about 99.90
                // % and 3889.55 MB.
                if (RealTimeSession.yfs == null)
                {
                    var totalSpace = 4.082501444E+09;
                    var totalSize = 0.0;
                    foreach (var f in filesOfDevice)
                    {
                        var size = f.Size;
                        if (size < 50000)
                            size = 1000000;
                        totalSize += size;
                    }
                    freeMemoryBytes = totalSpace - totalSize;
                    freeMemoryPercent = 100 * (freeMemoryBytes / totalSpace);
                    freeMemoryMb = freeMemoryBytes / 1048576d;
                }
                // Clamps the case where listed sizes exceed the total, so percent and MB are never
                // negative in the snapshot.
                if (freeMemoryBytes < 0)
                {
                    freeMemoryBytes = 0;
                    freeMemoryPercent = 0;
                    freeMemoryMb = 0;
                }

                if (deviceConfiguration != null)
                {
                    // Recorder life in days is derived from the free MB and the sampling settings
                    // of the configuration just read. The snapshot therefore matches the
                    // instrument state at this moment.
                    DeviceInfo = new DeviceInfoSnapshot(
                        isDaqRunning,
                        isBatteryExternal,
                        IsRecorderErrorDetected,
                        batteryVoltage,
                        freeMemoryMb,
                        freeMemoryPercent,
                        DeviceInfoSnapshot.GetRecorderLifeDays(freeMemoryMb, deviceConfiguration.SampleInterval,
                            deviceConfiguration.SampleDuration, deviceConfiguration.SubSampleInterval,
                            deviceConfiguration.RecordSubsampleProfiles, deviceConfiguration.IsEliteOptionEnabled),
                        boardVersion,
                        filesOfDevice, deviceConfiguration);
                }
                else
                {
                    // The old snapshot is cleared before throwing, so DeviceInfo never keeps data
                    // from an earlier read after this failure.
                    DeviceInfo = null;
                    throw new NonfatalApplicationException(Lang.Exceptions_ErrorReadingInstrumentType);
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method, the wrong-type and wrong-serial checks included,
                // sends a firmware reset before the message is rethrown.
                RealTimeSession.ResetFirmware();
                throw new NonfatalApplicationException(ex.Message);
            }
        }

        #region Read Battery Voltage

        /// <summary>
        /// Retrieve battery voltage. Should be Used If instrument is M9F or M9C or M9D
        /// </summary>
        /// <returns></returns>
        private double GetBatteryVoltage()
        {
            // Sends "BattVoltage" and waits up to 10000 ms. The reply word is divided by 1000,
            // e.g. 12345 becomes 12.345. A missing reply gives -1.
            byte seqNum = 0;
            RealTimeSession.ycp.SendCommand("BattVoltage", 0, ref seqNum, 0);
            var result = RealTimeSession.ycp.WaitForResultPacket(6, 10000);
            var batteryVoltage = result == null ? -1 : result.PacketData.ReadWord() / 1000.0;

            return batteryVoltage;
        }

        #endregion

        #region Read Recorder Files

        /// <summary>
        /// Gets the list of new files.
        /// </summary>
        /// <returns></returns>
        private List<DeviceFileInfo> GetNewFilesList(bool readAllFiles)
        {
            // Has two paths. With yfs, the SDK's file enumeration is compared against local
            // copies. Without yfs, the list is read through raw commands, after an optional
            // one-time raw serial error check.
            var fileList = new List<DeviceFileInfo>();
            var iqMainCount = 0;
            var rawCount = 0;

            uint fileIndex;
            Components3.YfsFileInfo fileInfo;
            string file;
            bool fileExists;
            long fileSize;

            // iterate the files
            if (RealTimeSession.yfs != null)
            {
                var i = 0;
                // Enumerates the root directory and then "RAW". The first pass fills iqMainCount
                // and the second fills rawCount. If an enumeration fails, the files gathered so
                // far are returned.
                foreach (var directory in new[] { "", "RAW" })
                {
                    // get the entire file list
                    if (!RealTimeSession.yfs.EnumFiles(directory))
                    {
                        return fileList;
                    }
                    if (i == 0)
                    {
                        iqMainCount = (int)RealTimeSession.yfs.FileCount;
                    }
                    else
                    {
                        rawCount = (int)RealTimeSession.yfs.FileCount;
                    }
                    i++;
                    for (fileIndex = 0; fileIndex < RealTimeSession.yfs.FileCount; fileIndex++)
                    {
                        fileInfo = RealTimeSession.yfs[fileIndex];
                        try
                        {
                            // A name that cannot be mapped to a local path shows a message and is
                            // skipped, not fatal.
                            file = GlobalUtilities.GetDownloadFileLocation(_downloadedFilesFolder, fileInfo.Name);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Lang.Exceptions_ErrorReadingFileNameFromRecorder);
                            continue;
                        }

                        fileExists = File.Exists(file);
                        if (!fileExists)
                            fileSize = 0;
                        else
                            fileSize = new FileInfo(file).Length;
                        // Add file if complete file hasn't already been downloaded
                        if (fileSize < (long)fileInfo.Size)
                            fileList.Add(
                                new DeviceFileInfo(string.Concat(directory == "" ? "" : string.Concat(directory,
                                        "\\"), fileInfo.Name), fileInfo.Time, (long)fileInfo.Size, fileSize));
                    }
                }

                // Re-enumerates the root so the yfs listing ends on the main directory after the
                // "RAW" pass.
                RealTimeSession.yfs.EnumFiles("");
                return fileList;
            }
            // Reached only when yfs is null, since every path through the block above returns, so
            // both counts are still zero here.
            if (iqMainCount == 0 && rawCount == 0)
            {
                //read values using CYCP directly, since these files may not be shown with current yfsmaster
                ChangeBaudRateTo9600();
                // After an error has been recorded, the raw path is not tried again and the list
                // stays empty.
                if (IsRecorderErrorDetected)
                {
                    return fileList;
                }
                // The raw check runs only once per instance. DoesRecorderHaveErrors closes the SDK
                // session and ComPort, so both branches reconnect before going further.
                if (!HasRecorderBeenChecked && DoesRecorderHaveErrors(ConnectionInfo.ComportNumber))
                {
                    IsRecorderErrorDetected = true;
                    //Reconnect the instrument with C3 SDK
                    if (!RealTimeSession.IsConnected)
                    {
                        // With IsRecorderErrorDetected now true, the new session is built without
                        // file-list updates.
                        RealTimeSession = ConnectRealTimeSession();
                    }
                }
                else
                {
                    //Reconnect the instrument with C3 SDK
                    if (!RealTimeSession.IsConnected)
                    {
                        RealTimeSession = ConnectRealTimeSession();
                    }

                    // The enumeration runs at the original baud rate. The read buffer is cleared
                    // so leftover bytes are not parsed as the first reply.
                    ChangeBaudRateToOriginalBaudRate();
                    RealTimeSession.ycp.ClearReadBuffer();
                    RealTimeSession.ycp.SendStringCommand("YfsEnumFiles", "", "", "");
                    uint timeoutMsec = 10000;
                    // The first reply may take up to 10000 ms. If none comes, the link goes back
                    // to 9600, the recorder is marked in error, and the empty list is returned.
                    // When a reply does come, its leading dword is read and dropped.
                    var rPktEnum = RealTimeSession.ycp.WaitForResultPacket(0, timeoutMsec);
                    if (rPktEnum == null)
                    {
                        ChangeBaudRateTo9600();
                        IsRecorderErrorDetected = true;
                        return fileList;
                    }
                    rPktEnum.PacketData.ReadDword();
                    // Timeout for a single packet
                    timeoutMsec = 2000;
                    var cnt = 0;
                    while ((rPktEnum = RealTimeSession.ycp.WaitForResultPacket(0, timeoutMsec)) != null)
                    {
                        if (rPktEnum.SubType == 188)
                        {
                            rPktEnum.PacketData.ReadDword();
                            rPktEnum.PacketData.ReadQword();
                            rPktEnum.PacketData.ReadQword();
                            break;
                        }

                        // Each file packet carries a ReadLpString name, a signed 64-bit
                        // microsecond count from 2000-01-01, and a qword size. Example:
                        // 86,400,000,000 µs becomes 86,400,000 ms, giving 2000-01-02. A value that
                        // cannot be added shows a message and falls back to the base date.
                        var name = rPktEnum.PacketData.ReadLpString();
                        var timeUs = rPktEnum.PacketData.ReadInt64();
                        var size = rPktEnum.PacketData.ReadQword();

                        if (name.Length >= 1)
                        {
                            var baseTime = new DateTime(2000, 01, 01);
                            var t = default(DateTime);
                            try
                            {
                                t = baseTime.AddMilliseconds(timeUs / 1000.0);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show(Lang.Exceptions_ErrorReadingFileInformation);
                                t = baseTime;
                            }

                            // On this path the local byte count is 0 and local files are not
                            // compared. Every file with a non-empty name whose path can be built
                            // is listed.
                            var fn = new DeviceFileInfo(name, t, (long)size, 0);

                            try
                            {
                                // Called only to test that a local path can be built for the name.
                                // The returned path is not used.
                                GlobalUtilities.GetDownloadFileLocation(_downloadedFilesFolder, name);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show(Lang.Exceptions_ErrorReadingFileNameFromRecorder);
                                continue;
                            }

                            fileList.Add(fn);
                            cnt += 1;
                        }
                    }
                }
            }
            // Back to 9600, in case something went wrong earlier
            ChangeBaudRateTo9600();
            return fileList;
        }

        /// <summary>
        ///     Check for errors in the recorder, such as corrupt memory or the Matlab bit
        ///     being set to false when filesizes are too large.
        /// </summary>
        /// <returns>true if there is an error, false if there are no errors detected.</returns>
        public bool DoesRecorderHaveErrors(int comPortNumber)
        {
            // Closes the SDK session and ComPort so a plain SerialPort can open the same COM port.
            // Any caller must reconnect with ConnectRealTimeSession afterwards. The port is opened
            // at 9600 baud, 8 data bits, no parity, one stop bit and no handshake.
            ChangeBaudRateTo9600();
            RealTimeSession.Close();
            ComPort.Close();

            var sp = new SerialPort();
            sp.PortName = "COM" + comPortNumber;
            sp.BaudRate = 9600;
            sp.Parity = Parity.None;
            sp.DataBits = 8;
            sp.StopBits = StopBits.One;
            sp.Handshake = Handshake.None;
            sp.ReadTimeout = 10000;
            sp.WriteTimeout = 500;
            sp.Open();

            var response = "";

            // Send the command and wait 4 seconds for the instrument to respond.
            if (sp.IsOpen)
            {
                // WriteLine appends the port's NewLine after the "\r" already in the text. The
                // loop then busy-waits four seconds on the clock, holding the calling thread.
                sp.WriteLine("YfsEnumFiles\r");
                var start = DateTime.Now;
                var end = start.AddSeconds(4);
                while (start < end)
                {
                    start = DateTime.Now;
                }
            }

            // Forcing response to have some sort of content, in case data takes a few seconds to arrive
            response = sp.ReadExisting();
            // Takes at most 1001 extra ReadExisting calls after the first, stopping as soon as
            // three or more characters have arrived.
            var triedCount = 0;
            while (response.Length < 3)
            {
                response = sp.ReadExisting();
                triedCount += 1;
                if (triedCount > 1000) break;
            }

            // Set before the response is judged, so a response with or without errors both count
            // as checked.
            HasRecorderBeenChecked = true;

            // Return true if an error codes are in the string, otherwise close the serial port first and return false
            if (response.Contains("FAILED") || response.Contains("Error"))
            {
                sp.Close();
                return true;
            }
            var split = response.Split('\r');
            // Splitting on '\r' means 60 returned lines give 61 pieces. More than 50 pieces only
            // shows a message, and the result stays false.
            if (split.Length > 50)
            {
                MessageBox.Show(Lang.Exceptions_StartupMessageLargeNumberOfFiles);
            }

            sp.Close();
            return false;
        }

        /// <summary>
        /// Get recorder size by file size
        /// </summary>
        /// <returns></returns>
        private double GetRecorderUsedSpaceByFileSize()
        {
            // The CheckService result is not used. The link runs at the original baud rate for the
            // enumeration and drops to 9600 at the end. The first reply is waited for up to 10000
            // ms, but its content is not read.
            RealTimeSession.ycp.SystemInfo.CheckService(Components3.eYcpServiceCode.FileSystem);
            ChangeBaudRateToOriginalBaudRate();
            RealTimeSession.ycp.ClearReadBuffer();

            RealTimeSession.ycp.SendStringCommand("YfsEnumFiles", "", "", "");

            uint timeoutMsec = 10000;
            var rPktEnum = RealTimeSession.ycp.WaitForResultPacket(0, timeoutMsec);

            var filesSize = 0.0;
            // Timeout for a single packet
            timeoutMsec = 2000;
            while ((rPktEnum = RealTimeSession.ycp.WaitForResultPacket(0, timeoutMsec)) != null)
            {
                // This enumeration ends on SubType 128, and each later packet gets 2000 ms.
                if (rPktEnum.SubType == 128)
                {
                    rPktEnum.PacketData.ReadDword();
                    rPktEnum.PacketData.ReadQword();
                    rPktEnum.PacketData.ReadQword();
                    break;
                }

                var name = rPktEnum.PacketData.ReadLpString();
                rPktEnum.PacketData.ReadInt64();
                var size = rPktEnum.PacketData.ReadQword();

                if (name.Length >= 1)
                {
                    // Files under 50,000 bytes count as 100,000,000 bytes. Example: sizes 10,000
                    // and 200,000,000 sum to 300,000,000. Entries with an empty name are not
                    // counted.
                    if (size < 50000)
                    {
                        size = 100000000;
                    }
                    filesSize += size;
                }
            }
            ChangeBaudRateTo9600();
            return filesSize;
        }

        #endregion

        /// <summary>
        ///     Returns all of YCP device status and communication variables along with system information
        /// </summary>
        /// <returns></returns>
        private DeviceConfiguration GetDeviceConfiguration()
        {
            // When sensorInfo is missing, a reconnect is tried, then an explicit UpdateSensorInfo.
            // Any failure there becomes the localized configuration-read error, and the original
            // message is dropped.
            if (RealTimeSession.sensorInfo == null)
            {
                try
                {
                    RealTimeSession.Reconnect();
                    if (RealTimeSession.sensorInfo == null)
                        RealTimeSession.UpdateSensorInfo(false);

                    if (RealTimeSession == null)
                        throw new NonfatalApplicationException(Lang.Exceptions_ErrorReadingDeviceConfiguration);
                }
                catch (Exception)
                {
                    throw new NonfatalApplicationException(Lang.Exceptions_ErrorReadingDeviceConfiguration);
                }
            }
            try
            {
                // The configuration is built from the live session. A failure keeps its own
                // message in the wrapper.
                var deviceConfiguration = new DeviceConfiguration(RealTimeSession);
                return deviceConfiguration;
            }
            catch (Exception ex)
            {
                throw new NonfatalApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Ping instrument. If error occurs return false.
        /// </summary>
        /// <returns></returns>
        public bool CheckConnection()
        {
            // A non-null ReadSystemInfo counts as a reply. Otherwise the "Time" variable is read
            // with a 10000 ms timeout, and only a null value or an exception gives false.
            object reply;
            try
            {
                var readSystemInfo = RealTimeSession.ycp.ReadSystemInfo();
                if (readSystemInfo == null)
                {
                    reply = RealTimeSession.ycp.GetSimpleVarValue("Time", 10000);
                    if (reply == null)
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set max or min or mean voltages to 4-20 mA outputs
        /// </summary>
        /// <param name="nRange">0 - Min, 1 - Max, 2 - mean</param>
        /// <returns></returns>
        public bool SetAoValues(int nRange)
        {
            byte seqNum = 0;
            var route = "";

            // 0 selects "SetMinAoValues", 1 "SetMaxAoValues" and 2 "SetMeanAoValues".
            switch (nRange)
            {
                case 0:
                    route = "SetMinAoValues";
                    break;
                case 1:
                    route = "SetMaxAoValues";
                    break;
                case 2:
                    route = "SetMeanAoValues";
                    break;
            }

            // Waits up to 6000 ms, but the reply is not checked, so the method returns true
            // whether or not the instrument answered.
            RealTimeSession.ycp.SendCommand(route, 0, ref seqNum, 0);
            RealTimeSession.ycp.WaitForResultPacket(0, 6000);
            return true;
        }

        /// <summary>
        /// Format memory of the instrument
        /// </summary>
        /// <param name="statusHandler">The status handler.</param>
        /// <returns></returns>
        public bool FormatMemory(OperationStatusHandler statusHandler)
        {
            // A yfs object is created and initialised on ycp only if the session has none. The
            // finally block detaches the status handler and discards such a temporary object even
            // when FormatVolume throws, so session state is as before.
            var createdYfs = false;
            if (RealTimeSession.yfs == null)
            {
                RealTimeSession.yfs = new Components3.YfsMasterClass();
                RealTimeSession.yfs.Init(RealTimeSession.ycp);
                createdYfs = true;
            }
            RealTimeSession.yfs.StatusHandler = statusHandler;
            try
            {
                return RealTimeSession.yfs.FormatVolume();
            }
            finally
            {
                if (RealTimeSession.yfs != null)
                {
                    RealTimeSession.yfs.StatusHandler = null;
                    if (createdYfs)
                    {
                        RealTimeSession.yfs = null;
                    }
                }
            }
        }

        /// <summary>
        /// Initialize site memory operation
        /// </summary>
        /// <returns></returns>
        public bool InitializeSiteMemory()
        {
            byte seqNum = 0;
            // Success means only that a reply packet arrived within 10000 ms. Its content is not
            // read.
            RealTimeSession.ycp.SendCommand("ResetIqState", 0, ref seqNum, 0);
            return (null != RealTimeSession.ycp.WaitForResultPacket(0, 10000));
        }

        #region Manual Pressure Adjustment in Water

        /// <summary>
        ///     WARNING - This command will change the system offset, use only as directed!
        /// </summary>
        /// <param name="firmwareVersion">Firmware version of instrument</param>
        /// <param name="offsetInMeters">Offset in meters</param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool AdjustPressureInWater(UInt16 firmwareVersion, double offsetInMeters, out string response)
        {
            var comport = ConnectionInfo.ComportNumber;
            // Firmware below 3000 is refused with a localized message, and nothing is sent.
            if (firmwareVersion < 3000)
            {
                response = Lang.WarningMessage_ManualPressureAdjustmentNotSupported;
                return false;
            }
            // Use MPA command for M9 firmwares
            // Only FlContinuousNoRspCommandLine() allows commands as "MPA 0.5\n\r" with double fraction part

            var mpaParam = offsetInMeters.ToString(CultureInfo.InvariantCulture);
            // The SDK session and ComPort are closed so the plain SerialPort can take the COM
            // port. The offset is formatted with the invariant culture, e.g. 0.25 gives "MPA
            // 0.25\r", never a comma decimal.
            RealTimeSession.Close();
            ComPort.Close();

            var sp = new SerialPort();
            sp.PortName = "COM" + comport;
            sp.BaudRate = 9600;
            sp.Parity = Parity.None;
            sp.DataBits = 8;
            sp.StopBits = StopBits.One;
            sp.Handshake = Handshake.None;
            sp.ReadTimeout = 10000;
            sp.WriteTimeout = 500;
            sp.Open();

            response = "";

            // Send the command and wait 2 seconds for the instrument to respond.
            if (sp.IsOpen)
            {
                sp.WriteLine("MPA " + mpaParam + "\r");
                var start = DateTime.Now;
                var end = start.AddSeconds(2);
                // Busy-waits two seconds, then makes up to 11 more reads until at least three
                // characters have arrived.
                while (start < end)
                {
                    start = DateTime.Now;
                }
            }

            response = sp.ReadExisting();
            var triedCount = 0;
            while (response.Length < 3)
            {
                response = sp.ReadExisting();
                triedCount += 1;
                if (triedCount > 10) break;
            }

            sp.Close();

            // Return false if error codes are in the string
            if (response.Contains("FAILED") || response.Contains("Error"))
            {
                // On failure, response keeps the raw instrument text for the caller.
                return false;
            }
            // if OK - reconnection with m9 is forced
            if (response.Contains("OK"))
            {
                // On "OK" the link is rebuilt and the snapshot re-read, so DeviceInfo reflects the
                // new offset. The return value of ConnectRealTimeSession is not needed because it
                // assigns RealTimeSession itself.
                ConnectRealTimeSession();
                RefreshDeviceInfoSnapshot();
                return true;
            }
            // Any other reply is replaced by the localized error text.
            response = Lang.Exceptions_ErrorSettingPressureOffset;
            return false;
        }

        #endregion

        #region Manual Pressure Adjustment in Air

        /// <summary>
        ///     WARNING - This command will change the system offset, use only as directed!
        /// </summary>
        /// <param name="firmwareVersion">Firmware version of instrument</param>
        /// <param name="response"></param>
        public bool AdjustPressureInAir(UInt16 firmwareVersion, out string response)
        {
            // Versions below 48 use "ZeroAdjustedPressure" and return an empty response. Later
            // versions use "SetAdjustedPressure" and return the reply's string. In both cases
            // success means a reply arrived within 10000 ms.
            if (firmwareVersion < 48)
            {
                byte seqNum = 0;
                RealTimeSession.ycp.SendCommand("ZeroAdjustedPressure", 0, ref seqNum, 0);
                response = "";
                return (null != RealTimeSession.ycp.WaitForResultPacket(0, 10000));
            }
            byte seqNum2 = 0;
            RealTimeSession.ycp.SendCommand("SetAdjustedPressure", 0, ref seqNum2, 0);
            var result = RealTimeSession.ycp.WaitForResultPacket(0, 10000);
            response = result == null ? "" : result.PacketData.ReadLpString();

            return (null != result);
        }

        #endregion

        #region Site Virtualization methods

        /// <summary>
        /// Return true if instrument IsIndexing Mode is ON.
        /// </summary>
        /// <returns></returns>
        public bool IsInstrumentIndexing()
        {
            // Reconnects, then runs the same reachability test as CheckConnection before reading
            // the IQSetup structure. An unreachable instrument reports false, not an exception.
            RealTimeSession.Reconnect();

            object reply;
            try
            {
                var readSystemInfo = RealTimeSession.ycp.ReadSystemInfo();
                if (readSystemInfo == null)
                {
                    reply = RealTimeSession.ycp.GetSimpleVarValue("Time", 10000);
                    if (reply == null)
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }


            var iqSetup = RealTimeSession.sensorInfo.get_Structures("IQSetup");
            // Indexing counts as on only when the byte is exactly 1.
            return (byte)iqSetup.Get("indexingmodeinfo.isindexing", "", 4) == 1;
        }

        #endregion

        /// <summary>
        /// Get sensor parameters
        /// </summary>
        /// <returns></returns>
        public Talrarel.Globals.Structures.Sensors GetSensorParameters()
        {
            // Versions below 48 answer "Sensors" with seven floats, and later ones answer
            // "SensorsVb" with nine. The object initializer reads the floats in textual order, so
            // reordering its lines changes which value lands in which field. A missing reply gives
            // zeros.
            if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion < 48)
            {
                byte seqNum = 0;
                RealTimeSession.ycp.SendCommand("Sensors", 0, ref seqNum, 0);
                var dataPacket = RealTimeSession.ycp.WaitForResultPacket(0, 10000);
                return new Globals.Structures.Sensors
                {
                    SampleNumber = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    Temperature = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    Pressure = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    BatteryVoltage = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    ExternalBatteryVoltage = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    Pitch = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat()),
                    Roll = (dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat())
                };
            }
            byte seqNum2 = 0;
            RealTimeSession.ycp.SendCommand("SensorsVb", 0, ref seqNum2, 0);
            var dataPacket2 = RealTimeSession.ycp.WaitForResultPacket(0, 10000);
            return new Globals.Structures.Sensors
            {
                SampleNumber = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                Temperature = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                Pressure = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                BatteryVoltage = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                ExternalBatteryVoltage = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                Pitch = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                Roll = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                VerticalBeamDepth = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat()),
                SystemInWater = (dataPacket2 == null ? 0 : dataPacket2.PacketData.ReadFloat())
            };
        }

        /// <summary>
        /// Get real time results
        /// </summary>
        /// <returns></returns>
        public Talrarel.Globals.Structures.RealTimeData GetRealTimeResults()
        {
            var realTimeData = new RealTimeData();

            // Parses the GetIQProfile packet sequentially for version 2201 and later. Most fields
            // are read only to move past them, and the version checks change the layout. Every
            // read must stay in place, or all later fields shift.
            if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2201)
            {
                byte seqNum = 0;
                RealTimeSession.ycp.SendCommand("GetIQProfile", 0, ref seqNum, 0);
                var dataPacket = RealTimeSession.ycp.WaitForResultPacket(0, 10000);

                if (dataPacket != null) dataPacket.PacketData.ReadDword(); // TimeSyncCounter

                if (dataPacket != null) dataPacket.PacketData.ReadInt64(); // usEpoch

                if (dataPacket != null) dataPacket.PacketData.ReadWord(); // SampleNumber

                if (dataPacket != null) dataPacket.PacketData.ReadWord(); // Glitches
                var vel_t = new ushort[5];
                for (var i = 0; i < 5; i++)
                    vel_t[i] = dataPacket == null ? (ushort)0 : dataPacket.PacketData.ReadWord();

                var cellX_t = new short[4];
                for (var i = 0; i < 4; i++)
                    cellX_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();
                var cellY_t = new short[4];
                for (var i = 0; i < 4; i++)
                    cellY_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();
                var cellBeam1Vel = new short[4];
                // From version 2204 the packet carries four beam-1 cell values. Before that
                // nothing is consumed and the values are zero.
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2204)
                {
                    for (var i = 0; i < 4; i++)
                        cellBeam1Vel[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();
                }
                else
                {
                    for (var i = 0; i < 4; i++)
                        cellBeam1Vel[i] = 0;
                }

                var cellBeam2Vel = new short[4];
                for (var i = 0; i < 4; i++)
                    cellBeam2Vel[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var secUpper_t = new ushort[5];
                for (var i = 0; i < 5; i++)
                    secUpper_t[i] = dataPacket == null ? (ushort)0 : dataPacket.PacketData.ReadWord();

                if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                var temp_t = new float[3];
                for (var i = 0; i < 3; i++)
                    temp_t[i] = dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat();

                var adcGain_t = new float[3];
                for (var i = 0; i < 3; i++)
                    adcGain_t[i] = dataPacket == null ? 0 : dataPacket.PacketData.ReadFloat();

                if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2201)
                {
                    if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                }

                if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                // Version 2206 and later insert extra fields here and after the cell counts below.
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2206)
                {
                    if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                    if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                    if (dataPacket != null) dataPacket.PacketData.ReadShort();
                    if (dataPacket != null) dataPacket.PacketData.ReadShort();
                    if (dataPacket != null) dataPacket.PacketData.ReadWord();

                    var postscalar_t = new byte[2];
                    for (var i = 0; i < 2; i++)
                        postscalar_t[i] = dataPacket == null ? (byte)0 : dataPacket.PacketData.ReadByte();
                }
                if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                var cellNum_t = new ushort[128];
                for (var i = 0; i < 128; i++)
                    cellNum_t[i] = dataPacket == null ? (ushort)0 : dataPacket.PacketData.ReadWord();

                var ampUpper_t = new ushort[128];
                for (var i = 0; i < 128; i++)
                    ampUpper_t[i] = dataPacket == null ? (ushort)0 : dataPacket.PacketData.ReadWord();

                var amp1_t = new short[128];
                for (var i = 0; i < 128; i++)
                    amp1_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var amp2_t = new short[128];
                for (var i = 0; i < 128; i++)
                    amp2_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var amp3_t = new short[128];
                for (var i = 0; i < 128; i++)
                    amp3_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var amp4_t = new short[128];
                for (var i = 0; i < 128; i++)
                    amp4_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var velCellB1Sd_t = new short[128];
                for (var i = 0; i < 128; i++)
                    velCellB1Sd_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var velCellB2Sd_t = new short[128];
                for (var i = 0; i < 128; i++)
                    velCellB2Sd_t[i] = dataPacket == null ? (short)0 : dataPacket.PacketData.ReadShort();

                var nCells_t = dataPacket == null ? (byte)0 : dataPacket.PacketData.ReadByte();
                var nVelCells_t = dataPacket == null ? (byte)0 : dataPacket.PacketData.ReadByte();

                if (dataPacket != null) dataPacket.PacketData.ReadByte();
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2206)
                {
                    if (dataPacket != null) dataPacket.PacketData.ReadByte();
                    if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                    if (dataPacket != null) dataPacket.PacketData.ReadDouble();
                    if (dataPacket != null) dataPacket.PacketData.ReadFloat();
                }

                // Example: 40 cells and 35 velocity cells give 35 entries. Anything above 128 is
                // capped to the array length.
                var cellNm = Math.Min(nCells_t, nVelCells_t);
                if (cellNm > 128) cellNm = 128;

                var xTemp = new double[cellNm];
                var yTemp = new double[cellNm];
                var beam1Temp = new double[cellNm];
                var beam2Temp = new double[cellNm];
                var ampUpperTemp = new double[cellNm];
                var ampTemp = new double[cellNm];
                var b1SdTemp = new double[cellNm];
                var b2SdTemp = new double[cellNm];
                var cellNumTemp = new double[cellNm];
                for (var i = 0; i < cellNm; i++)
                {
                    // A cell is left at zero when cellNum_t or ampUpper_t holds 65535, but its
                    // 1-based cell number is still set. Signed values are divided by 1000, e.g.
                    // 1250 becomes 1.25. ampUpperTemp takes cellNum_t and ampTemp takes
                    // ampUpper_t.
                    if (cellNum_t[i] != 65535 && ampUpper_t[i] != 65535)
                    {
                        xTemp[i] = amp3_t[i] / 1000.0;
                        yTemp[i] = amp4_t[i] / 1000.0;
                        beam1Temp[i] = amp1_t[i] / 1000.0;
                        beam2Temp[i] = amp2_t[i] / 1000.0;
                        ampUpperTemp[i] = cellNum_t[i];
                        ampTemp[i] = ampUpper_t[i];
                        b1SdTemp[i] = velCellB1Sd_t[i] / 1000.0;
                        b2SdTemp[i] = velCellB2Sd_t[i] / 1000.0;
                    }
                    cellNumTemp[i] = i + 1;
                }

                realTimeData.VelocityCellNumber = cellNumTemp;
                realTimeData.VelocityCellX = xTemp;
                realTimeData.VelocityCellY = yTemp;
                realTimeData.VelocityCellBeam1 = beam1Temp;
                realTimeData.VelocityCellBeam2 = beam2Temp;
                realTimeData.VelocityCellAmp1 = ampUpperTemp;
                realTimeData.VelocityCellAmp2 = ampTemp;
                realTimeData.VelocityCellStd1 = b1SdTemp;
                realTimeData.VelocityCellStd2 = b2SdTemp;
            }

            // Defaults are set first, so if ReadSamples fails the caller gets zeros with Time set
            // to UswMinDate.
            realTimeData.SampleNumber = 0;
            realTimeData.Time = GlobalConstants.UswMinDate;
            realTimeData.Flow = 0;
            realTimeData.Stage = 0;
            realTimeData.Depth = 0;
            realTimeData.Temperature = 0;
            realTimeData.SoundSpeed = 0;
            realTimeData.Pressure = 0;
            realTimeData.BatteryVoltage = 0;
            realTimeData.Pitch = 0;
            realTimeData.Roll = 0;
            realTimeData.SystemStatus = 0;
            realTimeData.MeanVelocity = 0;
            realTimeData.VelocityX = 0;
            realTimeData.VelocityY = 0;
            realTimeData.VelocityZ = 0;
            realTimeData.VelocityE = 0;
            realTimeData.VelocityBeam1 = 0;
            realTimeData.VelocityBeam2 = 0;
            realTimeData.VelocityBeam3 = 0;
            realTimeData.VelocityBeam4 = 0;

            var ss = RealTimeSession.DataSession[1];
            var table = RealTimeSession.DataSession[0];

            // ResendSamples is called before ReadSamples so the reader's first table holds current
            // samples.
            RealTimeSession.yss.ResendSamples(0, 0);

            var rdr = RealTimeSession.yssDataReader;
            if (rdr.ReadSamples())
            {
                // Retrieve a handle to the data table from the realtime data reader.
                // This table will automatically populate with data as the device
                // sends back realtime packets.
                var iq_table = rdr.DataSession.Tables[0];

                RealTimeSession.yss.ResendSamples(1, 0);
                rdr = RealTimeSession.yssDataReader;
                var ampTable = rdr.DataSession.Tables[1]; // Not used but can read it - Amp table

                var systemSetupInformation = RealTimeSession.sensorInfo.get_Structures("IQSetup");
                var isDummyOutputDataEnabled = (byte)(systemSetupInformation.Get("advancedSetup.enableDummyOutputData", "", 4));

                // Every value below is taken at index count - 1, the newest sample. The SampleTime
                // read is guarded by count > 0.
                var count = iq_table.SampleCount;

                var sampleNumberCol = iq_table.GetColumn("SampleNumber", 0);
                var depthCol = iq_table.GetColumn("Depth", 0);
                var stageCol = iq_table.GetColumn("Stage", 0);
                var flowCol = iq_table.GetColumn("Flow", 0);
                var tempCol = iq_table.GetColumn("Temp", 0);
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2204)
                {
                    iq_table.GetColumn("SoundSpeed", 0);
                }
                var pressureCol = iq_table.GetColumn("AdjustedPressure", 0);
                var battCol = iq_table.GetColumn("Batt", 0);
                var pitchCol = iq_table.GetColumn("Pitch", 0);
                var rollCol = iq_table.GetColumn("Roll", 0);
                var systemInWaterCol = iq_table.GetColumn("SystemInWater", 0);
                var systemStatusCol = iq_table.GetColumn("SystemStatus", 0);
                var meanCol = iq_table.GetColumn("Vel_Mean", 0);
                var xyzCol = iq_table.GetColumn("VelXYZ", 0);
                var yCol = iq_table.GetColumn("VelXYZ", 1);
                var zCol = iq_table.GetColumn("VelXYZ", 2);
                var eCol = iq_table.GetColumn("VelXYZ", 3);
                var beam1Col = iq_table.GetColumn("Vel", 0);
                var beam2Col = iq_table.GetColumn("Vel", 1);
                var beam3Col = iq_table.GetColumn("Vel", 2);
                var beam4Col = iq_table.GetColumn("Vel", 3);

                // Each buffer is sized to count so ReadDoubleArray can fill samples 0 through
                // count - 1. ToSafeArray converts a buffer to double[] for indexing.
                var allSampleNumber = new Components3.DoubleArrayClass();
                var allDepth = new Components3.DoubleArrayClass();
                var allStage = new Components3.DoubleArrayClass();
                var allFlow = new Components3.DoubleArrayClass();
                var allTemp = new Components3.DoubleArrayClass();
                var allSoundSpeed = new Components3.DoubleArrayClass();
                var allPressure = new Components3.DoubleArrayClass();
                var allBatt = new Components3.DoubleArrayClass();
                var allPitch = new Components3.DoubleArrayClass();
                var allRoll = new Components3.DoubleArrayClass();
                var allSystem = new Components3.DoubleArrayClass();
                var allStatus = new Components3.DoubleArrayClass();
                var allMean = new Components3.DoubleArrayClass();
                var allX = new Components3.DoubleArrayClass();
                var allY = new Components3.DoubleArrayClass();
                var allZ = new Components3.DoubleArrayClass();
                var allE = new Components3.DoubleArrayClass();
                var allBeam1 = new Components3.DoubleArrayClass();
                var allBeam2 = new Components3.DoubleArrayClass();
                var allBeam3 = new Components3.DoubleArrayClass();
                var allBeam4 = new Components3.DoubleArrayClass();
                allSampleNumber.Alloc(count);
                allDepth.Alloc(count);
                allStage.Alloc(count);
                allFlow.Alloc(count);
                allTemp.Alloc(count);
                allSoundSpeed.Alloc(count);
                allPressure.Alloc(count);
                allBatt.Alloc(count);
                allPitch.Alloc(count);
                allRoll.Alloc(count);
                allSystem.Alloc(count);
                allStatus.Alloc(count);
                allMean.Alloc(count);
                allX.Alloc(count);
                allY.Alloc(count);
                allZ.Alloc(count);
                allE.Alloc(count);
                allBeam1.Alloc(count);
                allBeam2.Alloc(count);
                allBeam3.Alloc(count);
                allBeam4.Alloc(count);

                if (systemInWaterCol.ReadDoubleArray(0, count, "", allSystem))
                {
                    realTimeData.SystemInWater = ((double[])allSystem.ToSafeArray())[count - 1];
                }
                if (sampleNumberCol.ReadDoubleArray(0, count, "", allSampleNumber))
                {
                    realTimeData.SampleNumber = ((double[])allSampleNumber.ToSafeArray())[count - 1];
                }
                if (count > 0)
                {
                    // Reads SampleTime from the newest sample. A null result keeps UswMinDate.
                    var tm0 = iq_table.get_Samples(count - 1).ReadFieldEx("SampleTime", 0, "", 13);
                    if (tm0 != null) realTimeData.Time = (DateTime)tm0;
                }
                if (depthCol.ReadDoubleArray(0, count, "", allDepth)) realTimeData.Depth = ((double[])allDepth.ToSafeArray())[count - 1];
                if (stageCol.ReadDoubleArray(0, count, "", allStage)) realTimeData.Stage = ((double[])allStage.ToSafeArray())[count - 1];
                if (flowCol.ReadDoubleArray(0, count, "", allFlow))
                {
                    realTimeData.Flow = ((double[])allFlow.ToSafeArray())[count - 1];
                    // Flow is replaced by NaN when SystemInWater reads 0.
                    if (realTimeData.SystemInWater == 0)
                    {
                        realTimeData.Flow = double.NaN;
                    }
                }
                if (tempCol.ReadDoubleArray(0, count, "", allTemp))
                    realTimeData.Temperature = ((double[])allTemp.ToSafeArray())[count - 1];
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2201)
                {
                    if (tempCol.ReadDoubleArray(0, count, "", allSoundSpeed))
                        realTimeData.SoundSpeed = ((double[])allSoundSpeed.ToSafeArray())[count - 1];
                }
                if (pressureCol.ReadDoubleArray(0, count, "", allPressure))
                    realTimeData.Pressure = ((double[])allPressure.ToSafeArray())[count - 1];
                if (battCol.ReadDoubleArray(0, count, "", allBatt))
                    realTimeData.BatteryVoltage = ((double[])allBatt.ToSafeArray())[count - 1];
                if (pitchCol.ReadDoubleArray(0, count, "", allPitch)) realTimeData.Pitch = ((double[])allPitch.ToSafeArray())[count - 1];
                if (rollCol.ReadDoubleArray(0, count, "", allRoll)) realTimeData.Roll = ((double[])allRoll.ToSafeArray())[count - 1];
                // SystemStatus is read from version 80. Earlier versions report NaN.
                if (RealTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 80)
                {
                    if (systemStatusCol.ReadDoubleArray(0, count, "", allStatus))
                        realTimeData.SystemStatus = ((double[])allStatus.ToSafeArray())[count - 1];
                }
                else realTimeData.SystemStatus = double.NaN;

                if (meanCol.ReadDoubleArray(0, count, "", allMean))
                {
                    realTimeData.MeanVelocity = ((double[])allMean.ToSafeArray())[count - 1];
                    // The same rule applies to each velocity below. A raw value equal to BadLong
                    // or BadShort becomes NaN. Otherwise it is scaled by 0.001, e.g. 1234 becomes
                    // 1.234.
                    if (realTimeData.MeanVelocity == BadLong || realTimeData.MeanVelocity == BadShort)
                    {
                        realTimeData.MeanVelocity = double.NaN;
                    }
                    else
                    {
                        realTimeData.MeanVelocity *= 0.001;
                    }
                }
                // VelXYZ indices 0 to 3 feed X, Y, Z and E. Vel indices 0 to 3 feed beams 1 to 4.
                if (xyzCol.ReadDoubleArray(0, count, "", allX))
                {
                    realTimeData.VelocityX = ((double[])allX.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityX == BadLong || realTimeData.VelocityX == BadShort)
                    {
                        realTimeData.VelocityX = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityX *= 0.001;
                    }
                }
                if (yCol.ReadDoubleArray(0, count, "", allY))
                {
                    realTimeData.VelocityY = ((double[])allY.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityY == BadLong || realTimeData.VelocityY == BadShort)
                    {
                        realTimeData.VelocityY = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityY *= 0.001;
                    }
                }
                if (zCol.ReadDoubleArray(0, count, "", allZ))
                {
                    realTimeData.VelocityZ = ((double[])allZ.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityZ == BadLong || realTimeData.VelocityZ == BadShort)
                    {
                        realTimeData.VelocityZ = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityZ *= 0.001;
                    }
                }
                if (eCol.ReadDoubleArray(0, count, "", allE))
                {
                    realTimeData.VelocityE = ((double[])allE.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityE == BadLong || realTimeData.VelocityE == BadShort)
                    {
                        realTimeData.VelocityE = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityE *= 0.001;
                    }
                }
                if (beam1Col.ReadDoubleArray(0, count, "", allBeam1))
                {
                    realTimeData.VelocityBeam1 = ((double[])allBeam1.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityBeam1 == BadLong || realTimeData.VelocityBeam1 == BadShort)
                    {
                        realTimeData.VelocityBeam1 = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityBeam1 *= 0.001;
                    }
                }
                if (beam2Col.ReadDoubleArray(0, count, "", allBeam2))
                {
                    realTimeData.VelocityBeam2 = ((double[])allBeam2.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityBeam2 == BadLong || realTimeData.VelocityBeam2 == BadShort)
                    {
                        realTimeData.VelocityBeam2 = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityBeam2 *= 0.001;
                    }
                }
                if (beam3Col.ReadDoubleArray(0, count, "", allBeam3))
                {
                    realTimeData.VelocityBeam3 = ((double[])allBeam3.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityBeam3 == BadLong || realTimeData.VelocityBeam3 == BadShort)
                    {
                        realTimeData.VelocityBeam3 = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityBeam3 *= 0.001;
                    }
                }
                if (beam4Col.ReadDoubleArray(0, count, "", allBeam4))
                {
                    realTimeData.VelocityBeam4 = ((double[])allBeam4.ToSafeArray())[count - 1];
                    if (realTimeData.VelocityBeam4 == BadLong || realTimeData.VelocityBeam4 == BadShort)
                    {
                        realTimeData.VelocityBeam4 = double.NaN;
                    }
                    else
                    {
                        realTimeData.VelocityBeam4 *= 0.001;
                    }
                }
            }
            return realTimeData;
        }

        #region Site Virtualization

        /// <summary>
        /// Get IQ time. Return current PC time if IQ error occured.
        /// </summary>
        /// <param name="iqTime">Out value of IQ time</param>
        /// <returns>true if time is valid</returns>
        public bool GetIqTime(out DateTime iqTime)
        {
            // Instrument time is tried first. If it is missing, the PC clock is shifted by
            // TimeDifferenceUs / 120 milliseconds, e.g. 240,000 gives +2000 ms. A failed
            // ReadSystemInfo uses 0. The return value tells the caller which source was used.
            var result = RealTimeSession.ycp.GetSimpleVarValue("Time", 10000);
            double us = 0;
            try
            {
                us = RealTimeSession.ycp.ReadSystemInfo().TimeDifferenceUs;
            }
            catch (Exception)
            {
                us = 0;
            }
            if (result != null)
            {
                iqTime = (DateTime)result;
                return true;   
            }
            iqTime = DateTime.Now.AddMilliseconds(us / 120);
            return false;
        }

        /// <summary>
        /// Set iq time
        /// </summary>
        /// <param name="iqTime"></param>
        public bool SetIqTime(DateTime iqTime)
        {
            // Writes the "Time" variable with a 10000 ms timeout and returns the SDK's success
            // flag.
            var res = RealTimeSession.ycp.SetSimpleVarValue("Time", iqTime, 10000);
            return res;
        }

        #endregion

        /// <summary>
        /// Reboot system
        /// </summary>
        /// <returns></returns>
        public bool ResetSystem()
        {
            // Returns the SDK ResetFirmware result unchanged.
            var result = RealTimeSession.ResetFirmware();
            return result;
        }

        /// <summary>
        /// Reset settings and system reboot
        /// </summary>
        /// <returns></returns>
        public bool ResetToFactoryDefaults()
        {
            byte seqNum = 0;
            // The ResetCfg reply is waited for but not checked. The result is the reboot's, so a
            // failed ResetCfg with a successful reboot still returns true.
            RealTimeSession.ycp.SendCommand("ResetCfg", 0, ref seqNum, 0);
            RealTimeSession.ycp.WaitForResultPacket(0, 10000);
            return ResetSystem();
        }

        /// <summary>
        /// Run firmware from secondary bank
        /// </summary>
        /// <returns></returns>
        public bool StartFirmware()
        {
            byte num = 0;
            // Returns true whether or not a reply arrived within 10000 ms.
            RealTimeSession.ycp.SendCommand("FlsRunFirmware", 0, ref num, 0);
            RealTimeSession.ycp.WaitForResultPacket(0, 10000);
            return true;
        }

        /// <summary>
        /// Download file from instrument
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="statusHandler"></param>
        /// <returns></returns>
        public bool DownloadFile(DeviceFileInfo fileInfo, OperationStatusHandler statusHandler)
        {
            var downloadFileName = GlobalUtilities.GetDownloadFileLocation(_downloadedFilesFolder, fileInfo.Name);
            // Check if file has been downloaded
            var existsFileName = File.Exists(downloadFileName);
            // Example: a local copy of 5,000,000 bytes for a 5,000,000-byte file returns true with
            // no transfer. Smaller or missing copies are downloaded after the target folder has
            // been created.
            var downloadedFileSize = existsFileName ? new FileInfo(downloadFileName).Length : 0;
            if (downloadedFileSize >= fileInfo.Size)
                return true;
            CommonUtilities.CreateFolderForFileIfNeeded(downloadFileName);
            var createdYfs = false;
            // Same temporary-yfs pattern as FormatMemory: it is created only when absent and
            // removed in finally, so a session without yfs keeps none after the download.
            if (RealTimeSession.yfs == null)
            {
                RealTimeSession.yfs = new Components3.YfsMasterClass();
                RealTimeSession.yfs.Init(RealTimeSession.ycp);
                createdYfs = true;
            }
            RealTimeSession.yfs.StatusHandler = statusHandler;
            try
            {
                if (!RealTimeSession.yfs.DownloadFile(fileInfo.Name, downloadFileName, true))
                {
                    // On failure the caller's DeviceFileInfo is updated with the bytes now on
                    // disk, so the partial progress is visible.
                    fileInfo.BytesAlreadyDownloaded = File.Exists(downloadFileName) ? new FileInfo(downloadFileName).Length : 0;
                    return false;
                }
                return true;
            }
            finally
            {
                RealTimeSession.yfs.StatusHandler = null;
                if (createdYfs)
                {
                    RealTimeSession.yfs = null;
                }
            }
        }

        /// <summary>
        /// Save all device configuration to the instrument
        /// </summary>
        public void UpdateDeviceConfiguration()
        {
            // Writes the configuration held in the current snapshot without re-reading it, so
            // DeviceInfo must be non-null.
            DeviceInfo.DeviceConfiguration.SaveToDevice(RealTimeSession);
        }

        /// <summary>
        /// Replace device configuration and reload current device configuration
        /// </summary>
        /// <param name="deviceConfiguration"></param>
        public void ReplaceDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            // Re-reads the snapshot after writing, so DeviceInfo reflects the new configuration. A
            // failed re-read tries a firmware reset and throws.
            deviceConfiguration.SaveToDevice(RealTimeSession);
            RefreshDeviceInfoSnapshot();
        }

        /// <summary>
        /// Upgrade firmware
        /// </summary>
        /// <param name="firmwareVariants"></param>
        /// <param name="statusHandler"></param>
        /// <returns></returns>
        public bool UpgradeFirmware(UpgradeFirmwareFileInfo[] firmwareVariants, OperationStatusHandler statusHandler)
        {
            // Tries each variant in turn and stops at the first one whose upgrade leaves no FPGA
            // error flag, returning its result. If every variant sets the flag, the last result is
            // returned. An empty array returns false.
            RealTimeSession.SetStatusHandler(statusHandler);
            var result = false;
            foreach (var fileInfo in firmwareVariants)
            {
                // Cleared before each variant so the flag checked below describes only that
                // attempt.
                statusHandler.ClearFpgaError();

                // create temp file
                var tempFirmwareFile = Path.GetTempFileName();
                File.WriteAllBytes(tempFirmwareFile, fileInfo.FileData);
                try
                {
                    // The firmware bytes go through a temporary file. It is deleted in finally,
                    // and a failed delete is ignored.
                    result = RealTimeSession.UpgradeFirmware(tempFirmwareFile, "");
                }
                finally
                {
                    try { File.Delete(tempFirmwareFile); } catch { }
                }

                // if no errors occured - return the result
                if (!statusHandler.FpgaUpgradeErrorOccurred)
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Load iq config file to the instrument
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="statusHandler"></param>
        /// <returns></returns>
        public bool LoadIqConfigurationFile(string filePath, OperationStatusHandler statusHandler)
        {
            RealTimeSession.SetStatusHandler(statusHandler);
            var config = new ConfigLoader();
            config.UseResetCfg = true;
            config.RealtimeSession = RealTimeSession;
            // Success needs both a true upload result and no error reported to the status handler.
            // ResetCfg is used for the upload.
            return (config.UploadConfigFile(filePath) && statusHandler.FirstReportedError == null);
        }

        /// <summary>
        /// Save iq config to file
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="statusHandler"></param>
        /// <returns></returns>
        public bool SaveIqConfigurationFile(string filePath, OperationStatusHandler statusHandler)
        {
            RealTimeSession.SetStatusHandler(statusHandler);
            try
            {
                var config = new ConfigLoader
                                                  {
                                                      UseResetCfg = true,
                                                      RealtimeSession = RealTimeSession
                                                  };
                // The config file holds the cfg, info and setup sections. The output format is
                // left out.
                var parameters = new SaveConfigParams
                {
                    saveCfg = true,
                    saveInfo = true,
                    saveOutputFormat = false,
                    saveSetup = true
                };
                var result = (config.SaveConfigFile(filePath, parameters, RealTimeSession.sensorInfo) && statusHandler.FirstReportedError == null);
                if (result)
                {
                    // ... because locale independent
                    var text = File.ReadAllLines(filePath);
                    for (var i = 0; i < text.Length; i++)
                    {
                        text[i] = text[i].Replace(',', '.');
                    }
                    File.WriteAllLines(filePath, text);
                }

                return result;
            }
            catch (Exception ex)
            {
                // File and SDK exceptions are rewrapped with their message only.
                throw new NonfatalApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Change baud rate to 9600.
        /// </summary>
        /// <returns></returns>
        public bool ChangeBaudRateTo9600()
        {
            // The instrument is asked to switch first, and ComPort follows only if it agrees, so
            // both ends keep the same rate. On false, ComPort is left unchanged.
            if (RealTimeSession.ycp.ChangeBaud(9600))
            {
                ComPort.BaudRate = 9600;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Change baud rate to initial connection baud rate.
        /// </summary>
        /// <returns></returns>
        public bool ChangeBaudRateToOriginalBaudRate()
        {
            // Same two-step switch as the 9600 case, using the rate captured after connect. Before
            // a successful connect that rate is 0.
            if (RealTimeSession.ycp.ChangeBaud(_originalBaudRate))
            {
                ComPort.BaudRate = _originalBaudRate;
                return true;
            }
            return false;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disconnect from instrument
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing. Only RealTimeSession.Close is called here, and only when
            // the session exists and reports a connection.
            if(_disposed)
                return;
            _disposed = true;
            if (RealTimeSession != null && RealTimeSession.IsConnected)
                RealTimeSession.Close();
        }
        #endregion
    }
}
