/*
 * Describes the binary layout of samples and stores samples that follow such a layout.
 * YdfSampleStructure reads and writes structure records and gives every field a bit offset from
 * the start of its master sample. OrganizeDataStructures groups flat records into masters that
 * hold their sub-samples, which are packed into the same sample, and their bursts, which are
 * stored apart. GetDirectFieldAccess turns an item path into a bit position, width and count
 * inside a sample. YdfTable keeps master rows in a YdfTableData and one burst table per burst
 * structure, and YdfTableData holds fixed-size samples in chunks of at most 65536 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;

namespace CALDAREX.Ydf
{

/// <summary>
/// Layout of one sample record: its own fields, whose byte size is sampleSize, and for a master
/// also the sub-structures appended after them (totalSampleSize covers both) and burst structures
/// kept in separate tables.
/// </summary>
public class YdfSampleStructure : YdfObject
{
	/// <summary>
	/// Bit position of this structure's first field from the start of the master sample; zero for
	/// masters, set by the organizing constructor for sub-samples.
	/// </summary>
	private int offsetFromMasterInBits;
	private YdfStructureRole role;

	private ushort totalSampleSize;
	/// <summary>
	/// Sin of the master this record belongs to; the constructor taking a role requires it to be
	/// nonzero for every role but Master.
	/// </summary>
	private ushort parentSin;
	/// <summary>
	/// Low six bits of the flag byte read from the stream, written back as the base of that byte.
	/// </summary>
	private byte extraDataOrder;
	private string type;
	private ushort sampleSize;

	private YdfFieldInfo[] fields;
	private YdfSampleStructure[] subStructures;
	private YdfSampleStructure[] burstStructures;

	/// <summary>
	/// Used by ReadFromBuffer, which fills the fields from the stream itself.
	/// </summary>
	private YdfSampleStructure() : base("")
	{
	}

	/// <summary>
	/// Builds a master from a read record plus its grouped children; the field array is shared with
	/// main, not copied, and each sub-structure is placed right after the bytes already counted.
	/// Example: master fields of 6 bytes and a sub-sample of 4 bytes give the sub an offset of 48
	/// bits and a total of 10 bytes, while sampleSize stays 6.
	/// </summary>
	internal YdfSampleStructure(YdfSampleStructure main,
	                            YdfSampleStructure[] subStructures,
	                            YdfSampleStructure[] burstStructures) : base(main.name,main.sin)
	{
		parentSin = 0;
		role = YdfStructureRole.Master;
		extraDataOrder = 0;
		type = main.type;

		fields = main.fields;
		this.subStructures = subStructures;
		this.burstStructures = burstStructures;

		totalSampleSize =
		sampleSize = (ushort)fields.SampleSizeInBytes();
		SetOffsetFromMaster(0);

		if (subStructures != null) {
			foreach (YdfSampleStructure subStr in subStructures) {
				// Because SetOffsetFromMaster writes into the sub's field objects, those fields
				// hold offsets from the master start, which GetDirectFieldAccess relies on when it
				// recurses into a sub-sample.
				subStr.SetOffsetFromMaster(totalSampleSize*8);
				totalSampleSize += (ushort)subStr.fields.SampleSizeInBytes();
			}
		}

	}

	public YdfSampleStructure(string name,string type,
	                          ushort sin,YdfFieldInfo[] fields) :
	this(name,type,sin,fields,null,null)
	{
	}

	/// <summary>
	/// Does the same layout work as the organizing constructor but for structures built in code;
	/// sub-structures passed here are re-offset the same way.
	/// </summary>
	public YdfSampleStructure(string name, string type, ushort sin,
	                          YdfFieldInfo[] fields,
	                          YdfSampleStructure[] subStructures,
	                          YdfSampleStructure[] burstStructures) : base(name,sin)
	{
		this.type = type;
		this.fields = fields;
		this.subStructures = subStructures;
		this.burstStructures = burstStructures;

		parentSin =	0;
		role = YdfStructureRole.Master;
		extraDataOrder = 0;

		SetOffsetFromMaster(0);

		totalSampleSize =
		sampleSize = (ushort)fields.SampleSizeInBytes();

		if (subStructures != null) {
			foreach (YdfSampleStructure subStr in subStructures) {
				subStr.SetOffsetFromMaster(totalSampleSize*8);
				totalSampleSize += (ushort)subStr.fields.SampleSizeInBytes();
			}
		}
	}

	/// <summary>
	/// Describes a child record with an explicit role; any role other than Master needs a nonzero
	/// parentSin, otherwise InvalidParameter is thrown. It has no children, so both sizes are just
	/// its own fields.
	/// </summary>
	public YdfSampleStructure(string name,string type, ushort sin,
	                          YdfFieldInfo[] fields, YdfStructureRole role,
	                          byte extraDataOrder,ushort parentSin) : base(name,sin)
	{
		this.type = type;
		this.fields = fields;
		this.subStructures = null;
		this.burstStructures = null;
		this.parentSin = parentSin;
		this.role = role;
		if (role != YdfStructureRole.Master &&
			parentSin == 0)
		{
			throw new C4Exception(ErrorCode.InvalidParameter);
		}
		this.extraDataOrder = extraDataOrder;
		SetOffsetFromMaster(0);
		totalSampleSize =
		sampleSize = (ushort)fields.SampleSizeInBytes();
	}

	public string Type { get { return type;  } }
	public ushort TotalSampleSize { get { return totalSampleSize;  } }
	public ushort ParentSin { get { return parentSin;  } }
	public YdfStructureRole TableRole { get { return role;  } }
	public byte ExtraDataOrder { get { return extraDataOrder;  } }
	public bool IsSubSample { get { return role == YdfStructureRole.SubSample;  } }
	/// <summary>
	/// Counts the external sub-sample roles as bursts too, so OrganizeDataStructures puts them in
	/// the burst list and they get their own tables rather than space inside the master sample.
	/// </summary>
	public bool IsBurst { get { return role == YdfStructureRole.BurstAfterMaster ||
			role == YdfStructureRole.BurstBeforeMaster ||
			role == YdfStructureRole.ExternalSubSampleBeforeMaster ||
			role == YdfStructureRole.ExternalSubSampleAfterMaster ;  } }
	public bool IsMaster { get { return role == YdfStructureRole.Master;  } }
	public int OffsetFromMasterInBits { get { return offsetFromMasterInBits;  } }

	public YdfFieldInfo[] Fields {get { return fields; }}
	public YdfSampleStructure[] SubStructures {get { return subStructures; }}
	public YdfSampleStructure[] BurstStructures {get { return burstStructures; }}


	public override string ToString()
	{
		string s = string.Format("SampleInfo({0}) name={1} type={2}",sin,name,type);
		if (fields != null) {
			s = s + " fields=" + fields.Length + " size=" + sampleSize;
		}
		// The total is printed only when sub-sample bytes make it differ from this structure's own
		// size.
		if (totalSampleSize != sampleSize) {
			s = s + " total=" + totalSampleSize;
		}
		if (subStructures != null) {
			s = s + " children=" + subStructures.Length;
		}
		if (burstStructures != null) {
			s = s + " bursts=" + burstStructures.Length;
		}
		return s;
	}

	public string FullString {
		get {
			StringBuilder sb = new StringBuilder();
			PrintToString(sb, 0);
			sb.AppendLine();
			return sb.ToString();
		}
	}

	private void PrintIndent(StringBuilder sb, int level)
	{
		for (int i = 0; i < level; i++) {
			sb.Append("   ");
		}
	}

	/// <summary>
	/// Writes one indented line per structure and per field, recursing into sub and burst
	/// structures one level deeper; sub-samples omit the size because their bytes are counted in
	/// the master's total.
	/// </summary>
	private void PrintToString(StringBuilder sb, int level)
	{
		PrintIndent(sb,level);
		sb.Append(name);
		if (IsBurst) {
			sb.Append("(burst)");
		}
		if (IsSubSample) {
			sb.Append("(sub)");
		}
		sb.AppendFormat(":  sin={0} type={1} ",sin,type);
		if (!IsSubSample) {
			sb.AppendFormat("size={0} ",totalSampleSize);
		}
		foreach (YdfFieldInfo fi in fields) {
			sb.AppendLine();
			PrintIndent(sb,level+1);
			sb.Append(fi.ToString());
		}
		if (subStructures != null) {
			foreach (YdfSampleStructure sub in subStructures) {
				sb.AppendLine();
				sub.PrintToString(sb,level+1);
			}
		}
		if (burstStructures != null) {
			foreach (YdfSampleStructure sub in burstStructures) {
				sb.AppendLine();
				sub.PrintToString(sb,level+1);
			}
		}
	}

	public int GetYdfPacketSize()
	{
		// 53 is the byte count of the header WriteToBuffer emits (1+1+2+2+2+1+20+20+2+2), and 44
		// bytes are counted for each field record.
		return 53 + ((int)fields.Length)*44;
	}

	/// <summary>
	/// Parses one record: marker 0xe1, version 2, nonzero sin, total size, parent sin, flag byte,
	/// 20-character name and type, field count, own sample size, then the field records. A wrong
	/// marker, wrong version or zero sin throws Ydf_InvalidFormat. Sub and burst lists stay null
	/// until OrganizeDataStructures groups the records.
	/// </summary>
	public static YdfSampleStructure ReadFromBuffer(BinaryStreamBuffer buffer)
	{
		YdfSampleStructure ss = new YdfSampleStructure();

		byte b1 = buffer.Read<byte>();
		if (b1 != 0xe1) {
			throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
		}
		byte b2 = buffer.Read<byte>();
		if (b2 != 2) {
			throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
		}

		ss.sin = buffer.Read<ushort>();

		if (ss.sin == 0) {
			throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
		}

		ss.totalSampleSize = buffer.Read<ushort>();
		ss.parentSin = buffer.Read<ushort>();
		byte master = buffer.Read<byte>();

		// In the flag byte, 0x80 marks a sub-sample, and 0x40 with it marks an external one after
		// the master. With a parent but no 0x80, the value 1 alone means a burst before the master
		// and anything else a burst after it. Without a parent and without 0x80 the role is not
		// assigned here.
		if (ss.parentSin != 0) {
			if ((master & 0x80) != 0) {
				// sub-sample
				if ((master & 0x40) != 0) {
					ss.role = YdfStructureRole.ExternalSubSampleAfterMaster;
				} else {
					ss.role = YdfStructureRole.SubSample;
				}
			} else if (master == 1) {
				ss.role = YdfStructureRole.BurstBeforeMaster;
			} else {
				ss.role = YdfStructureRole.BurstAfterMaster;
			}
		} else {
			if ((master & 0x80) != 0) {
				// sub-sample
				if ((master & 0x40) != 0) {
					ss.role = YdfStructureRole.ExternalSubSampleAfterMaster;
				} else {
					ss.role = YdfStructureRole.SubSample;
				}
			}
		}

		// clear master field bits.
		master = (byte)(master & ~0xc0);
		// The remaining six bits are kept as extraDataOrder; for a burst before the master this is
		// 1.
		ss.extraDataOrder = master;

		ss.name = buffer.ReadFixedString(20);
		ss.type = buffer.ReadFixedString(20);
		int fieldCount = buffer.Read<ushort>();

		ss.sampleSize = buffer.Read<ushort>();

		ss.fields = new YdfFieldInfo[fieldCount];
		for (int i = 0; i < fieldCount; i++) {
			YdfFieldInfo fi = YdfFieldInfo.ReadFromBuffer(buffer);
			ss.fields[i] = fi;
		}
		ss.SetOffsetFromMaster(0);
		// A stream total of zero falls back to the record's own size, except for sub-samples,
		// whose bytes are added to the master's total instead.
		if (ss.totalSampleSize == 0 && ss.role != YdfStructureRole.SubSample) {
			ss.totalSampleSize = ss.sampleSize;
		}
		return ss;
	}

	/// <summary>
	/// Writes the layout ReadFromBuffer parses; the flag byte starts from extraDataOrder and gets
	/// the role bits added.
	/// </summary>
	public void WriteToBuffer(BinaryStreamBuffer buffer)
	{
		int fieldCount = fields.Length;

		buffer.Write<byte>(0xe1);
		buffer.Write<byte>(2);
		buffer.Write<ushort>(sin);

		buffer.Write<ushort>(totalSampleSize);


		buffer.Write<ushort>(parentSin);


		byte master = (byte)extraDataOrder;

		// A burst before the master is the flag value 1 on its own, as ReadFromBuffer reads it.
		if (role == YdfStructureRole.BurstBeforeMaster) {
			master = 1;
		}
		// 0x80 marks a sub-sample; external sub-samples also set 0x40.
		if (role == YdfStructureRole.SubSample) {
			master = (byte)(master | 0x80);
		}
		if (role == YdfStructureRole.ExternalSubSampleAfterMaster ||
			role == YdfStructureRole.ExternalSubSampleBeforeMaster)
		{
			master = (byte)(master | 0x80 | 0x40);
		}

		buffer.Write<byte>(master);

		buffer.WriteFixedString(name,20);
		buffer.WriteFixedString(type,20);
		buffer.Write<ushort>((ushort)fieldCount);
		buffer.Write<ushort>(sampleSize);

		for (int i = 0; i < fieldCount; i++) {
			YdfFieldInfo fi = fields[i];
			fi.WriteToBuffer(buffer);
		}
	}


	/// <summary>
	/// The first pass sizes the result by counting masters. The second builds each master anew with
	/// the children whose ParentSin equals its Sin, in raw order: sub-samples become packed
	/// sub-structures, and burst and external roles become bursts. A child whose parent is not a
	/// master in the list is dropped. Each child scan covers the whole list, so the cost grows with
	/// the square of the count.
	/// </summary>
	public static YdfSampleStructure[] OrganizeDataStructures(YdfSampleStructure[] rawStructures)
	{
		int count = 0;
		int rawCount = rawStructures.Length;

		for (int i = 0; i < rawCount; i++) {
			YdfSampleStructure ss = rawStructures[i];
			if (ss.IsMaster) {
				count++;
			}
		}
		YdfSampleStructure[] mainStructures = new YdfSampleStructure[count];

		int out_i = 0;
		for (int i = 0; i < rawCount; i++) {
			YdfSampleStructure mainSs = rawStructures[i];
			if (!mainSs.IsMaster) {
				continue;
			}
			List<YdfSampleStructure> subStructs = new List<YdfSampleStructure>();
			List<YdfSampleStructure> burstStructs = new List<YdfSampleStructure>();

			foreach (YdfSampleStructure child in rawStructures) {
				if (child.ParentSin != mainSs.Sin) {
					continue;
				}
				if (child.IsSubSample) {
					subStructs.Add(child);
				} else if (child.IsBurst) {
					burstStructs.Add(child);
				}
			}
			mainStructures[out_i] = new YdfSampleStructure(mainSs,subStructs.ToArray(),
			                                               burstStructs.ToArray());
			out_i++;
		}
		return mainStructures;
	}


	public  YdfDataAccess GetFieldAccess(ItemPath path)
	{
		return GetFieldAccess(path,"",0);
	}

	public  YdfDataAccess GetFieldAccess(ItemPath path,string unit)
	{
		return GetFieldAccess(path,unit,0);
	}

	/// <summary>
	/// Any failure of the lookup or the unit conversion is swallowed and an access with data type
	/// NoData is returned instead.
	/// </summary>
	public  YdfDataAccess GetFieldAccessOrNullAccess(ItemPath path,string unit)
	{
		YdfDataAccess dataAccess;

		try {
			return GetFieldAccess(path,unit);
		} catch {
			dataAccess = new YdfDataAccess();
			dataAccess.directDataAccess.dataType = PeldetroDataType.NoData;
			return dataAccess;
		}
	}

	public  YdfDataAccess GetFieldAccessOrNullAccess(ItemPath path)
	{
		YdfDataAccess dataAccess;

		try {
			return GetFieldAccess(path,"");
		} catch {
			dataAccess = new YdfDataAccess();
			dataAccess.directDataAccess.dataType = PeldetroDataType.NoData;
			return dataAccess;
		}
	}

	/// <summary>
	/// Resolves the field position first, then a conversion from the field's unit scaled by its
	/// UnitsMultiplier to the requested unit with factor 1; an empty unit means the field's own
	/// unit.
	/// </summary>
	public  YdfDataAccess GetFieldAccess(ItemPath path,string unit,int elemIndex)
	{
		YdfDataAccess dataAccess = new YdfDataAccess();
		dataAccess.directDataAccess = GetDirectFieldAccess(path,elemIndex);

		YdfFieldInfo fi = dataAccess.directDataAccess.fieldInfo;

		if (String.IsNullOrEmpty(unit)) {
			unit = fi.UnitName;
		}
		dataAccess.conversion = PeldetroUnit.GetConversion(fi.UnitName,(double)fi.UnitsMultiplier,unit,(double)1);
		return dataAccess;
	}

	public  YdfDirectDataAccess GetDirectFieldAccess(ItemPath path)
	{
		return GetDirectFieldAccess(path,0);
	}

	/// <summary>
	/// The first path element is taken as a name. With more elements it is looked up first as a
	/// sub-structure, then as a burst, and the rest of the path is resolved inside it; otherwise,
	/// or if neither matches, it names a field here, optionally followed by one index element added
	/// to elemIndex. Example: a field at bit 32 with BitCount 16 and ElementCount 4, addressed with
	/// index 2, gives startBitIn 64 and elemCount 2. An unknown name, a non-index element or an
	/// index at or beyond ElementCount throws Ydf_ItemNotFound.
	/// </summary>
	public YdfDirectDataAccess GetDirectFieldAccess(ItemPath path,int elemIndex)
	{
		if (path == null) {
			throw new ArgumentNullException();
		}

		int pathLength = path.Length;

		ItemPath.PathElement pel = path[0];
		string pname = pel.String;
		if (pname == null) {
			throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
		}
		path = path.SubPath(1);
		if (pathLength > 1) {

			if (subStructures != null) {
				YdfSampleStructure subSample = subStructures.GetByNameOrNull(pname);
				if (subSample != null) {
					YdfDirectDataAccess subAccess = subSample.GetDirectFieldAccess(path,elemIndex);
					// Sub-sample bytes live inside the master sample, so the stride between
					// samples is the master's total, replacing the sub's own.
					subAccess.sampleSizeBits = totalSampleSize*8;
					return subAccess;
				}
			}
			if (burstStructures != null) {
				int burstIndex = burstStructures.IndexOfName(pname);
				if (burstIndex >= 0) {
					YdfSampleStructure burstSample = burstStructures[burstIndex];
					YdfDirectDataAccess burstAccess = burstSample.GetDirectFieldAccess(path,elemIndex);
					// Burst data sits in separate tables; burstIndex tells which one, and the
					// sample size stays the burst structure's own.
					burstAccess.burstIndex = burstIndex;
					return burstAccess;
				}
			}
		}

		YdfFieldInfo fi = fields.GetByNameOrNull(pname);
		if (fi == null) {
			throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
		}
		if (path.Length > 0) {
			ItemPath.PathElement pel2 = path[0];
			if (!pel2.IsIndex) {
				throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
			}
			elemIndex += path[0].Index;
		}
		if (elemIndex >= fi.ElementCount) {
			throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
		}
		YdfDirectDataAccess a = new YdfDirectDataAccess();
		// -1 means the data lies in the master sample; the burst branch replaces it with the
		// burst's position.
		a.burstIndex = -1;
		a.dataType = fi.DataType;
		a.startBitIn = fi.OffsetInBitsFromMasterSample + elemIndex*fi.BitCount;
		a.elemSizeBits = fi.BitCount;
		a.elemCount = fi.ElementCount - elemIndex;
		a.sampleSizeBits = totalSampleSize*8;
		a.fieldInfo = fi;
		// Only these types count as signed; every other type is read as unsigned.
		a.isSigned = a.dataType == PeldetroDataType.NumericTypes_Start ||
						a.dataType == PeldetroDataType.Short ||
						a.dataType == PeldetroDataType.Long ||
						a.dataType == PeldetroDataType.Int64 ||
						a.dataType == PeldetroDataType.Time64;
		return a;
	}

	/// <summary>
	/// Lays the fields out back to back from offsetInBits, each taking BitCount*ElementCount bits.
	/// Example: starting at 0, a 16-bit field of 1 element and an 8-bit field of 4 elements get
	/// offsets 0 and 16, and a next field would start at 48.
	/// </summary>
	internal void SetOffsetFromMaster(int offsetInBits)
	{
		this.offsetFromMasterInBits = offsetInBits;
		for (int i = 0, len = fields.Length; i < len; i++) {
			YdfFieldInfo fi = fields[i];
			fi.OffsetInBitsFromMasterSample =
			offsetInBits;
			offsetInBits += fi.BitCount*fi.ElementCount;
		}
	}


}

/// <summary>
/// Holds master rows in tableData and, for each burst structure, a burst table whose entry at a row
/// index belongs to the master row with the same index.
/// </summary>
public class YdfTable : YdfObject
{
	internal YdfTableData tableData;
	private YdfBurstTable[] burstTables;

	public YdfSampleStructure Structure
	{
		get {
			return tableData.Structure;
		}
	}

	/// <summary>
	/// Wraps existing data and builds no burst tables.
	/// </summary>
	internal YdfTable(YdfTableData tbd) : base(tbd.Structure.name,tbd.Structure.sin)
	{
		tableData = tbd;
		burstTables = null;
	}

	public  YdfTable(YdfSampleStructure structure) : base(structure.name,structure.sin)
	{
		tableData = new YdfTableData(structure);

		YdfSampleStructure[] bursts = structure.BurstStructures;
		if (bursts != null) {
			burstTables = new YdfBurstTable[bursts.Length];
			for (int i = 0; i < bursts.Length; i++) {
				YdfSampleStructure bss = bursts[i];
				burstTables[i] = new YdfBurstTable(bss);
			}
		} else {
			burstTables = null;
		}
	}

	public override string ToString()
	{
		YdfSampleStructure stru = tableData.Structure;
		string str = string.Format("Table({1},sin={0},type={2}",stru.sin,stru.name,stru.Type);
		str += " sampleSize=" + tableData.Structure.TotalSampleSize;
		if (stru.BurstStructures != null) {
			str += " bursts=" + stru.BurstStructures.Length;
		}
		str += ")=";
		str += tableData.SampleCount;
		str += " samples";
		return str;
	}

	public int SampleCount { get { return tableData.SampleCount;  }}

	public YdfTableData TableData { get { return tableData;  }}

	/// <summary>
	/// Builds a new sample each time from the row's bytes and the row's entry in each burst table.
	/// </summary>
	public YdfSample this[int sampleIndex]
	{
		get {
			ByteArrayView sampleView = tableData.GetSampleBuffer(sampleIndex);
			YdfSampleStructure stru = tableData.Structure;
			YdfTableData[] burstData = null;
			if (stru.BurstStructures != null) {
				int cnt = stru.BurstStructures.Length;
				burstData = new YdfTableData[cnt];
				for (int i = 0; i < cnt; i++) {
					burstData[i] = burstTables[i].bursts[sampleIndex];
				}
			}
			return new YdfSample(sampleView,this,burstData);
		}
	}

	public YdfBurstTable[] BurstTables { get { return burstTables;  }}

	/// <summary>
	/// Appends a row and a new empty burst data set to each burst table, so every burst table gains
	/// exactly one entry per master row.
	/// </summary>
	public YdfSample NewSample()
	{
		ByteArrayView sampleData = tableData.AddSampleAndReturnBuffer();
		YdfSampleStructure stru = tableData.Structure;
		YdfTableData[] burstData = null;
		if (stru.BurstStructures != null) {
			int cnt = stru.BurstStructures.Length;
			burstData = new YdfTableData[cnt];
			for (int i = 0; i < cnt; i++) {
				YdfTableData bw = new YdfTableData(stru.BurstStructures[i]);
				burstData[i] = bw;
				burstTables[i].AddBurst(bw);
			}
		}
		return new YdfSample(sampleData,this,burstData);
	}

	/// <summary>
	/// Copies a sample of the same structure into a new row, and throws Ydf_InvalidSample
	/// otherwise. Burst data missing from the sample is replaced by empty burst data, so every
	/// burst table still gains one entry. The returned sample reads the table's own row bytes, not
	/// the buffer passed in.
	/// </summary>
	public YdfSample AddSample(YdfSample sample)
	{
		int rowIndex = tableData.SampleCount;
		YdfSampleStructure stru = tableData.Structure;
		if (sample.Structure != stru) {
			throw new C4Exception(ErrorCode.Ydf_InvalidSample);
		}

		ByteArrayView data = tableData.AddSampleAndReturnBuffer();
		data.Write(0,sample.DataBuffer);

		YdfTableData[] burstArray = sample.Bursts;

		if (stru.BurstStructures != null) {
			for (int i = stru.BurstStructures.Length, i_ = 0; i_ < i; i_++) {
				YdfTableData bdata = null;
				if ((burstArray != null) && (burstArray.Length > i_)) {
					bdata = burstArray[i_];
				} else {
					bdata = new YdfTableData(stru.BurstStructures[i_]);
				}
				burstTables[i_].AddBurst(bdata);
			}
		}
		return this[rowIndex];

	}

	internal void RemoveAllData()
	{
		if(tableData != null) {
			tableData.RemoveAllData();
		}
		if(burstTables != null) {
			foreach (YdfBurstTable btable in burstTables) {
				btable.RemoveAllData();
			}
		}
	}

}



/// <summary>
/// Stores samples of one fixed size in chunks of samplesPerChunk samples; allocSampleCount is the
/// number of allocated slots, which can exceed sampleCount until ShrinkMemory trims the last chunk.
/// </summary>
public class YdfTableData : YdfObject
{
	private const int maxChunkSizeInBytes = 65536;
	private List<ByteArrayView> dataChunks;
	private int sampleCount;
	private int samplesPerChunk;
	private int allocSampleCount;
	private YdfSampleStructure structure;


	public YdfTableData(YdfSampleStructure structure)
	: base(structure.name,structure.sin)
	{
		this.structure = structure;
		// Example: a total size of 10 bytes gives 6553 samples, or 65530 bytes, per chunk.
		samplesPerChunk = maxChunkSizeInBytes/structure.TotalSampleSize;
		if (samplesPerChunk < 1) {
			samplesPerChunk = 1;
		}
		sampleCount = 0;
		allocSampleCount = 0;
		dataChunks = null;
	}

	/// <summary>
	/// Storage grows only when every slot is used. A slot count that is not a whole number of
	/// chunks means ShrinkMemory trimmed the last chunk, so that chunk is regrown to full size with
	/// its bytes copied; otherwise a new full chunk is appended. Then the next index is claimed and
	/// its buffer returned.
	/// </summary>
	public ByteArrayView AddSampleAndReturnBuffer()
	{
		if (sampleCount == allocSampleCount) {
			int sampleSize = this.structure.TotalSampleSize;

			if ((allocSampleCount % samplesPerChunk) != 0) {

				// There is capacity left in last chunk.
				// Reallocate as larger, and copy the data.


				int cnt = dataChunks.Count;

				ByteArrayView currentLast = dataChunks[cnt - 1];

				ByteArrayView newLast = new ByteArrayView(samplesPerChunk*sampleSize);
				newLast.Write(0,currentLast);
				dataChunks[cnt - 1] = newLast;

				allocSampleCount = cnt*samplesPerChunk;

			} else {

				if (dataChunks == null) {
					dataChunks = new List<ByteArrayView>();
				}
				dataChunks.Add(new ByteArrayView(samplesPerChunk*sampleSize));
				allocSampleCount += samplesPerChunk;

			}

		}

		int sampleIndex = this.sampleCount;
		++this.sampleCount;
		return this.GetSampleBuffer(sampleIndex);
	}

	public YdfDataView AddSampleAndReturnDataView()
	{
		return new YdfDataView(AddSampleAndReturnBuffer(),structure);
	}

	internal void RemoveAllData()
	{
		sampleCount = 0;
		allocSampleCount = 0;
		if (dataChunks != null) {
			dataChunks.Clear();
		}
	}

	/// <summary>
	/// Maps an index to chunk sampleIndex/samplesPerChunk at byte offset (sampleIndex %
	/// samplesPerChunk)*size; with 6553 samples per chunk and size 10, index 7000 is chunk 1 at
	/// byte 4470.
	/// </summary>
	internal ByteArrayView GetSampleBuffer(int sampleIndex)
	{
		int chunkIndex = sampleIndex/samplesPerChunk;
		if (chunkIndex < 0 || chunkIndex >= dataChunks.Count) {
			throw new IndexOutOfRangeException();
		}

		int sampleSize = structure.TotalSampleSize;
		ByteArrayView chunk = dataChunks[chunkIndex];
		int offset = (sampleIndex % samplesPerChunk)*sampleSize;
		return new ByteArrayView(chunk,offset,sampleSize);
	}

	public YdfDataView this[int sampleIndex] {
		get {
			ByteArrayView dataOut  = GetSampleBuffer(sampleIndex);
			return new YdfDataView(dataOut,structure);
		}
	}


	// We may allocate more memory than needed
	// when writing sample data

	internal void ShrinkMemory()
	{
		if (allocSampleCount == sampleCount) {
			//already shrinked
			return;
		}
		int cnt = dataChunks.Count;
		ByteArrayView lastChunk = dataChunks[cnt-1];
		int sampleSize = structure.TotalSampleSize;
		// Keeps only the bytes used in the last chunk: with 6553 samples per chunk and 7000
		// samples of size 10, 447 samples or 4470 bytes remain.
		int capa = (sampleCount % samplesPerChunk)*sampleSize;
		ByteArrayView newLast = new ByteArrayView(capa);
		newLast.Write(0,lastChunk,capa);
		dataChunks[cnt-1] = newLast;
		allocSampleCount = sampleCount;
	}

	private ulong MemoryUsage()
	{
		// Counts reserved bytes, unused slots included.
		return ((ulong)allocSampleCount)*structure.TotalSampleSize;
	}

	public YdfSampleStructure Structure { get { return structure;  } }
	public int SampleCount { get { return sampleCount; } }
}
}
