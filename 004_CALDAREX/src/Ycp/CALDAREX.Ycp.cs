/*
 * Implements a framed packet link to an instrument over an ICommunicationStream. YcpWriter frames,
 * escapes and checksums outgoing packets. YcpReader parses incoming bytes one at a time into
 * YcpPacket objects, including plain text lines ended by a carriage return. YcpMaster shares one
 * stream and one callback between the reader and the writer and builds request/reply exchanges: it
 * sends a command, then polls the reader until a packet of the wanted type arrives or the time
 * runs out. Every packet the master receives passes through OnReceivedPacket, which caches subtype
 * 2 system packets, and GetSystemInfo needs that cache to be filled before its subtype 4 reply is
 * read.
 */
using System;
using System.IO;

using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Yss;


namespace CALDAREX.Ycp
{
	//
	// This YCP interface allows communication with an instrument.
	// It only implements the base (command line) and basic control
	// parts of YCP.
	//

	public class YcpMaster
	{
		/// <summary>
		/// Reader and writer always get the same stream; setting it also drops the reader's parser
		/// state and any pending packet (see YcpReader.Stream).
		/// </summary>
		public ICommunicationStream Stream {
			get { return ycpReader.Stream; }
			set {
				ycpReader.Stream = value;
				ycpWriter.Stream = value;
			}
		}

		/// <summary>
		/// The callback is told of every packet the reader completes and every packet the writer
		/// sends.
		/// </summary>
		public IYcpPacketCallback PacketCallback {
			get { return ycpReader.PacketCallback; }
			set {
				ycpReader.PacketCallback = value;
				ycpWriter.PacketCallback = value;
			}
		}

		public void ClearReadBuffer()
		{
			ycpReader.ClearReadBuffer();
		}

		public void FlushWriteBuffer()
		{
			ycpWriter.Flush();
		}

		/// <summary>
		/// With no data the writer gets a null array and size 0, so only the header, length and
		/// checksum are framed.
		/// </summary>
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
		/// Each argument is appended in order through BinaryStreamBuffer.Write, which picks the
		/// encoding; the packet then goes through WritePacket(YcpPacket) so command subtypes get
		/// their data type filled in.
		/// </summary>
		public void WritePacket(byte type, byte subType, params object[] args)
		{
			YcpPacket packet = new YcpPacket(type, subType);
			for (int i = 0; i < args.Length; i++) {
				packet.Data.Write(args[i]);
			}
			WritePacket(packet);
		}

		/// <summary>
		/// FixCommandDataType must run before sending because it may rewrite subType for command
		/// packets; only the first Data.length bytes of the buffer are transmitted.
		/// </summary>
		public void WritePacket(YcpPacket packet)
		{
			packet.FixCommandDataType();
			ycpWriter.WritePacket(packet.type, packet.subType, packet.Data.ToByteArray(), packet.Data.length);
		}

		// WaitForPacket flushes the receive buffer of any old packet if timeout
		// is zero.
		public YcpPacket WaitForPacket(byte type, int timeoutMs, IAbortHandler abortHandler)
		{
			YcpPacket packet;
			// With a zero timeout one buffered packet is checked first and null comes back at once
			// if there is none; a packet of another type falls through to the loop, which keeps
			// taking buffered packets only until TickCount moves past the start value.
			if (timeoutMs == 0) {
				ycpReader.Read();
				packet = ycpReader.GetPacket();
				if (packet == null)
					return null;
				OnReceivedPacket(packet);
				// A type of 0 matches any packet; matched or not, every packet has already passed
				// OnReceivedPacket, so system packets are cached even when dropped here.
				if (packet.type == type || type == 0)
					return packet;
			}

			int startTime = Environment.TickCount;
			do {
				// Each round hands the reader only what is left of timeoutMs; packets of other
				// types are dropped and the loop waits again.
				int elapsed = Environment.TickCount - startTime;
				if (elapsed > timeoutMs)
					return null;
				
				int tms = timeoutMs - elapsed;
				if (ycpReader.WaitForPacket(tms, abortHandler)) {
					packet = ycpReader.GetPacket();
					OnReceivedPacket(packet);
					if (packet.type == type || type == 0)
						return packet;
				}
			} while (abortHandler == null || abortHandler.CheckAbort(0) == false);
			
			// Reached only when the abort handler reports an abort between rounds; the reader's
			// own wait can throw the same Aborted exception.
			throw new C4Exception(ErrorCode.Aborted, "User abort");
		}

		/// <summary>
		/// Unlike SendCommand, the parameter data type goes into the subtype explicitly and the
		/// bytes are appended as one block.
		/// </summary>
		public void SendCommandPacket(YcpCommandType cmdType, string cmdName, PeldetroDataType dataType, ByteArrayView data)
		{
			YcpPacket packet = new YcpPacket();
			packet.InitCommand(cmdType, cmdName, dataType);
			packet.Data.Write(data);
			WritePacket(packet);
		}

		/// <summary>
		/// Uses the plain command type; the subtype's parameter data type may be filled in from the
		/// buffer by FixCommandDataType at send time.
		/// </summary>
		public void SendCommand(string cmdName, params object[] paramObjects)
		{
			YcpPacket packet = new YcpPacket();
			packet.InitCommand(cmdName);
			for (int i = 0; i < paramObjects.Length; i++) {
				packet.Data.Write(paramObjects[i]);
			}
			WritePacket(packet);
		}

		public void SendCommand(YcpCommandType cmdType, string cmdName, params object[] paramObjects)
		{
			YcpPacket packet = new YcpPacket();
			packet.InitCommand(cmdType, cmdName);
			for (int i = 0; i < paramObjects.Length; i++) {
				packet.Data.Write(paramObjects[i]);
			}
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

		public YcpPacket WaitForResultPacket(PeldetroDataType dataType, int timeoutMs, IAbortHandler abortHandler)
		{
			// dataType specifies expected response data type. If set to 'NoData' it
			// is ignored in the response check.
			//
			YcpPacket pkt;
			// Only type 3 packets are taken as results; anything else received meanwhile is
			// dropped by WaitForPacket.
			pkt = WaitForPacket(3, timeoutMs, abortHandler);
			
			if (pkt == null)
				throw new C4Exception(ErrorCode.Ycp_ResponseTimeout, "Response timeout");
			
			if (YcpHelp.YCP_RESULT_IS_FAIL(pkt.subType)) {
				// In a failing result, bit 2 means a numeric error code comes before the message,
				// and bit 1 marks an unknown command and overrides that code; in both cases a
				// message string follows and becomes the exception text.
				uint errCode = 0;
				string err = "";
				if ((pkt.subType & (1 << 2)) != 0)
					errCode = pkt.Data.Read<uint>();
				if ((pkt.subType & (1 << 1)) != 0) {
					err = "Unknown command : ";
					errCode = (uint)ErrorCode.Ycp_InvalidCommand;
				}
				err += pkt.Data.Read<string>();
				throw new C4Exception((ErrorCode)errCode, err);
			}
			// The result's data type comes from the subtype; a mismatch throws unless the caller
			// passed NoData, as GetVarValuePacket and SetVarValue do.
			PeldetroDataType rdType = YcpHelp.YCP_GET_RESULT_DATATYPE(pkt.subType);
			if (rdType != dataType && dataType != PeldetroDataType.NoData)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse, "Invalid response format.");
			
			return pkt;
		}
		
		// Gets the info for a specific variable by 'name'.
		public PeldetroType GetVarInfo(string varName, int timeoutMs, IAbortHandler abortHandler)
		{
			// One request, one reply: the reply starts with the variable name, compared
			// case-insensitively, and the rest of the packet is read as a type definition.
			SendGetInfo(varName);
			YcpPacket packet = WaitForResultPacket(PeldetroDataType.DataInfo, timeoutMs, abortHandler);
			string valName = packet.Data.Read<string>();
			if (string.Compare(valName, varName, true) != 0) {
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}
			PeldetroBuffer peldetroBuf = PeldetroBuffer.NewReadBufferFromPacket(packet);
			PeldetroType type = PeldetroHelp.ReadTypeDef(peldetroBuf);
			return type;
		}

		// Extracts the raw variable data from the result packet. The caller must
		// ensure the data is extracted before any more communication with YSS.
		internal YcpPacket GetVarValuePacket(string name, int timeoutMs, IAbortHandler abortHandler)
		{
			// Any result data type is accepted because the reply may be a whole value or the first
			// of several packets; the returned packet is positioned just after the echoed name.
			SendGet(name);
			YcpPacket packet = WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortHandler);
			string valName = packet.Data.Read<string>();
			if (string.Compare(valName, name, true) != 0) {
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}
			return packet;
		}

		private PeldetroValue HandleMultiPacketVarValue(YcpPacket packet, int timeoutMs, PeldetroType type, IAbortHandler abortHandler)
		{
			// The first packet of a multi-packet value holds only a header: the total size, the
			// number of bytes that will really be sent, and a data type byte that must be
			// CustomData with nothing after it.
			ushort totalParamSize = packet.Data.Read<ushort>();
			ushort responseParamSize = packet.Data.Read<ushort>();
			PeldetroDataType dataType = (PeldetroDataType)packet.Data.Read<byte>();
			if (totalParamSize < responseParamSize || dataType != PeldetroDataType.CustomData || packet.Data.BytesLeft != 0) {
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}
			byte[] value = new byte[totalParamSize];
			int valueOffset = 0;
			// Follow-up results are collected until one has the last flag; none may be flagged
			// first or carry a data type. Example: total 6000, sent 5000, follow-ups of 4096 and
			// 904 bytes leave valueOffset at 5000.
			while (!YcpHelp.YCP_RESULT_IS_LAST(packet.subType)) {
				packet = WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortHandler);
				if (YcpHelp.YCP_RESULT_IS_FIRST(packet.subType) || packet.ResultDataType != PeldetroDataType.NoData) {
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
				}
				// A follow-up that would run past the announced count is not copied, and the
				// exact-count check below then fails.
				if ((valueOffset + packet.data.Size) <= responseParamSize) {
					packet.Data.Read(value, valueOffset, packet.data.Size);
					valueOffset += packet.data.Size;
				}
			}
			if (valueOffset != responseParamSize) {
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}

			// Bytes between the sent count and the total are zero-filled; in the example above,
			// bytes 5000 to 5999 become zero.
			while (valueOffset < totalParamSize) {
				value[valueOffset++] = (byte)'\0';
			}
			// The total must equal the size the type definition expects, or the value could not be
			// read with that type.
			if (type.DataSize != totalParamSize) {
				throw new C4Exception(ErrorCode.Ycp_InvalidDataFormat);
			}
			return new PeldetroValue(value, 0, type);
		}
		
		// 1-line variable value retrieval with automatic type resolution
		//  - throws exception on error
		public PeldetroValue GetVarValue(string name)
		{
			return GetVarValue(name, 3000, null, null); // default 3-second timeout
		}

		// 1-line variable value retrieval with automatic type resolution
		//  - throws exception on error
		public PeldetroValue GetVarValue(string name, int timeoutMs, IAbortHandler abortHandler)
		{
			return GetVarValue(name, timeoutMs, null, abortHandler);
		}


		// 1-line variable value retrieval (use 'type' if not null)
		//  - throws exception on error
		public PeldetroValue GetVarValue(string name, int timeoutMs, PeldetroType type, IAbortHandler abortHandler)
		{
			// Without a known type, a GetVarInfo round trip runs first, and each exchange gets the
			// full timeoutMs.
			if (type == null) {
				type = GetVarInfo(name, timeoutMs, abortHandler);
			}
			YcpPacket packet = GetVarValuePacket(name, timeoutMs, abortHandler);
			// A result without the last flag is the header of a multi-packet value; otherwise the
			// whole value follows the name in this packet and type.DataSize bytes are read from
			// it.
			if (!YcpHelp.YCP_RESULT_IS_LAST(packet.subType)) {
				return HandleMultiPacketVarValue(packet, timeoutMs, type, abortHandler);
			}
			
			byte[] value = packet.Data.ReadByteArray(type.DataSize);
			PeldetroValue varValue = new PeldetroValue(value, 0, type);
			return varValue;
		}

		// 1-line variable value write
		//  - throws exception on error
		public void SetVarValue(string name, PeldetroValue val, int timeoutMs, IAbortHandler abortHandler)
		{
			// Only values of at most 4096 data bytes, sent in a single packet, are written.
			if (val.DataSize > 4096) {
				throw new NotImplementedException("MultiPacket variables not supported yet");
			}
			SendSet(name, val.Type.DataType, val.RawData);
			// The reply has no value to read; waiting for it turns a failing result or a timeout
			// into an exception before the method returns.
			WaitForResultPacket(PeldetroDataType.NoData, timeoutMs, abortHandler);
		}

		// 1-line system info retrieval
		//  - throws exception on error
		public YcpSystemInfo GetSystemInfo(int timeoutMs, IAbortHandler abortHandler)
		{
			return GetSystemInfo(timeoutMs, abortHandler, 1000);
		}

		public YcpSystemInfo GetSystemInfo(int timeoutMs, IAbortHandler abortHandler, uint maxAgeMs)
		{
			// Old buffered bytes are dropped first so they cannot be taken for replies to the
			// three type 1 requests, subtypes 1, 3 and 5, sent right after.
			ClearReadBuffer();
			WritePacket(1, 1);
			WritePacket(1, 3);
			WritePacket(1, 5);
			// Type 1 packets are read until subtype 4 arrives; a subtype 2 packet met on the way
			// is cached by OnReceivedPacket, and the cache must be filled by then, in this
			// exchange or an earlier one. Each wait gets the full timeoutMs, so the call can take
			// several times that.
			YcpPacket packet = WaitForPacket(1, timeoutMs, abortHandler);
			while (packet != null && packet.subType != 4)
				packet = WaitForPacket(1, timeoutMs, abortHandler);
			if (packet == null || cachedSysInfo == null) {
				throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);
			}
			// The subtype 4 fields are written onto the cached object itself, which is also what
			// is returned; a later subtype 2 packet replaces the cache with a new object.
			YcpSystemInfo si = cachedSysInfo;
			si.InstrumentFamily = packet.Data.Read<string>();
			si.InstrumentType = packet.Data.Read<string>();
			si.InstrumentSubType = packet.Data.Read<string>();
			si.InstrumentFriendlyName = packet.Data.Read<string>();
			si.SerialNumber = packet.Data.Read<string>();
			si.InstrumentVersion = packet.Data.Read<ushort>();
			si.ReadTime = packet.StartTime;
			// The loop starts on the subtype 4 packet, so it always waits for at least one more
			// packet; each data byte of the subtype 6 reply is one service code.
			while (packet != null && packet.subType != 6)
				packet = WaitForPacket(1, timeoutMs, abortHandler);
			if (packet == null) {
				throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);
			}
			si.Services = new YcpServiceCode[packet.Data.Size];
			for (int i = 0; i < packet.Data.Size; i++) {
				si.Services[i] = (YcpServiceCode)packet.Data[i];
			}
			return si;
		}

		// Packet handling
		private void OnReceivedPacket(YcpPacket packet)
		{
			// Rewind moves the read position back to the start so the caller can parse a packet
			// the cache handler has already read from.
			if (packet.Type == 1) {
				// cache system info packets
				OnReceivedSystemPacket(packet);
				packet.Data.Rewind();
			}
		}

		private void OnReceivedSystemPacket(YcpPacket packet)
		{
			// Fields after the serial number are read only when enough bytes remain, so shorter
			// packets still parse; the 4-byte value is read only to skip past it.
			if (packet.SubType == 2) {
				cachedSysInfo = new YcpSystemInfo();
				cachedSysInfo.ReadTime = packet.StartTime;
				cachedSysInfo.InstrumentType = packet.Data.Read<string>();
				cachedSysInfo.InstrumentVersion = packet.Data.Read<ushort>();
				cachedSysInfo.SerialNumber = packet.Data.Read<string>();
				if (packet.Data.BytesLeft >= 4) {
					uint serviceCap = packet.Data.Read<uint>();  // deprecated
				}
				if (packet.Data.BytesLeft >= 10) {
					cachedSysInfo.SensorStatus = (YssStatus)packet.Data.Read<ushort>();
					cachedSysInfo.ConfigTime = packet.Data.Read<DateTime>();
				}
				if (packet.Data.BytesLeft >= 12) {
					cachedSysInfo.SystemTime = packet.Data.Read<DateTime>();
					cachedSysInfo.BuildTime = packet.Data.ReadTime32();
					// Positive when the instrument's clock is behind the local clock taken when
					// the packet began to arrive.
					cachedSysInfo.TimeDifference = cachedSysInfo.ReadTime - cachedSysInfo.SystemTime;
				}
			}
		}
		
		/// <summary>
		/// cachedSysInfo stays null until a subtype 2 system packet is received, and
		/// ClearReadBuffer does not reset it.
		/// </summary>
		internal YcpWriter ycpWriter = new YcpWriter();
		internal YcpReader ycpReader = new YcpReader();
		internal YcpSystemInfo cachedSysInfo;
	}

	
	/// <summary>
	/// One received or outgoing packet: a type byte, a subtype byte whose bits carry flags or data
	/// types depending on the type, and a buffer read or written in sequence.
	/// </summary>
	public class YcpPacket
	{
		// Note that internal members are accessed directly by YcpReader and YcpMaster.
		internal byte type;
		internal byte subType;
		internal BinaryStreamBuffer data;
		internal DateTime packetTime;

		/// <summary>
		/// Copies the payload out of the reader's parse buffer, which is reused for the next
		/// packet, so the packet keeps its own bytes.
		/// </summary>
		internal YcpPacket(byte type, byte subType, byte[] rdata, int dataOffset, int dataSize, DateTime recvTime)
		{
			this.type = type;
			this.subType = subType;
			ByteArrayView allData = new ByteArrayView(dataSize);
			data = new BinaryStreamBuffer(allData);
			packetTime = recvTime;
			for (int i = 0; i < dataSize; i++) {
				allData[i] = rdata[i + dataOffset];
			}
		}

		public YcpPacket(byte type, byte subType)
		{
			this.type = type;
			this.subType = subType;
		}

		public YcpPacket()
		{
		}

#region Init
		/// <summary>
		/// A non-zero size presizes the new buffer; in either case any earlier data is replaced.
		/// </summary>
		public void Init(byte type, byte subType, int size)
		{
			// free any previous buffer
			this.type = type;
			this.subType = subType;
			if (size != 0) {
				data = new BinaryStreamBuffer(size);
			} else {
				data = new BinaryStreamBuffer();
			}
		}

		// initialize a command packet
		public void InitCommand(YcpCommandType type, string name)
		{
			// Command packets are type 2 and begin with the name; the buffer's recorded data type
			// is reset to NoData after the name, so FixCommandDataType only sees what is recorded
			// after it.
			Init(2, YcpHelp.YCP_MAKE_CMD_CODE(type, PeldetroDataType.NoData), 0);
			data.Write(name);
			data.peldetroDataType = PeldetroDataType.NoData;
		}

		public void InitCommand(YcpCommandType type, string name, PeldetroDataType paramType)
		{
			Init(2, YcpHelp.YCP_MAKE_CMD_CODE(type, paramType), 0);
			data.Write(name);
			data.peldetroDataType = PeldetroDataType.NoData;
		}

		public void InitCommand(string name)
		{
			InitCommand(YcpCommandType.Command, name);
		}
#endregion

		// use to append command parameters
		public BinaryStreamBuffer Data {
			// Created on first use so packets made with only a type and subtype can still be
			// written to.
			get {
				if (data == null) {
					data = new BinaryStreamBuffer();
				}
				return data;
			}
		}

		public byte Type { get { return type; } }
		public byte SubType { get { return subType; } }
		public DateTime StartTime { get { return packetTime; } }

		// result packet info
		public PeldetroDataType ResultDataType
		{
			get
			{
				if (type != 3)
					return PeldetroDataType.NoData;
				return YcpHelp.YCP_GET_RESULT_DATATYPE(subType);
			}
		}
		// command packet info
		private YcpCommandType CommandType
		{
			get
			{
				if (type != 2)
					return YcpCommandType.Invalid;
				return YcpHelp.YCP_GET_CMD_TYPE(subType);
			}
		}
		private PeldetroDataType ParamType
		{
			get
			{
				if (type != 2)
					return PeldetroDataType.NoData;
				return YcpHelp.YCP_GET_CMD_DATATYPE(subType);
			}
		}


		// Convenience functions
		public bool IsResult { get { return ((type == 3) ); } } // packet is a result code
		public bool IsResultOk { get { return ((type == 3) && YcpHelp.YCP_RESULT_IS_OK(subType)); } } // packet is an 'ok' result
		public bool IsResultFail { get { return ((type == 3) && YcpHelp.YCP_RESULT_IS_FAIL(subType)); } } // packet is a 'fail' result
		public bool IsResultFirst { get { return ((type == 3) && YcpHelp.YCP_RESULT_IS_FIRST(subType)); } }	// result packet is first in multi-part datapacket
		public bool IsResultLast {  get { return ((type == 3) && YcpHelp.YCP_RESULT_IS_LAST(subType)); } }	// result packet is last in multi-part datapacket
		public bool HasResultVarName { get { return ((type == 3) && 0 != (subType & (1 << 1))); } }	// result packet includes a varName
		public bool IsCommand { get { return type == 2; } } // packet is a command
	
		// This is for convenience in tests
		internal void FixCommandDataType()
		{
			// Only when the subtype still says NoData is the buffer's data type moved into bits 3
			// to 6, after they are cleared with mask 0x78; a type already set in the subtype is
			// kept.
			if (this.type == 2) {
				// YcpPacket always needs to have the correct command data type
				PeldetroDataType subDataType = YcpHelp.YCP_GET_CMD_DATATYPE(subType);
				PeldetroDataType dataType = Data.peldetroDataType;
				if (subDataType != dataType && subDataType == PeldetroDataType.NoData) {
					int j = subType;
					j &= ~0x78;
					j |= (((int)dataType) << 3);
					subType = (byte) j;
				}
			}
		}
		public override string ToString()
		{
			string str = string.Format("Type={0} SubType={1} Data={2}b", Type, SubType, Data.Size);
			if (IsResult) {
				string resStr = "";
				// A single-packet result is both first and last and gets no position marker.
				if (!IsResultFirst || !IsResultLast) {
					resStr = "(";
					if (IsResultFirst)
						resStr += "first";
					else if (IsResultLast)
						resStr += "last";
					else
						resStr += "mid";
					resStr += ")";
				}
				str += string.Format("\n   Result{0}=", resStr);
				if (IsResultOk)
					str += "OK";
				else
					str += "Fail";
			}

			return str;
		}
	}

	/// <summary>
	/// Raw bytes are read in chunks of up to 1024 into inRawBuffer and fed one by one to ParseByte;
	/// a finished packet waits in readyPacket until GetPacket takes it.
	/// </summary>
	public class YcpReader
	{
		private const int YCP_IN_RAW_BUFFER_SIZE = 1024;
		private const int YCP_MAX_RX_PACKET_PLUS_WRAP = 16392;

		public ICommunicationStream Stream {
			get { return commStream; }
			set {
				// commStream is set to null before ClearReadBuffer so only the parser is reset and
				// the old stream's own buffer is left as it is; the lock keeps Read out until the
				// new stream is set.
				lock (this) {
					commStream = null;
					ClearReadBuffer();
					commStream = value;
				}
			}
		}

		public IYcpPacketCallback PacketCallback {
			get { return packetCallback; }
			set { packetCallback = value; }
		}

		public bool WaitForPacket(int timeoutMs, IAbortHandler abortHandler)
		{
			if (timeoutMs == 0)
				return Read();

			int startTime = Environment.TickCount;
			do {
				if (Read())
					return true;
				ICommunicationStream stream = commStream;
				if (stream == null)
					return false;
				// Read takes at most one chunk per call and returns false if the chunk ends
				// mid-packet, so a second Read is tried while bytes are still waiting, before
				// sleeping on WaitForData.
				if (stream.BytesInReadBuffer > 0)
					if (Read())
						return true;
				if (abortHandler != null && abortHandler.CheckAbort(0))
					throw new C4Exception(ErrorCode.Aborted, "User abort");
				stream.WaitForData(1, 1);
			} while (Environment.TickCount - startTime < timeoutMs);
			
			// One last try after the deadline, so data that came in during the final wait is not
			// missed.
			return Read();
		}

		public bool Read()
		{
			if (commStream == null)
				return false;

			// A packet not yet taken by GetPacket stops further parsing; Read keeps returning true
			// until it is taken.
			if (readyPacket != null)
				return true;

			lock (this) {
				// Bytes left in the previous chunk after the last finished packet are parsed
				// before any new data is read.
				while (rawBufferReadPos < rawBufferByteCount) {
					byte b = inRawBuffer[rawBufferReadPos];
					rawBufferReadPos += 1;
					readyPacket = ParseByte(b);
					if (readyPacket != null) {
						if (packetCallback != null) {
							packetCallback.OnReadPacket(readyPacket);
						}
						return true;
					}
				}

				int available = commStream.BytesInReadBuffer;
				if (available > YCP_IN_RAW_BUFFER_SIZE)
					available = YCP_IN_RAW_BUFFER_SIZE;
				// ReadBuffer's return value, not the requested count, decides how many bytes are
				// parsed.
				available = commStream.ReadBuffer(inRawBuffer, 0, available);

				rawBufferReadPos = 0;
				rawBufferByteCount = available;

				while (rawBufferReadPos < rawBufferByteCount) {
					byte b = inRawBuffer[rawBufferReadPos];
					rawBufferReadPos += 1;
					readyPacket = ParseByte(b);
					// Parsing stops at the first finished packet and the callback runs inside the
					// lock; the rest of the chunk stays in inRawBuffer for the next call.
					if (readyPacket != null) {
						if (packetCallback != null) {
							packetCallback.OnReadPacket(readyPacket);
						}
						return true;
					}
				}

				return false;
			}
		}

		public YcpPacket GetPacket()
		{
			YcpPacket pack = readyPacket;
			readyPacket = null;
			return pack;
		}

		public void ClearReadBuffer()
		{
			lock (this) {
				readyPacket = null;
				ResetState();
				rawBufferReadPos = 0;
				rawBufferByteCount = 0;
				if (commStream != null)
					commStream.ClearReadBuffer();
			}
		}

		private YcpPacket ParseByte(byte b)
		{
			// Byte 252 always starts a new binary packet and throws away any partial packet or
			// text line.
			if (b == 252) {
				ResetState();
				parserState = ParserState.YcpPacket;
				packetStartTime = DateTime.Now;
				return null;
			} else if (parserState == ParserState.NotStarted) {
				// Between packets, a byte up to 0x80 starts a text line and is kept as its first
				// character; higher bytes are skipped.
				if (b <= (byte)0x80) {
					ResetState();
					parserState = ParserState.AsciiPacket;
					packetStartTime = DateTime.Now;
				} else {
					return null;
				}
			}

			// A packet that would overflow the parse buffer is dropped and parsing starts over.
			if (bytesReady >= YCP_MAX_RX_PACKET_PLUS_WRAP) {
				ResetState();
				return null;
			}

			// parse packet data
			if (parserState == ParserState.AsciiPacket) {
				// Line feeds are skipped and a carriage return ends the line, giving a type 6
				// packet with subtype 0 that holds the text bytes.
				if (b == 10) {
					// ignore line feed
					return null;
				} else if (b == 13) {
					YcpPacket pack = new YcpPacket(6, 0, inBuffer, 0, bytesReady, packetStartTime);
					ResetState();
					return pack;
				}

				inBuffer[bytesReady] = b;
				bytesReady += 1;
				return null;
			} else {
				// Byte 253 ends a binary packet; if CheckAndCreateYcpPacket rejects it, null is
				// returned and the bytes are lost.
				if (b == 253) {
					YcpPacket pack = CheckAndCreateYcpPacket();
					ResetState();
					return pack;
				} else if (b == 248) {
					// Byte 248 escapes the next byte, which is stored with 248 added. Byte
					// arithmetic wraps, so 43, sent as 248 and 51, comes back as (51 + 248) mod
					// 256 = 43, and 250, sent as 248 and 2, comes back as 250.
					unescapeNextCharacter = true;
				} else if (b == 250) {
					// ignore this character
				} else if (b == 0xff) {
					// ignore this character
				} else if (b > 248) {
					// Any other byte above 248 cancels the packet in progress.
					ResetState();
					return null;
				} else {
					if (unescapeNextCharacter) {
						unescapeNextCharacter = false;
						inBuffer[bytesReady] = (byte) (b + 248);
						bytesReady += 1;
					} else {
						inBuffer[bytesReady] = (byte) (b);
						bytesReady += 1;
					}
				}
			}
			return null;
		}

		private void ResetState()
		{
			parserState = ParserState.NotStarted;
			bytesReady = 0;
			unescapeNextCharacter = false;
		}

		private YcpPacket CheckAndCreateYcpPacket()
		{
			// inBuffer holds type, subtype, data length low and high byte, data, then checksum low
			// and high byte. Example: a length of 10 needs exactly 16 bytes; the checksum covers
			// the first 14 and is read from bytes 14 and 15.
			if (bytesReady < 0x06)
				return null;
			int dataLen = inBuffer[2] + (inBuffer[3] << 8);
			if (bytesReady != dataLen + 6)
				return null;
			ushort calcCS = CALDAREX.Analysis.TalrarelCheckSum.CalculateCheckSumWord(inBuffer, 0, dataLen + 4);
			ushort packedCS = (ushort)(inBuffer[4 + dataLen] + (inBuffer[4 + dataLen + 1] << 8));
			if (calcCS != packedCS)
				return null;
			return new YcpPacket(inBuffer[0], inBuffer[1], inBuffer, 4, dataLen, packetStartTime);
		}

		/// <summary>
		/// rawBufferReadPos marks how far this chunk has been parsed; inBuffer holds the unescaped
		/// bytes of the packet being built, counted by bytesReady.
		/// </summary>
		private byte[] inRawBuffer = new byte[YCP_IN_RAW_BUFFER_SIZE];
		private byte[] inBuffer = new byte[YCP_MAX_RX_PACKET_PLUS_WRAP];

		private ICommunicationStream commStream;
		private IYcpPacketCallback packetCallback;

		ParserState parserState;
		int bytesReady;
		bool unescapeNextCharacter = false;
		DateTime packetStartTime;

		int rawBufferByteCount;
		int rawBufferReadPos;

		YcpPacket readyPacket;

		enum ParserState {
			NotStarted, YcpPacket, AsciiPacket
		}
	}

	/// <summary>
	/// Filled in two steps by YcpMaster: identity, time and status fields from subtype 2 system
	/// packets, then family, names, serial, version and services from the GetSystemInfo replies.
	/// </summary>
	public class YcpSystemInfo
	{
		public string InstrumentFamily { get; internal set; }
		public string InstrumentType { get; internal set; }
		public string InstrumentSubType { get; internal set; }
		public string InstrumentFriendlyName { get; internal set; }
		public string SerialNumber { get; internal set; }
		public ushort InstrumentVersion { get; internal set; }
		public YssStatus SensorStatus { get; internal set; }

		public YcpServiceCode[] Services { get; internal set; }
		public bool CheckService(YcpServiceCode code)
		{
			foreach (var service in Services) {
				if (service == code)
					return true;
			}
			return false;
		}
		
		public DateTime ConfigTime { get; internal set; }
		public DateTime SystemTime { get; internal set; }
		public DateTime BuildTime { get; internal set; }
		public DateTime ReadTime { get; internal set; }
		public TimeSpan TimeDifference { get; internal set; }
	
		public override string ToString()
		{
			// InstrumentVersion is shown divided by 100, so 123 prints as 1.23.
			string str = string.Format("{0} {1} SN={2} FW={3:N2} TimeDiff={4:N1}s {5}",
			                           InstrumentType, InstrumentSubType, SerialNumber, InstrumentVersion/100.0, TimeDifference.TotalSeconds,
			                           SensorStatus);
			str += string.Format("\n   system={0:G} build={1:G} config={2:G} read={3:G} ",
			                     SystemTime, BuildTime, ConfigTime, ReadTime);
			return str;
		}
	}

	/// <summary>
	/// Frames outgoing packets into escapeBuffer and writes them to the stream, using several
	/// stream writes for long packets; the lock keeps frames from different threads apart.
	/// </summary>
	public class YcpWriter
	{
		private const int YCP_OUT_RAW_BUFFER_SIZE = 2048;
		private const int YCP_OUT_RAW_BUFFER_SIZE_HALF = 1024;

		private ICommunicationStream commStream;
		private IYcpPacketCallback packetCallback;

		public ICommunicationStream Stream
		{
			get { return commStream; }
			set { commStream = value; }
		}

		public IYcpPacketCallback PacketCallback
		{
			get { return packetCallback; }
			set { packetCallback = value; }
		}

		public unsafe void WritePacket(byte type, byte subType, byte[] data, int dataSize)
		{
			lock (this) {
				// Types 6 and 7 are written as raw bytes with no framing, escaping or checksum.
				if (type == 6 || type == 7) {
					commStream.WriteBuffer(data, 0, dataSize);
					if (packetCallback != null) {
						packetCallback.OnWritePacket(type, subType, new ByteArrayView(data, 0, dataSize));
					}
					return;
				}

				// The frame is 252, then escaped type, subtype, length low and high, data,
				// checksum low and high, then 253; the checksum adds the unescaped bytes as they
				// are written.
				ushort cs = TalrarelCheckSum.InitCheckSumWord();

				fixed (byte *writeBuf = &escapeBuffer[0]) {
					byte *destBuf = writeBuf;
					byte *writeBufMax = destBuf + YCP_OUT_RAW_BUFFER_SIZE - 4;
					*destBuf++ = 252;
					destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref cs);
					destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref cs);
					destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)dataSize, ref cs);
					for (int i = 0; i < dataSize; i++) {
						// When fewer than 4 bytes remain before the limit, the filled part is
						// written out and the buffer reused; a data byte takes at most 2 bytes,
						// and the 8 spare bytes fit the checksum and end byte written after the
						// loop.
						if (destBuf >= writeBufMax) {
							commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - writeBuf));
							destBuf = writeBuf;
						}
						destBuf = WRITE_BYTE_ESCAPED(destBuf, data[i], ref cs);
					}
					// The checksum is copied before being written because WRITE_WORD_ESCAPED keeps
					// adding to cs.
					ushort finalChecksum = cs;
					destBuf = WRITE_WORD_ESCAPED(destBuf, finalChecksum, ref cs);
					*destBuf++ = 253;
					commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - writeBuf));

					if (packetCallback != null) {
						packetCallback.OnWritePacket(type, subType, new ByteArrayView(data, 0, dataSize));
					}
				}
			}
		}

		/// <summary>
		/// Same framing as the array overload, reading from the view's underlying array at its
		/// offset.
		/// </summary>
		public unsafe void WritePacket(byte type, byte subType, ByteArrayView baData)
		{
			lock (this) {
				byte[] data;
				int dataOffset, dataSize;
				baData.InternalGetByteArray(out data, out dataOffset, out dataSize);

				if (type == 6 || type == 7) {
					commStream.WriteBuffer(data, dataOffset, dataSize);
					if (packetCallback != null) {
						packetCallback.OnWritePacket(type, subType, baData);
					}
					return;
				}

				ushort cs = TalrarelCheckSum.InitCheckSumWord();

				fixed (byte *writeBuf = &escapeBuffer[0]) {
					byte *destBuf = writeBuf;
					byte *writeBufMax = destBuf + YCP_OUT_RAW_BUFFER_SIZE - 4;
					*destBuf++ = 252;
					destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref cs);
					destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref cs);
					destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)dataSize, ref cs);
					for (int i = 0; i < dataSize; i++) {
						if (destBuf >= writeBufMax) {
							commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - writeBuf));
							destBuf = writeBuf;
						}
						destBuf = WRITE_BYTE_ESCAPED(destBuf, data[i+dataOffset], ref cs);
					}
					ushort finalChecksum = cs;
					destBuf = WRITE_WORD_ESCAPED(destBuf, finalChecksum, ref cs);
					*destBuf++ = 253;
					commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - writeBuf));

					if (packetCallback != null) {
						packetCallback.OnWritePacket(type, subType, baData);
					}
				}
			}
		}

		public void Flush()
		{
			lock (this) {
				commStream.FlushWriteBuffer();
			}
		}

		unsafe private byte *WRITE_BYTE_ESCAPED(byte *destBuf, byte val, ref ushort checkSum)
		{
			// Bytes of 248 and above, and 43, become 248 followed by the value minus 248,
			// wrapping, so 43 is sent as 248, 51; the checksum always adds the unescaped value and
			// wraps at 65536.
			if (val >= 248 || val == 43) {
				*destBuf++ = 248;
				*destBuf++ = (byte) (val - 248);
			} else {
				*destBuf++ = val;
			}
			checkSum += val;
			return destBuf;
		}

		unsafe private byte *WRITE_WORD_ESCAPED(byte *destBuf, ushort val, ref ushort checkSum)
		{
			// Low byte first, matching the order in which the reader assembles the length word.
			destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val & 0xff), ref checkSum);
			destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val >> 8), ref checkSum);
			return destBuf;
		}

		private byte[] escapeBuffer = new byte[YCP_OUT_RAW_BUFFER_SIZE + 8];
	}
}
