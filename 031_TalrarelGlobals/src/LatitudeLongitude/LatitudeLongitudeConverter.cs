/*
 * Formats a signed decimal coordinate in one of six layouts. The layouts are decimal degrees,
 * degrees with decimal minutes, or degrees with minutes and decimal seconds, each marked by a
 * leading sign or a trailing localized hemisphere abbreviation. The private overload does all the
 * work on the absolute value and adds the sign or hemisphere last; the two public methods differ
 * only in the unit symbols they pass. Numbers use the invariant culture, so the decimal separator
 * is a period.
 */
using System;
using System.Globalization;
using Talrarel.Globals.Localization;

namespace Talrarel.Globals.LatitudeLongitude
{
    public static class LatitudeLongitudeConverter
    {
        public static string NumberToString(double degreesFloat, bool isLatitude, LatitudeLongitudeFormat format)
        {
            return NumberToString(degreesFloat, isLatitude, format, "°", "'", "\"");            
        }

        /// <summary>
        /// Gives colon-separated degrees, minutes and seconds with no seconds mark; Trim removes
        /// the space that the sign layout puts before positive values. Latitude -45.5 gives
        /// "-45:30:00.00" and 45.5 gives "45:30:00.00".
        /// </summary>
        public static string NumberToCarisSvpString(double degreesFloat, bool isLatitude)
        {
            return NumberToString(degreesFloat, isLatitude, LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds, ":", ":", "").Trim();
        }

        private static string NumberToString(double degreesFloat, bool isLatitude, LatitudeLongitudeFormat format, string degreesSymbol, string minutesSymbol, string secondsSymbol)
        {
            var degrees = System.Math.Abs(degreesFloat);

            string result;

            switch (format)
            {
                case LatitudeLongitudeFormat.DecimalDegreesDirection:
                case LatitudeLongitudeFormat.SignDecimalDegrees:
                    {
                        // Latitude pads degrees to two digits and longitude to three, keeping the
                        // width fixed; longitude 7.5 formats as 007.50000.
                        result = degrees.ToString((isLatitude ? "00" : "000") + ".00000", NumberFormatInfo.InvariantInfo);
                    }
                    break;
                case LatitudeLongitudeFormat.DegreesDecimalMinutesDirection:
                case LatitudeLongitudeFormat.SignDegreesDecimalMinutes:
                    {
                        var degreesAsInt = (int)System.Math.Floor(degrees);
                        var minutes = System.Math.Round((degrees - degreesAsInt) * 60.0, 4);

                        // Rounding to four places can turn a fraction just below a whole degree
                        // into 60 minutes. This carry makes 10.99999999 read 11 degrees 00.0000
                        // instead of 10 degrees 60.0000.
                        if (minutes >= 60)
                        {
                            degreesAsInt++;
                            minutes -= 60;
                        }

                        result = degreesAsInt.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) + degreesSymbol +
                                 minutes.ToString("00.0000", NumberFormatInfo.InvariantInfo) + minutesSymbol;
                    }
                    break;
                case LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection:
                case LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds:
                    {
                        var degreesAsInt = (int)System.Math.Floor(degrees);
                        double minutesAsDouble = (degrees - degreesAsInt) * 60.0;
                        var minutesAsInt = (int)System.Math.Floor(minutesAsDouble);
                        var seconds = System.Math.Round((minutesAsDouble - minutesAsInt) * 60.0, 2);

                        // Seconds rounded to two places can reach 60 and carry into minutes, which
                        // can then reach 60 and carry into degrees. The two checks must stay in
                        // this order for a double carry to resolve.
                        if (seconds >= 60.0)
                        {
                            minutesAsInt++;
                            seconds -= 60.0;
                        }

                        if (minutesAsInt >= 60)
                        {
                            degreesAsInt++;
                            minutesAsInt -= 60;
                        }

                        result = degreesAsInt.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) + degreesSymbol +
                                 minutesAsInt.ToString("00", NumberFormatInfo.InvariantInfo) + minutesSymbol + seconds.ToString("00.00", NumberFormatInfo.InvariantInfo) + secondsSymbol;    
                    }
                    break;
                default:
                    throw new ArgumentException("Invalid Latitude/Longitude Format Conversion.");
            }

            if (format == LatitudeLongitudeFormat.SignDecimalDegrees ||
                format == LatitudeLongitudeFormat.SignDegreesDecimalMinutes ||
                format == LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds)
            {
                // Positive and zero values get a space instead of a minus, so signed outputs of
                // the same layout line up in columns.
                result = ((degreesFloat < 0) ? "-" : " ") + result;
            }
            else
            {
                // The abbreviation is appended with no separator, and zero counts as north or
                // east.
                result += degreesFloat < 0 ? isLatitude ? Lang.Common_SouthAbbreviation : Lang.Common_WestAbbreviation : isLatitude ? Lang.Common_NorthAbbreviation : Lang.Common_EastAbbreviation;
            }

            return result;
        }
    }
}
