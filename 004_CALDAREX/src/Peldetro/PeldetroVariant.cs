/*
 * Holds one numeric, string or time value as a tagged union. Every numeric payload shares the same
 * eight bytes, a PeldetroDataType tag says which reading is valid, and the string sits in a slot
 * of its own. Values enter through the implicit operators, FromT or the raw-bit constructors. Each
 * of these starts from a zeroed struct and sets the tag together with one payload field. Values
 * leave through the ToX methods, which switch on the tag and then cast, round or parse into the
 * requested type; the outgoing implicit operators, To<T> and ChangeType all go through those ToX
 * methods, so each reader picks its field from the tag alone.
 */
using System;
using System.Runtime.InteropServices;
using Taltevan.Peldetro.Internal;


namespace CALDAREX.Peldetro{ 
	
	/// <summary>
	/// Explicit layout lays the eleven value fields over one another at offset 0, so the struct
	/// carries one eight-byte payload plus the tag instead of separate storage for each type.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct PeldetroVariant {
	
		/// <summary>
		/// Writing any of these fields overwrites the low bytes of the others. On a little-endian
		/// platform, a byte of 5 written into a zeroed struct reads back as 5 through ulongVal,
		/// which is what GetBits64 returns.
		/// </summary>
		[FieldOffset(0)] private byte byteVal;
		[FieldOffset(0)] private sbyte sbyteVal;
		[FieldOffset(0)] private short shortVal;
		[FieldOffset(0)] private ushort ushortVal;
		[FieldOffset(0)] private int  intVal;
		[FieldOffset(0)] private uint uintVal;
		[FieldOffset(0)] private long longVal;
		[FieldOffset(0)] private ulong ulongVal;
		[FieldOffset(0)] private float floatVal;
		[FieldOffset(0)] private double doubleVal;
		/// <summary>
		/// Time64 payloads are stored as the long produced by PlatformSharp; only the tag tells
		/// them apart from longVal.
		/// </summary>
		[FieldOffset(0)] private long time64Val;
		
		/// <summary>
		/// Offset 8 puts the tag just past the widest payloads (long, ulong, double), so no value
		/// write can disturb it.
		/// </summary>
		[FieldOffset(8)] private PeldetroDataType dataType;
		/// <summary>
		/// The reference has its own offset because the runtime refuses to load an explicit-layout
		/// type whose object reference overlaps value fields. Only the String and FixedString
		/// branches read it.
		/// </summary>
		[FieldOffset(16)] private string stringVal;

		/// <summary>
		/// Reinterprets raw bits: val32 lands in the low four bytes and the upper four stay zero.
		/// With the ShortReal tag, the bits 0x3F800000 read back as 1.0f through floatVal. The
		/// caller must pass a tag whose field width matches the bits.
		/// </summary>
		public static PeldetroVariant Construct32FromBits( uint val32, PeldetroDataType dataType ) {
			PeldetroVariant v = new PeldetroVariant();
			v.dataType = dataType;
			v.uintVal = val32;
			return v;
		}
		/// <summary>
		/// Works like Construct32FromBits over all eight bytes; with the Real tag, the bits
		/// 0x3FF0000000000000 read back as 1.0 through doubleVal.
		/// </summary>
		public static PeldetroVariant Construct64FromBits( ulong val64, PeldetroDataType dataType ) {
			PeldetroVariant v = new PeldetroVariant();
			v.dataType = dataType;
			v.ulongVal = val64;
			return v;
		}
		/// <summary>
		/// Returns the whole payload whatever the tag, so it pairs with Construct64FromBits to copy
		/// a value out and back bit for bit. For narrower tags the upper bytes are zero because
		/// every constructor here starts from a zeroed struct, and a String variant gives 0.
		/// </summary>
		public ulong GetBits64() {
			return ulongVal;
		}
		
		/// <summary>
		/// A null string still gets the String tag, so IsNull is false and ToString returns null.
		/// </summary>
		public static implicit operator PeldetroVariant(string val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.String;
			variant.stringVal = val;
			return variant;
		}
		
		public static implicit operator PeldetroVariant(byte val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Byte;
			variant.byteVal = val;
			return variant;
		}

		/// <summary>
		/// Signed bytes are tagged NumericTypes_Start, and every reader, FromT and ChangeType test
		/// for that same tag.
		/// </summary>
		public static implicit operator PeldetroVariant(sbyte val) {
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.NumericTypes_Start;
			variant.sbyteVal = val;
			return variant;
		}

		public static implicit operator PeldetroVariant(short val) {
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Short;
			variant.shortVal = val;
			return variant;
		}
		public static implicit operator PeldetroVariant(ushort val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Word;
			variant.ushortVal = val;
			return variant;
		}
		
		/// <summary>
		/// int maps to the Long tag and long maps to Int64. ChangeType builds its result through
		/// these operators, so they decide the tag it ends with.
		/// </summary>
		public static implicit operator PeldetroVariant(int val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Long;
			variant.intVal = val;
			return variant;			
		}
		
		public static implicit operator PeldetroVariant(uint val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.DWord;
			variant.uintVal = val;
			return variant;		    
		}
		
		public static implicit operator PeldetroVariant(long val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Int64;
			variant.longVal = val;
			return variant;		
		}
		
		public static implicit operator PeldetroVariant(ulong val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.QWord;
			variant.ulongVal = val;
			return variant;		    
		}
		
		public static implicit operator PeldetroVariant(float val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.ShortReal;
			variant.floatVal = val;
			return variant;		
		}
		
		public static implicit operator PeldetroVariant(double val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Real;
			variant.doubleVal = val;
			return variant;		    
		}
		
		/// <summary>
		/// The DateTime is converted once here into PlatformSharp's 64-bit form, and ToDateTime and
		/// ToString convert it back. A round trip is therefore only as exact as that pair of
		/// conversions.
		/// </summary>
		public static implicit operator PeldetroVariant(DateTime val){
			PeldetroVariant variant = new PeldetroVariant();
			variant.dataType = PeldetroDataType.Time64;
			variant.time64Val = PlatformSharp.ConvertDateTimeToTime64( val );
			return variant;		    
		}
		
		/// <summary>
		/// Integer sources are narrowed with unchecked casts that wrap rather than throw. For
		/// example, a Short of 300 gives 44. ShortReal and Real are rounded first, so 2.7 gives
		/// 3. Strings are parsed as double with a fallback of 0. An unrecognised tag, including
		/// NoData and Time64, also yields 0.
		/// </summary>
		public byte ToByte(){
			// Math.Round defaults to to-even rounding here and in every other ToX method, so 2.5
			// becomes 2 while 3.5 becomes 4.
			if( this.dataType == PeldetroDataType.Byte  ) return byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return   (byte)sbyteVal;
			else if( this.dataType == PeldetroDataType.Short ) return              (byte)shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return              (byte)ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return             (byte)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return             (byte)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return              (byte)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return             (byte)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return          (byte)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return              (byte)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (byte)PeldetroConvert.ParseDouble( stringVal, 0 );
			
			return 0;			
		}
		/// <summary>
		/// Follows the same tag chain as ToByte with a signed target: a Byte of 200 wraps to -56,
		/// and a Word of 65535 wraps to -1.
		/// </summary>
		public sbyte ToSbyte(){
			if( this.dataType == PeldetroDataType.Byte  ) return   (sbyte)byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return           sbyteVal;
			else if( this.dataType == PeldetroDataType.Short ) return              (sbyte)shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return              (sbyte)ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return             (sbyte)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return             (sbyte)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return              (sbyte)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return             (sbyte)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return          (sbyte)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return               (sbyte)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (sbyte)PeldetroConvert.ParseDouble( stringVal, 0 );						
			return 0;			
		}
		/// <summary>
		/// Byte, sbyte and Short widen without loss, while wider sources keep only their low 16
		/// bits. A Long of 70000 gives 4464, and a Word of 40000 gives -25536.
		/// </summary>
		public short ToShort(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return       sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return           shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return              (short)ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return             (short)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return             (short)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return              (short)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return             (short)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return          (short)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return               (short)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (short)PeldetroConvert.ParseDouble( stringVal, 0 );
			
			return 0;			
		}
		/// <summary>
		/// Signed sources are reinterpreted rather than clamped, so a Short or sbyte of -1 gives
		/// 65535.
		/// </summary>
		public ushort ToUshort(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return           (ushort)sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         (ushort)shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return          ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return             (ushort)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return             (ushort)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return              (ushort)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return             (ushort)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return          (ushort)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return               (ushort)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (ushort)PeldetroConvert.ParseDouble( stringVal, 0 );			
			
			return 0;			
		}
		/// <summary>
		/// Exact for every source up to Word. DWord and wider wrap, so a DWord of 3000000000 gives
		/// -1294967296. A rounded real outside the int range gives a value the language leaves
		/// unspecified under an unchecked cast.
		/// </summary>
		public int ToInt(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return        ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return        intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return        (int)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return         (int)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return        (int)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     (int)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return          (int)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (int)PeldetroConvert.ParseDouble( stringVal, 0 );			
			
			return 0;			
		}
		/// <summary>
		/// Negative signed sources wrap modulo 2^32, so a Long of -1 gives 4294967295; Int64 and
		/// QWord keep only their low 32 bits.
		/// </summary>
		public uint ToUint(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return (uint)sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         (uint)shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return        ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return       (uint)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return        uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return        (uint)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return       (uint)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     (uint)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return          (uint)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return   (uint)PeldetroConvert.ParseDouble( stringVal, 0 );			
			return 0;			
		}
		/// <summary>
		/// Every integer source except QWord fits exactly. A QWord above long.MaxValue wraps
		/// negative, so ulong.MaxValue gives -1.
		/// </summary>
		public long ToLong(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return        ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return        intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return        uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return         longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return        (long)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     (long)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return          (long)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return         (long)PeldetroConvert.ParseDouble( stringVal, 0 );			
			return 0;			
		}
		/// <summary>
		/// Signed sources are sign-extended before the reinterpretation, so a Short of -2 gives
		/// 18446744073709551614 rather than 65534.
		/// </summary>
		public ulong ToUlong(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return (ulong)sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         (ulong)shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return          ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return         (ulong)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return          uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return         (ulong)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return        ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     (ulong)Math.Round( (double)floatVal );
			else if( this.dataType == PeldetroDataType.Real ) return          (ulong)Math.Round( doubleVal );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return   (ulong)PeldetroConvert.ParseDouble( stringVal, 0 );			
			return 0L;			
		}
		/// <summary>
		/// A NoData tag gives NaN, which callers can test with float.IsNaN, while Time64 and
		/// unlisted tags still give 0. Integer sources above 2^24 lose precision, so a Long of
		/// 16777217 comes back as 16777216, and a Real is narrowed to the nearest float.
		/// </summary>
		public float ToFloat(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return          shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return         (float)ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return        (float)intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return        (float)uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return          (float)longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return        (float)ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     floatVal;
			else if( this.dataType == PeldetroDataType.Real ) return          (float)doubleVal;
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return   (float)PeldetroConvert.ParseDouble( stringVal, 0 );			
			else if( this.dataType == PeldetroDataType.NoData ) return float.NaN;
			return 0;			
		}
		/// <summary>
		/// Every integer source up to DWord converts exactly. Int64 and QWord lose precision above
		/// 2^53, so 9007199254740993 comes back as 9007199254740992; NoData gives NaN, as in
		/// ToFloat.
		/// </summary>
		public double ToDouble(){
			if( this.dataType == PeldetroDataType.Byte  ) return   byteVal;
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return sbyteVal;
			else if( this.dataType == PeldetroDataType.Short  ) return         shortVal;
			else if( this.dataType == PeldetroDataType.Word  ) return          ushortVal;
			else if( this.dataType == PeldetroDataType.Long  )  return         intVal;
			else if( this.dataType == PeldetroDataType.DWord )  return          uintVal;
			else if( this.dataType == PeldetroDataType.Int64 ) return           longVal;
			else if( this.dataType == PeldetroDataType.QWord )  return          ulongVal;
			else if( this.dataType == PeldetroDataType.ShortReal ) return     floatVal;
			else if( this.dataType == PeldetroDataType.Real ) return           doubleVal;
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return   (double)PeldetroConvert.ParseDouble( stringVal, 0 );	
			else if( this.dataType == PeldetroDataType.NoData ) return double.NaN;
			return 0;			
		}
		/// <summary>
		/// Only the Time64 and string tags give a real date. Every numeric tag, NoData and any
		/// unlisted tag return the fixed fallback built on the last line, which is also the
		/// fallback handed to ParseDateTime.
		/// </summary>
		public DateTime ToDateTime(){
			if( this.dataType == PeldetroDataType.Time64 ) return PlatformSharp.ConvertTime64ToDateTime( time64Val );
			else if( this.dataType == PeldetroDataType.String ||
			         this.dataType == PeldetroDataType.FixedString ) return PeldetroConvert.ParseDateTime( stringVal, new DateTime( 2000, 1, 1 ) );		
			return new DateTime( 2000, 1, 1 );			
		}
		/// <summary>
		/// An empty format makes each numeric ToString use its general form, and makes Time64 use
		/// PeldetroConvert's date text.
		/// </summary>
		public override string ToString(){
			return this.ToString( "" );
		}
		/// <summary>
		/// String returns stringVal untouched and ignores format. FixedString has no branch here,
		/// so it falls through to an empty string along with NoData and unlisted tags. Numeric
		/// branches format with the current culture, and an invalid format string makes the library
		/// overload throw FormatException.
		/// </summary>
		public string ToString( string format ){
			if( this.dataType == PeldetroDataType.String ) return stringVal;
			if( this.dataType == PeldetroDataType.Byte ) return byteVal.ToString( format );
			else if( this.dataType == PeldetroDataType.NumericTypes_Start ) return sbyteVal.ToString( format );
			else if( this.dataType == PeldetroDataType.Short ) return shortVal.ToString( format );
			else if( this.dataType == PeldetroDataType.Word  ) return ushortVal.ToString( format );
			else if( this.dataType == PeldetroDataType.Long  )  return intVal.ToString( format );
			else if( this.dataType == PeldetroDataType.DWord )  return uintVal.ToString( format );
			else if( this.dataType == PeldetroDataType.Int64 ) return longVal.ToString( format );
			else if( this.dataType == PeldetroDataType.QWord )  return ulongVal.ToString( format );
			else if( this.dataType == PeldetroDataType.ShortReal ) return floatVal.ToString( format );
			else if( this.dataType == PeldetroDataType.Real ) return doubleVal.ToString( format );
			
			else if( this.dataType == PeldetroDataType.Time64 ) {
				DateTime date = PlatformSharp.ConvertTime64ToDateTime( time64Val );
				// A null or empty format selects PeldetroConvert's date text instead of DateTime's
				// default rendering.
				if( format == null || format.Length == 0 ){
					return PeldetroConvert.ToString( date );
				}
				return date.ToString( format );
			}
			return "";
		}
		/// <summary>
		/// Goes through ToString() with an empty format, so a Time64 variant assigned to a string
		/// gets PeldetroConvert's date text and a FixedString gets an empty string.
		/// </summary>
		public static implicit operator string( PeldetroVariant val ){
			return val.ToString();
		}
		
		/// <summary>
		/// These implicit operators make every narrowing silent. Assigning a variant that holds a
		/// Long of 300 to a byte calls ToByte and yields 44, with no cast visible at the call site.
		/// </summary>
		public static implicit operator byte( PeldetroVariant val ){
			return val.ToByte();
		}
		public static implicit operator sbyte( PeldetroVariant val ){
			return val.ToSbyte();
		}
		public static implicit operator short( PeldetroVariant val ){
			return val.ToShort();
		}
		public static implicit operator ushort( PeldetroVariant val ){
			return val.ToUshort();
		}
		public static implicit operator int( PeldetroVariant val ){
			return val.ToInt();
		}
		public static implicit operator uint( PeldetroVariant val ){
			return val.ToUint();
		}
		public static implicit operator long( PeldetroVariant val ){
			return val.ToLong();
		}

		public static implicit operator ulong( PeldetroVariant val ){
			return val.ToUlong();
		}
		/// <summary>
		/// A NoData variant assigned to float or double becomes NaN, while the integer operators
		/// above give 0 for it.
		/// </summary>
		public static implicit operator float( PeldetroVariant val ){
			return val.ToFloat();
		}
		public static implicit operator double( PeldetroVariant val ){
			return val.ToDouble();
		}
		/// <summary>
		/// Numeric variants assigned to DateTime are not converted and give ToDateTime's fixed
		/// fallback.
		/// </summary>
		public static implicit operator DateTime( PeldetroVariant val ){
			return val.ToDateTime();
		}

		/// <summary>
		/// Only the NoData tag counts, so a String variant holding null, or a numeric zero, is not
		/// null here.
		/// </summary>
		public bool IsNull {
			get {
				return dataType == PeldetroDataType.NoData;
			}
		}

		/// <summary>
		/// T is compared against each supported type in turn. The result is boxed to object and
		/// unboxed to T because C# rejects a direct cast from a concrete type to a type parameter.
		/// Any other T, such as bool, decimal or a nullable type, returns default(T) without an
		/// error.
		/// </summary>
		public T To <T>() {
			Type t = typeof(T);
			if( t == typeof(string) ) {
				return (T)(object)this.ToString();
			} else if( t == typeof( byte) ) {
				return (T)(object)this.ToByte();
			} else if( t == typeof(sbyte) ) {
				return (T)(object)this.ToSbyte();
			} else if( t == typeof(short) ) {
				return (T)(object)this.ToShort();
			} else if( t == typeof(ushort) ) {
				return (T)(object)this.ToUshort();
			} else if( t == typeof(int) ) {
				return (T)(object)this.ToInt();
			} else if( t == typeof(uint) ) {
				return (T)(object)this.ToUint();
			} else if( t == typeof(long) ) {
				return (T)(object)this.ToLong();
			} else if( t == typeof(ulong) ) {
				return (T)(object)this.ToUlong();
			} else if( t == typeof(float) ) {
				return (T)(object)this.ToFloat();
			} else if( t == typeof(double) ) {
				return (T)(object)this.ToDouble();
			} else if( t == typeof(DateTime) ) {
				return (T)(object)this.ToDateTime();
			} else {
				return default(T);
			}
		}
		/// <summary>
		/// Sets the same tags as the implicit operators, unboxing val through object. For an
		/// unsupported T the struct stays zeroed, so the tag is the enum's zero value and the
		/// payload is zero.
		/// </summary>
		public static PeldetroVariant FromT< T >( T val ) {
			Type t = typeof(T);
			PeldetroVariant v = new PeldetroVariant();
			if( t == typeof(string) ) {
				v.dataType = PeldetroDataType.String;
				v.stringVal = (string)(object)val;
			} else if( t == typeof( byte) ) {
				v.dataType = PeldetroDataType.Byte;
				v.byteVal = (byte)(object)val;
			} else if( t == typeof(sbyte) ) {
				v.dataType = PeldetroDataType.NumericTypes_Start;
				v.sbyteVal = (sbyte)(object)val;
			} else if( t == typeof(short) ) {
				v.dataType = PeldetroDataType.Short;
				v.shortVal = (short)(object)val;
			} else if( t == typeof(ushort) ) {
				v.dataType = PeldetroDataType.Word;
				v.ushortVal = (ushort)(object)val;
			} else if( t == typeof(int) ) {
				v.dataType = PeldetroDataType.Long;
				v.intVal = (int)(object)val;
			} else if( t == typeof(uint) ) {
				v.dataType = PeldetroDataType.DWord;
				v.uintVal = (uint)(object)val;
			} else if( t == typeof(long) ) {
				v.dataType = PeldetroDataType.Int64;
				v.longVal = (long)(object)val;
			} else if( t == typeof(ulong) ) {
				v.dataType = PeldetroDataType.QWord;
				v.ulongVal = (ulong)(object)val;
			} else if( t == typeof(float) ) {
				v.dataType = PeldetroDataType.ShortReal;
				v.floatVal = (float)(object)val;
			} else if( t == typeof(double) ) {
				v.dataType = PeldetroDataType.Real;
				v.doubleVal = (double)(object)val;
			} else if( t == typeof(DateTime) ) {
				v.dataType = PeldetroDataType.Time64;
				v.time64Val = PlatformSharp.ConvertDateTimeToTime64( (DateTime)(object)val ); 
			}
			return v;
		}

		/// <summary>
		/// Converts through the matching ToX method and then back through an implicit operator,
		/// which sets the new tag. For example, a Real of 2.5 asked for as Long goes through ToInt,
		/// rounds to 2 and becomes a Long variant of 2. Targets with no branch, such as NoData or
		/// FixedString, throw C4Exception with Peldetro_DataTypeNotSupported unless the variant
		/// already has that tag.
		/// </summary>
		public PeldetroVariant ChangeType( PeldetroDataType newType ) {
			if( newType == this.dataType ) {
				return this; // no reason to make a copy
			} else if( newType == PeldetroDataType.String ) {
				// A Time64 source becomes String through the empty-format date text of ToString().
				return this.ToString();
			} else if( newType == PeldetroDataType.Byte ) {
				return this.ToByte();
			} else if( newType == PeldetroDataType.NumericTypes_Start ) {
				return this.ToSbyte();
			} else if( newType == PeldetroDataType.Short ) {
				return this.ToShort();
			} else if( newType == PeldetroDataType.Word ) {
				return this.ToUshort();
			} else if( newType == PeldetroDataType.Long ) {
				return this.ToInt();
			} else if( newType == PeldetroDataType.DWord ) {
				return this.ToUint();
			} else if( newType == PeldetroDataType.Int64 ) {
				return this.ToLong();
			} else if( newType == PeldetroDataType.QWord ) {
				return this.ToUlong();
			} else if( newType == PeldetroDataType.ShortReal ) {
				// These casts leave the type unchanged; the float and double operators then set
				// ShortReal and Real.
				return (float)this.ToFloat();
			} else if( newType == PeldetroDataType.Real ) {
				return (double)this.ToDouble();	
			} else if( newType == PeldetroDataType.Time64 ) {
				return this.ToDateTime();
			} 
			throw new C4Exception( ErrorCode.Peldetro_DataTypeNotSupported );
		}
		/// <summary>
		/// Relies on the enum's numeric values: a tag passes only if IsNumeric accepts it and its
		/// value is not above DWord. Reordering PeldetroDataType therefore changes which types
		/// pass.
		/// </summary>
		public bool IsInteger32Enough{
			get{
				return ( PeldetroDataType_Help.IsNumeric( dataType ) && dataType <= PeldetroDataType.DWord );
			}
		}
	}
}
