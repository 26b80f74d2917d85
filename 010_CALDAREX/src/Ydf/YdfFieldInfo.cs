/*
 * Describes one field of a sample layout: name, unit and multiplier, stored data type, element
 * size and count, optional bit width, bad-data byte, dleb width, parent structure and bit offset
 * from the master sample. Instances come from the public constructor, from FixedStringField, or
 * from ReadFromBuffer. ReadFromBuffer decodes a fixed binary record that WriteToBuffer writes
 * back. BitCount gives the width of each element, and the array extensions sum BitCount times
 * ElementCount over all fields to size a sample.
 */
using System;
using System.Linq;

using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    public class YdfFieldInfo : NamedObject, IEquatable<YdfFieldInfo>
    {
        int offsetInBitsFromMasterSample;
        string unitName;
        float unitsMultiplier;
        byte precision;
        PeldetroDataType fieldVarType;
        byte dlebWidth;
        byte badDataByte;
        byte fieldLengthInBytes;
        ushort fieldCount;
        byte bitCount; // 0...15
        YdfSampleStructure parentStructure;

        #region Misc

        public override int GetHashCode()
        { return base.GetHashCode(); }

        /// <summary>
        /// Precision, the master-sample offset and the parent structure are not part of the
        /// comparison.
        /// </summary>
        public bool Equals(YdfFieldInfo other)
        {
            if (other == null) { return false; }
            if (name != other.name
             || unitName != other.unitName
             || unitsMultiplier != other.unitsMultiplier
             || fieldVarType != other.fieldVarType
             || badDataByte != other.badDataByte
             || fieldLengthInBytes != other.fieldLengthInBytes
             || fieldCount != other.fieldCount
             || bitCount != other.bitCount
             || dlebWidth != other.dlebWidth)
            { return false; }
            return true;
        }
        #endregion

        #region Constructors and explicit deserialization

        YdfFieldInfo() : base("") { }

        /// <summary>
        /// A negative sizeInBytes takes the size from the data type. A non-zero bitCount must be at
        /// most 15 and is allowed only on Short or Word fields; otherwise the constructor throws.
        /// Whatever badByte is passed, Time64 fields get 0, so HasBadValues is false for them, and
        /// Real and ShortReal fields get 0xFF.
        /// </summary>
        public YdfFieldInfo(
            string name, PeldetroDataType dataType, string unit = "",
            float mul = 1.0f, UInt16 count = 1, byte badByte = 0, byte bitCount = 0,
            byte dlebWidth = 4, int sizeInBytes = -1)
            : base(name)
        {
            offsetInBitsFromMasterSample = 0;
            unitName = unit;
            unitsMultiplier = mul;
            precision = 3;
            fieldVarType = dataType;
            this.dlebWidth = dlebWidth;
            badDataByte = badByte;
            if (sizeInBytes < 0) { sizeInBytes = dataType.DataSize(); }
            fieldLengthInBytes = (byte)sizeInBytes;
            fieldCount = count;
            this.bitCount = bitCount;
            if (bitCount != 0) {
                if (bitCount > 15 || (fieldVarType != PeldetroDataType.Short && fieldVarType != PeldetroDataType.Word)) {
                    throw new C4Exception(ErrorCode.Ydf_InvalidFormat, "YdfField bitCount can be used only on short/WORD data type");
                }
            }
            if (dataType == PeldetroDataType.Time64) { badDataByte = 0; }
            if (dataType == PeldetroDataType.Real || dataType == PeldetroDataType.ShortReal) { badDataByte = 0xFF; }
        }

        /// <summary>
        /// Builds one fixed-string element of the given byte length, with no unit, multiplier 1 and
        /// no bad-data byte.
        /// </summary>
        public static YdfFieldInfo FixedStringField(string name, byte length)
        {
            YdfFieldInfo fieldInfo = new YdfFieldInfo();
            fieldInfo.name = name;
            fieldInfo.unitName = "";
            fieldInfo.unitsMultiplier = 1.0f;
            fieldInfo.precision = 0;
            fieldInfo.fieldVarType = PeldetroDataType.FixedString;
            fieldInfo.dlebWidth = 0;
            fieldInfo.badDataByte = 0;
            fieldInfo.fieldLengthInBytes = length;
            fieldInfo.fieldCount = 1;
            fieldInfo.bitCount = 0;
            return fieldInfo;
        }

        /// <summary>
        /// These overloads default to converting fixed strings into byte arrays and to format
        /// version 2.
        /// </summary>
        internal static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer)
        { return ReadFromBuffer(buffer, true, 2); }
        internal static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer, byte ydfVersion)
        { return ReadFromBuffer(buffer, true, ydfVersion); }
        internal static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer, bool convertStringToCharArray)
        { return ReadFromBuffer(buffer, convertStringToCharArray, 2); }
        /// <summary>
        /// Reads the record in this order: a 20-byte name, a 12-byte unit, a float multiplier, a
        /// precision byte and a type byte. Next comes one byte that holds the dleb width from
        /// version 6 on and is skipped before that. The record ends with the bad-data byte, the
        /// element length byte, a 16-bit count and the bit count.
        /// </summary>
        internal static YdfFieldInfo ReadFromBuffer(BinaryStreamBuffer buffer, bool convertStringToCharArray, byte ydfVersion)
        {
            YdfFieldInfo fieldInfo = new YdfFieldInfo();
            fieldInfo.name = buffer.ReadFixedString(20);
            fieldInfo.unitName = buffer.ReadFixedString(12);
            fieldInfo.unitsMultiplier = buffer.Read<float>();
            fieldInfo.precision = buffer.Read<byte>();
            fieldInfo.fieldVarType = (PeldetroDataType)buffer.Read<byte>();
            fieldInfo.dlebWidth = 0;
            if (ydfVersion < 6) { buffer.Skip(1); }
            else { fieldInfo.dlebWidth = buffer.Read<byte>(); }
            fieldInfo.badDataByte = buffer.Read<byte>();
            fieldInfo.fieldLengthInBytes = buffer.Read<byte>();
            fieldInfo.fieldCount = buffer.Read<ushort>();
            fieldInfo.bitCount = buffer.Read<byte>();
            // Unlike the constructor, an invalid bit count is reset to 0 instead of throwing, so
            // the field falls back to its full byte width.
            if (fieldInfo.bitCount != 0) {
                if (fieldInfo.bitCount > 15 || (fieldInfo.fieldVarType != PeldetroDataType.Short
                 && fieldInfo.fieldVarType != PeldetroDataType.Word)) {
                    fieldInfo.bitCount = 0;
                }
            }
            // When asked, a fixed-string field becomes one-byte elements typed NumericTypes_Start.
            // For example, length 8 with count 2 becomes 16 elements of 1 byte.
            if (convertStringToCharArray && fieldInfo.fieldVarType == PeldetroDataType.FixedString) {
                fieldInfo.fieldVarType = PeldetroDataType.NumericTypes_Start;
                fieldInfo.fieldCount = (ushort)(fieldInfo.fieldLengthInBytes * fieldInfo.fieldCount);
                fieldInfo.fieldLengthInBytes = 1;
            }
            if (fieldInfo.fieldVarType == PeldetroDataType.Time64) { fieldInfo.badDataByte = 0; }
            if (fieldInfo.fieldVarType == PeldetroDataType.Real || fieldInfo.fieldVarType == PeldetroDataType.ShortReal) {
                fieldInfo.badDataByte = 0xFF;
            }
            return fieldInfo;
        }
        /// <summary>
        /// Writes the layout ReadFromBuffer reads. Before version 6 the extra byte repeats the type
        /// byte, and the reader skips that byte.
        /// </summary>
        internal void WriteToBuffer(BinaryStreamBuffer buffer, byte ydfVersion = 2)
        {
            buffer.WriteFixedString(name, 20);
            buffer.WriteFixedString(unitName, 12);
            buffer.Write<float>(unitsMultiplier);
            buffer.Write<byte>(precision);
            buffer.Write<byte>((byte)fieldVarType);
            if (ydfVersion < 6) { buffer.Write<byte>((byte)fieldVarType); }
            else { buffer.Write<byte>(dlebWidth); }
            buffer.Write<byte>(badDataByte);
            buffer.Write<byte>(fieldLengthInBytes);
            buffer.Write<UInt16>(fieldCount);
            buffer.Write<byte>(bitCount);
        }
        #endregion

        #region To string

        /// <summary>
        /// Formats as type name[count](multiplier*unit), leaving out the count when it is 1 or less
        /// and the parentheses when there is no unit. Multipliers above 0.09 use six decimals and
        /// smaller ones nine, with trailing zeros trimmed, so 0.5 prints as 0.5*.
        /// </summary>
        public override string ToString()
        {
            string fstr = DataType.CSharpName() + " ";
            fstr += Name;
            if (fieldCount > 1) { fstr += "[" + fieldCount.ToString() + "]"; }
            if (unitName.Length > 0) {
                fstr += "(";
                if (unitsMultiplier != 1.0f) {
                    if (unitsMultiplier > 0.09f) {
                        fstr += unitsMultiplier.ToString("N6").TrimEnd('0') + "*";
                    }
                    else {
                        fstr += unitsMultiplier.ToString("N9").TrimEnd('0') + "*";
                    }
                }
                fstr += unitName;
                fstr += ")";
            }
            return fstr;
        }
        #endregion


        #region Properties

        public string UnitName
        { get { return unitName; } }
        public float UnitsMultiplier
        { get { return unitsMultiplier; } }
        public PeldetroDataType DataType
        { get { return fieldVarType; } }
        public byte BadDataByte
        { get { return badDataByte; } }
        /// <summary>
        /// A bad-data byte of 0 means the field has no bad-value marker.
        /// </summary>
        public bool HasBadValues
        { get { return badDataByte != 0; } }
        public byte ElementSize
        { get { return fieldLengthInBytes; } }
        public ushort BitCount
        {
            get {
                ushort bits = this.bitCount;
                // With no bit count the width is the byte length times 8, e.g. 4 bytes gives 32
                // bits and 32 bytes gives 256.
                if (bits <= 0) { return (ushort)(fieldLengthInBytes * 8); }    // data size in bytes -> bits
                return bits;
            }
        }
        public int ElementCount
        { get { return fieldCount; } }
        public byte DlebWidth
        { get { return dlebWidth; } internal set { dlebWidth = value; } }
        #endregion


        #region Relations

        // Returns true if the unit is related to the other unit in PeldetroUnit conversions
        public bool IsUnitRelated(string unit)
        { return PeldetroUnit.AreUnitsRelated(unitName, unit); }

        // YdfFieldInfo tells also how a field is positioned in the master sample structure regardless 
        // of the structure type (master/burst/sub)
        public int OffsetInBitsFromMasterSample
        {
            get { return offsetInBitsFromMasterSample; }
            set { offsetInBitsFromMasterSample = value; }
        }
        public YdfSampleStructure ParentStructure
        {
            get { return parentStructure; }
            internal set { parentStructure = value; }
        }
        public bool IsBurstField
        { get { return parentStructure != null && parentStructure.IsBurst; } }

        /// <summary>
        /// Fields with no parent or a master parent use their bare name; all others are prefixed
        /// with the parent name and a dot.
        /// </summary>
        public string FullPath
        {
            get {
                if (parentStructure == null || parentStructure.IsMaster) { return Name; }
                return parentStructure.Name + "." + Name;
            }
        }
        #endregion


        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            YdfFieldInfo fi = obj as YdfFieldInfo;
            if (fi == null) { return false; }
            return Equals(fi);
        }
    }

    public static class YdfFieldInfoArrayExtensions
    {
        /// <summary>
        /// Total bits of one sample made of these fields; an empty array gives 0.
        /// </summary>
        public static int SampleSizeInBits(this YdfFieldInfo[] fields)
        {
            int count = fields.Length;
            int bits = 0;
            for (int i = 0; i < count; ++i) {
                YdfFieldInfo fi = fields[i];
                bits += fi.BitCount * fi.ElementCount;
            }
            return bits;
        }
        /// <summary>
        /// Same sum as SampleSizeInBits, but it throws when the sum is not a whole number of bytes.
        /// For example, 12 bits × 2 plus 8 gives 32 bits, which is 4 bytes, while 12 plus 16 gives
        /// 28 and throws.
        /// </summary>
        public static int SampleSizeInBytes(this YdfFieldInfo[] fields)
        {
            int count = fields.Length;
            int bits = 0;
            for (int i = 0; i < count; ++i) {
                YdfFieldInfo fi = fields[i];
                bits += fi.BitCount * fi.ElementCount;
            }
            if ((bits & 0x07) != 0) { throw new C4Exception(ErrorCode.Ydf_InvalidFormat); }
            return bits >> 3;
        }
    }
}
