using System;
using System.Threading;

namespace TalteVan.Globals
{
    public static partial class GlobalUtilities
    {
        /// <summary>
        /// Waits for the event at most the given time; an event already disposed (its owner shut
        /// down meanwhile) counts as signalled.
        /// </summary>
        public static bool WaitOneIgnoreDisposedError(WaitHandle waitHandle, int millisecondsTimeout)
        {
            try
            {
                return waitHandle.WaitOne(millisecondsTimeout);
            }
            catch (ObjectDisposedException)
            {
                return true;
            }
        }

        /// <summary>
        /// Signals the event unless it has already been disposed.
        /// </summary>
        public static void SetEventIgnoreDisposedError(EventWaitHandle eventWaitHandle)
        {
            try
            {
                eventWaitHandle.Set();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
