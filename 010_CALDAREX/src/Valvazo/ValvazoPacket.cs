using CALDAREX.Collections;

namespace CALDAREX.Valvazo
{
    #pragma warning disable

    /// <summary>
    /// An enum is used to hold sizes, so it needs an int cast wherever a number is expected.
    /// </summary>
    internal enum ValvazoConstants
    {
        /// <summary>
        /// 4 * 4096 = 16384 bytes; the compressed buffer has the same limit.
        /// </summary>
        MaxBufferSize = 4 * 4096,
        MaxCompressedBufferSize = MaxBufferSize
    }
    #pragma warning restore

    /// <summary>
    /// Commands related to VALVAZO, YCP Transfer Protocol, handled by the VALVAZO service.
    /// </summary>
    public enum ValvazoPacketType
    {
        WriteData = 101,
        WriteDone = 102,
        WriteAbort = 103,
        ReadDataRequest = 111,
        ReadDone = 112,
        ReadDataSum = 113,
        Data = 120,
        ReadEof = 121,
        WriteOk = 122,
        Ok = 123,
        BadOffset = 124,
        Error = 125,
        /// <summary>
        /// CompressedData and DataSum are replies, in the same range as Data.
        /// </summary>
        CompressedData = 126,
        DataSum = 127
    }
}
