/*
 * Builds the per-type read and write functions that move numeric field values between packed
 * sample bytes and caller arrays of ten .NET numeric types, and adds a time64-to-DateTime pair.
 * Each function walks samples and elements and finds each element's bit position from the access's
 * sample size, start bit and element width. It then hands the raw bits to ReadRaw or WriteRaw.
 * Between the raw bits and the caller's array sit the bad-value check, an integer pass-through
 * path and a double path with the unit conversion. The To* constants are both the table index and
 * the switch key of every Store, Load and IsBad helper.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf {
	partial class YdfDataAccessFunctions {

		/// <summary>
		/// Caller types in the order of the inner tables: sbyte, byte, short, ushort, int, uint,
		/// long, ulong, float, double.
		/// </summary>
		const int ToSByte = 0, ToByte = 1, ToShort = 2, ToUShort = 3, ToInt = 4, ToUInt = 5, ToLong = 6, ToULong = 7, ToFloat = 8, ToDouble = 9;

		/// <summary>
		/// Read functions of a stored numeric type, one per caller type. Each element is read from
		/// its field bits; the field's bad pattern gives the caller type's bad value, any other
		/// value goes through the unit conversion. Integers that need no conversion keep all their
		/// bits; other values are converted as double and rounded for integer callers.
		/// </summary>
		internal unsafe static ReadDataDelegate[] NumericReadTable(PeldetroDataType stored) {
			var table = new ReadDataDelegate[10];
			for (int t = 0; t < table.Length; t++) {
				// Copies the loop variable. Every iteration shares t, so a lambda that captured t
				// directly would see 10 once the loop ends, and no Store case would match.
				int callerType = t;
				table[t] = (ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion) => {
					// k indexes the caller array and keeps counting across samples, so sample s,
					// element e lands at s * elemCount + e.
					int k = 0;
					int bits = access.ElemSizeBits;
					for (int s = 0; s < sampleCount; s++) {
						for (int e = 0; e < access.elemCount; e++, k++) {
							// Example: with sampleSizeBytes 6, startBitIn 4 and 12-bit elements,
							// sample 1, element 2 starts at 48 + 4 + 24 = 76.
							int bitPos = s * access.sampleSizeBytes * 8 + access.startBitIn + e * bits;
							ulong raw = ReadRaw(source, bitPos, bits);
							// A zero badVal64 means the field has no bad pattern, so a raw zero is
							// then read as an ordinary value.
							if (raw == access.badVal64 && raw != 0) {
								StoreBad(dest, k, callerType);
							} else if (conversion.passThru && stored.IsInteger()) {
								// Signed fields are widened from their own width, so a 12-bit
								// 0xFFF becomes -1. An unsigned raw above long.MaxValue turns
								// negative here, but StoreInteger's ulong case gives back the same
								// bits.
								StoreInteger(dest, k, callerType, stored.IsSignedInteger() ? SignExtend(raw, bits) : (long)raw);
							} else {
								// Float fields are reinterpreted from their bits and integers
								// become double. With mul 0.1 and off -40, a raw 500 reads as 10.
								double v = RawToDouble(stored, raw, bits);
								if (!conversion.passThru)
									v = v * conversion.mul + conversion.off;
								StoreDouble(dest, k, callerType, v);
							}
						}
					}
				};
			}
			return table;
		}

		/// <summary>
		/// Write functions of a stored numeric type, one per caller type: the reverse of the read
		/// functions. A caller's bad value is stored as the field's bad pattern when the field has
		/// one.
		/// </summary>
		internal unsafe static WriteDataDelegate[] NumericWriteTable(PeldetroDataType stored) {
			var table = new WriteDataDelegate[10];
			for (int t = 0; t < table.Length; t++) {
				// The same per-iteration copy as in the read table.
				int callerType = t;
				table[t] = (ByteArrayView dest, ref YdfDirectDataAccess access, int sampleCount, void* source, ref PeldetroUnitConversion conversion) => {
					int k = 0;
					int bits = access.ElemSizeBits;
					for (int s = 0; s < sampleCount; s++) {
						for (int e = 0; e < access.elemCount; e++, k++) {
							int bitPos = s * access.sampleSizeBytes * 8 + access.startBitIn + e * bits;
							ulong raw;
							// Checked before any conversion so a bad value is never scaled. When
							// badVal64 is zero, the caller's bad value goes through the conversion
							// like any other value.
							if (access.badVal64 != 0 && IsBad(source, k, callerType)) {
								raw = access.badVal64;
							} else if (conversion.passThru && stored.IsInteger() && callerType < ToFloat) {
								raw = (ulong)LoadInteger(source, k, callerType);
							} else {
								double v = LoadDouble(source, k, callerType);
								if (!conversion.passThru)
									v = (v - conversion.off) * conversion.reciprocalMul;
								// Integer fields go through Math.Round, so 499.6 is stored as 500,
								// not 499.
								raw = DoubleToRaw(stored, v);
							}
							WriteRaw(dest, bitPos, bits, raw);
						}
					}
				};
			}
			return table;
		}

		/// <summary>
		/// Converts each raw element with PlatformSharp.ConvertTime64ToDateTime and writes the
		/// DateTimes one after another into dest. The field's bad pattern gives
		/// BadValue.bad_datetime, and no unit conversion is applied.
		/// </summary>
		internal unsafe static void ReadAndConvertData_time64_2_datetime(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion) {
			DateTime* pDest = (DateTime*)dest;
			int bits = access.ElemSizeBits;
			for (int s = 0; s < sampleCount; s++) {
				for (int e = 0; e < access.elemCount; e++) {
					ulong raw = ReadRaw(source, s * access.sampleSizeBytes * 8 + access.startBitIn + e * bits, bits);
					*pDest++ = (raw == access.badVal64 && raw != 0) ? BadValue.bad_datetime : PlatformSharp.ConvertTime64ToDateTime((long)raw);
				}
			}
		}

		/// <summary>
		/// The reverse of the read above, but with no bad check, so BadValue.bad_datetime is
		/// converted like any other DateTime.
		/// </summary>
		internal unsafe static void WriteConvertedData_datetime_2_time64(ByteArrayView dest, ref YdfDirectDataAccess access, int sampleCount, void* source, ref PeldetroUnitConversion conversion) {
			DateTime* pSource = (DateTime*)source;
			int bits = access.ElemSizeBits;
			for (int s = 0; s < sampleCount; s++) {
				for (int e = 0; e < access.elemCount; e++) {
					WriteRaw(dest, s * access.sampleSizeBytes * 8 + access.startBitIn + e * bits, bits, (ulong)PlatformSharp.ConvertDateTimeToTime64(*pSource++));
				}
			}
		}

		/// <summary>
		/// Byte-aligned fields are read as bits &gt;&gt; 3 whole bytes. For example, bitPos 16 with
		/// 16 bits reads 2 bytes from offset 2. Any other position goes through the bit reader.
		/// </summary>
		static ulong ReadRaw(ByteArrayView data, int bitPos, int bits) {
			if ((bitPos & 7) == 0)
				return data.ReadBytes8(bitPos >> 3, bits >> 3);
			return data.ReadBits32(bitPos, bits);
		}

		/// <summary>
		/// Unaligned writes pass only the low 32 bits of raw to the bit writer.
		/// </summary>
		static void WriteRaw(ByteArrayView data, int bitPos, int bits, ulong raw) {
			if ((bitPos & 7) == 0)
				data.WriteBytes8(bitPos >> 3, bits >> 3, raw);
			else
				data.WriteBits32(bitPos, bits, (uint)raw);
		}

		/// <summary>
		/// Moves the field's top bit to bit 63 and shifts back arithmetically. With bits 12, raw
		/// 0x800 gives -2048. With bits 64 the shift is 0 and the value is only reinterpreted.
		/// </summary>
		static long SignExtend(ulong raw, int bits) {
			int shift = 64 - bits;
			return ((long)(raw << shift)) >> shift;
		}

		/// <summary>
		/// ShortReal takes the low 32 bits as a float and Real takes all 64 bits as a double. Every
		/// other type is treated as an integer and sign-extended when it is signed.
		/// </summary>
		static unsafe double RawToDouble(PeldetroDataType stored, ulong raw, int bits) {
			switch (stored.Normalize()) {
				case PeldetroDataType.ShortReal: { uint u = (uint)raw; return *(float*)&u; }
				case PeldetroDataType.Real: return BitConverter.Int64BitsToDouble((long)raw);
			}
			return stored.IsSignedInteger() ? SignExtend(raw, bits) : (double)raw;
		}

		/// <summary>
		/// Float types store their IEEE bits. Any other type is rounded and cast through long, so a
		/// negative value becomes its two's complement bits.
		/// </summary>
		static unsafe ulong DoubleToRaw(PeldetroDataType stored, double v) {
			switch (stored.Normalize()) {
				case PeldetroDataType.ShortReal: { float f = (float)v; return *(uint*)&f; }
				case PeldetroDataType.Real: return (ulong)BitConverter.DoubleToInt64Bits(v);
			}
			return (ulong)(long)Math.Round(v);
		}

		/// <summary>
		/// Float and double callers get the long converted to their own type, which is how
		/// pass-through integer reads reach them.
		/// </summary>
		static unsafe void StoreInteger(void* dest, int k, int callerType, long v) {
			switch (callerType) {
				case ToSByte: ((sbyte*)dest)[k] = (sbyte)v; break;
				case ToByte: ((byte*)dest)[k] = (byte)v; break;
				case ToShort: ((short*)dest)[k] = (short)v; break;
				case ToUShort: ((ushort*)dest)[k] = (ushort)v; break;
				case ToInt: ((int*)dest)[k] = (int)v; break;
				case ToUInt: ((uint*)dest)[k] = (uint)v; break;
				case ToLong: ((long*)dest)[k] = v; break;
				case ToULong: ((ulong*)dest)[k] = (ulong)v; break;
				case ToFloat: ((float*)dest)[k] = v; break;
				case ToDouble: ((double*)dest)[k] = v; break;
			}
		}

		/// <summary>
		/// Math.Round rounds halves to even, so 2.5 is stored as 2 and 3.5 as 4.
		/// </summary>
		static unsafe void StoreDouble(void* dest, int k, int callerType, double v) {
			switch (callerType) {
				case ToFloat: ((float*)dest)[k] = (float)v; break;
				case ToDouble: ((double*)dest)[k] = v; break;
				default: StoreInteger(dest, k, callerType, (long)Math.Round(v)); break;
			}
		}

		static unsafe void StoreBad(void* dest, int k, int callerType) {
			switch (callerType) {
				case ToSByte: ((sbyte*)dest)[k] = BadValue.I8; break;
				case ToByte: ((byte*)dest)[k] = BadValue.U8; break;
				case ToShort: ((short*)dest)[k] = BadValue.I16; break;
				case ToUShort: ((ushort*)dest)[k] = BadValue.U16; break;
				case ToInt: ((int*)dest)[k] = BadValue.I32; break;
				case ToUInt: ((uint*)dest)[k] = BadValue.U32; break;
				case ToLong: ((long*)dest)[k] = BadValue.I64; break;
				case ToULong: ((ulong*)dest)[k] = BadValue.U64; break;
				case ToFloat: ((float*)dest)[k] = BadValue.F32; break;
				case ToDouble: ((double*)dest)[k] = BadValue.F64; break;
			}
		}

		/// <summary>
		/// ToULong reaches the default case, which reads the ulong bits as a long. The write
		/// table's integer path then casts them back unchanged.
		/// </summary>
		static unsafe long LoadInteger(void* source, int k, int callerType) {
			switch (callerType) {
				case ToSByte: return ((sbyte*)source)[k];
				case ToByte: return ((byte*)source)[k];
				case ToShort: return ((short*)source)[k];
				case ToUShort: return ((ushort*)source)[k];
				case ToInt: return ((int*)source)[k];
				case ToUInt: return ((uint*)source)[k];
				case ToLong: return ((long*)source)[k];
				default: return (long)((ulong*)source)[k];
			}
		}

		/// <summary>
		/// ulong has its own case so that values above long.MaxValue become large positive doubles
		/// rather than the negative long that LoadInteger would return.
		/// </summary>
		static unsafe double LoadDouble(void* source, int k, int callerType) {
			switch (callerType) {
				case ToFloat: return ((float*)source)[k];
				case ToDouble: return ((double*)source)[k];
				case ToULong: return ((ulong*)source)[k];
				default: return LoadInteger(source, k, callerType);
			}
		}

		/// <summary>
		/// Double is the default case, so any caller type not listed is tested as a double.
		/// </summary>
		static unsafe bool IsBad(void* source, int k, int callerType) {
			switch (callerType) {
				case ToSByte: return BadValue.IsBad(((sbyte*)source)[k]);
				case ToByte: return BadValue.IsBad(((byte*)source)[k]);
				case ToShort: return BadValue.IsBad(((short*)source)[k]);
				case ToUShort: return BadValue.IsBad(((ushort*)source)[k]);
				case ToInt: return BadValue.IsBad(((int*)source)[k]);
				case ToUInt: return BadValue.IsBad(((uint*)source)[k]);
				case ToLong: return BadValue.IsBad(((long*)source)[k]);
				case ToULong: return BadValue.IsBad(((ulong*)source)[k]);
				case ToFloat: return BadValue.IsBad(((float*)source)[k]);
				default: return BadValue.IsBad(((double*)source)[k]);
			}
		}
	}
}
