using CALDAREX.Collections;

namespace CALDAREX.Ycp
{
    /// <summary>
    /// Defines the direction of a data packet; incoming (from the sensor to the host), outgoing (from the host to the sensor) or unknown.
    /// </summary>
    public enum YcpPacketDirection
    {
        Unknown = 0,
        Incoming = 1,
        Outgoing = 2
    }


    /// <summary>
    /// Values are sparse (8, 10 and 12 to 20 are unused), so a cast from a received byte may yield
    /// a value with no name.
    /// </summary>
    public enum YcpPacketType
    {
        UnknownPacket = 0,
        SystemPacket = 1,
        CommandPacket = 2,
        ResultPacket = 3,
        UnexpectedMessage = 4,
        DebugMessage = 5,
        AsciiPacket = 6,
        RawBinaryPacket = 7,
        BaudRatePacket = 9,
        Yss2Packet = 11,
        IoPacket = 21,
        ModbusPacket = 22,
        MiniPing = 107,
        SfuPacket = 108,
        FlsPacket = 109,
        YgsPacket = 115,
        YssPacket = 117,
        /// <summary>
        /// YdfFramePacket and YssSamplePacket share 118, so the two names are indistinguishable at
        /// run time.
        /// </summary>
        YdfFramePacket = 118,
        YssSamplePacket = 118, // used for YCP v5
        ValvazoPacket = 119,
        BleModemPacket = 125,
        Taltevan24ModemPacket = 126,
    }
}
