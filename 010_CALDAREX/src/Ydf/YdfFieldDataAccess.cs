/*
 * Fills or converts sample data through delegate tables. There is one row per source type and one
 * column per destination type, in the order sbyte, byte, short, ushort, int, uint, long, ulong,
 * float, double, DateTime. When a field has no data, the null row writes each type's bad marker
 * from BadValue into the destination instead of reading source. A null entry means that pairing
 * has no converter. Callers pick a row with ReadFunctionTableOrNull or WriteFunctionTableOrNull,
 * then index it by destination or source type.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf {
	partial class YdfDataAccessFunctions {

		#region Null access

		/// <summary>
		/// dest and source point to raw buffers that must hold sampleCount * access.elemCount
		/// elements of the pointer type chosen by the caller.
		/// </summary>
		public unsafe delegate void ReadDataDelegate(ByteArrayView source, ref YdfDirectDataAccess access, Int32 sampleCount, void *dest, ref PeldetroUnitConversion conversion);
		public unsafe delegate void WriteDataDelegate(ByteArrayView dest, ref YdfDirectDataAccess access, Int32 sampleCount, void *source, ref PeldetroUnitConversion conversion);

		/// <summary>
		/// Ignores source and conversion: the signature only matches ReadDataDelegate so the method
		/// can sit in readFunctionTable_null. It writes elemCount markers per sample, for example 3
		/// samples of 2 elements gives 6 writes. The do-while writes before it tests, so elemCount
		/// is expected to be at least 1.
		/// </summary>
		internal unsafe static void ReadAndConvertData_null2sbyte(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			sbyte* pDest = (sbyte*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.I8;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2byte(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			byte* pDest = (byte*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.U8;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2short(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			short* pDest = (short*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.I16;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2ushort(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			ushort* pDest = (ushort*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.U16;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2int(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			int* pDest = (int*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.I32;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2uint(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			uint* pDest = (uint*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.U32;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2long(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			long* pDest = (long*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.I64;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2ulong(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			ulong* pDest = (ulong*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.U64;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2float(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			float* pDest = (float*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.F32;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2double(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			double* pDest = (double*)dest;
			int count = access.elemCount;
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = BadValue.F64;
				} while (--i > 0);
			}
		}
		internal unsafe static void ReadAndConvertData_null2datetime(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void *dest, ref PeldetroUnitConversion conversion) {
			DateTime* pDest = (DateTime*)dest;
			int count = access.elemCount;
			// Uses the DateTime that time value 0 converts to as the fill value, computed once
			// before the loops rather than per element.
			DateTime val = PlatformSharp.ConvertTime64ToDateTime(0);
			for (; sampleCount > 0; --sampleCount) {
				int i = count;
				do {
					*pDest++ = val;
				} while (--i > 0);
			}
		}

		/// <summary>
		/// NoData is checked first because it uses the separate null row. Other types subtract 3
		/// and wrap through byte. A byte value of 3 selects row 0 (Char), while a value of 2
		/// becomes 255, falls outside the table and returns null.
		/// </summary>
		internal static ReadDataDelegate[] ReadFunctionTableOrNull(PeldetroDataType peldetroType) {
			if (peldetroType == PeldetroDataType.NoData) 
				return readFunctionTable_null;
			int index = (byte)((byte)peldetroType - 3);
			if (index >= 0 && index < readFunctionTable_bySrc.Length)
				return readFunctionTable_bySrc[index];
			return null;
		}
		/// <summary>
		/// Uses the same offset-by-3 mapping as the read lookup but has no NoData row, so NoData or
		/// any value outside the eleven rows gives null.
		/// </summary>
		internal static WriteDataDelegate[] WriteFunctionTableOrNull(PeldetroDataType peldetroType) {
			int index = (byte)((byte)peldetroType - 3);
			if (index >= 0 && index < writeFunctionTable_byDst.Length)
				return writeFunctionTable_byDst[index];
			return null;
		}

		/// <summary>
		/// Indexed by destination type. Every entry is filled, so reading a NoData field into any
		/// of the eleven destination types writes bad markers.
		/// </summary>
		internal unsafe static ReadDataDelegate[] readFunctionTable_null = new ReadDataDelegate[]{
			ReadAndConvertData_null2sbyte,
			ReadAndConvertData_null2byte,
			ReadAndConvertData_null2short,
			ReadAndConvertData_null2ushort,
			ReadAndConvertData_null2int,
			ReadAndConvertData_null2uint,
			ReadAndConvertData_null2long,
			ReadAndConvertData_null2ulong,
			ReadAndConvertData_null2float,
			ReadAndConvertData_null2double,
			ReadAndConvertData_null2datetime,
		};

		/// <summary>
		/// Only the last column, DateTime, is set, so a time64 source can be read only into
		/// DateTime.
		/// </summary>
		internal unsafe static ReadDataDelegate[] readFunctionTable_time64 = new ReadDataDelegate[]{
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			ReadAndConvertData_time64_2_datetime,
		};
		internal unsafe static WriteDataDelegate[] writeFunctionTable_time64 = new WriteDataDelegate[]{
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			WriteConvertedData_datetime_2_time64,
		};

		/// <summary>
		/// Row order must follow the PeldetroDataType values starting at 3, because the lookups
		/// compute the row from the enum value and do not search.
		/// </summary>
		internal static ReadDataDelegate[][] readFunctionTable_bySrc = new ReadDataDelegate[][]{
			NumericReadTable(PeldetroDataType.Char),
			NumericReadTable(PeldetroDataType.Byte),
			NumericReadTable(PeldetroDataType.Short),
			NumericReadTable(PeldetroDataType.Word),
			NumericReadTable(PeldetroDataType.Long),
			NumericReadTable(PeldetroDataType.DWord),
			NumericReadTable(PeldetroDataType.Int64),
			NumericReadTable(PeldetroDataType.QWord),
			NumericReadTable(PeldetroDataType.ShortReal),
			NumericReadTable(PeldetroDataType.Real),
			readFunctionTable_time64,
		};

		internal static WriteDataDelegate[][] writeFunctionTable_byDst = new WriteDataDelegate[][]{
			NumericWriteTable(PeldetroDataType.Char),
			NumericWriteTable(PeldetroDataType.Byte),
			NumericWriteTable(PeldetroDataType.Short),
			NumericWriteTable(PeldetroDataType.Word),
			NumericWriteTable(PeldetroDataType.Long),
			NumericWriteTable(PeldetroDataType.DWord),
			NumericWriteTable(PeldetroDataType.Int64),
			NumericWriteTable(PeldetroDataType.QWord),
			NumericWriteTable(PeldetroDataType.ShortReal),
			NumericWriteTable(PeldetroDataType.Real),
			writeFunctionTable_time64,
		};

		#endregion
	}

	/// <summary>
	/// Sentinel values that mark a sample as bad, one per storage type. The bad_ aliases repeat the
	/// same constants under C# and .NET type names.
	/// </summary>
	public static class BadValue {
		public const byte U8 = 255;
		public const sbyte I8 = 127;
		public const ushort U16 = 65535;
		public const short I16 = 32639;
		public const uint U32 = 0xffffffffU;
		public const int I32 = 0x7f7f7f7f;
		public const ulong U64 = 0xffffffffffffffffUL;
		public const long I64 = 0x7f7f7f7f7f7f7f7f;
		public const float F32 = float.NaN;
		public const double F64 = double.NaN;

		public static readonly DateTime bad_datetime = new DateTime(2000, 1, 1);

		public const byte bad_byte = U8;
		public const sbyte bad_sbyte = I8;
		public const ushort bad_ushort = U16;
		public const short bad_short = I16;
		public const uint bad_uint = U32;
		public const int bad_int = I32;
		public const ulong bad_ulong = U64;
		public const long bad_long = I64;
		public const float bad_float = F32;
		public const double bad_double = F64;

		public const byte bad_Byte = U8;
		public const sbyte bad_SByte = I8;
		public const ushort bad_UInt16 = U16;
		public const short bad_Int16 = I16;
		public const uint bad_UInt32 = U32;
		public const int bad_Int32 = I32;
		public const ulong bad_UInt64 = U64;
		public const long bad_Int64 = I64;
		public const float bad_Single = F32;
		public const double bad_Double = F64;
		public static readonly DateTime bad_DateTime = bad_datetime; 
		
		/// <summary>
		/// The signed check runs first, so a signed type gets (byte)127 even if IsInteger also
		/// holds. Unsigned integers and other numeric types get 255, and non-numeric types get 0.
		/// </summary>
		public static byte BadByte(PeldetroDataType dataType) {
			if (dataType.IsSignedInteger()) return (byte)bad_sbyte;
			if (dataType.IsInteger()) return bad_byte;
			if (dataType.IsNumeric()) return bad_byte;
			return 0;
		}

		public static bool IsBad(byte val) { return val == U8; }
		public static bool IsBad(sbyte val) { return val == I8; }
		public static bool IsBad(short val) { return val == I16; }
		public static bool IsBad(ushort val) { return val == U16; }
		public static bool IsBad(int val) { return val == I32; }
		public static bool IsBad(uint val) { return val == U32; }
		public static bool IsBad(long val) { return val == I64; }
		public static bool IsBad(ulong val) { return val == U64; }
		/// <summary>
		/// NaN never compares equal to itself, so the float and double checks must use IsNaN rather
		/// than ==.
		/// </summary>
		public static bool IsBad(float val) { return float.IsNaN(val); }
		public static bool IsBad(double val) { return double.IsNaN(val); }
		public static bool IsBad(DateTime val) { return val == BadValue.bad_datetime; }
	}
}
