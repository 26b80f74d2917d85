/*
 * Represents one packet as a type byte, a subtype byte, a data buffer and a receive time. Type 2
 * marks a command and type 3 a result. The command and result properties decode subType through
 * YcpHelp only for the matching type; otherwise they return NoData, Invalid or false. Received
 * packets copy a slice of a receive buffer, while outgoing commands use InitCommand, which writes
 * the name into a fresh buffer.
 */
using System;

using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ycp {
/////////////////////////////////////////////////////
// Ctors
/////////////////////////////////////////////////////

public class YcpPacket
{
	internal byte
	   type;		// Defines packet data layout
	internal byte
	   subType;		// Sub-type depending on packet type
	internal BinaryStreamBuffer 
	   data;		// data block (PELDETRO encoded)
	internal DateTime
		packetTime;

	
/// <summary>
/// Copies dataSize bytes starting at dataOffset, so the packet does not share the receive array;
/// the range must lie within rdata.
/// </summary>
internal YcpPacket (byte type, byte subType, byte [] rdata, int dataOffset, int dataSize, DateTime recvTime)
{
	this.type = type;
	this.subType = subType;
	ByteArrayView memory = new ByteArrayView (dataSize);
	data = new BinaryStreamBuffer (memory);
	packetTime = recvTime;
	for (int i = 0;i < dataSize;i++)
		memory [i] = rdata [i + dataOffset];
}

public YcpPacket (byte type, byte subType)
{
	this.type = type;
	this.subType = subType;
}


public YcpPacket ()
{
}

/////////////////////////////////////////////
// Init methods
/////////////////////////////////////////////

public void Init (byte type, byte subType, int size)
{
	this.type = type;
	this.subType = subType;
	// A size of 0 selects the buffer's default constructor rather than a zero-capacity buffer.
	if (size != 0)
		data = new BinaryStreamBuffer (size);
	else
		data = new BinaryStreamBuffer ();
}

public void InitCommand (YcpCommandType type, string name)
{
	Init (2, YcpHelp.YCP_MAKE_CMD_CODE (type, PeldetroDataType.NoData), 0);
	data.Write (name);
	data.peldetroDataType = PeldetroDataType.NoData;
}

public void InitCommand (YcpCommandType type, string name, PeldetroDataType paramType)
{
	Init (2, YcpHelp.YCP_MAKE_CMD_CODE (type, paramType), 0);
	data.Write (name);
	data.peldetroDataType = PeldetroDataType.NoData;
}

public void InitCommand (string name)
{
	InitCommand (YcpCommandType.Command, name);
}


/////////////////////////////////////////////
// Properties
/////////////////////////////////////////////

public BinaryStreamBuffer Data
{
	get {
		// Packets built with the two-argument or empty constructor have no buffer until this
		// getter creates one, so ToString and other readers never get null.
		if (data == null)
			data = new BinaryStreamBuffer ();
		return data;
	}
}

public byte Type
{
	get {
		return type;
	}
}

public byte SubType
{
	get {
		return subType;
	}
}

public DateTime StartTime
{
	get {
		return packetTime;
	}
}

/// <summary>
/// The data type of the result. Only valid if IsResult==true.
/// </summary>
public PeldetroDataType ResultDataType
{
	get {
		if (type != 3)
			return PeldetroDataType.NoData;
		return YcpHelp.YCP_GET_RESULT_DATATYPE (subType);
	}
}

private YcpCommandType CommandType
{
	get {
		if (type != 2)
			return YcpCommandType.Invalid;
		return YcpHelp.YCP_GET_CMD_TYPE (subType);
	}

}
private PeldetroDataType ParamType
{
	get {
		if (type != 2)
			return PeldetroDataType.NoData;
		return YcpHelp.YCP_GET_CMD_DATATYPE (subType);
	}

}

public bool IsResult
{
	get {
		return type == 3;
	}
}

public bool IsResultOk
{
	get {
		return type == 3 && YcpHelp.YCP_RESULT_IS_OK (subType);
	}
}

public bool IsResultFail
{
	get {
		return type == 3 && YcpHelp.YCP_RESULT_IS_FAIL (subType);
	}
}

public bool IsResultFirst
{
	get {
		return type == 3 && YcpHelp.YCP_RESULT_IS_FIRST (subType);
	}
}

public bool IsResultLast
{
	get {
		return type == 3 && YcpHelp.YCP_RESULT_IS_LAST (subType);
	}
}

public bool HasResultVarName
{
	get {
		// The subtype bit with value 2 flags that the result carries a variable name.
		return type == 3 && (subType & 2) != 0;
	}
}

public bool IsCommand
{
	get {
		return type == 2;
	}
}



internal void FixCommandDataType ()
{
	if (type == 2) {
		PeldetroDataType subParam = YcpHelp.YCP_GET_CMD_DATATYPE (subType);
		PeldetroDataType bufferParam = Data.peldetroDataType;
		// The buffer's type is copied into bits 3 to 6 only when the subtype's parameter field is
		// still zero and differs from it. For subType 0x05 and buffer type 4, i becomes 0x05 &
		// ~0x78 = 0x05, then 0x05 | 0x20 = 0x25.
		if (subParam != bufferParam && (byte)subParam == 0) {
			const int paramMask = 0x78;		// 1111000b
			int i = subType;
			i &= ~paramMask;				// Turn off old bits
			i |= (((byte)bufferParam) << 3);	// Set new bits
			subType = (byte)i;
		}
	}
}


/////////////////////////////////////
// Misc
/////////////////////////////////////

public override string ToString ()
{
	string s = string.Format ("Type={0} SubType={1} Data={2}b", Type, SubType, Data.Size);
	if (IsResult) {
		string suffix = "";
		// A suffix appears only for multi-part results: "first", "last", or "mid" when the packet
		// is neither. A packet that is both first and last prints none.
		if (!IsResultFirst || !IsResultLast) {
			suffix = "(";
			if (IsResultFirst)
				suffix = suffix + "first";
			else if (IsResultLast)
				suffix = suffix + "last";
			else
				suffix = suffix + "mid";
			suffix = suffix + ")";
		}
		s = s + string.Format ("\n   Result{0}=", suffix);
		if (IsResultOk)
			s = s + "OK";
		else
			s = s + "Fail";
	}
	return s;
}
}
}
