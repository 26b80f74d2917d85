/*
 * Rebuilds sample structure descriptions from a version 6 set frame. An 8-byte header gives the
 * lengths of three heaps (info, strings, units), which follow the header back to back and are
 * sliced out of the buffer. The string heap is read into an indexed table first. The info heap is
 * then read as a stream of structures, each followed by its fields, with names resolved through
 * that table and units through 6-byte records. The private readers use instance state that
 * InternalDecode sets, so they only work after it has run.
 */
using System;
using CALDAREX.Collections;
using System.Collections.Generic;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
	class Ydf6SampleInfoDecoder
	{
		//Input buffer
		ByteArrayView stringHeap;
		ByteArrayView unitHeap;
		BinaryStreamBuffer infoHeap;

		//Other variables
		List<string> stringTable;



		/// <summary>
		/// Each entry is a length byte followed by that many bytes of text; list position is the
		/// index that the info and unit heaps refer to.
		/// </summary>
		void LoadStringTable()
		{
			stringTable = new List<string>();
			BinaryStreamBuffer sbuff =
				new BinaryStreamBuffer(stringHeap);
			while (sbuff.BytesLeft > 0)
			{
				int len = sbuff.Read<byte>();
				string str = sbuff.ReadFixedString(len);
				stringTable.Add(str);
			}
		}

		string ReadString()
		{
			ushort nameIndex = infoHeap.Read<ushort>();
			return GetString(nameIndex);
		}

		string GetString(ushort nameIndex)
		{
			if (nameIndex >= stringTable.Count)
				throw new C4Exception(ErrorCode.Ydf_DecodingError);
			return stringTable[nameIndex];
		}

		void ReadUnit(int unitIndex,
			out string unitName,
			out float unitMul)
		{
			// Unit records are 6 bytes, a ushort name index then a float multiplier, so unit 3
			// starts at offset 18 and its multiplier at offset 20.
			int ptr = unitIndex * 6;
			ushort nameIndex = unitHeap.Read<ushort>(ptr);
			unitName = GetString(nameIndex);
			unitMul = unitHeap.Read<float>(ptr + 2);
		}

		private YdfFieldInfo ReadField()
		{
			string name = ReadString();
			Ydf6FieldFlags flags =
				new Ydf6FieldFlags(infoHeap.Read<ushort>());

			PeldetroDataType dataType = flags.DataType;
			int pureDataLen = dataType.DataSize();
			if (dataType == PeldetroDataType.NoData)
			{
				// DataType is always PeldetroDataType.DWord in
				// these cases
				pureDataLen = 0;
				dataType = PeldetroDataType.DWord;
			}

			ushort fieldCount = 1;
			byte lebWidth = (byte)flags.LebWidth;
			int unitIndex = flags.UnitIndex;
			byte badValue = 0;

			if (flags.UsesBadData)
				badValue = BadValue.BadByte(dataType);

			// The count is present in the stream only when this flag is set; otherwise the field
			// keeps the count of 1.
			if (flags.HasFieldCount)
				fieldCount = infoHeap.Read<ushort>();

			string unitName;
			float unitMul;
			ReadUnit(unitIndex, out unitName, out unitMul);

			return new YdfFieldInfo(
				name, dataType, unitName, unitMul, fieldCount, badValue,
				0, //groupId
				lebWidth, pureDataLen);
		}

		private YdfSampleStructure ReadStructure()
		{
			int sin = infoHeap.Read<byte>();
			int psin = infoHeap.Read<byte>();
			string type = ReadString();
			string name = ReadString();

			YdfStructureRole role = (YdfStructureRole)infoHeap.Read<byte>();

			int noOfFields = infoHeap.Read<byte>();
			YdfFieldInfo[] fi = new YdfFieldInfo[noOfFields];
			for (int i = 0; i < noOfFields; i++)
				fi[i] = ReadField();

			return new YdfSampleStructure(
				name, type, (byte)sin, fi, role,
				0, // lvl, calculated when bound
				(ushort)psin);
		}

		internal YdfSampleStructure[] InternalDecode(ByteArrayView buffer)
		{
			byte id = buffer.Read<byte>(0);
			byte version = buffer.Read<byte>(1);

			int lenInfo = buffer.Read<ushort>(2);
			int lenString = buffer.Read<ushort>(4);
			int lenUnit = buffer.Read<ushort>(6);

			if (id != YdfConstants.YdfSetMarkerV6 || version < 6)
				throw new C4Exception(ErrorCode.Ydf_InvalidFrame);
			// The three heaps must exactly fill the frame after the 8-byte header, so heaps of 20,
			// 30 and 12 bytes need a 70-byte buffer.
			if (lenInfo + lenString + lenUnit + 8 != buffer.Length)
				throw new C4Exception(ErrorCode.Ydf_InvalidFrame);

			infoHeap = new BinaryStreamBuffer(buffer[8, lenInfo]);
			stringHeap = buffer[(8 + lenInfo), lenString];
			unitHeap = buffer[(8 + lenInfo + lenString), lenUnit];
			LoadStringTable();

			List<YdfSampleStructure> structList = new List<YdfSampleStructure>();
			while (infoHeap.BytesLeft > 0)
				structList.Add(ReadStructure());
			return structList.ToArray();
		}

		/// <summary>
		/// Checks only the marker and version bytes; the heap lengths are left to InternalDecode.
		/// </summary>
		public static bool IsYdf6SampleInfoSet(ByteArrayView buffer)
		{
			if (buffer.Length < 2) return false;
			byte id = buffer.Read<byte>(0);
			byte version = buffer.Read<byte>(1);
			if (id != YdfConstants.YdfSetMarkerV6 || version < 6)
				return false;
			return true;
		}

	}
}
