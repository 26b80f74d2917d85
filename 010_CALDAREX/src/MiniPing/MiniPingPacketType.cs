/*
 * MiniPing packet types: requests use values below 100, and replies and ping data use 100 and
 * above.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public enum MiniPingPacketType
    {
        Prestart = 1,
        DoPing = 2,
        Stop = 3,
        Ok = 100,
        Error = 101,
        PingDataCont = 111,
        PingData = 112,
    }
}
