using System;
using System.Threading;

namespace TalteVan.Globals
{
    /// <summary>
    /// Helpers the hardware control code calls (GlobalHardwareControl; the probe and handheld
    /// communicators call them too).
    /// </summary>
    public static partial class GlobalUtilities
    {
        /// <summary>
        /// Sleeps for the given time, but returns as soon as cancel returns true; it is asked every
        /// 100 ms.
        /// </summary>
        public static void SleepWithCancel(int milliseconds, Func<bool> cancel)
        {
            var start = Environment.TickCount;
            while (!cancel())
            {
                var left = milliseconds - unchecked(Environment.TickCount - start);
                if (left <= 0)
                    return;
                Thread.Sleep(Math.Min(left, 100));
            }
        }

        /// <summary>
        /// A short text for showing an exception on the device screen: its type name and, where the
        /// framework gives one, its message (the Compact Framework often gives none).
        /// </summary>
        public static string GetCompactFrameworkDisplayInfo(this Exception exception)
        {
            var info = exception.GetType().Name;
            if (!string.IsNullOrEmpty(exception.Message))
                info += ": " + exception.Message;
            return info;
        }
    }
}
