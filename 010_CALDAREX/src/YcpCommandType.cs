using System;

namespace CALDAREX
{
    /// <summary>
    /// Command is 0, so it cannot be tested as a flag; mask with CommandTypeMask and compare the
    /// low three bits instead.
    /// </summary>
    [Flags]
    public enum YcpCommandType
    {
        Command      = 0,     // The first byte of the data is the command ID
        GetVarInfo     = 0x01,  // The first byte of the data is the variable index
        Get            = 0x02,  // The first byte of the data is the variable index
        Set            = 0x03,  // The first byte of the data is the variable index
        SetEx          = 0x04,  // The first byte of the data is the variable index and then comes flags followed by data.
        /// <summary>
        /// Selects the low three bits that carry the command kind; bits 3 to 6 are covered by
        /// CodeDataTypeMask.
        /// </summary>
        CommandTypeMask = 0x07,
        CodeDataTypeMask   = 0x78,
        /// <summary>
        /// 0xFF sets every bit, so it also matches both masks and must be checked before masking.
        /// </summary>
        Invalid      = 0xFF,  // used for internal purposes only
    }
}
