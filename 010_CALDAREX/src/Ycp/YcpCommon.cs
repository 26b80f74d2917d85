/*
 * Shared YCP definitions: system packet codes, framing bytes, result-code masks, limits, and a
 * callback for packets written and read.
 */
using CALDAREX.Collections;

namespace CALDAREX.Ycp
{
    /// <summary>
    /// Commands related to system information, handled by the system service.
    /// </summary>
    public enum YcpSystemPacketCodes
    {
        WhoIsThere = 1,
        ShortSystemInfo = 2,
        GetSystemInfo = 3, // also called 'GetHardwareVersion'
        SystemInfo = 4, // also called 'HardwareVersion'
        GetServiceList = 5,
        ServiceList = 6, // also called 'SupportedYcpServices'
    }

    public enum YcpCharacterCodes
    {
        /// <summary>
        /// PacketStartEscape and PacketEscapeChar are both 0xF8, and DummyChar and PacketEndEscape
        /// are both 0xFF, so mapping those bytes back to a name can give either member.
        /// </summary>
        PacketStartEscape = 0xF8,
        PacketEscapeChar = 0xF8,
        PacketIgnoreChar = 0xFA,
        PacketStart = 0xFC,
        PacketEnd = 0xFD,
        DummyChar = 0xFF,
        PacketEndEscape = 0xFF,
        PlusCharacter = '+',
    }

    [System.Flags]
    public enum YcpResultCode
    {
        /// <summary>
        /// Masks share bits: VarNameMask and FailUnknownCmdMask are both 0x02, FailMoreErrors and
        /// LastResultPacketMask are both 0x80, and DataTypeMask 0x3C covers bits 2 to 5, which
        /// includes 0x04.
        /// </summary>
        FailMask = 0x01,
        FailUnknownCmdMask = 0x02,
        FailErrorCodePresentMask = 0x04,
        VarNameMask = 0x02,
        DataTypeMask = 0x3C,
        FirstResultPacketMask = 0x40,
        LastResultPacketMask = 0x80,
        FailMoreErrors = 0x80,
    }

    public static class YcpConstants
    {
        public const int YCP_MAX_VAR_RESULT_DATA_SIZE = 4096;
        public const int ResponseTimeoutMs = 4000;
    }

    public interface IYcpPacketCallback
    {
        void OnWritePacket(byte type, byte subType, ByteArrayView data);
        void OnReadPacket(YcpPacket packet);
    }
}
