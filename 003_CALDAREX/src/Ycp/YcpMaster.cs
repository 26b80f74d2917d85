/*
 * Client side of the YCP packet protocol, with one communication stream shared by a reader and a
 * writer. Commands are sent as YcpPacket payloads, and replies are awaited through WaitForPacket.
 * WaitForPacket drops packets of other types, but first hands every type 1 system packet to
 * OnReceivedPacket so system info gets cached. Variable access is a Get, GetVarInfo or Set request
 * followed by WaitForResultPacket, which turns failure results into C4Exception. Values larger
 * than one packet arrive as a multi-packet sequence.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Yss;

namespace CALDAREX.Ycp
{
    public class YcpMaster
    {
        internal YcpWriter ycpWriter = new YcpWriter();
        internal YcpReader ycpReader = new YcpReader();

        public ICommunicationStream Stream
        {
            get { return ycpReader.Stream; }
            // The same stream goes to both reader and writer, and the getter reports the reader's
            // stream.
            set { ycpReader.Stream = value; ycpWriter.Stream = value; }
        }
        public IYcpPacketCallback PacketCallback
        {
            get { return ycpReader.PacketCallback; }
            set { ycpReader.PacketCallback = value; ycpWriter.PacketCallback = value; }
        }
        public void ClearReadBuffer()
        {
            ycpReader.ClearReadBuffer();
        }
        public void FlushWriteBuffer()
        {
            ycpWriter.Flush();
        }
        public void WritePacket(byte type, byte subType)
        {
            ycpWriter.WritePacket(type, subType, null, 0);
        }
        public void WritePacket(byte type, byte subType, ByteArrayView data)
        {
            ycpWriter.WritePacket(type, subType, data);
        }
        public void WritePacket(byte type, byte subType, byte[] data)
        {
            ycpWriter.WritePacket(type, subType, data, data.Length);
        }
        public void WritePacket(byte type, byte subType, byte[] data, int dataSize)
        {
            ycpWriter.WritePacket(type, subType, data, dataSize);
        }
        /// <summary>
        /// Each argument is serialized in order into the payload by packet.Data.Write.
        /// </summary>
        public void WritePacket(byte type, byte subType, params object[] args)
        {
            YcpPacket packet = new YcpPacket(type, subType);
            for (int i = 0; i < args.Length; i++)
                packet.Data.Write(args[i]);
            WritePacket(packet);
        }
        public void WritePacket(YcpPacket packet)
        {
            // The packet's command data type is adjusted before the payload is copied out and
            // sent.
            packet.FixCommandDataType();
            ycpWriter.WritePacket(packet.type, packet.subType, packet.Data.ToByteArray(), packet.Data.length);
        }
        /// <summary>
        /// A type of 0 accepts any packet. Packets of another type are consumed and lost, though
        /// system packets are cached first. With timeoutMs 0, one already-buffered packet is
        /// checked first; if it does not match, the loop polls with zero-length waits until a tick
        /// passes. A timeout returns null, and an abort reported by abortHandler throws
        /// C4Exception.
        /// </summary>
        public YcpPacket WaitForPacket(byte type, int timeoutMs, IAbortHandler abortHandler)
        {
            YcpPacket packet;

            if (timeoutMs == 0)		// check only existing packets in buffer
            {
                ycpReader.Read();
                packet = ycpReader.GetPacket();
                if (packet == null)
                    return null;

                OnReceivedPacket(packet);
                if (packet.type == type || type == 0)
                    return packet;
            }

            // TickCount differences stay correct across the counter's wraparound.
            int startTime = Environment.TickCount;
            do
            {
                int elapsedMs = Environment.TickCount - startTime;
                if (elapsedMs > timeoutMs)
                    return null;

                int waitTimeoutMs = timeoutMs - elapsedMs;

                if (ycpReader.WaitForPacket(waitTimeoutMs, abortHandler))
                {
                    packet = ycpReader.GetPacket();
                    OnReceivedPacket(packet);
                    if (packet.type == type || type == 0)
                        return packet;
                }
            }
            while (abortHandler == null || !abortHandler.CheckAbort(0));

            // Reached only when abortHandler reports an abort between waits.
            throw new C4Exception(ErrorCode.Aborted, "User abort");
        }
        public void SendCommandPacket(YcpCommandType cmdType,
                    string cmdName, PeldetroDataType dataType, ByteArrayView data)
        {
            YcpPacket packet = new YcpPacket();
            
            packet.InitCommand(cmdType, cmdName, (PeldetroDataType)dataType);
            
            packet.Data.Write(data);
            
            WritePacket(packet);
        }
        public void SendCommand(string cmdName, params object[] paramObjects)
        {
            YcpPacket packet = new YcpPacket();

            packet.InitCommand(cmdName);
            for (int i = 0; i < paramObjects.Length; i++)
                packet.Data.Write(paramObjects[i]);

            WritePacket(packet);
        }
        public void SendCommand(YcpCommandType cmdType, string cmdName, params object[] paramObjects)
        {
            YcpPacket packet = new YcpPacket();

            packet.InitCommand(cmdType, cmdName);
            for (int i = 0; i < paramObjects.Length; i++)
                packet.Data.Write(paramObjects[i]);

            WritePacket(packet);
        }
        public void SendGetInfo(string varName)
        {
            SendCommand(YcpCommandType.GetVarInfo, varName);
        }
        public void SendGet(string varName)
        {
            SendCommand(YcpCommandType.Get, varName);
        }
        public void SendSet(string varName, PeldetroDataType dataType, ByteArrayView data)
        {
            YcpPacket packet = new YcpPacket();

            packet.InitCommand(YcpCommandType.Set, varName, dataType);

            packet.Data.Write(data);

            WritePacket(packet);
        }
        /// <summary>
        /// Result packets are type 3, and a null packet here means a timeout. A fail result throws
        /// C4Exception. Bit 0x04 adds a leading UInt32 error code, and bit 0x02 marks an unknown
        /// command, forcing code 517 with an "Unknown command : " prefix. The packet's string is
        /// then appended as the message. On success, the result data type must match dataType
        /// unless dataType's byte value is 0.
        /// </summary>
        public YcpPacket WaitForResultPacket(PeldetroDataType dataType, int timeoutMs, IAbortHandler abortHandler)
        {
            YcpPacket packet = WaitForPacket(3, timeoutMs, abortHandler);

            if (packet == null)
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout, "Response timeout");

            if (YcpHelp.YCP_RESULT_IS_FAIL(packet.subType))
            {
                UInt32 code = (UInt32)0;
                string msg = "";

                if ((packet.subType & 0x04) != 0)
                    code = packet.Data.Read<UInt32>();

                if ((packet.subType & 0x02) != 0)
                {
                    msg = "Unknown command : ";
                    code = 517;
                }

                msg += packet.Data.Read<string>();

                throw new C4Exception((ErrorCode)code, msg);
            }

            PeldetroDataType responseDataType = YcpHelp.YCP_GET_RESULT_DATATYPE(packet.subType);

            if (responseDataType != dataType && (byte)dataType != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse, "Invalid response format.");

            return packet;
        }
        /// <summary>
        /// One round trip: it sends GetVarInfo, expects a DataInfo result that echoes the name
        /// case-insensitively, then decodes the type definition from the rest of the packet.
        /// </summary>
        public PeldetroType GetVarInfo(string varName, int timeoutMs, IAbortHandler abortHandler)
        {
            SendGetInfo(varName);

            YcpPacket packet = WaitForResultPacket(PeldetroDataType.DataInfo, timeoutMs, abortHandler);

            string respVarName = packet.Data.Read<string>();
            if (string.Compare(respVarName, varName, true) != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

            PeldetroBuffer buffer = PeldetroBuffer.NewReadBufferFromPacket(packet);
            PeldetroType type = PeldetroHelp.ReadTypeDef(buffer);
            
            return type;
        }
        /// <summary>
        /// The reply must echo the requested name, and the caller reads the value bytes that follow
        /// it.
        /// </summary>
        internal YcpPacket GetVarValuePacket(string name, int timeoutMs, IAbortHandler abortHandler)
        {
            SendGet(name);

            YcpPacket packet = WaitForResultPacket(CALDAREX.Peldetro.PeldetroDataType.NoData, timeoutMs, abortHandler);

            string respName = packet.Data.Read<string>();
            if (string.Compare(respName, name, true) != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

            return packet;
        }
        /// <summary>
        /// The first packet carries total length, static length and a CustomData subtype, and
        /// nothing else. Each following result must have no first flag and a NoData result type.
        /// Its payload is appended, while it still fits within staticLength, until the last flag
        /// arrives. Bytes from staticLength up to length are zero-filled. For example, with length
        /// 10 and staticLength 6, packets of 4 and 2 bytes fill bytes 0–5 and bytes 6–9 become 0.
        /// Length must equal the type's DataSize.
        /// </summary>
        private PeldetroValue HandleMultiPacketVarValue(YcpPacket packet, int timeoutMs,
                                            PeldetroType type, IAbortHandler abortHandler)
        {
            ushort length = packet.Data.Read<ushort>();
            ushort staticLength = packet.Data.Read<ushort>();
            var subType = (PeldetroDataType)packet.Data.Read<byte>();

            if (length < staticLength || subType != CALDAREX.Peldetro.PeldetroDataType.CustomData || packet.Data.BytesLeft != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

            byte[] dataBytes = new byte[length];
            int bytesReceived = 0;

            while (!YcpHelp.YCP_RESULT_IS_LAST(packet.subType))
            {
                packet = WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortHandler);

                if (YcpHelp.YCP_RESULT_IS_FIRST(packet.subType) || packet.ResultDataType != PeldetroDataType.NoData)
                    throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

                if (bytesReceived + packet.data.Size <= staticLength)
                {
                    packet.Data.Read(dataBytes, bytesReceived, packet.Data.Size);
                    bytesReceived += packet.Data.Size;
                }
            }

            if (bytesReceived != staticLength)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

            while (bytesReceived < length)
            {
                dataBytes[bytesReceived] = (byte)0;
                bytesReceived++;
            }

            if (type.DataSize != length)
                throw new C4Exception(ErrorCode.Ycp_InvalidDataFormat);

            return new PeldetroValue(dataBytes, 0, type);
        }
        public PeldetroValue GetVarValue(string name)
        {
            // Uses a 3000 ms timeout and no abort handler, and fetches the type from the
            // instrument.
            return GetVarValue(name, 3000, null, null);
        }
        public PeldetroValue GetVarValue(string name, int timeoutMs, IAbortHandler abortHandler)
        {
            return GetVarValue(name, timeoutMs, null, abortHandler);
        }
        /// <summary>
        /// With no type given, an extra GetVarInfo round trip fetches it first. A first reply
        /// without the last flag starts a multi-packet transfer; otherwise type.DataSize bytes are
        /// read straight from it. Every wait gets the full timeoutMs.
        /// </summary>
        public PeldetroValue GetVarValue(string name, int timeoutMs, PeldetroType type, IAbortHandler abortHandler)
        {
            if (type == null)
                type = GetVarInfo(name, timeoutMs, abortHandler);

            YcpPacket packet = GetVarValuePacket(name, timeoutMs, abortHandler);

            if (!YcpHelp.YCP_RESULT_IS_LAST(packet.subType))
                return HandleMultiPacketVarValue(packet, timeoutMs, type, abortHandler);

            byte[] bytes = packet.Data.ReadByteArray(type.DataSize);

            PeldetroValue val = new PeldetroValue(bytes, 0, type);

            return val;
        }
        public void SetVarValue(string name, PeldetroValue val, int timeoutMs, IAbortHandler abortHandler)
        {
            // Only values up to 4096 bytes are sent, and success is confirmed by a NoData result
            // packet.
            if (val.DataSize > 4096)
                throw new NotImplementedException("MultiPacket variables not supported yet");

            SendSet(name, val.Type.DataType, val.RawData);

            WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortHandler);
        }
        public YcpSystemInfo GetSystemInfo(int timeoutMs, IAbortHandler abortHandler)
        {
            return GetSystemInfo(timeoutMs, abortHandler, 1000);
        }
        /// <summary>
        /// Clears buffered input, then writes system packets with subtypes 1, 3 and 5. During the
        /// waits, OnReceivedPacket caches the subtype 2 packet, and that cache must exist by the
        /// time the subtype 4 packet arrives. The subtype 4 strings and version are then written
        /// into the cached object. The subtype 6 packet lists one service code per byte. Each wait
        /// gets the full timeoutMs, so the total time can exceed it.
        /// </summary>
        public YcpSystemInfo GetSystemInfo(int timeoutMs, IAbortHandler abortHandler, uint maxAgeMs)
        {
            ClearReadBuffer();
            
            // request all cached packets
            WritePacket((byte)1, (byte)1);
            WritePacket((byte)1, (byte)3);
            WritePacket((byte)1, (byte)5);

            YcpPacket packet = WaitForPacket(1, timeoutMs, abortHandler);
            while (packet != null && packet.subType != 4)
                packet = WaitForPacket(1, timeoutMs, abortHandler);

            if (packet == null || cachedSysInfo == null)
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);

            var sysInfo = cachedSysInfo;

            sysInfo.InstrumentFamily = packet.Data.Read<string>();
            sysInfo.InstrumentType = packet.Data.Read<string>();
            sysInfo.InstrumentSubType = packet.Data.Read<string>();
            sysInfo.InstrumentFriendlyName = packet.Data.Read<string>();
            sysInfo.SerialNumber = packet.Data.Read<string>();
            sysInfo.InstrumentVersion = packet.Data.Read<ushort>();
            sysInfo.ReadTime = packet.StartTime;

            while (packet != null && packet.subType != 6)
                packet = WaitForPacket(1, timeoutMs, abortHandler);

            if (packet == null)
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);

            sysInfo.Services = new YcpServiceCode[packet.Data.Size];
            for (int i=0; i<packet.Data.Size; i++)
                sysInfo.Services[i] = (YcpServiceCode)packet.Data[i];

            return sysInfo;
        }
        /// <summary>
        /// Filled from the latest system subtype 2 packet seen by OnReceivedPacket, and null until
        /// one arrives.
        /// </summary>
        internal YcpSystemInfo cachedSysInfo;
        private void OnReceivedPacket(YcpPacket packet)
        {
            if (packet.Type == 1)
            {
                OnReceivedSystemPacket(packet);
                // Rewinding lets the caller read the same payload again from its start.
                packet.Data.Rewind();
            }
        }
        private void OnReceivedSystemPacket(YcpPacket packet)
        {
            if (packet.SubType == 2)
            {
                cachedSysInfo = new YcpSystemInfo();
                cachedSysInfo.ReadTime = packet.StartTime;

                cachedSysInfo.InstrumentType = packet.Data.Read<string>();
                cachedSysInfo.InstrumentVersion = packet.Data.Read<ushort>();
                cachedSysInfo.SerialNumber = packet.Data.Read<string>();

                // Trailing fields are optional. A 4-byte value is skipped, then status and config
                // time are read, then system and build time, each only when enough bytes remain,
                // so shorter packets leave those fields unset. TimeDifference is the host receive
                // time minus the instrument clock.
                if (packet.Data.BytesLeft>=4)
                    packet.Data.Read<UInt32>();

                if (packet.Data.BytesLeft >= 10)
                {
                    cachedSysInfo.SensorStatus = (YssStatus)packet.Data.Read<UInt16>();
                    cachedSysInfo.ConfigTime = packet.Data.Read<DateTime>();
                }
                if (packet.Data.BytesLeft >= 12)
                {
                    cachedSysInfo.SystemTime = packet.Data.Read<DateTime>();
                    cachedSysInfo.BuildTime = packet.Data.ReadTime32();
                    cachedSysInfo.TimeDifference = cachedSysInfo.ReadTime - cachedSysInfo.SystemTime;
                }
            }
        }
    }
}
