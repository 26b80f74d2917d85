using System;
using System.Linq;
using System.Threading;

using CALDAREX;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;
using CALDAREX.Yss;
using CALDAREX.Collections;
using CALDAREX.Ydf;


namespace CALDAREX.MiniPing
{
    /// <summary>
    /// Provides methods that communicate and control a MiniPing system.
    /// </summary>
    /// <remarks>
    /// Don't use the MiniPingProtocol class directly, unless you know what you are doing.
    /// This class will hold the full state of the MiniPing and be able to recover from errors,
    /// etc.
    /// </remarks>
    public class MiniPingClient
    {
        /// <summary>
        /// This value is sent as the id of each ping. Prestart resets it to 0, so ids restart from
        /// 0 after every new configuration.
        /// </summary>
        volatile uint nextPingId;

        YcpMaster ycp;
        /// <summary>
        /// Cached sensor info used when a recording starts. GetSensorInfo fetches it from the
        /// device on first use only.
        /// </summary>
        YssSensorInfo sensorInfo;
        bool targetOn = false;
        MiniPingSysInfo sysInfo;
        MiniPingInfo3 info;

        #region Properties
        /// <summary>
        /// Get if the MiniPing is in the "ready" state (only interesting after Init).
        /// </summary>
        public bool IsReady
        {
            get { return targetOn; }
        }

        /// <summary>
        /// Get MiniPing system info (only available after Init).
        /// </summary>
        public MiniPingSysInfo SystemInfo
        {
            get { return sysInfo; }
        }

        /// <summary>
        /// Get current ping info. (only available after Prestart).
        /// </summary>
        public MiniPingInfo3 Info
        {
            get { return info; }
        }
        #endregion

        #region Data recording
        MiniPingWriter fileWriter = new MiniPingWriter();
        /// <summary>
        /// An empty or null path means nothing is recorded.
        /// </summary>
        string recordingPath = "";

        /// <summary>
        /// Set the recording path to an YDFF file, or null to not record.
        /// 
        /// If we have already Prestarted the MiniPing, a new file is
        /// started immediately.
        /// </summary>
        public string RecordingPath {
            get { return recordingPath; }
            set {
                recordingPath = value;
                // Clearing the path closes any open file. Setting a path while ready starts a file
                // now; otherwise the file starts at the next Prestart.
                if (String.IsNullOrEmpty(recordingPath) && fileWriter.IsOpen)
                    fileWriter.CloseFile();
                if (!String.IsNullOrEmpty(recordingPath) && this.IsReady)
                {
                    fileWriter.StartFile(recordingPath, 
                        GetSensorInfo(), sysInfo, info);
                }
            }
        }

        /// <summary>
        /// Get number of recorded pings for the current active file.
        /// </summary>
        public int RecordedPingCount
        {
            get { return fileWriter.PingCount; }
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Create the object. Doesn't do any communications (call Init() for that).
        /// </summary>
        /// <param name="ycp">C4 YCP session object.</param>
        public MiniPingClient(YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        /// <summary>
        /// Initialize the ping server. Checks that it exists, is the correct type
        /// and gets the current settings.
        /// </summary>
        /// <param name="abortEvent">Event wait handle to wait for aborting command.</param>
        public void Init(WaitHandle abortEvent)
        {
            // Stale packets are dropped first so the wait below picks up the reply to this
            // command.
            ycp.ClearReadBuffer();
            ycp.SendCommand("MiniPing_SysInfo");
            YcpPacket packet = ycp.WaitForResultPacket(PeldetroDataType.CustomData, MiniPingConstants.ResponseTimeoutMs, abortEvent);
            this.sysInfo = new MiniPingSysInfo(packet);

            // Only the version 3 layout is parsed by these classes.
            if (sysInfo.miniPingVersion != MiniPingConstants.CurrentVersion)
                throw new C4Exception(ErrorCode.MiniPing_UnsupportedVersion);

            // Init always leaves the client not ready, so Prestart is required before RunOnePing.
            targetOn = false;
        }
        #endregion

        YssSensorInfo GetSensorInfo()
        {
            if (sensorInfo != null)
                return sensorInfo;

            YssMaster yss = new YssMaster(ycp);
            sensorInfo = yss.GetSensorInfo(null);
            return sensorInfo;
        }
        
        /// <summary>
        /// Prestart the mini ping.
        /// 
        /// Can be done initially and optionally to commit a pinginfo and 
        /// also after each ping. Once this has been done, the MiniPing is 
        /// ready and each ping can be started by RunOnePing().
        /// 
        /// Must have exchanged data with server so YCP is able determine 
        /// type of server.
        /// 
        /// Also call whenever the ping configuration changes.
        /// </summary>
        /// <param name="cfg">Configuration. If null, use default configuration.</param>
        /// <param name="sensorInfo">If set, this sensor info is used if a file is being recorded. Otherwise the sensor info is optained on the fly at first use.</param>
        /// <param name="abortEvent">Event wait handle to wait for aborting command.</param>
        public void Prestart(MiniPingConfig3 cfg, 
            YssSensorInfo sensorInfo = null, 
            WaitHandle abortEvent = null)
        {
            // This is cleared first so a Prestart that throws leaves no sensor info from an
            // earlier configuration.
            this.sensorInfo = null;
            if (cfg == null)
                cfg = new MiniPingConfig3(sysInfo.beamCount);

            ycp.ClearReadBuffer();
            var buffer = new BinaryStreamBuffer();

            cfg.WriteToBuffer(buffer);
            var data = buffer.UsedBuffer;
            // Packet type 107 is used for all device commands. Sub-type 1 commits the
            // configuration, 2 triggers a ping and 3 stops.
            ycp.WritePacket((byte)YcpPacketType.MiniPing, (byte)MiniPingPacketType.Prestart, data);
            var resp = WaitResponsePacket(MiniPingConstants.ResponseTimeoutMs, abortEvent);

            // The info comes from the device's reply, so info.cfg may differ from cfg. Sizes and
            // parsing later use info.cfg, not cfg.
            targetOn = true;
            info = new MiniPingInfo3(sysInfo.beamCount, resp.Data);

            nextPingId = 0;
            this.sensorInfo = sensorInfo;

            // If we are recording to a file, start a new recording now
            if (!String.IsNullOrEmpty(recordingPath) && this.IsReady)
            {
                fileWriter.StartFile(recordingPath,
                    GetSensorInfo(), sysInfo, info);
            }
        }

        /// <summary>
        /// Stop pinging. sets state to "not ready".
        /// </summary>
        /// <param name="abortEvent">Event wait handle to wait for aborting command.</param>
        public void Stop(WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();

            var buffer = new BinaryStreamBuffer();

            ycp.WritePacket((byte)YcpPacketType.MiniPing, (byte)MiniPingPacketType.Stop);
            var resp = WaitResponsePacket(MiniPingConstants.ResponseTimeoutMs, abortEvent);

            targetOn = false;

            // This also stops recording
            if (fileWriter.IsOpen)
                fileWriter.CloseFile();
            // The path is cleared so a later Prestart does not record again unless RecordingPath
            // is set anew.
            this.recordingPath = "";
        }

        /// <summary>
        /// Run one ping.
        /// </summary>
        /// <param name="abortEvent">Event wait handle to wait for aborting command.</param>
        /// <param name="timeoutMs">Ping response timeout milliseconds. -1 to use the default value of 9000 ms.</param>
        /// <returns>The received ping data, or null if the ping timed out.</returns>
        public MiniPingData RunOnePing(WaitHandle abortEvent, int timeoutMs = -1)
        {
            // Each packet has its own 3000 ms wait, while timeoutMs limits the total. The total is
            // only checked after a packet that is not the final one.
            const int RESPONSE_TIMEOUT = 3000;
            if (timeoutMs < 0)
                timeoutMs = MiniPingConstants.RunPingTimeoutMs;

            BinaryStreamBuffer buffer = new BinaryStreamBuffer();
            buffer.Write(nextPingId);
            nextPingId++;

            ycp.WritePacket((byte)YcpPacketType.MiniPing, (byte)MiniPingPacketType.DoPing,
               buffer.UsedBuffer);

            // For example, 2 enabled beams of 500 samples each, with 16-bit data and sine/cosine,
            // give 2 * 500 * 2 * 3 = 6000 bytes, plus 4 for the id = 6004.
            int expectedDataSize = ComputeTotalPingDataSize() + 4;  // +4 for ping id
            BinaryStreamBuffer receivedData = new BinaryStreamBuffer(expectedDataSize);
            
            int t0 = Environment.TickCount;

            // Collect ping response
            YcpPacket dataPacket;
            for (; ; )
            {
                // A single silent 3000 ms wait throws rather than returning null.
                dataPacket = ycp.WaitForPacket((byte)YcpPacketType.MiniPing, RESPONSE_TIMEOUT, abortEvent);
                if (dataPacket == null)
                    throw new C4Exception(ErrorCode.ResponseTimeout);

				// Collect data
                if (dataPacket.subType == (byte)MiniPingPacketType.PingDataCont)
                {
                    // Sub-type 111 packets are chunks, appended in the order they arrive.
                    receivedData.Write(dataPacket.Data.Data);
                }

                if (dataPacket.subType == (byte)MiniPingPacketType.PingData)
                {
                    receivedData.Write(dataPacket.Data.Data);
                    // Sub-type 112 carries the last chunk. A total of any other size means the
                    // data does not match the current info and cannot be parsed.
                    if (receivedData.UsedBuffer.Length != expectedDataSize)
                        throw new C4Exception(ErrorCode.MiniPing_InvalidData);
                    receivedData.Rewind();

                    // Parse all data
                    MiniPingData pingData = new MiniPingData(receivedData, info);

                    // Write to output file if any
                    if (fileWriter.IsOpen)
                        fileWriter.WritePing(pingData);

                    return pingData;
                }
                else
                {
                    // This is elapsed time. The int subtraction stays correct across a TickCount
                    // wrap.
                    int elapsedMs = Environment.TickCount - t0;
                    if (elapsedMs > timeoutMs)
                        break;
                }
            }
            // Null is returned only when the total timeout passes while non-final packets keep
            // arriving.
            return null;
        }

        /// <summary>
        /// Wait for YCP response and check that it indicates success.
        /// </summary>
        YcpPacket WaitResponsePacket(int timeoutMs, WaitHandle abortEvent)
        {
            // The wait shrinks by the time already spent, so unrelated packets cannot extend the
            // total beyond timeoutMs.
            int t0 = Environment.TickCount;
            int timeout = timeoutMs;
            for (; ; )
            {
                YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.MiniPing, 
                    timeout, abortEvent);
                if (packet == null)
                    throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);
                // Sub-type 101 is an error reply; OnError always throws. Packets of any other
                // sub-type are ignored.
                if (packet.subType == (byte)MiniPingPacketType.Error)
                    this.OnError(packet);
                if (packet.subType == (byte)MiniPingPacketType.Ok)
                    return packet;

                int elapsedMs = Environment.TickCount - t0;
                timeout = timeoutMs - elapsedMs;
                if (timeout < 0)
                    break;
            }
            return null;
        }

        void OnError(YcpPacket packet)
        {
            // The error payload is a uint code followed by a string message.
            uint error = packet.Data.Read<uint>();
            string message = packet.Data.Read<string>();
            throw new C4Exception((ErrorCode)error, message);
        }

        int ComputeTotalPingDataSize()
        {
            int size = 0;
            // Bytes per sample are 1 or 2, times 3 when sine and cosine are sent (amplitude, sine,
            // cosine).
            int dataSize = (info.cfg.use16bitData ? 2 : 1) * (info.cfg.useSineCosine ? 3 : 1);
            for (int i=0; i<info.beamInfo.Length; i++)
            {
                // Bit i of beamMask enables beam i. Disabled beams send no data.
                if ((info.cfg.beamMask & (1 << i)) != 0)
                    size += info.beamInfo[i].samplesPerPing * dataSize;
            }
            return size;
        }

    }
}
