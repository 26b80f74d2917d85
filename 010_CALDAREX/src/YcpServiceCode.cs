/*
 * One-byte codes naming YCP services, from 1 to 11, with 5 unassigned.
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
        FastFileEnum = 9,
        SimpleFirmwareUpgrade = 10,
        Sensor2 = 11,
    }
}
