/*
 * Converts between DateTime and integer counts from the ticks2000 reference instant: Time64 counts
 * microseconds and Time32 milliseconds.
 */
using System;

namespace CALDAREX
{
    public class PlatformSharp
    {
        static readonly long ticks2000 = (new System.DateTime(2000, 1, 1)).Ticks;
        static public long ConvertDateTimeToTime64(DateTime dt)
        {
            long res = dt.Ticks - ticks2000;
            // Ticks are 100 ns, so dividing by 10 gives microseconds, truncated toward zero;
            // instants before the reference come out negative.
            return res / 10;            
        }

        static public DateTime ConvertTime64ToDateTime(long t64)
        {

            // Example: t64 = 1,500,000 gives 15,000,000 ticks, which is 1.5 s after the reference.
            long ticks = t64 * 10 + ticks2000;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                ticks = PlatformSharp.ticks2000;
            }

            DateTime dt = new DateTime(ticks);
            return dt;
        }

        static public DateTime ConvertTime32ToDateTime(long t32)
        {
            // One millisecond is 10,000 ticks, so t32 = 250 lands 2,500,000 ticks after the
            // reference.
            long ticks = t32 * 1000 * 10 + ticks2000;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                ticks = PlatformSharp.ticks2000;
            }

            DateTime dt = new DateTime(ticks);
            return dt;
        }
    }

}
