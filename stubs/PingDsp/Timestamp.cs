// Stand-in for the PingDsp SDK's PingDsp.SoftSonar.Timestamp (only what the converter calls).
using System;

namespace PingDsp.SoftSonar
{
    public struct Timestamp
    {
        /// <summary>100 ns ticks since 0001-01-01 UTC, as stored in the file.</summary>
        public long Ticks;

        public Timestamp(long ticks)
        {
            Ticks = ticks;
        }

        public DateTime ToDateTime()
        {
            return new DateTime(Ticks, DateTimeKind.Utc);
        }
    }
}
