namespace CALDAREX.Ydff
{
    /// <summary>
    /// Markers are 16-bit values in 0xAC80..0xAC8B, each identifying an item kind in a YDFF stream.
    /// </summary>
    public enum YdffMarker
    {
        /// <summary>
        /// Taken from YdffItemType so the two enums stay in step. This gives 0xAC80.
        /// </summary>
        HeaderItem =            (int)YdffItemType.HeaderItem,
        DataItem =              0xAC81, ///< YDFF data item.
        DataSectionBegin =      0xAC82, ///< Data section start marker, no data. Value = 0xAC82
        DataSectionEnd =        0xAC83, ///< Data section end marker, no data.

        /// <summary>
        /// Gives 0xAC84 through YdffItemType.
        /// </summary>
        OtherItem =             (int)YdffItemType.OtherItem,

        ChildTableStart=        0xAC85, ///< Child table begin. Value = 0xAC85
        ChildTableEnd =         0xAC86, ///< Child table end. Value = 0xAC86

        OtherItemEx =           0xAC87, ///< A item with a 32 bit item ID code.
        LogMessage =            0xAC88, ///< Log message. (YDFF 2.4+)
        PeldetroStructureDef =       0xAC89, ///< Embedded PELDETRO structure definition. (YDFF 2.4+)

        YdfFrameItem1Obsolete = 0xAC8A, ///< YDF frame item sample frame item using 8 bit IDs. Obsolete, deprecated.
        YdfFrame2 =             0xAC8B, ///< YDF frame item

        // Virtual markers. Never found on disk, but useful for the reader.

        Virtual_StartSection =  0xFCA0, // Virtual_StartSection
        /// <summary>
        /// Virtual markers sit at 0xFCA0 and above, outside the on-disk 0xAC8x range, so the reader
        /// never mistakes them for file data.
        /// </summary>
        Virtual_UnknownData =   0xFCA1, // Virtual_UnknownData
    }
}
