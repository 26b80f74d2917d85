/*
 * Stores one tagged value of any Peldetro data type in a fixed-layout struct, with all numeric
 * fields laid over the same eight bytes, the type tag after them and a separate string reference.
 * Values come in through implicit conversions, FromT<T> or the raw-bit constructors, which set the
 * tag and write one field. They go out through the To* methods, which pick the field to read by
 * the tag and cast it to the requested type. ChangeType and To<T> route through those same
 * methods, so the conversion rules live in the To* and ToString chains. Only the field matching
 * dataType holds a meaningful value.
 */
using System;
using System.Runtime.InteropServices;

namespace CALDAREX.Peldetro {
  /// <summary>
  /// Explicit layout lets one eight-byte slot serve every numeric type: writing intVal and then
  /// reading longVal reinterprets the same memory rather than converting it. The tag sits at offset
  /// 8 and the string reference at offset 16, so text never overlaps the numeric bits.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct PeldetroVariant
  {
    // Fields below share memory
    [FieldOffset(0)]
    byte byteVal;
    [FieldOffset(0)]
    sbyte sbyteVal;
    [FieldOffset(0)]
    short shortVal;
    [FieldOffset(0)]
    ushort ushortVal;
    [FieldOffset(0)]
    int intVal;
    [FieldOffset(0)]
    uint uintVal;
    [FieldOffset(0)]
    Int64 longVal;
    [FieldOffset(0)]
    UInt64 ulongVal;
    /// <summary>
    /// Occupies only the first four bytes, so storing a float leaves the upper four bytes as they
    /// were, which is zero for a fresh struct.
    /// </summary>
    [FieldOffset(0)]
    float floatVal;
    [FieldOffset(0)]
    double doubleVal;
    /// <summary>
    /// Shares storage with longVal and holds the PlatformSharp time encoding; it is read only when
    /// dataType is Time64.
    /// </summary>
    [FieldOffset(0)]
    Int64 time64Val;

    //This field is after the dataSpecific part
    [FieldOffset(8)]
    PeldetroDataType dataType;

    //This is always the same even for Variant of Variant
    [FieldOffset(16)]
    string stringVal;

    /// <summary>
    /// Writes only the first four bytes of the overlay, and the rest stay zero from the new struct,
    /// so on a little-endian platform GetBits64 returns val32 unchanged. The tag is taken as given,
    /// so passing ShortReal with a float's bit pattern makes ToFloat return that float.
    /// </summary>
    public static PeldetroVariant Construct32FromBits(uint val32, PeldetroDataType dataType) {
      var toRet = new PeldetroVariant();
      toRet.dataType = dataType;
      toRet.uintVal = val32;
      return toRet;
    }
    /// <summary>
    /// Fills all eight bytes with val64 and trusts the caller's tag, with nothing checking that the
    /// bits suit the type; a 32-bit tag makes the readers look at only part of them.
    /// </summary>
    public static PeldetroVariant Construct64FromBits(UInt64 val64, PeldetroDataType dataType) {
      var toRet = new PeldetroVariant();
      toRet.dataType = dataType;
      toRet.ulongVal = val64;
      return toRet;
    }
    /// <summary>
    /// Returns the raw overlay whatever the tag, without conversion; for a String variant it is
    /// zero, since the text is held in the separate reference.
    /// </summary>
    public UInt64 GetBits64() {
      return this.ulongVal;
    }

    #region Construct from
    /// <summary>
    /// A null string still yields a String-tagged variant, and ToString then hands back that null.
    /// </summary>
    public static implicit operator PeldetroVariant(string val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.String;
      toRet.stringVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(byte val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Byte;
      toRet.byteVal = val;
      return toRet;
    }
    /// <summary>
    /// Signed bytes carry the NumericTypes_Start tag, and the readers, FromT and ChangeType all use
    /// that same tag for sbyte, so changing it means changing all of them together.
    /// </summary>
    public static implicit operator PeldetroVariant(sbyte val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.NumericTypes_Start;
      toRet.sbyteVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(short val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Short;
      toRet.shortVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(ushort val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Word;
      toRet.ushortVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(int val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Long;
      toRet.intVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(uint val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.DWord;
      toRet.uintVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(Int64 val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Int64;
      toRet.longVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(UInt64 val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.QWord;
      toRet.ulongVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(float val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.ShortReal;
      toRet.floatVal = val;
      return toRet;
    }
    public static implicit operator PeldetroVariant(double val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Real;
      toRet.doubleVal = val;
      return toRet;
    }
    /// <summary>
    /// PlatformSharp encodes the DateTime into time64Val; ToDateTime and ToString decode it with
    /// the matching PlatformSharp call.
    /// </summary>
    public static implicit operator PeldetroVariant(DateTime val) {
      var toRet = new PeldetroVariant();
      toRet.dataType = PeldetroDataType.Time64;
      toRet.time64Val = PlatformSharp.ConvertDateTimeToTime64(val);
      return toRet;
    }
    #endregion

    /// <summary>
    /// Picks the stored field by tag and casts it down. Integer casts keep only the low bits in the
    /// default unchecked context, so Long 300 gives 44 and sbyte -1 gives 255. Reals go through
    /// Math.Round, which rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. Text is parsed by
    /// PeldetroConvert.ParseDouble with 0.0 passed in and then truncated by the cast, so a parsed
    /// 12.7 gives 12, not 13. Any other tag, such as Time64 or NoData, gives 0. The integer readers
    /// below follow the same order and rules.
    /// </summary>
    public byte ToByte() {
      if (this.dataType == PeldetroDataType.Byte)
        return this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (byte)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (byte)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (byte)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (byte)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (byte)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (byte)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (byte)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (byte)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (byte)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (byte)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Same chain with a signed result: Byte 200 wraps to -56.
    /// </summary>
    public sbyte ToSbyte() {
      if (this.dataType == PeldetroDataType.Byte)
        return (sbyte)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (sbyte)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (sbyte)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (sbyte)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (sbyte)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (sbyte)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (sbyte)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (sbyte)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (sbyte)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (sbyte)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (sbyte)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Word values above 32767 wrap, so 40000 becomes -25536.
    /// </summary>
    public short ToShort() {
      if (this.dataType == PeldetroDataType.Byte)
        return (short)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (short)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (short)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (short)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (short)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (short)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (short)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (short)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (short)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (short)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (short)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Short -1 becomes 65535 because the cast keeps the bit pattern.
    /// </summary>
    public ushort ToUshort() {
      if (this.dataType == PeldetroDataType.Byte)
        return (ushort)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (ushort)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (ushort)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (ushort)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (ushort)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (ushort)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (ushort)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (ushort)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (ushort)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (ushort)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (ushort)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// DWord values above int.MaxValue wrap, so 3000000000 becomes -1294967296.
    /// </summary>
    public int ToInt() {
      if (this.dataType == PeldetroDataType.Byte)
        return (int)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (int)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (int)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (int)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (int)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (int)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (int)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (int)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (int)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (int)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (int)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Negative signed values wrap, so Long -1 becomes 4294967295; sbyte and Short are
    /// sign-extended first, so -1 from either gives the same result.
    /// </summary>
    public uint ToUint() {
      if (this.dataType == PeldetroDataType.Byte)
        return (uint)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (uint)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (uint)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (uint)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (uint)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (uint)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (uint)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (uint)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (uint)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (uint)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (uint)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Every source fits except QWord, where values above Int64.MaxValue come out negative; for
    /// example, 2^63 gives Int64.MinValue.
    /// </summary>
    public Int64 ToLong() {
      if (this.dataType == PeldetroDataType.Byte)
        return (Int64)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (Int64)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (Int64)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (Int64)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (Int64)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (Int64)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (Int64)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (Int64)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (Int64)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (Int64)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (Int64)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Signed sources are sign-extended and reinterpreted, so Int64 -1 or sbyte -1 gives
    /// 18446744073709551615.
    /// </summary>
    public UInt64 ToUlong() {
      if (this.dataType == PeldetroDataType.Byte)
        return (UInt64)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (UInt64)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (UInt64)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (UInt64)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (UInt64)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (UInt64)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (UInt64)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (UInt64)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (UInt64)System.Math.Round(this.floatVal);
      if (this.dataType == PeldetroDataType.Real)
        return (UInt64)System.Math.Round(this.doubleVal);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (UInt64)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      return 0;
    }

    /// <summary>
    /// Reals are converted without rounding, unlike in the integer readers, and wide integers lose
    /// precision: Long 16777217 becomes 16777216. NoData maps to NaN so callers can tell it from
    /// zero, while Time64 and other tags still give 0.
    /// </summary>
    public float ToFloat() {
      if (this.dataType == PeldetroDataType.Byte)
        return (float)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (float)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (float)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (float)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (float)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (float)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (float)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (float)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (float)this.floatVal;
      if (this.dataType == PeldetroDataType.Real)
        return (float)this.doubleVal;
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (float)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      if (this.dataType == PeldetroDataType.NoData)
        return float.NaN;
      return 0.0f;
    }

    /// <summary>
    /// Works like ToFloat in double precision: Int64 and QWord values above 2^53 can lose their
    /// lowest bits, and NoData gives NaN.
    /// </summary>
    public double ToDouble() {
      if (this.dataType == PeldetroDataType.Byte)
        return (double)this.byteVal;
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return (double)this.sbyteVal;
      if (this.dataType == PeldetroDataType.Short)
        return (double)this.shortVal;
      if (this.dataType == PeldetroDataType.Word)
        return (double)this.ushortVal;
      if (this.dataType == PeldetroDataType.Long)
        return (double)this.intVal;
      if (this.dataType == PeldetroDataType.DWord)
        return (double)this.uintVal;
      if (this.dataType == PeldetroDataType.Int64)
        return (double)this.longVal;
      if (this.dataType == PeldetroDataType.QWord)
        return (double)this.ulongVal;
      if (this.dataType == PeldetroDataType.ShortReal)
        return (double)this.floatVal;
      if (this.dataType == PeldetroDataType.Real)
        return (double)this.doubleVal;
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return (double)PeldetroConvert.ParseDouble(this.stringVal, 0.0);
      if (this.dataType == PeldetroDataType.NoData)
        return double.NaN;
      return 0.0;
    }

    /// <summary>
    /// Only Time64 and text tags yield a real date. Text goes through PeldetroConvert.ParseDateTime
    /// with the same fixed DateTime passed in that every other tag, numeric ones included, returns.
    /// </summary>
    public DateTime ToDateTime() {
      if (this.dataType == PeldetroDataType.Time64)
        return PlatformSharp.ConvertTime64ToDateTime(this.time64Val);
      if (this.dataType == PeldetroDataType.String || this.dataType == PeldetroDataType.FixedString)
        return PeldetroConvert.ParseDateTime(this.stringVal, new DateTime(2000, 1, 1));
      return new DateTime(2000, 1, 1);
    }

    #region ToString
    /// <summary>
    /// The empty format sends Time64 values to PeldetroConvert.ToString and gives numeric values
    /// their general format, since an empty string means the same as "G" in .NET.
    /// </summary>
    public override string ToString() {
      return this.ToString("");
    }

    /// <summary>
    /// Numeric tags are formatted with the current culture, so a ShortReal 1.5 may print with a
    /// comma as its decimal separator. The String tag ignores format and returns the text, which
    /// may be null.
    /// </summary>
    public string ToString(string format) {
      if (this.dataType == PeldetroDataType.String)
        return this.stringVal;
      if (this.dataType == PeldetroDataType.Byte)
        return this.byteVal.ToString(format);
      if (this.dataType == PeldetroDataType.NumericTypes_Start)
        return this.sbyteVal.ToString(format);
      if (this.dataType == PeldetroDataType.Short)
        return this.shortVal.ToString(format);
      if (this.dataType == PeldetroDataType.Word)
        return this.ushortVal.ToString(format);
      if (this.dataType == PeldetroDataType.Long)
        return this.intVal.ToString(format);
      if (this.dataType == PeldetroDataType.DWord)
        return this.uintVal.ToString(format);
      if (this.dataType == PeldetroDataType.Int64)
        return this.longVal.ToString(format);
      if (this.dataType == PeldetroDataType.QWord)
        return this.ulongVal.ToString(format);
      if (this.dataType == PeldetroDataType.ShortReal)
        return this.floatVal.ToString(format);
      if (this.dataType == PeldetroDataType.Real)
        return this.doubleVal.ToString(format);
      // A null or empty format uses PeldetroConvert's date layout, and any other format goes to
      // DateTime.ToString.
      if (this.dataType == PeldetroDataType.Time64) {
        var dateTimeValue = PlatformSharp.ConvertTime64ToDateTime(this.time64Val);
        if (format == null || format.Length == 0)
          return PeldetroConvert.ToString(dateTimeValue);
        return dateTimeValue.ToString(format);
      }

      // FixedString, NoData and unrecognised tags all end here, so a FixedString value prints as
      // an empty string even though the numeric readers parse its text.
      return "";
    }

    /// <summary>
    /// Uses the parameterless ToString, so Time64 values get PeldetroConvert formatting.
    /// </summary>
    public static implicit operator string(PeldetroVariant val) {
      return val.ToString();
    }
    #endregion
    /// <summary>
    /// These numeric conversions are implicit even though they can truncate or wrap; assigning a
    /// Real 2.5 variant to an int gives 2 by the ToInt rules, with no warning.
    /// </summary>
    public static implicit operator byte(PeldetroVariant val) {
      return val.ToByte();
    }
    public static implicit operator sbyte(PeldetroVariant val) {
      return val.ToSbyte();
    }
    public static implicit operator short(PeldetroVariant val) {
      return val.ToShort();
    }
    public static implicit operator ushort(PeldetroVariant val) {
      return val.ToUshort();
    }
    public static implicit operator int(PeldetroVariant val) {
      return val.ToInt();
    }
    public static implicit operator uint(PeldetroVariant val) {
      return val.ToUint();
    }
    public static implicit operator Int64(PeldetroVariant val) {
      return val.ToLong();
    }
    public static implicit operator UInt64(PeldetroVariant val) {
      return val.ToUlong();
    }
    public static implicit operator float(PeldetroVariant val) {
      return val.ToFloat();
    }
    public static implicit operator double(PeldetroVariant val) {
      return val.ToDouble();
    }
    public static implicit operator DateTime(PeldetroVariant val) {
      return val.ToDateTime();
    }

    public bool IsNull {
      get {
        return (this.dataType == PeldetroDataType.NoData);
      }
    }

    /// <summary>
    /// Dispatches on the exact type, so nullable types such as int? are not matched and fall
    /// through to default. Boxing and then casting is needed because T is open; each branch has
    /// already checked typeof(T), so the unboxing cannot mismatch.
    /// </summary>
    public T To<T>() {
      Type t = typeof(T);

      if (t == typeof(string))
        return (T)(object)ToString();
      if (t == typeof(byte))
        return (T)(object)ToByte();
      if (t == typeof(sbyte))
        return (T)(object)ToSbyte();
      if (t == typeof(short))
        return (T)(object)ToShort();
      if (t == typeof(ushort))
        return (T)(object)ToUshort();
      if (t == typeof(int))
        return (T)(object)ToInt();
      if (t == typeof(uint))
        return (T)(object)ToUint();
      if (t == typeof(Int64))
        return (T)(object)ToLong();
      if (t == typeof(UInt64))
        return (T)(object)ToUlong();
      if (t == typeof(float))
        return (T)(object)ToFloat();
      if (t == typeof(double))
        return (T)(object)ToDouble();
      if (t == typeof(DateTime))
        return (T)(object)ToDateTime();

      // An unlisted T yields default(T), for example null for object or false for bool, without
      // any error.
      return default(T);
    }

    /// <summary>
    /// Unsupported T yields a default variant whose dataType is the zero value of PeldetroDataType, not
    /// a typed value.
    /// </summary>
    public static PeldetroVariant FromT<T>(T val) {
      // Each branch unboxes to exactly the type it just tested, so the casts match; a null string
      // becomes a String variant with null text.
      Type t = typeof(T);

      if (t == typeof(string))
        return new PeldetroVariant() { dataType = PeldetroDataType.String, stringVal = (string)(object)val };
      if (t == typeof(byte))
        return new PeldetroVariant() { dataType = PeldetroDataType.Byte, byteVal = (byte)(object)val };
      if (t == typeof(sbyte))
        return new PeldetroVariant() { dataType = PeldetroDataType.NumericTypes_Start, sbyteVal = (sbyte)(object)val };
      if (t == typeof(short))
        return new PeldetroVariant() { dataType = PeldetroDataType.Short, shortVal = (short)(object)val };
      if (t == typeof(ushort))
        return new PeldetroVariant() { dataType = PeldetroDataType.Word, ushortVal = (ushort)(object)val };
      if (t == typeof(int))
        return new PeldetroVariant() { dataType = PeldetroDataType.Long, intVal = (int)(object)val };
      if (t == typeof(uint))
        return new PeldetroVariant() { dataType = PeldetroDataType.DWord, uintVal = (uint)(object)val };
      if (t == typeof(Int64))
        return new PeldetroVariant() { dataType = PeldetroDataType.Int64, longVal = (Int64)(object)val };
      if (t == typeof(UInt64))
        return new PeldetroVariant() { dataType = PeldetroDataType.QWord, ulongVal = (UInt64)(object)val };
      if (t == typeof(float))
        return new PeldetroVariant() { dataType = PeldetroDataType.ShortReal, floatVal = (float)(object)val };
      if (t == typeof(double))
        return new PeldetroVariant() { dataType = PeldetroDataType.Real, doubleVal = (double)(object)val };
      if (t == typeof(DateTime))
        return new PeldetroVariant() { dataType = PeldetroDataType.Time64, time64Val = PlatformSharp.ConvertDateTimeToTime64((DateTime)(object)val) };

      return new PeldetroVariant();
    }

    /// <summary>
    /// Builds a new variant by reading through the matching To* method and converting back with an
    /// implicit operator, so the same narrowing rules apply: Real 2.5 to Long gives 2. A Time64
    /// source turned into any numeric type gives 0, and a FixedString source turned into String
    /// gives an empty string.
    /// </summary>
    public PeldetroVariant ChangeType(PeldetroDataType newType) {
      // The same tag returns a copy of this unchanged, so a FixedString stays FixedString and
      // keeps its text.
      if (newType == this.dataType)
        return this;
      if (newType == PeldetroDataType.String)
        return (PeldetroVariant)ToString();
      if (newType == PeldetroDataType.Byte)
        return (PeldetroVariant)ToByte();
      if (newType == PeldetroDataType.NumericTypes_Start)
        return (PeldetroVariant)ToSbyte();
      if (newType == PeldetroDataType.Short)
        return (PeldetroVariant)ToShort();
      if (newType == PeldetroDataType.Word)
        return (PeldetroVariant)ToUshort();
      if (newType == PeldetroDataType.Long)
        return (PeldetroVariant)ToInt();
      if (newType == PeldetroDataType.DWord)
        return (PeldetroVariant)ToUint();
      if (newType == PeldetroDataType.Int64)
        return (PeldetroVariant)ToLong();
      if (newType == PeldetroDataType.QWord)
        return (PeldetroVariant)ToUlong();
      if (newType == PeldetroDataType.ShortReal)
        return (PeldetroVariant)ToFloat();
      if (newType == PeldetroDataType.Real)
        return (PeldetroVariant)ToDouble();
      if (newType == PeldetroDataType.Time64)
        return (PeldetroVariant)ToDateTime();

      // FixedString, NoData and any tag not listed above throw C4Exception instead of yielding a
      // value.
      throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
    }

    /// <summary>
    /// Relies on the enum ordering: every numeric type at or below NumericTypes_End is assumed to
    /// fit in 32 bits, so reordering PeldetroDataType changes this result.
    /// </summary>
    public bool IsInteger32Enough {
      get {
        return PeldetroDataType_Help.IsNumeric(dataType) && dataType <= PeldetroDataType.NumericTypes_End;
      }
    }
  }
}
