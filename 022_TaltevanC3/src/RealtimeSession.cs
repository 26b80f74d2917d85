using System;
using Components3;
using Taltevan.C3.Extensions;

namespace Taltevan.C3
{
    /// <summary>
    /// A live connection to an instrument through the Components3 server: the YCP master on an
    /// open port, and on top of it, as the Auto* switches ask, the sensor information, the
    /// recorder's file system (yfs), the sampling master (yss) and the real-time data reader.
    /// </summary>
    public class RealtimeSession
    {
        public YcpMaster ycp;
        public YfsMaster yfs;
        public YssMaster yss;
        public YssSensorInfo sensorInfo;
        public RealtimeDataReader yssDataReader;

        private ComPort _port;
        private IStatusHandler _statusHandler;
        private bool _isDaqRunning;

        public bool AsciiMode { get; set; }
        public bool AutoAttachDaq { get; set; }
        public bool AutoDetectYcpSensor { get; set; }
        public bool AutoUpdateFileList { get; set; }
        public bool AutoUpdateGateList { get; set; }
        public bool AutoUpdateSensorInfo { get; set; }
        public bool AutoUpdateTime { get; set; }
        public AppSettings Settings { get; set; }
        public DataSession DataSession { get; set; }

        /// <summary>
        /// The baud rate the port is raised to once the instrument answers (0 keeps the port's).
        /// </summary>
        public uint FastBaud { get; set; }

        internal ComPort Port
        {
            get { return _port; }
        }

        public bool IsConnected
        {
            get { return ycp != null && ycp.SystemInfo != null; }
        }

        public bool IsDaqStopped
        {
            get { return !_isDaqRunning; }
        }

        /// <summary>
        /// Attaches a YCP master to the open port and finds the instrument on it; then builds what
        /// the Auto* switches ask for. False when no instrument answers.
        /// </summary>
        public bool Connect(ComPort port, string portName, IStatusHandler statusHandler)
        {
            _port = port;
            if (statusHandler != null)
            {
                _statusHandler = statusHandler;
            }

            ycp = new YcpMasterClass();
            return Reconnect();
        }

        /// <summary>
        /// Finds the instrument again on the same port and reads afresh what the Auto* switches
        /// ask for.
        /// </summary>
        public bool Reconnect()
        {
            if (ycp == null || _port == null)
            {
                return false;
            }

            ycp.Init(_port);
            if (AutoDetectYcpSensor && !ycp.AutoConnect())
            {
                return false;
            }

            if (ycp.ReadSystemInfo() == null)
            {
                return false;
            }

            if (FastBaud > _port.BaudRate && ycp.ChangeBaud(FastBaud))
            {
                _port.BaudRate = FastBaud;
            }

            if (yss == null)
            {
                yss = new YssMasterClass();
            }

            yss.Init(ycp);
            if (AutoUpdateSensorInfo)
            {
                UpdateSensorInfo(true);
            }

            // A recorder without a file system (or a full one) leaves yfs null.
            yfs = null;
            if (AutoUpdateFileList)
            {
                YfsMaster fileSystem = new YfsMasterClass();
                fileSystem.Init(ycp);
                fileSystem.StatusHandler = _statusHandler;
                if (fileSystem.EnumFiles(""))
                {
                    yfs = fileSystem;
                }
            }

            if (DataSession != null && sensorInfo != null)
            {
                yssDataReader = new RealtimeDataReader(yss, sensorInfo, DataSession);
            }

            // The sampling master answers true while the instrument is sampling.
            _isDaqRunning = AutoAttachDaq && yss.ReadSensorStatus();
            return true;
        }

        /// <summary>
        /// Reads the sensor information again; with force false only when none is held yet.
        /// </summary>
        public bool UpdateSensorInfo(bool force)
        {
            if (sensorInfo != null && !force)
            {
                return true;
            }

            var info = new YssSensorInfoClass();
            if (!yss.UpdateSensorInfo(info))
            {
                return false;
            }

            sensorInfo = info;
            return true;
        }

        public void SetStatusHandler(IStatusHandler statusHandler)
        {
            _statusHandler = statusHandler;
            if (yfs != null)
            {
                yfs.StatusHandler = statusHandler;
            }
        }

        /// <summary>
        /// Starts the instrument sampling and the reader that collects its samples
        /// (uint.MaxValue: until stopped).
        /// </summary>
        public bool StartDaq(uint samplesToCollect)
        {
            if (yssDataReader == null)
            {
                return false;
            }

            _isDaqRunning = yssDataReader.Start(samplesToCollect);
            return _isDaqRunning;
        }

        /// <summary>
        /// Restarts the instrument's firmware through its loader and finds the instrument again.
        /// </summary>
        public bool ResetFirmware()
        {
            var loader = new FirmwareLoaderClass();
            loader.Init(ycp);
            loader.StatusHandler = _statusHandler;
            if (!loader.ResetTarget())
            {
                return false;
            }

            return Reconnect();
        }

        /// <summary>
        /// Writes a firmware image through the instrument's loader (to the named device, or the
        /// main one when the name is empty) and runs it.
        /// </summary>
        public bool UpgradeFirmware(string firmwareFilePath, string deviceName)
        {
            var loader = new FirmwareLoaderClass();
            loader.Init(ycp);
            loader.StatusHandler = _statusHandler;
            if (!loader.EnterLoaderMode())
            {
                return false;
            }

            var written = string.IsNullOrEmpty(deviceName)
                ? loader.WriteFirmware(firmwareFilePath)
                : loader.WriteFirmware2(firmwareFilePath, deviceName);
            return written && loader.RunFirmware() && Reconnect();
        }

        /// <summary>
        /// Sends a text command as it is (the caller ends it with its own line end).
        /// </summary>
        public void SendAsciiCommand(string command)
        {
            foreach (var c in command)
            {
                _port.WriteByte((byte)c);
            }
        }

        /// <summary>
        /// The next line the instrument sends, or "" when none comes within the time.
        /// </summary>
        public string WaitAsciiLine(int timeoutMs)
        {
            return _port.ReadLine((uint)timeoutMs, _statusHandler);
        }

        /// <summary>
        /// Stops the reader, detaches the YCP master and closes the port.
        /// </summary>
        public void Close()
        {
            if (yssDataReader != null)
            {
                yssDataReader.Stop();
                yssDataReader = null;
            }

            if (ycp != null)
            {
                ycp.Init(null);
            }

            if (_port != null)
            {
                _port.Close();
            }

            yfs = null;
            yss = null;
            sensorInfo = null;
        }
    }
}
