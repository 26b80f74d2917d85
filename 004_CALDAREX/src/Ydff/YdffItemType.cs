namespace CALDAREX.Ydff
{
    /// <summary>
    /// Values are shared with YdffMarker. Each enum refers to the other, so both must keep matching
    /// numbers.
    /// </summary>
    public enum YdffItemType
    {
        /// <summary>
        /// Item containing YDFF header information.
        /// </summary>
        HeaderItem              = 0xAC80,

        /// <summary>
        /// Other item.
        /// </summary>
        OtherItem               = 0xAC84,

        /// <summary>
        /// Log message. (YDFF 2.4+)
        /// </summary>
        LogMessage              = (int)YdffMarker.LogMessage,

        /// <summary>
        /// Embedded PELDETRO structure definition. (YDFF 2.4+)
        /// </summary>
        PeldetroStructureDef         = (int)YdffMarker.PeldetroStructureDef,   // Value = 0xAC89

        /// <summary>
        /// 0xAC8B.
        /// </summary>
        YdfFrame2               = (int)YdffMarker.YdfFrame2,         // Value = 0xAC8B
    }
}
