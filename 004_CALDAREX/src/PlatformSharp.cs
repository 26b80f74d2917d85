using System;

namespace CALDAREX
{
    /// <summary>
    /// Class containing platform specific methods that are used with other high level concepts,
    /// across all platforms, or third party code assets
    /// </summary>
    public class PlatformSharp
    {
        /// <summary>
        /// Unspecified kind, so the epoch is taken as 2000-01-01 00:00 with no time zone
        /// conversion.
        /// </summary>
        private static readonly long ticks2000 = new DateTime(2000, 1, 1).Ticks;

        /// <summary>
        /// Units of 1 microsecond (10 ticks) since the epoch; integer division truncates toward
        /// zero. For example, 1.5 s after the epoch gives 1500000.
        /// </summary>
        public static long ConvertDateTimeToTime64(DateTime dt)
        {
            // number of ticks since base time
            long ticks = dt.Ticks - ticks2000;

            // convert to 10 microseconds from 100 nanoseconds
            long T64 = ticks / 10;
            return (T64);
        }

        public static DateTime ConvertTime64ToDateTime(long t64)
        {
            // this can only handle values with t64 that are plus or minus signed values
            // from  2000 jan 1 00:00:00 GMT so if t64 is 0 and will be 2000 Jan 1

            // convert 1 microseconds to 100 nanoseconds
            long ticks = t64 * 10;

            // number of ticks since base time
            ticks += ticks2000;

            // Values outside the range DateTime can hold fall back to the epoch instead of
            // throwing.
            if (ticks < DateTime.MinValue.Ticks)
            {
                ticks = ticks2000;
            }
            else if (ticks > DateTime.MaxValue.Ticks)
            {
                ticks = ticks2000;
            }

            DateTime date = new DateTime(ticks);

            return (date);
        }

        /// <summary>
        /// t32 is in milliseconds: 1 ms is 10000 ticks. The multiplication is not checked, so huge
        /// inputs can wrap before the range check.
        /// </summary>
        public static DateTime ConvertTime32ToDateTime(long t32)
        {
            // this can only handle values with t32 that are plus or minus signed values
            // from  2000 jan 1 00:00:00 GMT so if t32 is 0 and will be 2000 Jan 1

            // convert to 100 nanoseconds
            long ticks = t32 * 1000 * 10;

            // number of ticks since base time
            ticks += ticks2000;

            if (ticks < DateTime.MinValue.Ticks)
            {
                ticks = ticks2000;
            }
            else if (ticks > DateTime.MaxValue.Ticks)
            {
                ticks = ticks2000;
            }

            DateTime date = new DateTime(ticks);

            return (date);
        }



    } // public class PlatformSharp
}
