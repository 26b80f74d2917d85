/*
 * Peldetro type codes and unit-conversion parameters. A code byte holds the type in its low five
 * bits (TypeMask) plus UnitFlag and UnitMultiplierFlag. For example, Real with UnitFlag is 12 |
 * 0x20 = 44, and 44 & 0x1F gives back 12.
 */
namespace CALDAREX.Peldetro
{
    public enum PeldetroDataType : byte
    {
        NoData = 0,
        SimpleTypes_Start = 0,
        String = 1,
        FixedString = 2,
        /// <summary>
        /// The _Start and _End members reuse real type values, so their ranges are inclusive:
        /// numeric types run from Char 3 to Time64 13.
        /// </summary>
        NumericTypes_Start = 3,
        Char = 3,
        Byte = 4,
        Short = 5,
        Word = 6,
        Long = 7,
        DWord = 8,
        Int64 = 9,
        QWord = 10,
        ShortReal = 11,
        Real = 12,
        Time64 = 13,
        NumericTypes_End = 13,
        DataInfo = 14,
        CustomData = 15,
        SimpleTypes_End = 15,
        ComplexTypes_Start = 16,
        Array = 16,
        Structure = 17,
        StructureRefV6 = 18,
        ComplexTypes_End = 31,
        TypeMask = 0x1F,
        UnitFlag = 0x20,
        UnitMultiplierFlag = 0x40,
    }

    public struct PeldetroUnitConversion
    {
        public bool passThru;
        public double mul;
        public double off;
        public double reciprocalMul;
        public int intMul;
        public int intDiv;
        public int intOff;
        public float floatMul;
        public float floatOff;
    }
}
