/*
 * Valvazo packet codes, each written as a base plus 61; the write and read requests each have two
 * follow-on codes.
 */
namespace CALDAREX.Valvazo
{
    public enum ValvazoPacketType
    {
        /// <summary>
        /// WriteData is 40 + 61 = 101, so WriteDone is 102 and WriteAbort is 103.
        /// </summary>
        WriteData = (40 + 61), ///< Write
        WriteDone = WriteData + 1,
        WriteAbort = WriteData + 2,

        ReadDataRequest = (50 + 61),///< Read
        ReadDone = ReadDataRequest + 1,
        ReadDataSum = ReadDataRequest + 2,

        Data = (59 + 61),

        ReadEof = (60 + 61),
        WriteOk = (61 + 61),
        Ok = (62 + 61),
        BadOffset = (63 + 61),
        Error = (64 + 61),

        CompressedData = (65 + 61),
        DataSum = (66 + 61),
    }
}
