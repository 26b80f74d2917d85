/*
 * Byte-sized service identifiers; value 5 is skipped between FirmwareLoader and BaudRate.
 */
namespace CALDAREX
{
    public enum YcpServiceCode : byte
    {
        File = 1,
        Sensor = 2,
        Gate = 3,
        FirmwareLoader = 4,
        BaudRate = 6,
        Time = 7,
        Io = 8,
    }
}
