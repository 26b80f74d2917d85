/*
 * Yfs file-state flags that combine with |, and a 5000 ms timeout.
 */
using System;

namespace CALDAREX.Yfs
{
    [Flags]
    public enum FileFlags
    {
        OpenedForWrite = 0x01,
        Incomplete = 0x02,
    }

    public static class YfsConstants
    {
        public const int TimeoutMs = 5000;
    }
}
