/*
 * Reads and writes the fields of one sample record, held in a byte view whose length must equal
 * the structure's total sample size. A caller first gets a field access by path from
 * YdfSampleStructure and then reads or writes through it. The Direct calls move raw bits, while
 * ReadField and WriteField add a unit conversion on top. Fields that start and end on whole bytes
 * use byte-wide reads and writes. Other fields go through bit-level helpers, which accept at most
 * 15 bits. Passing a prepared access avoids the path lookup on each call.
 */
namespace CALDAREX.Ydf
{
	using System;
	using CALDAREX.Peldetro;
	using CALDAREX.Collections;

	
	internal class YdfDataAccessFunctions
	{
		public YdfDataAccessFunctions() { }
	}
	/// <summary>
	/// An YdfDataView provides access to the recorded sample data in a YDF sample structure.
	/// For each instrument's sample, YdfDataView maintains a stream of bytes with a binary 
	/// data record in accodance with the YDF sample structure.
	/// </summary>
	public class YdfDataView
	{
		protected ByteArrayView dataBuffer;
		protected YdfSampleStructure structure;

		public YdfDataView(ByteArrayView rawDataBuffer, YdfSampleStructure structure)
		{
			// The fields are assigned before the null check, so a null argument still ends in
			// ArgumentNullException. A length mismatch throws ArgumentException.
			this.dataBuffer = rawDataBuffer;
			this.structure = structure;

			if (structure == null || dataBuffer == null)
			{
				throw new ArgumentNullException();
			}
			if (dataBuffer.Length != structure.TotalSampleSize)
			{
				throw new ArgumentException();
			}
		}

		////////////////////////////////////////////////////////////////

		// 直接不用公差跟轉換值ToValue之類的直接讀取.

		#region Direct data access

		public PeldetroVariant ReadFieldDirect(string path)
		{
			return ReadFieldDirect(path, 0);
		}

		public PeldetroVariant ReadFieldDirect(string path, int elemIndex)
		{
			// elemIndex goes to the lookup and the access is then read at element 0, so the index
			// is applied by the lookup rather than by the offset sum below.
			YdfDirectDataAccess access = structure.GetDirectFieldAccess((ItemPath)path, elemIndex);
			return ReadFieldDirect(access, 0);
		}

		public PeldetroVariant ReadFieldDirect(YdfDirectDataAccess access)
		{
			return ReadFieldDirect(access, 0);
		}

		public PeldetroVariant ReadFieldDirect(YdfDirectDataAccess access, int elemIndex)
		{
			if (access.dataType == PeldetroDataType.PeldetroType_None)
			{
				throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
			}

			// A field that does not sit on whole bytes, such as startBitIn 12 or elemSizeBits 4,
			// is read bit by bit.
			if (access.elemSizeBits % 8 != 0 || access.startBitIn % 8 != 0)
			{
				return ReadBitFieldItem(access, elemIndex);
			}
			else
			{
				// Example: startBitIn 16, elemSizeBits 32 and elemIndex 2 give (16 + 64) / 8 =
				// byte 10, and then 4 bytes are read from there.
				int offsetsBegin = (access.startBitIn + access.elemSizeBits * elemIndex) / 8;
				ulong bits = dataBuffer.ReadBytes8(offsetsBegin, access.elemSizeBits / 8);
				return PeldetroVariant.Construct64FromBits(bits, access.dataType);
			}
		}

		public void WriteFieldDirect(string path, int elemIndex, PeldetroVariant val)
		{
			// This lookup does not receive elemIndex, unlike the read overload. The index is
			// applied to the offset inside WriteFieldDirect.
			YdfDirectDataAccess access = structure.GetDirectFieldAccess((ItemPath)path);
			WriteFieldDirect(access, elemIndex, val);
		}

		public void WriteFieldDirect(YdfDirectDataAccess access, int elemIndex, PeldetroVariant val)
		{
			if (access.elemSizeBits % 8 != 0 || access.startBitIn % 8 != 0)
			{
				WriteBitFieldItem(access, elemIndex, val);
				return;
			}
			else
			{
				int offsetsBegin = (access.startBitIn + access.elemSizeBits * elemIndex) / 8;
				// The value is first converted to the field's declared type, so its bit pattern is
				// the one that Construct64FromBits decodes on a read.
				val = val.ChangeType(access.dataType);
				ulong bits = val.GetBits64();
				dataBuffer.WriteBytes8(offsetsBegin, access.elemSizeBits / 8, bits);
			}
		}

		#endregion

		#region value conversion

		// 직접 ByteArrayView에서 읽어서 value converter , bias, 보정후의 값을 읽는다.
		public PeldetroVariant ReadField(string path)
		{
			return ReadField(path, "", 0);
		}

		public PeldetroVariant ReadField(string path, string unit)
		{
			return ReadField(path, unit, 0);
		}

		public PeldetroVariant ReadField(string path, string unit, int elemIndex)
		{
			// As with the direct read, elemIndex goes to the lookup and the access is then read at
			// element 0.
			YdfDataAccess access = structure.GetFieldAccess((ItemPath)path, unit, elemIndex);
			return ReadField(access, 0);
		}

		// 필드에 대한 access가 없을때 에러대신 사용자가 지정한 디폴트 값을 얻음.
		public PeldetroVariant ReadFieldOrDefault(string path, PeldetroVariant defaultValue)
		{
			YdfDataAccess access = structure.GetFieldAccess((ItemPath)path, "", 0);
			return ReadFieldOrDefault(access, 0, defaultValue);
		}

		public PeldetroVariant ReadFieldOrDefault(string path, string unit, PeldetroVariant defaultValue)
		{
			YdfDataAccess access = structure.GetFieldAccess((ItemPath)path, unit, 0);
			return ReadFieldOrDefault(access, 0, defaultValue);
		}

		public PeldetroVariant ReadFieldOrDefault(string path, string unit, int elemIndex,
			PeldetroVariant defaultValue)
		{
			YdfDataAccess access = structure.GetFieldAccess((ItemPath)path, unit, elemIndex);
			return ReadFieldOrDefault(access, 0, defaultValue);
		}

		// 이렇게 access가 지정되면 좀 더 빠르게 액세스 된다.
		public PeldetroVariant ReadField(YdfDataAccess access)
		{
			return ReadField(access, 0);
		}

		public PeldetroVariant ReadFieldOrDefault(YdfDataAccess access, PeldetroVariant defaultValue)
		{
			return ReadFieldOrDefault(access, 0, defaultValue);
		}

		public PeldetroVariant ReadFieldOrDefault(YdfDataAccess access, int elemIndex,
			PeldetroVariant defaultValue)
		{
			// A missing field shows as a None data type. It returns defaultValue unconverted,
			// where ReadFieldDirect would throw Ydf_ItemNotFound.
			if (access.directDataAccess.dataType == PeldetroDataType.PeldetroType_None)
			{
				return defaultValue;
			}

			PeldetroVariant val = ReadFieldDirect(access.directDataAccess, elemIndex);

			return PeldetroUnit.Convert(val, access.conversion);
		}
		public PeldetroVariant ReadField(YdfDataAccess access, int elemIndex)
		{
			// There is no None check here, so a missing field throws from ReadFieldDirect.
			PeldetroVariant val = ReadFieldDirect(access.directDataAccess, elemIndex);
			return PeldetroUnit.Convert(val, access.conversion);
		}

		// 주어진 필드에 해당 unit으로 Reverse 변환 및 디코딩한 다음 쓴다.
		public void WriteField(string path, string unit, int elemIndex, PeldetroVariant val)
		{
			// elemIndex is not passed to this lookup. It is applied when the offset is computed
			// during the write.
			YdfDataAccess access = structure.GetFieldAccess((ItemPath)path, unit);
			
			WriteField(access, elemIndex, val);
		}

		// 주어진 필드에 해당 unit으로 Reverse 변환 및 디코딩한 다음 쓴다.
		public void WriteField(YdfDataAccess access, int elemIndex, PeldetroVariant val)
		{
			// The value is converted back from the caller's unit before the raw write, the reverse
			// of ReadField's order of reading and then converting.
			val = PeldetroUnit.ConvertReverse(val, access.conversion);
			WriteFieldDirect(access.directDataAccess, elemIndex, val);
		}
		#endregion
		
		public YdfSampleStructure Structure
		{
			get { return structure; }
		}

		public ByteArrayView DataBuffer
		{
			get { return dataBuffer; }
		}

		////////////////////////////////////////////////////////////////

		private PeldetroVariant ReadBitFieldItem(YdfDirectDataAccess access, int elemIndex)
		{
			// Bit position of the element. For example, startBitIn 3, elemSizeBits 5 and elemIndex
			// 2 give 3 + 10 = 13.
			int offsetBits = access.startBitIn + access.elemSizeBits * elemIndex;
			if (access.elemSizeBits > 15)
			{
				throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}

			uint word = dataBuffer.ReadBits32(offsetBits, access.elemSizeBits);
			if (access.isSigned)
			{// propagate MSB
				// Sign extension: a 5-bit read of 0b10110 (22) is shifted left by 27 so its top
				// bit lands in bit 31. An arithmetic shift right by 27 then fills the upper bits
				// with ones, which gives -10.
				int shift = 32 - access.elemSizeBits;
				word <<= shift;
				word = unchecked((uint)((int)word >> shift));
			}

			return PeldetroVariant.Construct32FromBits(word, access.dataType);
		}

		private void WriteBitFieldItem(YdfDirectDataAccess access, int elemIndex, PeldetroVariant val)
		{
			int offsetBits = access.startBitIn + access.elemSizeBits * elemIndex;
			if (access.elemSizeBits > 15)
			{
				throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}

			uint dwval;
			
			// Signed values are taken through ToInt and reinterpreted as uint, so a negative
			// number keeps its two's-complement bits.
			if(access.isSigned)
			{
				dwval = unchecked((uint)(val.ToInt()));
			}
			else
			{
				dwval = val.ToUint();
			}
			
			dataBuffer.WriteBits32(offsetBits, access.elemSizeBits, dwval);
		}
	}
}
