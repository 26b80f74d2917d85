/*
 * Converts sample data between file buffers (ByteArrayView) and raw unmanaged memory, choosing a
 * typed converter from lookup tables. The null-source functions write a fixed marker value per
 * item into dest, sampleCount times elemCount items. Static arrays of delegates form rows keyed by
 * the file-side PeldetroDataType. Within each row, the memory-side type picks the column in the
 * order sbyte, byte, short, ushort, int, uint, long, ulong, float, double, with an eleventh
 * datetime slot only in the null and time64 rows. ReadFunctionTableOrNull and
 * WriteFunctionTableOrNull turn a type into a row by offsetting its value from sbyte_, and because
 * field initializers build the rows, each row array must be declared above the outer tables.
 */
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using System;

namespace CALDAREX.Ydf
{
    partial class YdfDataAccessFunctions
    {
        //-sbyte
        internal unsafe static void ReadAndConvertData_null2sbyte(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // Every output item gets this constant. The result depends only on it, on
            // access.elemCount and on sampleCount.
            const int c_nullValueAsSByteMaxValue = 127;//127 is interpreted as sbyte null-value
            // pDest moves forward one sbyte per write, so after the loops it sits sampleCount
            // times elemCount bytes past dest. The caller must supply at least that much writable
            // memory.
            sbyte* pDest = (sbyte*)dest;
            // The item count per sample is read once into a local, so the inner loop never touches
            // access again.
            int nrItemsPerElem = access.elemCount;
            // The loop counts sampleCount down to zero in place, so a sampleCount of zero or less
            // writes nothing.
            for (; 0 < sampleCount; --sampleCount)
            {
                // The do-while writes before it tests, so each sample gets at least one item. For
                // example, sampleCount 3 with elemCount 2 writes 6 bytes of 127.
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsSByteMaxValue;
                while (0 < --i);
            }
        }

        //-byte
        internal unsafe static void ReadAndConvertData_null2byte(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // As in the sbyte version, this marker fills sampleCount times elemCount bytes, and
            // nothing from source is consulted.
            const int c_nullValueAsByteMaxValue = 255;//255 is interpreted as byte null-value
            // Each write advances one byte, so the destination must hold sampleCount times
            // elemCount bytes.
            byte* pDest = (byte*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                // The inner count restarts from elemCount for every sample, so the layout is
                // sample after sample, each holding elemCount contiguous items.
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsByteMaxValue;
                while (0 < --i);
            }
        }

        //-short
        internal unsafe static void ReadAndConvertData_null2short(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This constant is not short.MaxValue (32767), whatever the name says. Exactly this
            // value is written, so readers must compare against it and not against MaxValue.
            const short c_nullValueAsShortMaxValue = 32639;
            // Each write advances two bytes, so dest needs sampleCount times elemCount times 2
            // bytes.
            short* pDest = (short*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsShortMaxValue;
                while (0 < --i);
            }
        }

        //-ushort
        internal unsafe static void ReadAndConvertData_null2ushort(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This value equals ushort.MaxValue, so a genuine stored 65535 cannot be told apart
            // from the marker.
            const ushort c_nullValueAsUShortMaxValue = 65535;
            // Two bytes per item, so dest needs sampleCount times elemCount times 2 bytes.
            ushort* pDest = (ushort*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsUShortMaxValue;
                while (0 < --i);
            }
        }

        //-int
        internal unsafe static void ReadAndConvertData_null2int(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This constant is below int.MaxValue (2147483647). Code testing for the marker must
            // use this exact value.
            const int c_nullValueAsIntMaxValue = 2139062143;
            // Four bytes per item, so sampleCount 10 with elemCount 3 needs 120 bytes at dest.
            int* pDest = (int*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsIntMaxValue;
                while (0 < --i);
            }
        }

        //-uint
        internal unsafe static void ReadAndConvertData_null2uint(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This value equals uint.MaxValue.
            const uint c_nullValueAsUintMaxValue = 4294967295;
            // Four bytes per item, so dest needs sampleCount times elemCount times 4 bytes.
            uint* pDest = (uint*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsUintMaxValue;
                while (0 < --i);
            }
        }

        //-long
        internal unsafe static void ReadAndConvertData_null2long(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This constant is below long.MaxValue, so the marker has to be matched exactly rather
            // than by a MaxValue test.
            const long c_nullValueAsLongMaxValue = 9187201950435737471;
            // Eight bytes per item, so dest needs sampleCount times elemCount times 8 bytes.
            long* pDest = (long*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsLongMaxValue;
                while (0 < --i);
            }
        }

        //-ulong
        internal unsafe static void ReadAndConvertData_null2ulong(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // This value equals ulong.MaxValue.
            const ulong c_nullValueAsUlongMaxValue = 18446744073709551615;
            // Eight bytes per item, so dest needs sampleCount times elemCount times 8 bytes.
            ulong* pDest = (ulong*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_nullValueAsUlongMaxValue;
                while (0 < --i);
            }
        }

        //-float
        internal unsafe static void ReadAndConvertData_null2float(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {

            // The float marker is NaN rather than a constant. NaN never compares equal, even to
            // itself, so detecting it needs float.IsNaN.
            float* pDest = (float*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = float.NaN;
                while (0 < --i);
            }
        }

        //-double
        internal unsafe static void ReadAndConvertData_null2double(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // The double marker is NaN, so detecting it needs double.IsNaN rather than ==.
            double* pDest = (double*)dest;
            int nrItemsPerElem = access.elemCount;
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = double.NaN;
                while (0 < --i);
            }
        }

        //-datetime
        internal unsafe static void ReadAndConvertData_null2datetime(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion)
        {
            // DateTime is an unmanaged struct, so it can be written through a raw pointer like the
            // numeric types.
            DateTime* pDest = (DateTime*)dest;
            int nrItemsPerElem = access.elemCount;
            // The value is converted from time 0 once, before the loop, so every item receives the
            // same DateTime without repeating the conversion per item.
            DateTime c_minStorageValue = PlatformSharp.ConvertTime64ToDateTime(0);
            for (; 0 < sampleCount; --sampleCount)
            {
                int i = nrItemsPerElem;
                do
                    *pDest++ = c_minStorageValue;
                while (0 < --i);
            }
        }

        //-full set
        internal unsafe static ReadDataDelegate[] readFunctionTable_null = new ReadDataDelegate[]
        {
            ReadAndConvertData_null2sbyte
            ,ReadAndConvertData_null2byte
            ,ReadAndConvertData_null2short
            ,ReadAndConvertData_null2ushort
            ,ReadAndConvertData_null2int
            ,ReadAndConvertData_null2uint
            ,ReadAndConvertData_null2long
            ,ReadAndConvertData_null2ulong
            ,ReadAndConvertData_null2float
            ,ReadAndConvertData_null2double
            ,ReadAndConvertData_null2datetime
        };

        /// <summary>
        /// Converters for a file stored as sbyte, one for each memory type in the shared column
        /// order. The row has ten entries and no datetime slot, so it only reaches index 9.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_sbyte = new ReadDataDelegate[]
        {
            ReadAndConvertData_sbyte2sbyte
            ,ReadAndConvertData_sbyte2byte
            ,ReadAndConvertData_sbyte2short
            ,ReadAndConvertData_sbyte2ushort
            ,ReadAndConvertData_sbyte2int
            ,ReadAndConvertData_sbyte2uint
            ,ReadAndConvertData_sbyte2long
            ,ReadAndConvertData_sbyte2ulong
            ,ReadAndConvertData_sbyte2float
            ,ReadAndConvertData_sbyte2double
        };

        /// <summary>
        /// Byte-source row with the same ten-column order. Column 1 is the identity byte-to-byte
        /// case.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_byte = new ReadDataDelegate[]
        {
            ReadAndConvertData_byte2sbyte
            ,ReadAndConvertData_byte2byte
            ,ReadAndConvertData_byte2short
            ,ReadAndConvertData_byte2ushort
            ,ReadAndConvertData_byte2int
            ,ReadAndConvertData_byte2uint
            ,ReadAndConvertData_byte2long
            ,ReadAndConvertData_byte2ulong
            ,ReadAndConvertData_byte2float
            ,ReadAndConvertData_byte2double
        };

        /// <summary>
        /// Short-source row. Its index in readFunctionTable_bySrc is 2, matching short's offset
        /// from sbyte_.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_short = new ReadDataDelegate[]
        {
             ReadAndConvertData_short2sbyte
            ,ReadAndConvertData_short2byte
            ,ReadAndConvertData_short2short
            ,ReadAndConvertData_short2ushort
            ,ReadAndConvertData_short2int
            ,ReadAndConvertData_short2uint
            ,ReadAndConvertData_short2long
            ,ReadAndConvertData_short2ulong
            ,ReadAndConvertData_short2float
            ,ReadAndConvertData_short2double
        };

        /// <summary>
        /// Ushort-source row with ten columns. It has no datetime entry.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_ushort = new ReadDataDelegate[]
        {
            ReadAndConvertData_ushort2sbyte
            ,ReadAndConvertData_ushort2byte
            ,ReadAndConvertData_ushort2short
            ,ReadAndConvertData_ushort2ushort
            ,ReadAndConvertData_ushort2int
            ,ReadAndConvertData_ushort2uint
            ,ReadAndConvertData_ushort2long
            ,ReadAndConvertData_ushort2ulong
            ,ReadAndConvertData_ushort2float
            ,ReadAndConvertData_ushort2double
        };

        /// <summary>
        /// Int-source row. Column 4, int2int, is the identity case.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_int = new ReadDataDelegate[]
        {
            ReadAndConvertData_int2sbyte
            ,ReadAndConvertData_int2byte
            ,ReadAndConvertData_int2short
            ,ReadAndConvertData_int2ushort
            ,ReadAndConvertData_int2int
            ,ReadAndConvertData_int2uint
            ,ReadAndConvertData_int2long
            ,ReadAndConvertData_int2ulong
            ,ReadAndConvertData_int2float
            ,ReadAndConvertData_int2double
        };

        /// <summary>
        /// Uint-source row in the shared column order.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_uint = new ReadDataDelegate[]
        {
            ReadAndConvertData_uint2sbyte
            ,ReadAndConvertData_uint2byte
            ,ReadAndConvertData_uint2short
            ,ReadAndConvertData_uint2ushort
            ,ReadAndConvertData_uint2int
            ,ReadAndConvertData_uint2uint
            ,ReadAndConvertData_uint2long
            ,ReadAndConvertData_uint2ulong
            ,ReadAndConvertData_uint2float
            ,ReadAndConvertData_uint2double
        };

        /// <summary>
        /// Long-source row. Column 6 is the identity case.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_long = new ReadDataDelegate[]
        {
            ReadAndConvertData_long2sbyte
            ,ReadAndConvertData_long2byte
            ,ReadAndConvertData_long2short
            ,ReadAndConvertData_long2ushort
            ,ReadAndConvertData_long2int
            ,ReadAndConvertData_long2uint
            ,ReadAndConvertData_long2long
            ,ReadAndConvertData_long2ulong
            ,ReadAndConvertData_long2float
            ,ReadAndConvertData_long2double
        };

        /// <summary>
        /// Ulong-source row in the shared column order.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_ulong = new ReadDataDelegate[]
        {
            ReadAndConvertData_ulong2sbyte
            ,ReadAndConvertData_ulong2byte
            ,ReadAndConvertData_ulong2short
            ,ReadAndConvertData_ulong2ushort
            ,ReadAndConvertData_ulong2int
            ,ReadAndConvertData_ulong2uint
            ,ReadAndConvertData_ulong2long
            ,ReadAndConvertData_ulong2ulong
            ,ReadAndConvertData_ulong2float
            ,ReadAndConvertData_ulong2double
        };

        /// <summary>
        /// Float-source row. Column 8 is the identity case, and column 9 widens to double.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_float = new ReadDataDelegate[]
        {
            ReadAndConvertData_float2sbyte
            ,ReadAndConvertData_float2byte
            ,ReadAndConvertData_float2short
            ,ReadAndConvertData_float2ushort
            ,ReadAndConvertData_float2int
            ,ReadAndConvertData_float2uint
            ,ReadAndConvertData_float2long
            ,ReadAndConvertData_float2ulong
            ,ReadAndConvertData_float2float
            ,ReadAndConvertData_float2double
        };

        /// <summary>
        /// Double-source row. Column 8 narrows to float, and column 9 is the identity case.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_double = new ReadDataDelegate[]
        {
            ReadAndConvertData_double2sbyte
            ,ReadAndConvertData_double2byte
            ,ReadAndConvertData_double2short
            ,ReadAndConvertData_double2ushort
            ,ReadAndConvertData_double2int
            ,ReadAndConvertData_double2uint
            ,ReadAndConvertData_double2long
            ,ReadAndConvertData_double2ulong
            ,ReadAndConvertData_double2float
            ,ReadAndConvertData_double2double
        };

        /// <summary>
        /// Write row for a file stored as sbyte. Each entry is named X2sbyte, where X is the
        /// memory-side source type, and the columns follow the same sbyte..double order as the read
        /// rows.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_sbyte = new WriteDataDelegate[]
        {
             WriteConvertedData_sbyte2sbyte
            ,WriteConvertedData_byte2sbyte
            ,WriteConvertedData_short2sbyte
            ,WriteConvertedData_ushort2sbyte
            ,WriteConvertedData_int2sbyte
            ,WriteConvertedData_uint2sbyte
            ,WriteConvertedData_long2sbyte
            ,WriteConvertedData_ulong2sbyte
            ,WriteConvertedData_float2sbyte
            ,WriteConvertedData_double2sbyte
        };

        /// <summary>
        /// Write row whose file-side type is byte. The column gives the memory type being written
        /// from.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_byte = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2byte
            ,WriteConvertedData_byte2byte
            ,WriteConvertedData_short2byte
            ,WriteConvertedData_ushort2byte
            ,WriteConvertedData_int2byte
            ,WriteConvertedData_uint2byte
            ,WriteConvertedData_long2byte
            ,WriteConvertedData_ulong2byte
            ,WriteConvertedData_float2byte
            ,WriteConvertedData_double2byte
        };

        /// <summary>
        /// Write row for a short file type. It has ten columns and no datetime slot.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_short = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2short
            ,WriteConvertedData_byte2short
            ,WriteConvertedData_short2short
            ,WriteConvertedData_ushort2short
            ,WriteConvertedData_int2short
            ,WriteConvertedData_uint2short
            ,WriteConvertedData_long2short
            ,WriteConvertedData_ulong2short
            ,WriteConvertedData_float2short
            ,WriteConvertedData_double2short
        };

        /// <summary>
        /// Write row for a ushort file type, in the shared column order.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_ushort = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2ushort
            ,WriteConvertedData_byte2ushort
            ,WriteConvertedData_short2ushort
            ,WriteConvertedData_ushort2ushort
            ,WriteConvertedData_int2ushort
            ,WriteConvertedData_uint2ushort
            ,WriteConvertedData_long2ushort
            ,WriteConvertedData_ulong2ushort
            ,WriteConvertedData_float2ushort
            ,WriteConvertedData_double2ushort
        };

        /// <summary>
        /// Write row for an int file type. Column 4 is the identity case.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_int = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2int
            ,WriteConvertedData_byte2int
            ,WriteConvertedData_short2int
            ,WriteConvertedData_ushort2int
            ,WriteConvertedData_int2int
            ,WriteConvertedData_uint2int
            ,WriteConvertedData_long2int
            ,WriteConvertedData_ulong2int
            ,WriteConvertedData_float2int
            ,WriteConvertedData_double2int
        };

        /// <summary>
        /// Write row for a uint file type, in the shared column order.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_uint = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2uint
            ,WriteConvertedData_byte2uint
            ,WriteConvertedData_short2uint
            ,WriteConvertedData_ushort2uint
            ,WriteConvertedData_int2uint
            ,WriteConvertedData_uint2uint
            ,WriteConvertedData_long2uint
            ,WriteConvertedData_ulong2uint
            ,WriteConvertedData_float2uint
            ,WriteConvertedData_double2uint
        };

        /// <summary>
        /// Write row for a long file type. Column 6 is the identity case.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_long = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2long
            ,WriteConvertedData_byte2long
            ,WriteConvertedData_short2long
            ,WriteConvertedData_ushort2long
            ,WriteConvertedData_int2long
            ,WriteConvertedData_uint2long
            ,WriteConvertedData_long2long
            ,WriteConvertedData_ulong2long
            ,WriteConvertedData_float2long
            ,WriteConvertedData_double2long
        };

        /// <summary>
        /// Write row for a ulong file type, in the shared column order.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_ulong = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2ulong
            ,WriteConvertedData_byte2ulong
            ,WriteConvertedData_short2ulong
            ,WriteConvertedData_ushort2ulong
            ,WriteConvertedData_int2ulong
            ,WriteConvertedData_uint2ulong
            ,WriteConvertedData_long2ulong
            ,WriteConvertedData_ulong2ulong
            ,WriteConvertedData_float2ulong
            ,WriteConvertedData_double2ulong
        };

        /// <summary>
        /// Write row for a float file type. Column 9 narrows from double.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_float = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2float
            ,WriteConvertedData_byte2float
            ,WriteConvertedData_short2float
            ,WriteConvertedData_ushort2float
            ,WriteConvertedData_int2float
            ,WriteConvertedData_uint2float
            ,WriteConvertedData_long2float
            ,WriteConvertedData_ulong2float
            ,WriteConvertedData_float2float
            ,WriteConvertedData_double2float
        };

        /// <summary>
        /// Write row for a double file type. Columns 0 to 8 widen or convert into double.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_double = new WriteDataDelegate[]
        {
            WriteConvertedData_sbyte2double
            ,WriteConvertedData_byte2double
            ,WriteConvertedData_short2double
            ,WriteConvertedData_ushort2double
            ,WriteConvertedData_int2double
            ,WriteConvertedData_uint2double
            ,WriteConvertedData_long2double
            ,WriteConvertedData_ulong2double
            ,WriteConvertedData_float2double
            ,WriteConvertedData_double2double
        };

        /// <summary>
        /// The time64 read row has eleven slots, but only slot 10 (datetime) is filled. Asking this
        /// row for any numeric memory type yields a null delegate.
        /// </summary>
        internal unsafe static ReadDataDelegate[] readFunctionTable_time64 = new ReadDataDelegate[]
        {
            null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,ReadAndConvertData_time64_2_datetime
        };

        /// <summary>
        /// In the time64 write row, only the datetime column is populated. Slots 0 to 9 are null,
        /// so writing numeric memory data into a time64 file finds no delegate here.
        /// </summary>
        internal unsafe static WriteDataDelegate[] writeFunctionTable_time64 = new WriteDataDelegate[]
        {
            null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,null
            ,WriteConvertedData_datetime_2_time64
        };

        /// <summary>
        /// Every read row entry must match this signature. It takes the file buffer as source, the
        /// access descriptor and unit conversion by reference, a sample count, and a raw
        /// destination pointer.
        /// </summary>
        public unsafe delegate void ReadDataDelegate(ByteArrayView source, ref YdfDirectDataAccess access, int sampleCount, void* dest, ref PeldetroUnitConversion conversion);

        /// <summary>
        /// Static field initializers in one file run in textual order. Each row table must stay
        /// declared above this array, or the slot would capture null. The row order must match the
        /// PeldetroDataType values from sbyte_ through time64.
        /// </summary>
        internal static ReadDataDelegate[][] readFunctionTable_bySrc = new ReadDataDelegate[][]
        {
             readFunctionTable_sbyte
            ,readFunctionTable_byte
            ,readFunctionTable_short
            ,readFunctionTable_ushort
            ,readFunctionTable_int
            ,readFunctionTable_uint
            ,readFunctionTable_long
            ,readFunctionTable_ulong
            ,readFunctionTable_float
            ,readFunctionTable_double
            ,readFunctionTable_time64
        };

        /// <summary>
        /// This mirrors ReadDataDelegate with the roles swapped: the file buffer is the destination
        /// and the raw pointer is the source. Every write row entry must match it.
        /// </summary>
        public unsafe delegate void WriteDataDelegate(ByteArrayView dest, ref YdfDirectDataAccess access, int sampleCount, void* source, ref PeldetroUnitConversion conversion);

        /// <summary>
        /// The same initializer-order rule applies here. Each write row must be declared above this
        /// array, and the row order follows PeldetroDataType from sbyte_ through time64.
        /// </summary>
        internal static WriteDataDelegate[][] writeFunctionTable_byDst = new WriteDataDelegate[][]
        {
             writeFunctionTable_sbyte
            ,writeFunctionTable_byte
            ,writeFunctionTable_short
            ,writeFunctionTable_ushort
            ,writeFunctionTable_int
            ,writeFunctionTable_uint
            ,writeFunctionTable_long
            ,writeFunctionTable_ulong
            ,writeFunctionTable_float
            ,writeFunctionTable_double
            ,writeFunctionTable_time64
        };

        /// <summary>
        /// Returns the read row for a file-side type, or null when the type has no row. The caller
        /// then indexes the row by memory type.
        /// </summary>
        internal static ReadDataDelegate[] ReadFunctionTableOrNull(PeldetroDataType peldetroType)
        {
            // null_ is checked first because readFunctionTable_null is not an element of
            // readFunctionTable_bySrc. It is reached only through this branch.
            if (peldetroType == PeldetroDataType.null_)
                return readFunctionTable_null;

            // Both values are cast to byte, but the subtraction happens in int, so types below
            // sbyte_ give a negative index instead of wrapping. For example, short sits two places
            // after sbyte_, giving index 2 and readFunctionTable_short.
            int tableIndex = (byte)peldetroType - (byte)PeldetroDataType.sbyte_;
            // The range check rejects both negative indexes and values past time64, whose index
            // would be 11 or more.
            if (0 <= tableIndex && tableIndex < readFunctionTable_bySrc.Length)
                return readFunctionTable_bySrc[tableIndex];

            // A null return means no read row exists for this type.
            return null;
        }

        internal static WriteDataDelegate[] WriteFunctionTableOrNull(PeldetroDataType peldetroType)
        {
            // This uses the same consecutive-enum assumption as the read lookup, so both lookups
            // must change together if PeldetroDataType is reordered.
            int tableIndex = (byte)peldetroType - (byte)PeldetroDataType.sbyte_;
            // Unlike the read lookup, there is no separate null_ branch. null_ gets a row only if
            // its value falls inside this range.
            if (0 <= tableIndex && tableIndex < writeFunctionTable_byDst.Length)
                return writeFunctionTable_byDst[tableIndex];

            // A null return means no write row exists for this type.
            return null;
        }
    }
}
