/*
 * System packet codes 1 to 6, with each Get code numbered just below its matching info or list
 * code.
 */
namespace CALDAREX.Ycp
{
    public enum YcpSystemPacketCodes
    {
        WhoIsThere = 1,
        ShortSystemInfo = 2,
        GetSystemInfo = 3,
        SystemInfo = 4,
        GetServiceList = 5,
        ServiceList = 6,
    }
}
