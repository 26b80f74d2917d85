namespace CALDAREX.Ydf
{
    /// <summary>
    /// Frame codes start at 200, with 0 reserved as Invalid.
    /// </summary>
    public enum YdfFrameCode
    {
        Invalid = 0,

        ChildTable = 200,               ///< Child table. Value = 200. [Was: YDF 2.1 VALVAZO Begin Frame, "BEG"]
        ChildTableStart = 201,          ///< Child table begin. Value = 201. [Was:YDF 2.1 VALVAZO Data Frame, "DAT"]
        ChildTableEnd = 202,            ///< Child table end. Value = 202. [Was: YDF 2:.1 VALVAZO End Frame, "END"]

        ComplexSampleStart = 203,       ///< YDF 2.2. Start marker for a complex sample. Value 203.
        ComplexSampleEnd = 204,         ///< YDF 2.2. End marker for a complex sample. Value 204.
    }
}
