/*
 * Builds a version 6 set frame from sample structures, in the layout the matching decoder reads.
 * AddStructure writes each structure and its fields to the info heap. Names and units go into the
 * string and unit heaps only the first time they are seen, and later uses reuse their index.
 * WriteToByteArray runs after all structures are added and joins the heaps behind an 8-byte
 * header.
 */
using System;
using CALDAREX.Collections;
using System.Collections.Generic;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
	class Ydf6SampleInfoEncoder
	{
		struct UnitInfo {
			internal string name;
			internal float multiplier;
        }

		List<UnitInfo> unitTable = new List<UnitInfo>();
		List<string> stringTable = new List<string>();

		BinaryStreamBuffer unitHeap = new BinaryStreamBuffer();
		BinaryStreamBuffer stringHeap = new BinaryStreamBuffer();
		BinaryStreamBuffer infoHeap = new BinaryStreamBuffer();

		private int AddUnit(string name, float mul)
		{
			int unitIndex = unitTable.Count;
			if (unitIndex >= 128)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds,
					"Too many units");

			//Check if already exists
			for (int i = 0; i < unitIndex; i++)
			{
				UnitInfo x = unitTable[i];
				// A unit matches only when both name and multiplier are equal, so the same name
				// with another multiplier gets a new record.
				if (x.name == name && x.multiplier == mul)
					return (byte)i;
			}

			ushort nameIndex = AddName(name);
			unitHeap.Write(nameIndex);
			unitHeap.Write(mul);

			UnitInfo ui = new UnitInfo
			{
				name = name,
				multiplier = mul
			};
			unitTable.Add(ui);

			return unitIndex;
		}

		private ushort AddName(string name, int len = 0)
		{
			// The length is clamped to the name and to 255 so it fits the one-byte prefix. A
			// 300-character name is stored as its first 255 characters, and the duplicate search
			// compares that cut form.
			if (len <= 0)
				len = name.Length;
			if (len > name.Length)
				len = name.Length;
			if (len > 255)
				len = 255;

			if (name.Length > len)
				name = name.Substring(0, len);

			int sharedLen = stringTable.Count;
			if (sharedLen >= 65535)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds,
					"Too many names");

			//Check if already exists
			for (int i = 0; i < sharedLen; i++)
			{
				if (stringTable[i] == name)
					return (ushort)i;
			}

			stringHeap.Write<byte>((byte)len);
			stringHeap.WriteFixedString(name, len);
			stringTable.Add(name);

			return (ushort)sharedLen;
		}

		private void AddField(YdfFieldInfo field)
		{
			ushort nameIndex = AddName(field.Name);
			Ydf6FieldFlags flags = new Ydf6FieldFlags(0);

			flags.DataType = field.DataType;
			// A zero element size is written as NoData, which the decoder turns back into DWord
			// with a data length of 0.
			if (field.ElementSize == 0)
				flags.DataType = Peldetro.PeldetroDataType.NoData;

			// Only the standard layout can be encoded: the bit count must be 8 times the element
			// size, and the element size must equal the type's data size (for example 4 bytes and
			// 32 bits). The exception is when the bit count, the element size and the data type
			// are all zero.
			if (
				(field.BitCount / 8 != field.ElementSize ||
				field.ElementSize != field.DataType.DataSize()) &&
				(field.BitCount != 0 ||
				field.ElementSize != 0 ||
				(byte)flags.DataType != 0)
				)
				throw new C4Exception(ErrorCode.Ydf_FieldNotYdf6Compatible,
					"'" + field.FullPath + "' has custom bit/element size");

			// The frame keeps only a flag, and the decoder rebuilds the bad byte from the data
			// type, so any other nonzero value is refused.
			if (field.BadDataByte != 0 &&
				field.BadDataByte != BadValue.BadByte(field.DataType))
				throw new C4Exception(ErrorCode.Ydf_FieldNotYdf6Compatible,
					"'" + field.FullPath + "' has custom bad value");

			flags.HasFieldCount = !(field.ElementCount == 1);
			flags.LebWidth = field.DlebWidth;
			flags.UnitIndex = AddUnit(field.UnitName,
				field.UnitsMultiplier);
			flags.UsesBadData = (field.BadDataByte != 0);

			// Written in the order ReadField reads them: name index, flags, then the count only
			// when it is not 1.
			infoHeap.Write(nameIndex);
			infoHeap.Write((ushort)flags);
			if (flags.HasFieldCount)
				infoHeap.Write((ushort)field.ElementCount);

		}

		internal void AddStructures(YdfSampleStructure[] structures)
		{
			if (structures == null) return;
            foreach (YdfSampleStructure structure in structures)
			{
				AddStructure(structure);
			}
		}

		internal void AddStructure(YdfSampleStructure structure)
		{
			if (structure.Fields.Length > 255)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds,
					"Too many fields");
			infoHeap.Write<byte>((byte)structure.sin);
			infoHeap.Write<byte>((byte)structure.ParentSin);
			infoHeap.Write(AddName(structure.Type));
			infoHeap.Write(AddName(structure.Name));
			YdfStructureRole role = structure.TableRole;
			// Both external sub-sample roles are stored as the matching burst roles, so decoding
			// returns the burst role.
			if (role == YdfStructureRole.ExternalSubSampleAfterMaster)
				role = YdfStructureRole.BurstAfterMaster;
			if (role == YdfStructureRole.ExternalSubSampleBeforeMaster)
				role = YdfStructureRole.BurstBeforeMaster;
			infoHeap.Write<byte>((byte)role);
			// The field count is one byte, so more than 255 fields are refused above.
			infoHeap.Write<byte>((byte)structure.Fields.Length);
			foreach (YdfFieldInfo fld in structure.Fields)
			{
				AddField(fld);
			}
		}

		internal ByteArrayView WriteToByteArray()
		{
			int infoLen = infoHeap.CurrentPosition;
			int stringLen = stringHeap.CurrentPosition;
			int unitLen = unitHeap.CurrentPosition;

			// Each heap length goes into a ushort slot of the header.
			if (infoLen > 65535 || stringLen > 65535 || unitLen > 65535)
				throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

			ByteArrayView buff = new ByteArrayView(infoLen + stringLen + unitLen + 8);
			buff.Write(0, (byte)YdfConstants.YdfSetMarkerV6);
			buff.Write(1, (byte)6);
			buff.Write(2, (ushort)infoLen);
			buff.Write(4, (ushort)stringLen);
			buff.Write(6, (ushort)unitLen);
			buff.Write(8, infoHeap.UsedBuffer);
			buff.Write(8 + infoLen, stringHeap.UsedBuffer);
			buff.Write(8 + infoLen + stringLen, unitHeap.UsedBuffer);

			return buff;
		}


	}
}
