using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace CALDAREX
{
    /// <summary>
    /// High precision timer for benchmark and diagnostic purposes.
    /// </summary>
    public class PTimer
    {
        /// <summary>
        /// Fraction of seconds per stopwatch tick
        /// </summary>
        private static float ticksToSecondsMul = 1f / Stopwatch.Frequency;

        /// <summary>
        /// Every instance has its own Stopwatch; the static Ticks and conversion helpers do not use
        /// it.
        /// </summary>
        private Stopwatch sw = new Stopwatch();

        /// <summary>Create a new timer instance</summary>
        /// <remarks>current time is recorded upon instantiation.</remarks>
        public PTimer()
        {
            sw.Reset();
            sw.Start();
        }

        /// <summary>
        /// initialize the timer. current time is recorded.
        /// </summary>
        public void Reset()
        {
            sw.Reset();
            sw.Start();
        }

        /// <summary>
        /// Checks time difference between now and initilization time of the object, rounded to milliseconds.
        /// Calling Reset resets this time, so subsequent calls to Milliseconds returns time
        /// difference between now and last call to Reset.
        /// </summary>
        public int Milliseconds
        {
            get
            {
                // The cast to int wraps after about 24.8 days of elapsed time.
                return (int)sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Checks time difference between now and initilization time of the object, rounded to seconds.
        /// Calling Reset resets this time, so subsequent calls to Seconds returns time
        /// difference between now and last call to Reset.
        /// </summary>
        public int Seconds
        {
            get
            {
                // Truncates toward zero, so 1999 ms reads as 1 second.
                return (int)(sw.Elapsed.TotalMilliseconds / 1000);
            }
        }

        /// <summary>
        /// Checks time difference between now and initilization time of the object, rounded to microseconds.
        /// Calling Reset resets this time, so subsequent calls to Microseconds returns time
        /// difference between now and last call to Reset.
        /// </summary>
        public int Microseconds
        {
            get
            {
                // The multiply happens before the divide to keep sub-tick precision, but
                // ElapsedTicks * 1000000 can overflow long after long runs. The int cast itself
                // wraps after about 35.8 minutes.
                return (int)(sw.ElapsedTicks * 1000000 / Stopwatch.Frequency);
            }
        }

        /// <summary>
        /// Gets current tick count for realtime clock of higher fraction than milliseconds.
        /// </summary>
        /// <remarks>
        /// For actual still-real-time clocking of microseconds and nanoseconds on every platform, 
        /// use MicrosecondCounter.Ticks instead. This property is intended for smaller samplings of 
        /// time intervals, and may not sustain rollover. 
        /// </remarks>
        public static long Ticks
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return Stopwatch.GetTimestamp();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float TicksToSeconds(long ticks)
        {
            // The multiplication uses float, which has a 24-bit mantissa, so precision drops as
            // tick counts grow. Use differences between timestamps, not raw timestamps.
            return ticks*ticksToSecondsMul;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float TicksToMilliceconds(long ticks)
        {
            return ticks*ticksToSecondsMul*1000.0f;
        }

    } // class

} //ns
