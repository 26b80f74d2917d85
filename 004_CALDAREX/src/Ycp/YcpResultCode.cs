namespace CALDAREX.Ycp
{
    /// <summary>
    /// These are bit masks to test against a result byte, not exclusive values.
    /// </summary>
    public enum YcpResultCode
    {
        FailMask = 0x01,            // Masks to indicate Failure
        /// <summary>
        /// Shares bit 0x02 with VarNameMask, so the bit alone does not tell the two meanings apart.
        /// </summary>
        FailUnknownCmdMask = 0x02,
        FailErrorCodePresentMask = 0x04,
        VarNameMask = 0x02,         // Mask to indicate that a variable name is used instead of PID

        DataTypeMask = 0x3C,

        FirstResultPacketMask = 0x40,
        LastResultPacketMask = 0x80,
        /// <summary>
        /// Same bit as LastResultPacketMask.
        /// </summary>
        FailMoreErrors = 0x80,
    }
}
