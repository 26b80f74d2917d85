using System;
using System.Diagnostics;
using System.Globalization;

namespace TalteVan.Globals
{
    /// <summary>
    /// Notable events of a run, written with a UTC time stamp to the trace listeners the host has
    /// set up.
    /// </summary>
    public static class GlobalEventLogger
    {
        public static void AddLog(string message)
        {
            Trace.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message);
        }

        public static void AddLog(Exception exception)
        {
            AddLog(exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }
}
