/*
 * MiniPing packet type codes: three commands, Ok and Error replies, and two ping data kinds.
 */
namespace CALDAREX.MiniPing
{
    public enum MiniPingPacketType
    {
        Prestart = 0x01,
        DoPing = 0x02,
        Stop = 0x03,
        Ok = 0x64,
        Error = 0x65,

        PingDataCont = 0x6F,
        PingData = 0x70,
    }
}
