/*
 * Drives a MiniPing session over a YcpMaster link. Init fetches and checks the system info,
 * Prestart sends a configuration and keeps the device's layout, RunOnePing requests one ping and
 * collects its streamed payload, and Stop ends the session. Prestart needs Init first, because a
 * null configuration is built from the beam count in the system info. RunOnePing needs Prestart
 * first, because the expected payload size comes from the info Prestart stores. Command replies go
 * through WaitResponsePacket, which turns an error packet into a C4Exception.
 */
using CALDAREX.Ycp;
using System;
using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public class MiniPingClient
    {
        /// <summary>
        /// Ping counter sent with each request; every Prestart resets it to zero.
        /// </summary>
        private volatile uint nextPingId;
        private YcpMaster ycp;
        private bool targetOn;
        private MiniPingSysInfo sysInfo;
        private MiniPingInfo3 info;

        /// <summary>
        /// True only between a Prestart acknowledgement and the next Init or Stop.
        /// </summary>
        public bool IsReady { get { return targetOn; } }

        public MiniPingSysInfo SystemInfo { get { return sysInfo; } }

        public MiniPingInfo3 Info { get { return info; } }

        public MiniPingClient(YcpMaster ycp)
        {
            this.ycp = ycp;
        }
        public void Init(IAbortHandler abortHandler)
        {
            // Stale input is cleared first, so the next CustomData packet within 3000 ms is taken
            // as the reply. MiniPingSysInfo itself throws on a bad marker or version.
            ycp.ClearReadBuffer();
            ycp.SendCommand("MiniPing_SysInfo");
            YcpPacket ycpPacket = ycp.WaitForResultPacket(PeldetroDataType.CustomData, 3000, abortHandler);
            sysInfo = new MiniPingSysInfo(ycpPacket);
            if (sysInfo.miniPingVersion != MiniPingSysInfo.SUP_MINIPING_VERSION)
            {
                throw new C4Exception(ErrorCode.MiniPing_UnsupportedVersion);
            }
            targetOn = false;
        }

        public void Prestart(MiniPingConfig3 cfg, IAbortHandler abortHandler)
        {
            if(cfg == null)
            {
                // With no configuration given, every beam gets the default settings and the mask
                // enables all 16 bits.
                cfg = new MiniPingConfig3(sysInfo.beamCount);
            }

            ycp.ClearReadBuffer();
            BinaryStreamBuffer buffer = new BinaryStreamBuffer();
            cfg.WriteToBuffer(buffer);

            ByteArrayView view = buffer.UsedBuffer;
            ycp.WritePacket((byte)YcpCommand.YCP_CUSTOM, (byte)MiniPingCommandSubType.Prestart3, view);

            YcpPacket packet = WaitResponsePacket(3000, abortHandler);
            targetOn = true;
            // The acknowledgement carries the beam layout, data scale and echoed configuration,
            // which fix the sample counts and formats of every later ping.
            info = new MiniPingInfo3(sysInfo.beamCount, packet.Data);
            nextPingId = 0;
        }

        public void Stop(IAbortHandler abortHandler)
        {
            ycp.ClearReadBuffer();
            ycp.WritePacket((byte)YcpCommand.YCP_CUSTOM, (byte)MiniPingCommandSubType.Stop);

            YcpPacket packet = WaitResponsePacket(3000, abortHandler);
            targetOn = false;
        }

        public MiniPingData RunOnePing(IAbortHandler abortHandler)
        {
            return RunOnePing(abortHandler, 9000);
        }

        /// <summary>
        /// Each request carries the current id, and then the id advances. Stream packets are
        /// appended in arrival order until the end packet arrives. The total must equal the
        /// computed ping size plus 4 bytes for the id at its start, or MiniPing_InvalidData is
        /// thrown. Each single wait is capped at 3000 ms, and a silent link throws ResponseTimeout.
        /// Unrelated packets are dropped, and once timeoutMs has elapsed without an end packet the
        /// method returns null.
        /// </summary>
        public MiniPingData RunOnePing(IAbortHandler abortHandler, int timeoutMs)
        {
            BinaryStreamBuffer requestBuffer = new BinaryStreamBuffer();
            requestBuffer.Write<uint>(nextPingId);
            nextPingId++;

            ycp.WritePacket((byte)YcpCommand.YCP_CUSTOM, (byte)MiniPingCommandSubType.RunPing, requestBuffer.UsedBuffer);

            int dataSize = ComputeTotalPingDataSize() + 4; // +4 nextpingId
            BinaryStreamBuffer buffer = new BinaryStreamBuffer(dataSize);
            YcpPacket ycpPacket;
            int startTicks = Environment.TickCount;
            int spanTicks;
            do
            {
                ycpPacket = ycp.WaitForPacket(YcpCommand.YCP_CUSTOM, 3000, abortHandler);
                if (ycpPacket == null)
                {
                    throw new C4Exception(CALDAREX.ErrorCode.ResponseTimeout);
                }
                if (ycpPacket.subType == (byte)MiniPingCommandSubType.RunPingStreamStart)
                {
                    buffer.Write(ycpPacket.Data.Data);
                }
                else if (ycpPacket.subType == (byte)MiniPingCommandSubType.RunPingStreamEnd)
                {
                    buffer.Write(ycpPacket.Data.Data);
                    if (buffer.UsedBuffer.Length != dataSize)
                    {
                        throw new C4Exception(ErrorCode.MiniPing_InvalidData);
                    }
                    buffer.Rewind();
                    return new MiniPingData(buffer, info);
                }
                else
                {
                    // Unknown packet - throw away
                }
                spanTicks = Environment.TickCount - startTicks;
            }
            while (spanTicks <= timeoutMs);

            return null;
        }


        /// <summary>
        /// Waits for an Acknowledge packet and shortens each wait by the time already spent. For
        /// example, timeoutMs 3000 with 1200 ms elapsed waits at most 1800 ms more. Error packets
        /// throw through OnError, other packets are skipped, and null is returned once the
        /// remaining time goes negative.
        /// </summary>
        private YcpPacket WaitResponsePacket(int timeoutMs, IAbortHandler abortHandler)
        {
            int startTicks = Environment.TickCount;
            int waitTimeout = timeoutMs;

            do
            {
                YcpPacket ycpPacket = ycp.WaitForPacket(YcpCommand.YCP_CUSTOM, waitTimeout, abortHandler);
                if (ycpPacket == null)
                {
                    throw new C4Exception(CALDAREX.ErrorCode.Ycp_ResponseTimeout);
                }
                if (ycpPacket.subType == (byte)MiniPingResponseSubType.Error)
                {
                    OnError(ycpPacket);
                }
                else if (ycpPacket.subType == (byte)MiniPingResponseSubType.Acknowledge)
                {
                    return ycpPacket;
                }
                else
                {
                    // not interested - read on
                }
                int spanTicks = Environment.TickCount - startTicks;
                waitTimeout = timeoutMs - spanTicks;
            }
            while (waitTimeout >= 0);
            return null; // time-out
        }

        private void OnError(YcpPacket packet)
        {
            // The error payload is a uint code, cast to ErrorCode, followed by a message string.
            // This method never returns normally.
            uint result = packet.Data.Read<uint>();
            string message = packet.Data.Read<string>();
            throw new C4Exception((CALDAREX.ErrorCode)result, message);
        }

        private int ComputeTotalPingDataSize()
        {
            int total = 0;
            // Bytes per sample are 1 or 2, times 3 when cosine and sine follow the amplitude. For
            // example, 16-bit data with sine/cosine gives a factor of 6, so two enabled beams of
            // 500 samples total 6000 bytes.
            int scaleFactor = (info.cfg.use16bitData ? 2 : 1) * (info.cfg.useSineCosine ? 3 : 1);
            for (int i = 0; i < MiniPingSysInfo.SUP_MAX_BEAM_COUNT; i++)
            {
                if ((info.cfg.beamMask & (1 << i)) != 0)
                {
                    total += info.beamInfo[i].samplesPerPing * scaleFactor;
                }
            }
            return total;
        }
    } // public class MiniPingClient
} // namespace C4.MiniPing
