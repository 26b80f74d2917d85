using System;
using System.Linq;
using CALDAREX.Collections;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;

// Contains YcpPacket class

namespace CALDAREX.Ycp
{
	/// <summary>
	/// A single YCP packet pr communication
	/// </summary>
	public class YcpPacket
	{
		/// <summary>
		/// The byte type of the packet </summary>
		internal byte type;
		/// <summary>
		/// The byte sub type of the packet
		/// </summary>
		internal byte subType;
		/// <summary>
		/// The data in the packet
		/// </summary>
		internal BinaryStreamBuffer data;
		/// <summary>
		/// The first byte of the incoming packet was received at
		/// </summary>
		internal DateTime packetTime;
		/// <summary>
		/// Packet direction
		/// </summary>
		internal YcpPacketDirection direction;
		/// <summary>
		/// Constructor. Constructs a packet from received data
		/// </summary>
		public YcpPacket(byte type, byte subType, byte[] rdata, int dataOffset, int dataSize, DateTime recvTime, YcpPacketDirection direction)
		{
			this.type = type;
			this.subType = subType;
			this.direction = direction;

			// Build packet
			var arr = new ByteArrayView(dataSize);
			data = new Collections.BinaryStreamBuffer(arr);
			packetTime = recvTime;

			// Copies dataSize bytes starting at dataOffset, so rdata must hold at least dataOffset
			// + dataSize bytes or the indexer throws.
			for (int i = 0; i < dataSize; i++)
				arr[i] = rdata[i + dataOffset];
		}

		/// <summary>
		/// Constructor. Constructs an empty (if no size) packet with type and subtype
		/// </summary>
		public YcpPacket(byte type = 0, byte subType = 0, int size = 0)
		{
			this.type = type;
			this.subType = subType;
			direction = YcpPacketDirection.Outgoing;
			// With size zero, data stays null until the Data property creates an empty buffer on
			// first use.
			if (size != 0)
				data = new BinaryStreamBuffer(size);
		}

		public void Init(byte type, byte subType, int size = 0)
		{
			this.type = type;
			this.subType = subType;
			direction = YcpPacketDirection.Outgoing;
			if (size != 0)
				data = new BinaryStreamBuffer(size);
			else
				data = new BinaryStreamBuffer();
		}

		public void InitCommand(string name, YcpCommandType commandType = YcpCommandType.Command, PeldetroDataType paramType = PeldetroDataType.NoData)
		{
			// The subtype packs the command type with the parameter data type; the command name is
			// always written first into the data.
			Init((byte)YcpPacketType.CommandPacket, YcpHelp.YCP_MAKE_CMD_CODE(commandType, paramType), 0);
			data.Write(name);
			// Resets the buffer's data type after writing the name, so the name itself does not
			// count as the command parameter.
			data.peldetroDataType = PeldetroDataType.NoData;
		}

		internal void SetCommandParamType(PeldetroDataType paramType)
		{
			// Keeps the command type bits and replaces only the parameter type bits of the
			// subtype.
			var ctype = YcpHelp.YCP_GET_CMD_TYPE(subType);
			subType = YcpHelp.YCP_MAKE_CMD_CODE(ctype, paramType);
		}

		/// <summary>
		/// The data in this packet
		/// </summary>
		public BinaryStreamBuffer Data
		{
			// Lazily creates an empty buffer, so Data never returns null, even for packets built
			// with size zero.
			get { return data ?? (data = new BinaryStreamBuffer()); }
		}

		/// <summary>
		/// Packet direction; incoming or outgoing
		/// </summary>
		public YcpPacketDirection Direction => direction;

		/// <summary>
		/// The packet type
		/// </summary>
		public byte Type => type;

		/// <summary>
		/// The packet subtype
		/// </summary>
		public byte SubType => subType;

		/// <summary>
		/// The time the first character of the packet arrived at
		/// </summary>
		public DateTime StartTime => packetTime;

		/// <summary>
		/// Gets the result data type, ie. Byte or Int32, CrLf, Ok e.t.c.
		/// (subtype 0-15 if type==YcpReader.PacketResult)
		/// </summary>
		public PeldetroDataType ResultDataType => type != (byte)YcpPacketType.ResultPacket ? PeldetroDataType.NoData : YcpHelp.YCP_GET_RESULT_DATATYPE(subType);

		/// <summary>
		/// Gets the command type, (Host, Command, piped ...) 
		/// (subtype 0-15 if type==YcpReader.PacketCommand)
		/// </summary>
		public YcpCommandType CommandType => type != (byte)YcpPacketType.CommandPacket ? YcpCommandType.Invalid : YcpHelp.YCP_GET_CMD_TYPE(subType);

		/// <summary>
		/// Gets the command param data type
		/// (subtype 0-15 if type==YcpReader.PacketCommand)
		/// </summary>
		public PeldetroDataType ParamType => type != (byte)YcpPacketType.CommandPacket ? PeldetroDataType.NoData : YcpHelp.YCP_GET_CMD_DATATYPE(subType);

		/// <summary>
		/// True if this is a result packet
		/// </summary>
		public bool IsResult => type == (byte)YcpPacketType.ResultPacket;

		/// <summary>
		/// True if this is a result packet with OK indication and type is valid
		/// </summary>
		public bool IsResultOk => type == (byte)YcpPacketType.ResultPacket && YcpHelp.YCP_RESULT_IS_OK(subType);

		/// <summary>
		/// True if this is a result packet with FAIL indication and type is valid
		/// </summary>
		public bool IsResultFail => type == (byte)YcpPacketType.ResultPacket && YcpHelp.YCP_RESULT_IS_FAIL(subType);

		/// <summary>
		/// True if this is a result packet with FIRST (of multiple results) indication
		/// </summary>
		public bool IsResultFirst => type == (byte)YcpPacketType.ResultPacket && YcpHelp.YCP_RESULT_IS_FIRST(subType);

		/// <summary>
		/// True if this is a result packet with LAST (of multiple results) indication
		/// </summary>
		public bool IsResultLast => type == (byte)YcpPacketType.ResultPacket && YcpHelp.YCP_RESULT_IS_LAST(subType);

		/// <summary>
		/// True if this is a result packet and has an embedded var name
		/// </summary>
		public bool HasResultVarName => type == (byte)YcpPacketType.ResultPacket && (subType & 0x02) != 0;

		/// <summary>
		/// True if this is a command packet
		/// </summary>
		public bool IsCommand => type == (byte)YcpPacketType.CommandPacket;

		/// <summary>
		/// Corrects the packets data type so it will match the packet data, if packet is a command
		/// </summary>
		internal void FixCommandDataType()
		{
			if (type == (byte)YcpPacketType.CommandPacket)
			{
				var packetType = YcpHelp.YCP_GET_CMD_DATATYPE(subType);
				var dataType = Data.peldetroDataType;
				if (packetType != dataType &&
						packetType == PeldetroDataType.NoData)
				{
					// Only fills in the type when the subtype still says NoData; a type already
					// set in the subtype is never overwritten. Bits 3 to 6 (mask 0x78) hold the
					// data type, so a data type of 2 gives 2 << 3 = 0x10 in those bits.
					var code = subType & ~0x78;
					code |= (byte)((byte)dataType << 3);
					subType = (byte)code;
				}
			}
		}

		public override string ToString()
		{
			var s = $"Type={Type} SubType={SubType} Data={Data.Size}b Time={packetTime.TimeOfDay.TotalMilliseconds}ms";
			if (this.IsResult)
			{
				var fmid = "";
				// A single result is both first and last and gets no marker; otherwise it is
				// labelled first, last or, with neither flag, mid.
				if (!IsResultFirst || !IsResultLast)
				{
					fmid = "(";
					if (IsResultFirst)
						fmid += "first";
					else if (IsResultLast)
						fmid += "last";
					else
						fmid += "mid";
					fmid += ")";
				}

				s += $"\n Result{fmid}=";
				if (IsResultOk)
					s += "OK";
				else
					s += "Fail";
				if (ResultDataType != PeldetroDataType.NoData)
					s += " data=" + ResultDataType.ToString();
			}
			return s;
		}
	}
}
