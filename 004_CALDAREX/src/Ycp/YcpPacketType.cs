/*
 * YCP packet type codes, running from system, command and result packets up to library-specific
 * packets numbered 107 and higher.
 */
namespace CALDAREX.Ycp
{
    public enum YcpPacketType
    {
        UnknownPacket = 0x00,
        SystemPacket = 0x01,
        CommandPacket = 0x02,
        ResultPacket = 0x03,
        UnexpectedMessage = 0x04,

        DebugMessage = 0x05,

        AsciiPacket = 0x06,
        /// <summary>Binary packet.</summary>
        RawBinaryPacket = 0x07,
        BaudRatePacket = 0x09,

        IoPacket = 21, // 0x15,
        ModbusPacket = 22, // 0x16

        MiniPing = 107,
        SfuPacket = 108, // 0x6c
        FlsPacket = 109,
        YssPacket = 117, // 0x75
        YdfFramePacket = 118, // 0x76
        /// <summary>
        /// YssSamplePacket aliases YdfFramePacket, so both are 118, and converting 118 back to a
        /// name may return either one.
        /// </summary>
        YssSamplePacket = YdfFramePacket, // 0x76
        ValvazoPacket = 119, // 0x77
    }
}
