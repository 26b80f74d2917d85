/*
 * Front end for talking to a device over YCP. It pairs a YcpReader for incoming packets with a
 * YcpWriter for outgoing ones, and Stream binds both to the same stream. On top of the raw
 * WritePacket and WaitForPacket calls it builds a request and response layer: commands and Get,
 * Set and GetVarInfo requests are sent as command packets, and WaitForResultPacket turns failure
 * results or unexpected data types into a C4Exception. Every packet taken by WaitForPacket passes
 * through OnReceivedPacket, which caches system info from type 1, sub-type 2 packets.
 * GetSystemInfo depends on that cache. Packets that don't match what a wait asked for are dropped.
 */
using System;
using CALDAREX.IO;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ycp
{
    /// <summary>
    /// Low level Interface to control over YCP
    /// </summary>
    public class YcpMaster : IDisposable
    {
        internal YcpReader ycpReader;
        internal YcpReader Reader {
            get { return ycpReader; }
        }
        internal YcpWriter ycpWriter = new YcpWriter();

        /// <summary>
        /// Set only by OnReceivedSystemPacket, from a type 1, sub-type 2 packet. GetSystemInfo
        /// throws while it is null.
        /// </summary>
        internal YcpSystemInfo cachedSysInfo;

        /// <summary>
        /// The stream is optional here and can be attached later through Stream.
        /// </summary>
        public YcpMaster(CALDAREX.IO.ICommunicationStream stream = null, bool useBackgroundReader = true) {
            ycpReader = new YcpReader(useBackgroundReader);
            if (stream != null) {
                this.Stream = stream;
            }
        }

        public bool UseBackgroundReader {
            get { return ycpReader.UseBackgroundThread; }
        }

        public ICommunicationStream Stream {
            get {
                return ycpReader.Stream;
            }
            set {
                // Writer and reader always share the stream. Setting null detaches both, which is
                // what Dispose does.
                ycpWriter.Stream = value;
                ycpReader.Stream = value;
            }
        }

        public IYcpPacketCallback PacketCallback {
            get { return ycpReader.PacketCallback; }
            set {
                // The callback is given to the reader, if there is one, and to the writer, so
                // traffic in both directions reaches it.
                if (ycpReader != null) {
                    ycpReader.PacketCallback = value;
                }
                ycpWriter.PacketCallback = value;
            }
        }

        /// <summary>
        /// Clears all received data from the input buffer
        /// </summary>
        public void ClearReadBuffer() {
            ycpReader.ClearReadBuffer();
        }

        /// <summary>
        /// Clears all unsend data from the output buffer
        /// </summary>
        public void FlushWriteBuffer() {
            ycpWriter.Flush();
        }

        /// <summary>
        /// Writes an YCP packet from raw data
        /// </summary>
        public void WritePacket(byte type, byte subType, ByteArrayView data) {
            ycpWriter.WritePacket(type, subType, data);
        }

        /// <summary>
        /// Writes an YCP packet from raw data
        /// </summary>
        public void WritePacket(byte type, byte subType, byte[] data = null, int dataSize = 0)
        {
            ycpWriter.WritePacket(type, subType, data, dataSize);
        }

        /// <summary>
        /// Writes an YCP packet encoded parameters (e.g. WritePacket((byte)YcpPacketType.CommandPacket, (int)YcpCommandType.Command, 1, "Port.1.Baudrate", 115200)
        /// </summary>
        public void WritePacket(byte type, byte subType, params object[] args) {
            // Each argument is serialised in order by Data.Write. The packet then goes through
            // WritePacket(YcpPacket), which runs FixCommandDataType.
            YcpPacket packet = new YcpPacket(type, subType, 0);
            for (int i = 0; i < args.Length; ++i) {
                packet.Data.Write(args[i]);
            }
            WritePacket(packet);
        }

        /// <summary>
        /// Writes an YCP packet
        /// </summary>
        public void WritePacket(YcpPacket packet) {
            // Every packet sent through this overload has FixCommandDataType run on it first, then
            // its data is sent as a byte array plus length.
            packet.FixCommandDataType();
            ycpWriter.WritePacket(packet.type, packet.subType, packet.Data.ToByteArray(), packet.Data.length);
        }

        /// <summary>
        /// Wait for next YCP packet of a specified type, or any if type is 0
        /// </summary>
        public YcpPacket WaitForPacket(byte type, int timeoutMs, System.Threading.WaitHandle abortEvent = null) {
            // With a zero timeout, one immediate read is tried. A packet that does not match is
            // dropped, and the loop below then keeps reading for the time that is left.
            if (timeoutMs == 0) {
                // check available packets immediately
                ycpReader.Read();
                YcpPacket pkt = ycpReader.GetPacket();
                if (pkt == null) {
                    return null;
                }
                OnReceivedPacket(pkt);
                if (pkt.type == type || type == 0) {
                    return pkt;
                }
            }
            int tickTimeout = System.Environment.TickCount;

            do {
                // work out how long we are left to wait
                int elapsedTimeMs = System.Environment.TickCount - tickTimeout;

                // The timeout is exceeded only when the elapsed time is strictly greater than
                // timeoutMs. Each read gets just the remaining time.
                if (elapsedTimeMs > timeoutMs) {
                    // timeout
                    return null;
                }

                int timeLeftMs = timeoutMs - elapsedTimeMs;

                // A packet that does not match is still passed to OnReceivedPacket and then
                // dropped, so it cannot be read again.
                if (ycpReader.WaitForPacket(timeLeftMs, abortEvent)) {
                    YcpPacket pkt = ycpReader.GetPacket();
                    OnReceivedPacket(pkt);
                    if (pkt.type == type || type == 0) {
                        return pkt;
                    }
                }
            } while (abortEvent == null || !abortEvent.WaitOne(0));
            // The loop ends only by returning or through the abort event, and an abort raises a
            // C4Exception with Aborted.
            throw new C4Exception(ErrorCode.Aborted, "User abort");
        }

        /// <summary>
        /// Wait for next YCP packet of a specified type, or any if type is 0
        /// </summary>
        public YcpPacket WaitForPacket(byte type, byte subType, int timeoutMs, System.Threading.WaitHandle abortEvent) {
            // Type 0 accepts any packet whatever subType says. Otherwise subType 0 accepts any
            // sub-type of the given type.
            if (timeoutMs == 0) {
                // check available packets immediately
                ycpReader.Read();
                YcpPacket pkt = ycpReader.GetPacket();
                if (pkt == null) {
                    return null;
                }
                OnReceivedPacket(pkt);
                if (type == 0) {
                    return pkt;
                }
                if (pkt.type == type) {
                    if (subType == 0 || pkt.subType == subType) {
                        return pkt;
                    }
                }
            }
            int tickTimeout = Environment.TickCount;
            do {
                // work out how long we are left to wait
                int elapsedTimeMs = Environment.TickCount - tickTimeout;
                if (elapsedTimeMs > timeoutMs) {
                    return null;
                }
                int timeLeftMs = timeoutMs - elapsedTimeMs;
                if (ycpReader.WaitForPacket(timeLeftMs, abortEvent)) {
                    YcpPacket pkt = ycpReader.GetPacket();
                    OnReceivedPacket(pkt);
                    if (type == 0) {
                        return pkt;
                    }
                    if (pkt.type == type) {
                        if (subType == 0 || pkt.subType == subType) {
                            return pkt;
                        }
                    }
                }
            } while (abortEvent == null || !abortEvent.WaitOne(0));
            throw new C4Exception(ErrorCode.Aborted, "User abort");
        }

        /// <summary>
        /// The caller supplies the parameter data type, and the raw data is appended after the
        /// command header.
        /// </summary>
        public void SendCommandPacket(YcpCommandType cmdType, string cmdName, PeldetroDataType dataType, ByteArrayView data)
        {
            // Create packet.
            YcpPacket pkt = new YcpPacket(0, 0, 0);
            pkt.InitCommand(cmdName, cmdType, dataType);
            pkt.Data.Write(data);
            WritePacket(pkt);
        }

        public void SendCommand(string cmdName, params object[] paramObjects) {
            SendCommand(YcpCommandType.Command, cmdName, paramObjects);
        }

        /// <summary>
        /// The overall parameter type is NoData when there are no parameters, the shared type when
        /// all parameters agree, and CustomData when they are mixed. For example, two ints give the
        /// int data type, while an int and a string give CustomData. Byte arrays and ByteArrayViews
        /// count as Byte.
        /// </summary>
        public void SendCommand(YcpCommandType cmdType, string cmdName, params object[] paramObjects) {
            // Create packet.
            YcpPacket pkt = new YcpPacket(0, 0, 0);
            pkt.InitCommand(cmdName, cmdType, PeldetroDataType.NoData);
            PeldetroDataType dataType = PeldetroDataType.NoData;
            for (int i = 0; i < paramObjects.Length; ++i) {
                object obj = paramObjects[i];
                PeldetroDataType curType;
                if (obj is ByteArrayView) {
                    curType = PeldetroDataType.Byte;
                    pkt.Data.Write(obj as ByteArrayView);
                } else if (obj is byte[]) {
                    curType = PeldetroDataType.Byte;
                    pkt.Data.Write(new ByteArrayView(obj as byte[], 0, -1));
                } else {
                    curType = PeldetroDataType_Help.FromClrType(obj.GetType());
                    pkt.Data.Write(obj);
                }
                if (dataType == PeldetroDataType.NoData) {
                    dataType = curType;
                } else if (dataType != curType) {
                    dataType = PeldetroDataType.CustomData;
                }
            }
            // Set only after all parameters are written, because the combined type is known only
            // then.
            pkt.SetCommandParamType(dataType);
            WritePacket(pkt);
        }

        public void SendGetInfo(string varName) {
            SendCommand(YcpCommandType.GetVarInfo, varName);
        }

        public void SendGet(string varName) {
            SendCommand(YcpCommandType.Get, varName);
        }

        public void SendSet(string varName, PeldetroDataType dataType, ByteArrayView data) {
            // Create packet.
            YcpPacket pkt = new YcpPacket(0, 0, 0);
            pkt.InitCommand(varName, YcpCommandType.Set, dataType);
            pkt.Data.Write(data);
            WritePacket(pkt);
        }

        /// <summary>
        /// dataType NoData accepts a result of any data type. A missing result raises
        /// Ycp_ResponseTimeout.
        /// </summary>
        public YcpPacket WaitForResultPacket(PeldetroDataType dataType = PeldetroDataType.NoData, int timeoutMs = YcpConstants.ResponseTimeoutMs, System.Threading.WaitHandle abortEvent = null) {
            YcpPacket resultPkt = WaitForPacket((byte)YcpPacketType.ResultPacket, timeoutMs, abortEvent);
            if (resultPkt == null) {
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout, "Response timeout");
            }

            // uninitialized command or standard commands OK/FAIL are sent as byte types
            if (YcpHelp.YCP_RESULT_IS_FAIL(resultPkt.subType)) {
                uint errorCode = 0;
                string error = "";
                // Sub-type bit 2 means a uint error code comes before the message, and bit 1
                // replaces the code with Ycp_UnknownCommand and prefixes the message. For example,
                // sub-type 0x05 reads the code, then the message text.
                if ((resultPkt.subType & 0x04) != 0) {
                    errorCode = resultPkt.Data.Read<uint>();
                }
                if ((resultPkt.subType & 0x02) != 0) {
                    error = "Unknown command : ";
                    errorCode = (uint)ErrorCode.Ycp_UnknownCommand;
                }
                error += resultPkt.Data.Read<string>();
                throw new C4Exception((ErrorCode)errorCode, error);
            }

            PeldetroDataType resultDataType = YcpHelp.YCP_GET_RESULT_DATATYPE(resultPkt.subType);
            if (resultDataType != dataType && dataType != PeldetroDataType.NoData) {
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse, "Invalid response format.");
            }
            return resultPkt;
        }

        /// <summary>
        /// The reply must echo the variable name, ignoring case. The rest of the reply is parsed as
        /// the type description.
        /// </summary>
        public PeldetroType GetVarInfo(string varName, int timeoutMs, System.Threading.WaitHandle abortEvent) {
            SendGetInfo(varName);
            YcpPacket pkt = WaitForResultPacket(PeldetroDataType.DataInfo, timeoutMs, abortEvent);
            string name = pkt.Data.Read<string>();
            if (string.Compare(name, varName, System.StringComparison.OrdinalIgnoreCase) != 0) {
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            PeldetroType type = PeldetroType.FromBuffer(pkt.data.BufferLeft);
            return type;
        }

        /// <summary>
        /// Checks the echoed name and returns the packet with its reader positioned just after the
        /// name, at the value data.
        /// </summary>
        internal YcpPacket GetVarValuePacket(string name, int timeoutMs, System.Threading.WaitHandle abortEvent) {
            SendGet(name);
            YcpPacket pkt = WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortEvent);
            string pktName = pkt.Data.Read<string>();
            if (string.Compare(pktName, name, System.StringComparison.OrdinalIgnoreCase) != 0) {
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            return pkt;
        }

        /// <summary>
        /// The first packet carries only a header: the total size, the fragment size and a data
        /// type byte, which must be CustomData with nothing after it. Further results are added
        /// until one carries the last flag. Each of them must not carry the first flag and must
        /// report NoData. A fragment that would overrun fragmentSize is skipped, but waiting
        /// continues. For example, with totalSize 100 and fragmentSize 60, fragments of 40 and 20
        /// bytes fill 60 bytes, and the other 40 are zero-filled; 100 must also equal
        /// type.DataSize.
        /// </summary>
        internal PeldetroValue HandleMultiPacketVarValue(YcpPacket packet, int timeoutMs, PeldetroType type, System.Threading.WaitHandle abortEvent) {
            ushort totalSize = packet.Data.Read<ushort>();
            ushort fragmentSize = packet.Data.Read<ushort>();
            PeldetroDataType dataType = (PeldetroDataType)packet.Data.Read<byte>();
            // a multipacket is always send as a custom datatype currently
            if (totalSize < fragmentSize || dataType != PeldetroDataType.CustomData || packet.Data.BytesLeft != 0) {
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            byte[] rawData = new byte[totalSize];
            int actualTotalLength = 0;
            while (!YcpHelp.YCP_RESULT_IS_LAST(packet.subType)) {
                // not the last fragment, wait for the next and append
                packet = WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortEvent);
                if (YcpHelp.YCP_RESULT_IS_FIRST(packet.subType) || packet.ResultDataType != PeldetroDataType.NoData) {
                    throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
                }
                if (actualTotalLength + packet.data.Size <= fragmentSize) {
                    packet.Data.Read(rawData, actualTotalLength, packet.Data.Size);
                    actualTotalLength += packet.data.Size;
                }
            }
            if (actualTotalLength != fragmentSize) {
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            for (int i = actualTotalLength; i < totalSize; ++i) {
                rawData[i] = 0;
            }
            if (type.DataSize != totalSize) {
                throw new C4Exception(ErrorCode.Ycp_InvalidDataFormat);
            }
            return new PeldetroValue(rawData, 0, type);
        }

        /// <summary>
        /// Without varType, an extra GetVarInfo round trip runs first. A first result that already
        /// carries the last flag is a single-packet value, read as exactly varType.DataSize bytes.
        /// </summary>
        public PeldetroValue GetVarValue(string name, int timeoutMs = 3000, PeldetroType varType = null, System.Threading.WaitHandle abortEvent = null) {
            if (varType == null) {
                varType = GetVarInfo(name, timeoutMs, abortEvent);
            }
            YcpPacket pkt = GetVarValuePacket(name, timeoutMs, abortEvent);
            if (!YcpHelp.YCP_RESULT_IS_LAST(pkt.subType)) {
                return HandleMultiPacketVarValue(pkt, timeoutMs, varType, abortEvent);
            }
            ByteArrayView data = pkt.Data.ReadByteArray(varType.DataSize);
            PeldetroValue val = new PeldetroValue(data, varType);
            return val;
        }

        public void SetVarValue(string name, PeldetroValue val, int timeoutMs = YcpConstants.ResponseTimeoutMs, System.Threading.WaitHandle abortEvent = null) {
            // Values over 4096 bytes are rejected before anything is sent. Otherwise the set waits
            // for a result and throws if that result is a failure.
            if (val.DataSize > 4096) {
                throw new NotImplementedException("MultiPacket variables not supported yet");
            }
            SendSet(name, val.Type.DataType, val.RawData);
            WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortEvent);
        }

        public void SetVarValue(string name, PeldetroVariant val, int timeoutMs = YcpConstants.ResponseTimeoutMs, System.Threading.WaitHandle abortEvent = null) {
            // The variant is serialised into a buffer sized to its PeldetroDataSize, and its own
            // data type is sent with it.
            ByteArrayView data = new ByteArrayView(val.PeldetroDataSize);
            data.Write(0, val);
            SendSet(name, val.DataType, data);
            WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortEvent);
        }

        public void SetVarValues(PeldetroStructureList varList, int timeoutMs = YcpConstants.ResponseTimeoutMs, System.Threading.WaitHandle abortEvent = null) {
            // Each value's StructTypeName is used as the variable name. The first failure throws,
            // and the remaining values are not sent.
            foreach (PeldetroValue val in varList) {
                SetVarValue(val.StructTypeName, val, timeoutMs, abortEvent);
            }
        }

        public YcpSystemInfo GetSystemInfo(int timeoutMs = YcpConstants.ResponseTimeoutMs, System.Threading.WaitHandle abortEvent = null, uint maxAgeMs = 1000) {
            // Old input is cleared first so that earlier packets are not taken as replies. Then
            // the three Info requests are sent.
            ClearReadBuffer();
            WritePacket(1, 1);  // Info_Software packet
            WritePacket(1, 3);  // Info_Calibration packet
            WritePacket(1, 5);  // Info_SystemInfo packet
            YcpPacket pkt = WaitForPacket(1, timeoutMs, abortEvent);
            // Waits for sub-type 4. Every type 1 packet received on the way passes
            // OnReceivedPacket, which is how a sub-type 2 reply fills cachedSysInfo. Each wait
            // gets the full timeoutMs, so the total can be longer.
            while (pkt != null && pkt.subType != 4) {
                pkt = WaitForPacket(1, timeoutMs, abortEvent);
            }
            if (pkt != null && pkt.subType != 4) {
                pkt = null;
            }
            // Also throws a timeout when no sub-type 2 packet has been cached, because the
            // sub-type 4 data is merged into that cached info.
            if (pkt == null || cachedSysInfo == null) {
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);
            }
            YcpSystemInfo sysInfo = YcpSystemInfo.FromPacket(pkt, cachedSysInfo);
            // Then waits for the sub-type 6 packet and merges it into the result as well.
            while (pkt != null && pkt.subType != 6) {  // Info_Com1 packet
                pkt = WaitForPacket(1, timeoutMs, abortEvent);
            }
            if (pkt == null) {
                throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);
            }
            sysInfo = YcpSystemInfo.FromPacket(pkt, sysInfo);
            return sysInfo;
        }

        public void AddPacketFilter(YcpPacketFilter filter) {
            ycpReader.AddPacketFilter(filter);
        }

        public void RemovePacketFilter(YcpPacketFilter filter) {
            ycpReader.RemovePacketFilter(filter);
        }

        /// <summary>
        /// System packets are inspected here and then rewound, so the caller still reads their data
        /// from the start.
        /// </summary>
        void OnReceivedPacket(YcpPacket packet) {
            if (packet.Type == 1) {
                OnReceivedSystemPacket(packet);
                packet.Data.Rewind();
            }
        }

        void OnReceivedSystemPacket(YcpPacket packet) {
            if (packet.SubType == 2) {
                cachedSysInfo = YcpSystemInfo.FromPacket(packet, null);
            }
        }

        /// <summary>
        /// Setting Stream to null resets the reader and detaches both reader and writer.
        /// </summary>
        public void Dispose() {
            Stream = null;
        }
    }
}
