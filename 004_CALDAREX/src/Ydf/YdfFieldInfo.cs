using System;
using System.Linq;

using CALDAREX;
using CALDAREX.Collections;

using CALDAREX.Peldetro;

namespace CALDAREX.Ydf {
	/// <summary>
	/// Describes one field of a sample record: its name, unit, data type, element size, element
	/// count and optional bit width.
	/// </summary>
	public class YdfFieldInfo : YdfObject, IEquatable<YdfFieldInfo> {

		#region IEquatable<YdfFieldInfo> Members

		/// <summary>
		/// Compares every serialized attribute except the bit offset from the master sample, so two
		/// fields placed at different offsets can still be equal.
		/// </summary>
		public bool Equals(YdfFieldInfo fi) {
			if( fi == null )
				return false;

			if( name != fi.name || unitName != fi.unitName || unitsMultiplier != fi.unitsMultiplier ||
					precision != fi.precision || fieldVarType != fi.fieldVarType || desiredFieldVarType != fi.desiredFieldVarType ||
					badDataByte != fi.badDataByte || fieldLengthInBytes != fi.fieldLengthInBytes || fieldCount != fi.fieldCount ||
					bitCount != fi.bitCount )
				return false;

			return true;
		}

		#endregion

		int offsetInBitsFromMasterSample;
		string unitName;
		float unitsMultiplier;
		byte precision;
		PeldetroDataType fieldVarType;
		PeldetroDataType desiredFieldVarType;
		byte badDataByte;
		byte fieldLengthInBytes;
		ushort fieldCount;
		byte bitCount;

		private YdfFieldInfo() : base(""){
		}

		/// <summary>
		/// Defaults to a unit multiplier of 1, a single element, no bad-data byte and a full-width
		/// bit count.
		/// </summary>
		public YdfFieldInfo(string name, string unit, PeldetroDataType dataType) : this(name, unit, dataType, 1f, 1, 0, 0) {
		}

		public YdfFieldInfo(string name, string unit, PeldetroDataType dataType, float unitMultiplier) : this(name, unit, dataType, unitMultiplier, 1, 0, 0) {
		}

		public YdfFieldInfo(string name, string unit, PeldetroDataType dataType, float unitMultiplier, ushort fieldCount) : this(name, unit, dataType, unitMultiplier, fieldCount, 0, 0) {
		}

		/// <summary>
		/// A nonzero bitCount is allowed only for Short or Word fields with at most 15 bits;
		/// anything else throws here, whereas ReadFromBuffer silently clears it.
		/// </summary>
		public YdfFieldInfo(string name, string unit, PeldetroDataType dataType, float unitMultiplier, ushort fieldCount, byte badDataByte, byte bitCount) 
			: base(name) {
		
			offsetInBitsFromMasterSample = 0;
			unitName = unit;
			unitsMultiplier = unitMultiplier;
			// Numeric fields default to three decimal places of precision.
			precision = 3;
			fieldVarType = dataType;
			desiredFieldVarType = dataType;
			this.badDataByte = badDataByte;
			// Element size comes from the data type, so it must fit in a byte.
			fieldLengthInBytes = (byte)PeldetroHelp.DataSize(dataType);
			this.fieldCount = fieldCount;
			this.bitCount = bitCount;

			if( bitCount != 0 ) {
				if( bitCount > 15 || ( fieldVarType != PeldetroDataType.Short && fieldVarType != PeldetroDataType.Word ) )
					throw new C4Exception(ErrorCode.Ydf_InvalidFormat, "YdfField bitCount can be used only on short/WORD data type");
			}
		}

		/// <summary>
		/// Builds a fixed-length string field through the private constructor, because the public
		/// ones derive the element size from the type rather than from an explicit length.
		/// </summary>
		public static YdfFieldInfo FixedStringField(string name, byte length) {
			YdfFieldInfo info = new YdfFieldInfo();

			info.name = name;
			info.unitName = "";
			info.unitsMultiplier = 1f;
			info.precision = 0;
			info.fieldVarType = PeldetroDataType.FixedString;
			info.desiredFieldVarType = PeldetroDataType.FixedString;
			info.badDataByte = 0;
			info.fieldLengthInBytes = length;
			info.fieldCount = 1;
			info.bitCount = 0;

			return info;
		}

		/// <summary>
		/// reads the structure from a buffer
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <returns></returns>
		public static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer) {
			return ReadFromBuffer(buffer, true);
		}

		/// <summary>
		/// reads the structure from a buffer
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="convertStringToCharArray">if set to <c>true</c> tries to convert string to char array if needed.</param>
		/// <returns></returns>
		public static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer, bool convertStringToCharArray) {
			// Reads the fields in the same order and widths that WriteToBuffer writes them:
			// 20-byte name, 12-byte unit, float, five bytes, ushort, byte.
			YdfFieldInfo info = new YdfFieldInfo();

			info.name = buffer.ReadFixedString(20);
			info.unitName = buffer.ReadFixedString(12);
			info.unitsMultiplier = buffer.Read<float>();
			info.precision = buffer.Read<byte>();
			info.fieldVarType = (PeldetroDataType)buffer.Read<byte>();
			info.desiredFieldVarType = (PeldetroDataType)buffer.Read<byte>();
			info.badDataByte = buffer.Read<byte>();
			info.fieldLengthInBytes = buffer.Read<byte>();
			info.fieldCount = buffer.Read<ushort>();
			info.bitCount = buffer.Read<byte>();

			// An invalid bit count read from data is reset to 0 (full width) instead of throwing,
			// so a malformed descriptor still loads.
			if( info.bitCount != 0 ) {
				if( info.bitCount > 15 || ( info.fieldVarType != PeldetroDataType.Short && info.fieldVarType != PeldetroDataType.Word ) )
					info.bitCount = 0;
			}

			// Turns a fixed string into an array of one-byte elements. For example, length 8 with
			// count 2 becomes 16 elements of 1 byte. The product wraps if it exceeds 65535.
			if( convertStringToCharArray && info.fieldVarType == PeldetroDataType.FixedString ) {
				info.fieldVarType = PeldetroDataType.NumericTypes_Start;
				info.fieldCount = unchecked((ushort)(info.fieldLengthInBytes * info.fieldCount));
				info.fieldLengthInBytes = 1;
			}

			return info;
		}

		/// <summary>
		/// The layout must stay in step with ReadFromBuffer.
		/// </summary>
		public void WriteToBuffer(BinaryStreamBuffer buffer) {
			buffer.WriteFixedString(name, 20);
			buffer.WriteFixedString(unitName, 12);
			buffer.Write(unitsMultiplier);
			buffer.Write(precision);
			buffer.Write((byte)fieldVarType);
			buffer.Write((byte)desiredFieldVarType);
			buffer.Write(badDataByte);
			buffer.Write(fieldLengthInBytes);
			buffer.Write(fieldCount);
			buffer.Write(bitCount);
			return;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString() {
			string str = Name;

			// A count of 0 or 1 prints no brackets, so "Temp[3](0.1*C)" appears only for arrays
			// with a scaled unit.
			if( fieldCount > 1 )
				str = str + "[" + fieldCount + "]";

			if( unitName.Length > 0) {
				str += "(";

				if( unitsMultiplier != 1 )
					str += unitsMultiplier  + "*";

				str += unitName;
				str += ")";
			}

			return str;
		}

		public string UnitName {
			get {
				return unitName;
			}
		}

		public float UnitsMultiplier {
			get {
				return unitsMultiplier;
			}
		}

		public PeldetroDataType DataType {
			get {
				return fieldVarType;
			}
		}

		public byte BadDataByte {
			get {
				return badDataByte;
			}
		}

		public byte ElementSize {
			get {
				return fieldLengthInBytes;
			}
		}

		/// <summary>
		/// Returns the explicit bit width when one is set, otherwise the full element width. For
		/// example, a 2-byte Word with no bitCount yields 16.
		/// </summary>
		public ushort BitCount {
			get {
				ushort res = bitCount;

				if( res > 0 )
					return res;

				return (ushort)(fieldLengthInBytes * 8);
			}
		}

		public int ElementCount {
			get {
				return fieldCount;
			}
		}

		public bool IsUnitRelated(string unit) {
			return PeldetroUnit.AreUnitsRelated(unitName, unit);
		}

		public int OffsetInBitsFromMasterSample {
			get {
				return offsetInBitsFromMasterSample;
			}
			set {
				offsetInBitsFromMasterSample = value;
			}
		}

		/// <summary>
		/// Hashes only the name. This is consistent with Equals, since equal fields always have
		/// equal names.
		/// </summary>
		public override int GetHashCode() {
			return name.GetHashCode();
		}

		public override bool Equals(object obj) {
			if(obj == null )
				return false;

			YdfFieldInfo fi = obj as YdfFieldInfo;

			if( fi == null )
				return false;
			return Equals(fi);
		}

		/// <summary>
		/// Handles null on the left without calling Equals on a null instance.
		/// </summary>
		public static bool operator ==(YdfFieldInfo fi1, YdfFieldInfo fi2) {
			if( (object)fi1 == null )
				return (object)fi2 == null;
			return fi1.Equals(fi2);
		}

		public static bool operator !=(YdfFieldInfo fi1, YdfFieldInfo fi2) {
			if( (object)fi1 == null )
				return (object)fi2 != null;
			return !fi1.Equals(fi2);
		}
	}
}
