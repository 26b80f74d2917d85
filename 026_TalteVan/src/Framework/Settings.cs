/*
 * Declares three enums, each in its own namespace: beeper usage, GPS operating modes, and the
 * clients that can ask for CPU speed changes.
 */
namespace TalteVan.Framework
{
    public enum BeeperUsage
    {
        Never,
        MajorEvents,
        Always
    }
}

namespace TalteVan.Framework.Utilities
{
    public enum GpsMode
    {
        Disabled
        ,
        Manual,
        AlwaysOn,
        Auto,
        Averaging,
        DuringDataCollection
    }
}

namespace TalteVan.Framework.Device
{
    public enum CpuSpeedDriverClient
    {
        Probe,
        Communication,
        ProbeDirect,
        Animation,
        Drawing,
        SlowOperation,
        SlowOperationNoWaitIcon,
        DataFileWriteCache,
        Restart
    }
}
