namespace CALDAREX
{
    /// <summary>
    /// The low three bits (CommandTypeMask) hold one of Command..SetEx. Bits 0x78 carry a data type
    /// code, per the note on CodeDataTypeMask.
    /// </summary>
    public enum YcpCommandType
    {
        /// <summary>
        /// Close current comm session and send system info.
        /// </summary>
        Command = 0, // Acutual bit mask value, not part of the command type mask and the data type mask

        /// <summary>
        /// Get information on variable.
        /// </summary>
        GetVarInfo = 1,

        /// <summary>
        /// Get value of variable.
        /// </summary>
        Get = 2,

        /// <summary>
        /// Set value of variable.
        /// </summary>
        Set = 3,

        /// <summary>
        /// Set value of variable and override restrictions.
        /// </summary>
        SetEx = 4,

        /// <summary>
        /// Mask the command byte with this to get a value from 0 to 7.
        /// </summary>
        CommandTypeMask = 0x07,
        /// <summary>
        /// Bits 3..6. Shift right by 3 to get the data type code.
        /// </summary>
        CodeDataTypeMask = 0x78, // Note that the data type mask has the same bit values and PELDETRO data type codes!
        /// <summary>
        /// Falls outside both masks, so no valid masked command byte can equal it.
        /// </summary>
        Invalid = 0xff
    }
}
