/*
 * Holds one value of several numeric kinds, a string or a Time64 timestamp in a tagged struct, and
 * converts it to and from the matching C# types. A PeldetroDataType tag chooses which overlapping
 * field is meaningful, so the readers branch on that tag first. Values come in through the
 * implicit operators, FromT or the raw-bit constructors. They leave through the To* methods, which
 * the outbound implicit operators, To<T> and ChangeType all reuse. NoData reads back as a fixed
 * marker per target type, and FromT with useBadValue turns those same markers back into NoData. A
 * second namespace adds a small options class with default transfer limits.
 */
using System;
using System.Runtime.InteropServices;

using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Mimics the Union type in C++
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PeldetroVariant : IEquatable<PeldetroVariant>
    {
        /// <summary>
        /// Undefined/NoData
        /// </summary>
        public static readonly PeldetroVariant Invalid = new PeldetroVariant() { dataType = PeldetroDataType.NoData };

        /// <summary>
        /// The numeric fields and time64Val all start at offset 0 and share one 8-byte slot, so
        /// writing one overwrites the others. Storing 0x1234 in ushortVal and then reading byteVal
        /// gives 0x34 on a little-endian machine. Only the field that matches dataType holds a
        /// meaningful value.
        /// </summary>
        [FieldOffset(0)]
        byte              byteVal;
        [FieldOffset(0)]
        sbyte             sbyteVal;
        [FieldOffset(0)]
        short             shortVal;
        [FieldOffset(0)]
        ushort            ushortVal;
        [FieldOffset(0)]
        int               intVal;
        [FieldOffset(0)]
        uint              uintVal;
        /// <summary>
        /// longVal is the field the bool operator writes through, and the one ToLong and AreEqual
        /// read for Int64.
        /// </summary>
        [FieldOffset(0)]
        long              longVal;
        [FieldOffset(0)]
        ulong             ulongVal;
        [FieldOffset(0)]
        float             floatVal;
        [FieldOffset(0)]
        double            doubleVal;
        /// <summary>
        /// time64Val is a second name for the bytes of longVal and is read only under the Time64
        /// tag. ToLong returns it unchanged, so a Time64 and an Int64 with the same bits give the
        /// same long.
        /// </summary>
        [FieldOffset(0)]
        long              time64Val;
        /// <summary>
        /// The tag sits at offset 8, just past the 8-byte value slot, so it never overlaps any
        /// value field.
        /// </summary>
        [FieldOffset(8)]
        PeldetroDataType       dataType;
        /// <summary>
        /// The string reference lives at offset 16, apart from the value bytes. The runtime refuses
        /// to load an explicit-layout type in which an object reference overlaps a non-reference
        /// field, so it cannot share offset 0.
        /// </summary>
        [FieldOffset(16)]
        string            stringVal;

        /// <summary>
        /// Writes raw bits through uintVal and labels them with the given tag without converting
        /// them, so the tag decides how they are read: 0x3F800000 tagged ShortReal reads back as
        /// 1.0f. The upper four bytes stay zero because the struct is freshly created.
        /// </summary>
        public static PeldetroVariant ConstructFrom32Bits(uint bitVal, PeldetroDataType dataType)
        {
            return new PeldetroVariant() { dataType = dataType, uintVal = bitVal };
        }

        /// <summary>
        /// This is the 64-bit counterpart of ConstructFrom32Bits: 0x3FF0000000000000 tagged Real
        /// reads back as 1.0, and the same bits tagged Time64 land directly in time64Val.
        /// </summary>
        public static PeldetroVariant ConstructFrom64Bits(ulong bitVal, PeldetroDataType dataType)
        {
            return new PeldetroVariant() { dataType = dataType, ulongVal = bitVal };
        }

        /// <summary>
        /// Get 64-bit binary value for debugging, so no specific data type is assumed.
        /// </summary>
        public ulong Get64BitBinary()
        {
            // Returns all eight shared bytes whatever the tag. A freshly built ShortReal 1.0f
            // gives 0x3F800000, and a variant built by the string operator gives zero because the
            // text is stored elsewhere.
            return ulongVal;
        }

        public static implicit operator PeldetroVariant(string val)
        {
            // A null string is accepted and stored under the String tag, and ToString then returns
            // null rather than an empty string.
            return new PeldetroVariant() { dataType = PeldetroDataType.String, stringVal = val };
        }

        public static implicit operator PeldetroVariant(byte val)
        {
                // The byte goes into the low byte of the shared slot, and the other seven bytes
                // stay zero.
                return new PeldetroVariant() { dataType = PeldetroDataType.Byte, byteVal = val };
        }

        public static implicit operator PeldetroVariant(bool val)
        {
            // A bool is stored as the number 1 or 0 tagged Long, so true compares equal to
            // (PeldetroVariant)1 and cannot be told apart from an int afterwards. The value is
            // written through longVal, and readers use intVal, which sees the same 1 or 0 on a
            // little-endian machine.
            return new PeldetroVariant() { dataType = PeldetroDataType.Long, longVal = val ? 1 : 0 };
        }

        public static implicit operator PeldetroVariant(sbyte val)
        {
            // An sbyte is tagged NumericTypes_Start, and every reader below treats that tag as the
            // sbyte case.
            return new PeldetroVariant() { dataType = PeldetroDataType.NumericTypes_Start, sbyteVal = val };
        }

        public static implicit operator PeldetroVariant(short val)
        {
            return new PeldetroVariant() { dataType = PeldetroDataType.Short, shortVal = val };
        }

        public static implicit operator PeldetroVariant(ushort val)
        {
            // ushort is tagged Word; uint and ulong below take DWord and QWord.
            return new PeldetroVariant() { dataType = PeldetroDataType.Word, ushortVal = val };
        }

        public static implicit operator PeldetroVariant(int val)
        {
            // An int takes the Long tag while a long takes Int64, so (PeldetroVariant)5 and
            // (PeldetroVariant)5L carry different tags and AreEqual reports them unequal.
            return new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = val };
        }

        public static implicit operator PeldetroVariant(uint val)
        {
            return new PeldetroVariant() { dataType = PeldetroDataType.DWord, uintVal = val };
        }

        public static implicit operator PeldetroVariant(long val)
        {
            // A long is tagged Int64, the kind ToLong returns without any cast.
            return new PeldetroVariant() { dataType = PeldetroDataType.Int64, longVal = val };
        }

        public static implicit operator PeldetroVariant(ulong val)
        {
            return new PeldetroVariant() { dataType = PeldetroDataType.QWord, ulongVal = val };
        }

        public static implicit operator PeldetroVariant(float val)
        {
            // This operator never stores NaN under ShortReal: NaN becomes NoData, so float.NaN
            // converts to a value equal to Invalid and IsNull is true. FromT without useBadValue
            // is the path on which NaN stays tagged ShortReal.
            if (float.IsNaN(val))
                return new PeldetroVariant() { dataType = PeldetroDataType.NoData };
            else
                return new PeldetroVariant() { dataType = PeldetroDataType.ShortReal, floatVal = val };
        }

        public static implicit operator PeldetroVariant(double val)
        {
            // The same rule applies to double: NaN becomes NoData, and any other value, infinities
            // included, is tagged Real.
            if (double.IsNaN(val))
                return new PeldetroVariant() { dataType = PeldetroDataType.NoData };
            else
                return new PeldetroVariant() { dataType = PeldetroDataType.Real, doubleVal = val };
        }

        public static implicit operator PeldetroVariant(DateTime val)
        {
            // PlatformSharp turns the DateTime into a Time64 number stored in time64Val. Only
            // ToLong, ToUlong, ToDateTime and ToString read it back; the other To* methods return
            // 0 for Time64.
            return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertDateTimeToTime64(val) };
        }

        /// <summary>
        /// Each To* method follows the same chain: read the field named by the tag, then cast.
        /// Integer casts are unchecked unless the build enables checked arithmetic, so they keep
        /// the low bits: a Long 300 gives 44 and a Short -1 gives 255. Tags that are not listed,
        /// such as Time64, return 0.
        /// </summary>
        public byte ToByte()
        {
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return (byte)sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (byte)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return (byte)ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (byte)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return (byte)uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (byte)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (byte)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                // A NaN can sit under ShortReal only when it was set through FromT or
                // ConstructFrom32Bits, and it yields byte.MaxValue, the same result as NoData.
                // Otherwise Math.Round uses its default midpoint-to-even rule, so 2.5 gives 2 and
                // 3.5 gives 4.
                if (!float.IsNaN(floatVal))
                    return (byte)Math.Round(floatVal);
                else
                    return byte.MaxValue;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                // Real follows the same rounding, so 0.5 gives 0 and 1.5 gives 2.
                if (!double.IsNaN(doubleVal))
                    return (byte)Math.Round(doubleVal);
                else
                    return byte.MaxValue;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (byte)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return byte.MaxValue;
            else
                return 0;
        } // ToByte()

        /// <summary>
        /// ToSbyte mirrors ToByte and returns sbyte.MaxValue for NoData. A string goes through
        /// PeldetroConvert.ParseDouble, and the double is cast without rounding, so a parsed 3.7
        /// becomes 3 while a Real 3.7 becomes 4.
        /// </summary>
        public sbyte ToSbyte()
        {
            // The byte-to-sbyte cast keeps the bit pattern, so a Byte 200 gives -56.
            if (dataType == PeldetroDataType.Byte)
                return (sbyte)byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (sbyte)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return (sbyte)ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (sbyte)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return (sbyte)uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (sbyte)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (sbyte)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                // NaN gives sbyte.MaxValue, the value FromT with useBadValue treats as the sbyte
                // marker for NoData.
                if (!float.IsNaN(floatVal))
                    return (sbyte)Math.Round(floatVal);
                else
                    return sbyte.MaxValue;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                // A Real NaN also returns sbyte.MaxValue, so the ShortReal and Real paths agree.
                if (!double.IsNaN(doubleVal))
                    return (sbyte)Math.Round(doubleVal);
                else
                    return sbyte.MaxValue;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (sbyte)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return sbyte.MaxValue;
            else
                return 0;
        } // ToSbyte()

        /// <summary>
        /// ToShort widens Byte and sbyte without loss and truncates wider kinds. NoData and NaN
        /// give 0x7F7F, the value FromT with useBadValue turns back into NoData for short.
        /// </summary>
        public short ToShort()
        {
            // Byte and sbyte widen exactly, and the Word cast below wraps, so a Word 40000 gives
            // -25536.
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return shortVal;
            else if (dataType == PeldetroDataType.Word)
                return (short)ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (short)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return (short)uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (short)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (short)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                // This 0x7F7F equals the NoData result below, so the returned number alone cannot
                // tell a NaN ShortReal from NoData.
                if (!float.IsNaN(floatVal))
                    return (short)Math.Round(floatVal);
                else
                    return 0x7F7F;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                if (!double.IsNaN(doubleVal))
                    return (short)Math.Round(doubleVal);
                else
                    return 0x7F7F;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (short)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return 0x7F7F;
            else
                return 0;
        } // ToShort()

        /// <summary>
        /// ToUshort returns ushort.MaxValue for NoData and NaN. Negative sources wrap, so a Short
        /// -1 or an sbyte -1 gives 65535, the same number as the NoData result.
        /// </summary>
        public ushort ToUshort()
        {
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return (ushort)sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (ushort)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (ushort)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return (ushort)uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (ushort)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (ushort)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                if (!float.IsNaN(floatVal))
                    return (ushort)Math.Round(floatVal);
                else
                    return ushort.MaxValue;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                if (!double.IsNaN(doubleVal))
                    return (ushort)Math.Round(doubleVal);
                else
                    return ushort.MaxValue;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (ushort)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return ushort.MaxValue;
            else
                return 0;
        } // ToUshort()

        /// <summary>
        /// ToInt narrows DWord, Int64 and QWord by keeping their low 32 bits: a DWord 4294967295
        /// gives -1 and an Int64 0x100000005 gives 5. NoData and NaN give 0x7F7F7F7F.
        /// </summary>
        public int ToInt()
        {
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return intVal;
            else if (dataType == PeldetroDataType.DWord)
                return (int)uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (int)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (int)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                // The value is rounded before the cast, so a ShortReal -2.5 gives -2 and 2.6 gives
                // 3.
                if (!float.IsNaN(floatVal))
                    return (int)Math.Round(floatVal);
                else
                    return 0x7F7F7F7F;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                if (!double.IsNaN(doubleVal))
                    return (int)Math.Round(doubleVal);
                else
                    return 0x7F7F7F7F;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (int)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return 0x7F7F7F7F;
            else
                return 0;
        } // ToInt()

        /// <summary>
        /// ToBool is true for any nonzero ToInt result. NoData therefore gives true through its
        /// 0x7F7F7F7F marker, a Real 0.4 rounds to 0 and gives false, and a Time64 always gives
        /// false.
        /// </summary>
        public bool ToBool()
        {
            return ToInt() != 0;
        }

        /// <summary>
        /// Recommend using ToInt() instead, because 4 bytes signed integer (PeldetroDataType.Long) is more widely used 
        /// in applications compare to 1, 2 and 4 bytes unsigned integer.
        /// </summary>
        public uint ToUint()
        {
            // Negative sources are sign-extended and then reinterpreted, so a Long -1 and a Short
            // -1 both give 4294967295, the same number as the NoData result uint.MaxValue.
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return (uint)sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (uint)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (uint)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (uint)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (uint)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                if (!float.IsNaN(floatVal))
                    return (uint)Math.Round(floatVal);
                else
                    return uint.MaxValue;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                if (!double.IsNaN(doubleVal))
                    return (uint)Math.Round(doubleVal);
                else
                    return uint.MaxValue;
            }
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (uint)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return uint.MaxValue;
            else
                return 0;
        } // ToUint()

        /// <summary>
        /// Recommend using ToLong() instead, because 8 bytes signed integer (PeldetroDataType.Int64) is more widely used 
        /// in applications compare to 1, 2, 4, and 8 bytes unsigned integer (PeldetroDataType.DWord, PeldetroDataType.QWord only)
        /// </summary>
        public long ToLong()
        {
            // ToLong holds every integer kind exactly except QWord values above long.MaxValue,
            // which wrap negative: ulong.MaxValue gives -1. Time64 returns its raw number, and
            // NoData and NaN give 0x7F7F7F7F7F7F7F7F.
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return intVal;
            else if (dataType == PeldetroDataType.DWord)
                return uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return longVal;
            else if (dataType == PeldetroDataType.QWord)
                return (long)ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                // A float carries about seven significant digits, so a ShortReal 123456789f
                // already holds 123456792 before rounding.
                if (!float.IsNaN(floatVal))
                    return (long)Math.Round(floatVal);
                else
                    return 0x7F7F7F7F7F7F7F7F;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                // Real values round to even before the cast, so 2.5 gives 2 and -2.5 gives -2.
                if (!double.IsNaN(doubleVal))
                    return (long)Math.Round(doubleVal);
                else
                    return 0x7F7F7F7F7F7F7F7F;
            }
            else if (dataType == PeldetroDataType.Time64)
                return time64Val;
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (long)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return 0x7F7F7F7F7F7F7F7F;
            else
                return 0;
        }

        /// <summary>
        /// You should use ToLong() in general, because it supports all integers (byte, short, int, long) and has more functionalities
        /// </summary>
        public ulong ToUlong()
        {
            // ToUlong mirrors ToLong and returns ulong.MaxValue for NoData. A negative Int64 -1
            // gives ulong.MaxValue, and Time64 gives its raw number reinterpreted as unsigned.
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return (ulong)sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (ulong)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (ulong)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return (ulong)longVal;
            else if (dataType == PeldetroDataType.QWord)
                return ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
            {
                if (!float.IsNaN(floatVal))
                    return (ulong)Math.Round(floatVal);
                else
                    return ulong.MaxValue;
            }
            else if (dataType == PeldetroDataType.Real)
            {
                if (!double.IsNaN(doubleVal))
                    return (ulong)Math.Round(doubleVal);
                else
                    return ulong.MaxValue;
            }
            else if (dataType == PeldetroDataType.Time64)
                return (ulong)time64Val;
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (ulong)PeldetroConvert.ParseDouble(stringVal, 0);
            else if (dataType == PeldetroDataType.NoData)
                return ulong.MaxValue;
            else
                return 0;
        } // ToUlong()

        /// <summary>
        /// ToFloat keeps the sign of each source but loses precision above 2^24, so a DWord
        /// 16777217 gives 16777216. NoData gives float.NaN rather than a marker number, and a
        /// string goes through ParseDouble before it is narrowed.
        /// </summary>
        public float ToFloat()
        {
            if (dataType == PeldetroDataType.Byte)
                return (float)byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return (float)sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return (float)shortVal;
            else if (dataType == PeldetroDataType.Word)
                return (float)ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return (float)intVal;
            else if (dataType == PeldetroDataType.DWord)
                return uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return longVal;
            else if (dataType == PeldetroDataType.QWord)
                return ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
                return floatVal;
            else if (dataType == PeldetroDataType.Real)
                return (float)doubleVal;
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return (float)((float)PeldetroConvert.ParseDouble(stringVal, 0));
            else if (dataType == PeldetroDataType.NoData)
                return float.NaN;                // No Data
            else
                return 0;
        }

        public double ToDouble()
        {
            if (dataType == PeldetroDataType.Byte)
                return byteVal;
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal;
            else if (dataType == PeldetroDataType.Short)
                return shortVal;
            else if (dataType == PeldetroDataType.Word)
                return ushortVal;
            else if (dataType == PeldetroDataType.Long)
                return intVal;
            else if (dataType == PeldetroDataType.DWord)
                return uintVal;
            else if (dataType == PeldetroDataType.Int64)
                return longVal;
            else if (dataType == PeldetroDataType.QWord)
                return ulongVal;
            else if (dataType == PeldetroDataType.ShortReal)
                return floatVal;
            else if (dataType == PeldetroDataType.Real)
                return doubleVal;
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return PeldetroConvert.ParseDouble(stringVal, Double.NaN);
            else if (dataType == PeldetroDataType.NoData)
                return Double.NaN;                // No Data
            else
                return 0;
        } // ToDouble()

        /// <summary>
        /// ToDateTime reads only Time64 and strings. Every other kind, NoData included, yields the
        /// same fixed DateTime that strings pass as ParseDateTime's second argument.
        /// </summary>
        public DateTime ToDateTime()
        {
            if (dataType == PeldetroDataType.Time64)
                return PlatformSharp.ConvertTime64ToDateTime(time64Val);
            else if (dataType == PeldetroDataType.String || dataType == PeldetroDataType.FixedString)
                return PeldetroConvert.ParseDateTime(stringVal, new DateTime(2000, 1, 1));
            else
                return new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// String Representation.
        /// </summary>
        public override string ToString()
        {
            // An empty format makes Time64 use PeldetroConvert.ToString rather than DateTime
            // formatting.
            return ToString("");
        }

        /// <summary>
        /// String Representation.
        /// </summary>
        public string ToString(string format)
        {
            // String ignores the format. FixedString is not
            // listed and gives an empty string. NoData gives "NULL". Numeric kinds format with the
            // current culture.
            if (dataType == PeldetroDataType.String)
                return stringVal;
            else if (dataType == PeldetroDataType.Byte)
                return byteVal.ToString(format);
            else if (dataType == PeldetroDataType.NumericTypes_Start)
                return sbyteVal.ToString(format);
            else if (dataType == PeldetroDataType.Short)
                return shortVal.ToString(format);
            else if (dataType == PeldetroDataType.Word)
                return ushortVal.ToString(format);
            else if (dataType == PeldetroDataType.Long)
                return intVal.ToString(format);
            else if (dataType == PeldetroDataType.DWord)
                return uintVal.ToString(format);
            else if (dataType == PeldetroDataType.Int64)
                return longVal.ToString(format);
            else if (dataType == PeldetroDataType.QWord)
                return ulongVal.ToString(format);
            else if (dataType == PeldetroDataType.ShortReal)
                return floatVal.ToString(format);
            else if (dataType == PeldetroDataType.Real)
                return doubleVal.ToString(format);
            else if (dataType == PeldetroDataType.Time64)
            {
                var time = PlatformSharp.ConvertTime64ToDateTime(time64Val);
                // A null or empty format selects PeldetroConvert's own rendering. Any other format
                // goes to DateTime.ToString.
                return (format == null || format.Length == 0) ? PeldetroConvert.ToString(time) : time.ToString(format);
            }
            else if (dataType == PeldetroDataType.NoData)
                return "NULL";
            else
                return "";
        } // ToString()

        /// <summary>
        /// Convert to ByteArray
        /// </summary>
        public ByteArrayView ToByteArray()
        {
            // The size comes from PeldetroDataSize, so a string takes its character count plus 2:
            // "abc" gives 5 bytes.
            var ar = new ByteArrayView(PeldetroDataSize);
            ar.Write(0, this);
            return ar;
        }

        /// <summary>
        /// Converting out to string goes through ToString(), so a Time64 uses PeldetroConvert's
        /// rendering and a null String stays null.
        /// </summary>
        public static implicit operator string(PeldetroVariant val)
        {
            return val.ToString();
        }
        /// <summary>
        /// The outbound operators are implicit, so assigning a variant to a numeric variable
        /// applies the truncating and marker rules of the matching To* method with no cast visible
        /// at the call site.
        /// </summary>
        public static implicit operator byte(PeldetroVariant val)
        {
            return val.ToByte();
        }
        public static implicit operator sbyte(PeldetroVariant val)
        {
            return val.ToSbyte();
        }
        public static implicit operator short(PeldetroVariant val)
        {
            return val.ToShort();
        }
        public static implicit operator ushort(PeldetroVariant val)
        {
            return val.ToUshort();
        }
        public static implicit operator int(PeldetroVariant val)
        {
            return val.ToInt();
        }
        /// <summary>
        /// The bool conversion uses ToBool, so if (v) is true for a NoData variant.
        /// </summary>
        public static implicit operator bool(PeldetroVariant val)
        {
            return val.ToBool();
        }
        public static implicit operator uint(PeldetroVariant val)
        {
            return val.ToUint();
        }
        /// <summary>
        /// A long taken from a Time64 variant is the raw stored Time64 number.
        /// </summary>
        public static implicit operator long(PeldetroVariant val)
        {
            return val.ToLong();
        }
        public static implicit operator ulong(PeldetroVariant val)
        {
            return val.ToUlong();
        }
        public static implicit operator float(PeldetroVariant val)
        {
            return val.ToFloat();
        }
        public static implicit operator double(PeldetroVariant val)
        {
            return val.ToDouble();
        }
        /// <summary>
        /// A DateTime taken from any kind other than Time64 or String gives the fixed default value
        /// rather than throwing.
        /// </summary>
        public static implicit operator DateTime(PeldetroVariant val)
        {
            return val.ToDateTime();
        }

        /// <summary>
        /// Only the NoData tag counts, so a ShortReal NaN built by FromT and a Long holding
        /// 0x7F7F7F7F are not null.
        /// </summary>
        public bool IsNull { get { return dataType == PeldetroDataType.NoData; } }

        /// <summary>
        /// The value is boxed and unboxed because a generic T allows no direct conversion. The type
        /// checks are exact, so a nullable, an enum or PeldetroVariant itself falls through to
        /// default(T).
        /// </summary>
        public T To<T>()
        {
            // Dispatch matches typeof(T) exactly, from string down to DateTime; the first match
            // boxes the result and unboxes it as T.
            Type type = typeof(T);
            // To<bool>() computes ToInt() != 0 directly, so it agrees with ToBool and gives true
            // for NoData. To<TimeSpan>() has no match and returns default(TimeSpan), although
            // FromT accepts TimeSpan.
            if (type == typeof(string))
                return (T)((object)this.ToString());
            else if (type == typeof(byte))
                return (T)((object)this.ToByte());
            else if (type == typeof(sbyte))
                return (T)((object)this.ToSbyte());
            else if (type == typeof(short))
                return (T)((object)this.ToShort());
            else if (type == typeof(ushort))
                return (T)((object)this.ToUshort());
            else if (type == typeof(int))
                return (T)((object)this.ToInt());
            else if (type == typeof(uint))
                return (T)((object)this.ToUint());
            else if (type == typeof(long))
                return (T)((object)this.ToLong());
            else if (type == typeof(ulong))
                return (T)((object)this.ToUlong());
            else if (type == typeof(float))
                return (T)((object)this.ToFloat());
            else if (type == typeof(double))
                return (T)((object)this.ToDouble());
            else if (type == typeof(bool))
                return (T)((object)(this.ToInt() != 0 ? true : false));
            else if (type == typeof(DateTime))
                return (T)((object)this.ToDateTime());
            else
                return default(T);
        }

        /// <summary>
        /// Unlike the implicit operators, this keeps NaN under ShortReal or Real and treats marker
        /// values as data. DateTime and TimeSpan both produce Time64, so the tag does not tell them
        /// apart. An unsupported T returns new PeldetroVariant(), whose tag is the enum's zero
        /// member.
        /// </summary>
        public static PeldetroVariant FromT<T>(T val)
        {
            // The type tests run in order and stop at the first exact match. Each branch unboxes
            // val to its own type, which cannot fail because the match has just shown that T is
            // that type.
            Type type = typeof(T);
            // A string keeps null as given. TimeSpan goes through PlatformSharp's TimeSpan
            // conversion but shares the Time64 tag, so ToDateTime later converts it with
            // ConvertTime64ToDateTime like any other Time64.
            if (type == typeof(string))
                return new PeldetroVariant() { dataType = PeldetroDataType.String, stringVal = (string)((object)val) };
            else if (type == typeof(byte))
                return new PeldetroVariant() { dataType = PeldetroDataType.Byte, byteVal = (byte)((object)val) };
            else if (type == typeof(sbyte))
                return new PeldetroVariant() { dataType = PeldetroDataType.NumericTypes_Start, sbyteVal = (sbyte)((object)val) };
            else if (type == typeof(short))
                return new PeldetroVariant() { dataType = PeldetroDataType.Short, shortVal = (short)((object)val) };
            else if (type == typeof(ushort))
                return new PeldetroVariant() { dataType = PeldetroDataType.Word, ushortVal = (ushort)((object)val) };
            else if (type == typeof(int))
                return new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = (int)((object)val) };
            else if (type == typeof(uint))
                return new PeldetroVariant() { dataType = PeldetroDataType.DWord, uintVal = (uint)((object)val) };
            else if (type == typeof(long))
                return new PeldetroVariant() { dataType = PeldetroDataType.Int64, longVal = (long)((object)val) };
            else if (type == typeof(ulong))
                return new PeldetroVariant() { dataType = PeldetroDataType.QWord, ulongVal = (ulong)((object)val) };
            else if (type == typeof(float))
                return new PeldetroVariant() { dataType = PeldetroDataType.ShortReal, floatVal = (float)((object)val) };
            else if (type == typeof(double))
                return new PeldetroVariant() { dataType = PeldetroDataType.Real, doubleVal = (double)((object)val) };
            else if (type == typeof(DateTime))
                return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertDateTimeToTime64((DateTime)((object)val)) };
            else if (type == typeof(TimeSpan))
                return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertTimeSpanToTime64((TimeSpan)((object)val)) };
            else if (type == typeof(PeldetroVariant))
                return (PeldetroVariant)((object)val);
            else if (type == typeof(bool))  // bool must be the last one because it's implicitly convertible to integers in C/C++
                return new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = (bool)((object)val) == true ? 1 : 0 };
            else
                return new PeldetroVariant();
        }

        /// <param name="useBadValue"> Use PeldetroDataType.NoData for bad values as defined by the PELDETRO (used in PeldetroSystem only) </param>
        public static PeldetroVariant FromT<T>(T val, bool useBadValue)
        {
            // The dispatch is the same as in FromT<T>(T), but each integer and floating branch
            // first stores the value under its normal tag. When useBadValue is true, it then
            // relabels the value NoData if it equals that type's marker. The markers match the
            // NoData results of the To* methods, so a NoData value survives a round trip such as
            // FromT(v.ToInt(), true).
            Type type = typeof(T);
            if (type == typeof(string))
                return new PeldetroVariant() { dataType = PeldetroDataType.String, stringVal = (string)((object)val) };
            else if (type == typeof(byte))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Byte, byteVal = (byte)((object)val) };
                // Only the tag changes and byteVal keeps 255, which AreEqual ignores because
                // NoData variants compare equal without looking at the value.
                if (useBadValue && var.byteVal == byte.MaxValue)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(sbyte))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.NumericTypes_Start, sbyteVal = (sbyte)((object)val) };
                // sbyte uses sbyte.MaxValue as its marker, so 127 never arrives as ordinary data
                // on this path.
                if (useBadValue && var.sbyteVal == sbyte.MaxValue)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(short))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Short, shortVal = (short)((object)val) };
                // For short the marker is 0x7F7F rather than short.MaxValue, matching ToShort, so
                // 32767 passes through as ordinary data.
                if (useBadValue && var.shortVal == 0x7F7F)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(ushort))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Word, ushortVal = (ushort)((object)val) };
                // The unsigned kinds use their MaxValue as the marker, so a Word 65535 becomes
                // NoData.
                if (useBadValue && var.ushortVal == ushort.MaxValue)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(int))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = (int)((object)val) };
                // For int the marker is 0x7F7F7F7F, so int.MaxValue stays a Long.
                if (useBadValue && var.intVal == 0x7F7F7F7F)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(uint))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.DWord, uintVal = (uint)((object)val) };
                if (useBadValue && var.uintVal == uint.MaxValue)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(long))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Int64, longVal = (long)((object)val) };
                // Int64 uses the 0x7F pattern repeated across all eight bytes, the same number
                // ToLong returns for NoData.
                if (useBadValue && var.longVal == 0x7F7F7F7F7F7F7F7F)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(ulong))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.QWord, ulongVal = (ulong)((object)val) };
                if (useBadValue && var.ulongVal == ulong.MaxValue)
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(float))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.ShortReal, floatVal = (float)((object)val) };
                // Floating kinds have no numeric marker and only NaN counts. With useBadValue
                // false, NaN stays tagged ShortReal, unlike with the implicit float operator.
                if (useBadValue && float.IsNaN(var.floatVal))
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(double))
            {
                var var = new PeldetroVariant() { dataType = PeldetroDataType.Real, doubleVal = (double)((object)val) };
                if (useBadValue && double.IsNaN(var.doubleVal))
                    var.dataType = PeldetroDataType.NoData;
                return var;
            }
            else if (type == typeof(DateTime))
                return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertDateTimeToTime64((DateTime) ((object) val)) };
            else if (type == typeof(TimeSpan))
                return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertTimeSpanToTime64((TimeSpan) ((object) val)) };
            else if (type == typeof(PeldetroVariant))
                return (PeldetroVariant)((object)val);
            else if (type == typeof(bool))  // bool must be the last one because it's implicitly convertible to integers in C/C++
                return new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = (bool)((object)val) == true ? 1 : 0 };
            else
                return new PeldetroVariant();
        } // FromT()

        /// <exception cref="C4Exception"> Unknown DataType </exception>
        public PeldetroVariant ChangeType(PeldetroDataType newDataType)
        {
            // Converting to the current tag returns the variant unchanged, so a ShortReal NaN
            // stays as it is instead of passing through the float operator, which would turn it
            // into NoData.
            if (newDataType == dataType)
                return this;

            // Each branch reads with the matching To* method and wraps the result with the
            // matching implicit operator, so the To* rules apply. NoData changed to Long gives a
            // Long holding 0x7F7F7F7F, not NoData, and a Real NaN changed to ShortReal becomes
            // NoData. String goes through ToString, so an Int64 12 becomes "12".
            if (newDataType == PeldetroDataType.String)
                return (PeldetroVariant)ToString();
            else if (newDataType == PeldetroDataType.Byte)
                return (PeldetroVariant)ToByte();
            else if (newDataType == PeldetroDataType.NumericTypes_Start)
                return (PeldetroVariant)ToSbyte();
            else if (newDataType == PeldetroDataType.Short)
                return (PeldetroVariant)ToShort();
            else if (newDataType == PeldetroDataType.Word)
                return (PeldetroVariant)ToUshort();
            else if (newDataType == PeldetroDataType.Long)
                return (PeldetroVariant)ToInt();
            else if (newDataType == PeldetroDataType.DWord)
                return (PeldetroVariant)ToUint();
            else if (newDataType == PeldetroDataType.Int64)
                return (PeldetroVariant)ToLong();
            else if (newDataType == PeldetroDataType.QWord)
                return (PeldetroVariant)ToUlong();
            else if (newDataType == PeldetroDataType.ShortReal)
                return (PeldetroVariant)ToFloat();
            else if (newDataType == PeldetroDataType.Real)
                return (PeldetroVariant)ToDouble();
            else if (newDataType == PeldetroDataType.Time64)
                return (PeldetroVariant)ToDateTime();
            else if (newDataType == PeldetroDataType.NoData)
                return new PeldetroVariant();

            // This is reached for any target tag that is not listed above, FixedString among them.
            throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
        } // ChangeType()

        public PeldetroDataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                // Assigning this replaces the tag and the value together, so setting DataType
                // converts the value rather than relabelling its bits. A Long 5 set to Real
                // becomes 5.0, and an unsupported tag throws before anything changes.
                this = ChangeType(value);
            }
        }

        public int PeldetroDataSize
        {
            get
            {
                // A string takes its character count plus 2 and needs a non-null stringVal. Other
                // kinds take a fixed size from PeldetroHelp.
                if (dataType == PeldetroDataType.String)
                    return stringVal.Length + 2;
                else
                    return PeldetroHelp.DataSize(dataType);
            }
        }

        public bool IsInteger32Enough
        {
            get
            {
                // Depends on the declaration order of PeldetroDataType: any numeric kind declared
                // at or before Long counts, so reordering the enum changes the result.
                return PeldetroDataType_Help.IsNumeric(dataType) && (int)dataType <= (int)PeldetroDataType.Long;
            }
        }

        public static bool operator == (PeldetroVariant a, PeldetroVariant b)
        {
            // Tag and value must both match, so (PeldetroVariant)5 != (PeldetroVariant)5L.
            return PeldetroVariant.AreEqual(a, b);
        }

        public static bool operator != (PeldetroVariant a, PeldetroVariant b)
        {
            return !PeldetroVariant.AreEqual(a, b);
        }

        /// <summary>
        /// Equals, both operators and the object override all reduce to AreEqual, so they agree on
        /// how NaN and NoData are handled.
        /// </summary>
        public bool Equals(PeldetroVariant other)
        {
            return PeldetroVariant.AreEqual(this, other);
        }

        /// <summary>
        /// A boxed variant compares by value; any other object, including a boxed int holding the
        /// same number, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PeldetroVariant)
                return Equals((PeldetroVariant)obj);
            return false;
        }

        /// <summary>
        /// Hashes the eight shared value bytes and ignores the tag and the string reference. A Long
        /// 5 and an Int64 5 therefore hash alike on a little-endian machine though they are
        /// unequal, which a hash is allowed to do.
        /// </summary>
        public override int GetHashCode()
        {
            return time64Val.GetHashCode();
        }

        /// <summary>
        /// The tags must match before any value is compared. Then the field for that tag is
        /// compared with ==, and bytes outside that field are never examined.
        /// </summary>
        public static bool AreEqual(PeldetroVariant left, PeldetroVariant right)
        {
            if (left.dataType != right.dataType)
                return false;

            switch (left.dataType)
            {
            // All NoData variants are equal, whatever bits their value slot still holds, such as
            // the bits left by FromT with useBadValue.
            case PeldetroDataType.NoData:
                return true;
            // String == is an ordinal, case-sensitive comparison, and two null strings compare
            // equal.
            case PeldetroDataType.String:
                return left.stringVal == right.stringVal;
            case PeldetroDataType.Byte:
                return left.byteVal == right.byteVal;
            case PeldetroDataType.NumericTypes_Start:
                return left.sbyteVal == right.sbyteVal;
            case PeldetroDataType.Short:
                return left.shortVal == right.shortVal;
            case PeldetroDataType.Word:
                return left.ushortVal == right.ushortVal;
            case PeldetroDataType.Long:
                return left.intVal == right.intVal;
            case PeldetroDataType.DWord:
                return left.uintVal == right.uintVal;
            case PeldetroDataType.Int64:
                return left.longVal == right.longVal;
            case PeldetroDataType.QWord:
                return left.ulongVal == right.ulongVal;
            case PeldetroDataType.ShortReal:
                // Both NaN are the same value
                return left.floatVal == right.floatVal || (float.IsNaN(left.floatVal) && float.IsNaN(right.floatVal));
            // Real follows the ShortReal rule: NaN equals NaN, and 0.0 equals -0.0 because ==
            // treats them alike.
            case PeldetroDataType.Real:
                return left.doubleVal == right.doubleVal || (double.IsNaN(left.doubleVal) && double.IsNaN(right.doubleVal));
            case PeldetroDataType.Time64:
                return left.time64Val == right.time64Val;
            default:
                return false;
            } // switch
        } // AreEqual()
    } // class PeldetroVariant

} // namespace 

namespace CALDAREX.Valvazo
{
    /// <summary>
    /// Three public fields with default transfer limits and no behaviour of their own.
    /// </summary>
    public class ValvazoTransferOptions
    {
        /// <summary>
        /// The field is a ushort, so the largest chunk size it can hold is 65535; the default is
        /// 4096.
        /// </summary>
        public ushort maxChunkSize = 4096;
        public int maxPendingChunks = 4;
        /// <summary>
        /// The value is in milliseconds, so the default 60000 is 60 seconds.
        /// </summary>
        public int packetTimeoutMs = 60000;
    }
}
