namespace CALDAREX.Ycp
{
    public enum YcpCharacterCodes
    {
        /// <summary>
        /// PacketStartEscape and PacketEscapeChar are both 0xF8.
        /// </summary>
        PacketStartEscape = 0xF8,   // SOH
        PacketEscapeChar =  0xF8,   // DLE

        PacketIgnoreChar =  0xFA,   // ETB

        PacketStart =       0xFC,   // FS
        PacketEnd =         0xFD,   // GS

        /// <summary>
        /// DummyChar and PacketEndEscape are both 0xFF, so the meaning depends on where the byte
        /// appears.
        /// </summary>
        DummyChar =         0xFF,   // Dummy character for command recieve
        PacketEndEscape =   0xFF,   // Escape sequence to last character

        PlusCharacter =     0x2B,
    }
}
