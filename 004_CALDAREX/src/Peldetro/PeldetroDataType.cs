namespace CALDAREX.Peldetro
{
    /// <summary>
    /// A type byte holds the type code in its low 5 bits (TypeMask 0x1F). Bit 0x20 flags a unit and
    /// bit 0x40 flags a multiplier.
    /// </summary>
    public enum PeldetroDataType : byte
    {
        NoData = 0x00,

        #region Simple types (0x00 - 0x0F)

        /* *********** SIMPLE TYPES *************** */
        SimpleTypes_Start = 0, // First value in a group must be 0 or the lower limit used for checks will be wrong.

        String = 0x01,          ///< 8 bit NULL terminated string.
        FixedString = 0x02,     ///< String of arbitrary length.

        #region Numeric types
        /// <summary>
        /// Numeric range checks use 3..13 (Char through Time64).
        /// </summary>
        NumericTypes_Start = 3,

        /* *** 8 BIT DATA *** */
        Char = 0x03,            ///< Char, 8 bit signed
        Byte = 0x04,            ///< Byte, 8 bit unsigned

        /* *** 16 BIT DATA *** */
        /// <summary>Short integer, 16 bit signed.</summary>
        Short = 0x05,
        /// <summary>Word integer, 16 bit unsigned.</summary>
        Word = 0x06,

        /* *** 32 BIT DATA *** */
        /// <summary>Long integer, 32 bit signed.</summary>
        Long = 0x07,
        /// <summary>DWord integer, 32 bit unsigned.</summary>
        DWord = 0x08,

        /* *** 64 BIT DATA *** */
        Int64 = 0x09,
        QWord = 0x0A,

        /* *** FLOATING POINTS *** */
        /// <summary>This is an 32 bit FLOAT data type. Despite its name, the data type is NOT 16 bit.</summary>
        ShortReal = 0x0B,
        /// <summary>This is an 64 bit DOUBLE data type. Despite its name, the data type is NOT 32 bit.</summary>
        Real = 0x0C,

        /* *** MISC *** */
        Time64 = 0x0D,

        /// <summary>
        /// Alias of Time64 (0x0D), used as the inclusive upper bound.
        /// </summary>
        NumericTypes_End = Time64, // Last value in a group
        #endregion

        /// <summary>
        /// Identifies a data type entry.
        /// </summary>
        DataInfo = 0x0E,

        /// <summary>
        /// Identifies a stream of bytes with a location given in offset+size.
        /// </summary>
        CustomData = 0x0F,

        /// <summary>
        /// Alias of CustomData (0x0F). Simple types span 0..15.
        /// </summary>
        SimpleTypes_End = CustomData, // Last value in a group!
        #endregion

        #region Diven (0x10-0x1F)

        /* ************ DERIVED TYPES ********** */
        ComplexTypes_Start = 16, // First value in a group must be 0x10=16 or the lower limit used for checks will be wrong.

        /// <summary>
        /// Complex types span 16..31 and fit under TypeMask.
        /// </summary>
        Array = 0x10,   ///< Array

        Structure = 0x11, ///< Structure type starts after this class.

        ComplexTypes_End = 31, // Last value in a group

        /// <summary>
        /// Apply this mask before comparing to a type code, so that UnitFlag and UnitMultiplierFlag
        /// are ignored.
        /// </summary>
        TypeMask = 0x1F, ///< Mask for data type
        #endregion

        UnitFlag = 0x20, ///< Unit flag is set when unit is present in stream.
        UnitMultiplierFlag = 0x40, ///< Unit multiplier flag is set when multiplier is present in stream.
    }
}
