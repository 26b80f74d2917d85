/*
 * Converts text to numbers and timestamps and back, returning the caller's default instead of
 * throwing on any failure, including null input.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    internal static class PeldetroConvert
    {
        public static double  ParseDouble(string val, double defaultVal)
        {
            try
            { 
                return  Double.Parse(val);
            }
            catch{
                return defaultVal;
            }
        }

        public static int ParseInt(string val, int defaultVal)
        {
            try
            {
                return Int32.Parse(val);
            }
            catch
            {
                return defaultVal;
            }
        }

        public static DateTime ParseDateTime(string val, DateTime defaultVal)
        {
            try
            {
                // The '/' and ':' in the pattern are the current culture's date and time
                // separators, so text written under one culture may not parse under another.
                return DateTime.ParseExact(val, "yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                return defaultVal;
            }
        }

        public static string ToString(DateTime val)
        {
            try
            {
                // Formats with the same pattern ParseDateTime expects, so the two round-trip under
                // one culture.
                return val.ToString("yyyy/MM/dd HH:mm:ss.fff");
            }
            catch
            {
                return "";
            }
        }
    }
}
