/*
 * Converts between signed decimal degrees and latitude or longitude text. The formatters work on
 * the magnitude and split it into degrees, minutes and seconds as the format asks. They then add
 * either a leading '-' or space, or a localized hemisphere letter from Lang. StringToNumber does
 * the reverse: it strips one sign or hemisphere marker, splits the rest into up to three fields,
 * and sums them as degrees, minutes and seconds. It returns NaN for bad text instead of throwing.
 * The axis overloads are extension methods that forward to the bool overloads.
 */
using System;
using System.Globalization;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Framework.Tools;
using TalteVan.Localization;

namespace TalteVan.Framework.Utilities
{
    public static class LatitudeLongitudeConverter
    {
        #region Public Methods

        /// <summary>
        /// NumberToString for a latitude or longitude named by its axis.
        /// </summary>
        public static string NumberToString(this double degrees, GeographicCoordinateAxis axis,
            bool alignLatitudeWithLongitude, LatitudeLongitudeFormat format)
        {
            // Any axis value other than Latitude is formatted as a longitude.
            return NumberToString(degrees, axis == GeographicCoordinateAxis.Latitude, alignLatitudeWithLongitude, format);
        }

        /// <summary>
        /// StringToNumber for a latitude or longitude named by its axis.
        /// </summary>
        public static double StringToNumber(this string latitudeLongitudeString, GeographicCoordinateAxis axis, bool isLocalized)
        {
            // Any axis value other than Latitude is parsed with longitude markers and the
            // 180-degree limit.
            return StringToNumber(latitudeLongitudeString, axis == GeographicCoordinateAxis.Latitude, isLocalized);
        }

        /// <summary>
        /// Formats with invariant digits, so the decimal mark is always '.'. Degrees are padded to
        /// two digits for latitude and three for longitude. Minutes keep four decimals and seconds
        /// two. Throws ArgumentException for a format outside the six known values.
        /// </summary>
        public static string NumberToString(double degrees, bool isLatitude,
            bool alignLatitudeWithLongitude, LatitudeLongitudeFormat format)
        {
            // The sign is dropped here and restored at the end; -0.0 is not less than zero, so it
            // formats as positive.
            double distFromZero = Math.Abs(degrees);

            string numberString;
            switch(format)
            {
                case LatitudeLongitudeFormat.DecimalDegreesDirection:
                case LatitudeLongitudeFormat.SignDecimalDegrees:
                    // Decimal degrees always get five places and no alignment space; for example
                    // longitude -7.25 becomes "007.25000" before its sign or W is added.
                    numberString = distFromZero.ToString((isLatitude ? "00" : "000") + ".00000",
                        NumberFormatInfo.InvariantInfo);
                    break;

                case LatitudeLongitudeFormat.DegreesDecimalMinutesDirection:
                case LatitudeLongitudeFormat.SignDegreesDecimalMinutes:
                {
                    int degString = (int) Math.Floor(distFromZero);
                    // Minutes are rounded to four places, which can reach 60: 10.9999999 gives
                    // 59.999994, which rounds to 60.0000, and the carry below turns it into
                    // 11°00.0000'.
                    double minString = Math.Round((distFromZero - degString) * 60.0, 4);

                    if (minString >= 60.0)
                    {
                        degString += 1;
                        minString -= 60.0;
                    }

                    // For a latitude, a leading space lines its two-digit degrees up with the
                    // three-digit longitude degrees; 45.5 becomes " 45°30.0000'".
                    numberString = (((isLatitude && alignLatitudeWithLongitude) ? " " : "") +
                        degString.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) +
                        "°" + minString.ToString("00.0000", NumberFormatInfo.InvariantInfo) + "'");
                    break;
                }

                case LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection:
                case LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds:
                {
                    int degString = (int) Math.Floor(distFromZero);
                    // Minutes are truncated, not rounded, so only the seconds carry rounding;
                    // 12.345 gives 12 degrees, 20 minutes and 42.00 seconds.
                    var minutes = (distFromZero - degString) * 60.0;
                    int minString = (int) Math.Floor(minutes);
                    double secondsString = Math.Round((minutes - minString) * 60.0, 2);

                    // Carries run from seconds to minutes to degrees, so seconds that round to
                    // 60.00 can ripple up to the next whole degree.
                    if (secondsString >= 60.0)
                    {
                        minString += 1;
                        secondsString -= 60;
                    }

                    if (minString >= 60)
                    {
                        degString += 1;
                        minString -= 60;
                    }

                    numberString = (((isLatitude && alignLatitudeWithLongitude) ? " " : "") +
                        degString.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) +
                        "°" + minString.ToString("00", NumberFormatInfo.InvariantInfo) +
                        "'" + secondsString.ToString("00.00", NumberFormatInfo.InvariantInfo) + "\"");
                    break;
                }

                default:
                    throw new ArgumentException("Invalid Latitude/Longitude Format Conversion.");
            }

            // Sign formats put '-' or a space in front, so positive and negative strings have the
            // same width. The other formats append S or W for negatives, and N or E for zero and
            // positives.
            if(format == LatitudeLongitudeFormat.SignDecimalDegrees ||
                format == LatitudeLongitudeFormat.SignDegreesDecimalMinutes ||
                format == LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds)
            {
                numberString = (degrees < 0 ? "-" : " ") + numberString;
            }
            else
            {
                numberString += degrees < 0 ? (isLatitude ? Lang.SS_Common_SouthAbbreviation :
                    Lang.SS_Common_WestAbbreviation) : (isLatitude ? Lang.SS_Common_NorthAbbreviation :
                    Lang.SS_Common_EastAbbreviation);
            }

            return numberString;
        }

        /// <summary>
        /// Same layout as NumberToString, but minutes or seconds use numberOfDecimalPlaces decimals
        /// and the result follows a comma decimal culture. Decimal degrees still keep five places.
        /// </summary>
        public static string NumberToStringDigits(double degrees, bool isLatitude,
            bool alignLatitudeWithLongitude, LatitudeLongitudeFormat format, int numberOfDecimalPlaces)
        {
            double distFromZero = Math.Abs(degrees);
            // The pattern is "00" for zero or fewer places, and "00." followed by that many zeros
            // otherwise; 3 gives "00.000".
            string decimalFormat = "00";
            string decimalFormatSeconds = "00";
            if (numberOfDecimalPlaces >= 1)
            {
                decimalFormat = "00.0";
                decimalFormatSeconds = "00.0";
                if (numberOfDecimalPlaces > 1)
                {
                    for (int count = 0; count < (numberOfDecimalPlaces - 1); count++)
                    {
                        decimalFormat += "0";
                        decimalFormatSeconds += "0";
                    }
                }
            }

            string numberString;
            switch (format)
            {
                case LatitudeLongitudeFormat.DecimalDegreesDirection:
                case LatitudeLongitudeFormat.SignDecimalDegrees:
                    numberString = distFromZero.ToString((isLatitude ? "00" : "000") + ".00000",
                        NumberFormatInfo.InvariantInfo);
                    break;

                case LatitudeLongitudeFormat.DegreesDecimalMinutesDirection:
                case LatitudeLongitudeFormat.SignDegreesDecimalMinutes:
                    {
                        int degString = (int)Math.Floor(distFromZero);
                        // Math.Max keeps a negative count at zero places, since Math.Round rejects
                        // negative digit counts.
                        double minString = Math.Round((distFromZero - degString) * 60.0, Math.Max(0, numberOfDecimalPlaces));

                        if (minString >= 60.0)
                        {
                            degString += 1;
                            minString -= 60.0;
                        }

                        numberString = "" + (((isLatitude && alignLatitudeWithLongitude) ? " " : "") +
                            degString.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) +
                            "°" + minString.ToString(decimalFormat, NumberFormatInfo.InvariantInfo) + "'");
                        break;
                    }

                case LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection:
                case LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds:
                    {
                        int degString = (int)Math.Floor(distFromZero);
                        var minutes = (distFromZero - degString) * 60.0;
                        int minString = (int)Math.Floor(minutes);
                        double secondsString = Math.Round((minutes - minString) * 60.0, Math.Max(0, numberOfDecimalPlaces));

                        if (secondsString >= 60.0)
                        {
                            minString += 1;
                            secondsString -= 60;
                        }

                        if (minString >= 60)
                        {
                            degString += 1;
                            minString -= 60;
                        }
                        numberString = "" + (((isLatitude && alignLatitudeWithLongitude) ? " " : "") +
                            degString.ToString(isLatitude ? "00" : "000", NumberFormatInfo.InvariantInfo) +
                            "°" + minString.ToString("00", NumberFormatInfo.InvariantInfo) +
                            "'" + secondsString.ToString(decimalFormatSeconds, NumberFormatInfo.InvariantInfo) + "\"");
                        break;
                    }

                default:
                    throw new ArgumentException("Invalid Latitude/Longitude Format Conversion.");
            }

            if (format == LatitudeLongitudeFormat.SignDecimalDegrees ||
                format == LatitudeLongitudeFormat.SignDegreesDecimalMinutes ||
                format == LatitudeLongitudeFormat.SignDegreesMinutesDecimalSeconds)
            {
                numberString = "" + ((degrees < 0 ? "-" : " ") + numberString);
            }
            else
            {
                numberString += degrees < 0 ? (isLatitude ? Lang.SS_Common_SouthAbbreviation :
                    Lang.SS_Common_WestAbbreviation) : (isLatitude ? Lang.SS_Common_NorthAbbreviation :
                    Lang.SS_Common_EastAbbreviation);
            }

            // Every '.' in the finished string becomes ',' when the current culture's decimal
            // separator is a comma, including in the decimal-degrees case; the digits themselves
            // were produced with invariant formatting.
            if (String.Equals(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                numberString = numberString.Replace(".", ",");
            }

            return numberString;
        }


        /// <summary>
        /// Parses text in any of the formatted layouts back to signed decimal degrees. Numbers are
        /// read with the current culture's format, so the decimal mark must match it. Returns NaN
        /// for empty text or more than one sign or hemisphere marker. It also returns NaN for more
        /// than three fields, a field that fails to parse, or a negative field. Minutes or seconds
        /// outside 0 up to but not including 60 give NaN, as does a magnitude above 90 for latitude
        /// or 180 for longitude.
        /// </summary>
        public static double StringToNumber(string latitudeLongitudeString, bool isLatitude, bool isLocalized)
        {
            if(latitudeLongitudeString.StringIsNullOrWhiteSpace())
            {
                return Double.NaN;
            }

            latitudeLongitudeString = latitudeLongitudeString.Trim();

            string northAbbrev, southAbbrev;
            if(isLocalized)
            {
                // Localized text is upper-cased with the current culture and the Lang
                // abbreviations with the invariant culture. Plain text is not upper-cased, so only
                // capital N, S, E or W are recognized.
                latitudeLongitudeString = latitudeLongitudeString.ToUpper(CultureInfo.CurrentCulture);
                northAbbrev = (isLatitude ? Lang.SS_Common_NorthAbbreviation :
                    Lang.SS_Common_EastAbbreviation).ToUpper(CultureInfo.InvariantCulture);
                southAbbrev = (isLatitude ? Lang.SS_Common_SouthAbbreviation :
                    Lang.SS_Common_WestAbbreviation).ToUpper(CultureInfo.InvariantCulture);
            }
            else
            {
                northAbbrev = (isLatitude ? "N" : "E").ToUpperInvariant();
                southAbbrev = (isLatitude ? "S" : "W").ToUpperInvariant();
            }

            bool isNegative = latitudeLongitudeString.StartsWith("-");

            // These count the characters to cut from each end. Every marker check returns NaN if a
            // marker was already found, so at most one of a leading '-', a leading marker or a
            // trailing marker is allowed; "10 S" gives -10, while "-10 S" gives NaN.
            int startWalkAdjustment = isNegative ? 1 : 0;
            int endWalkAdjustment = 0;
            if(latitudeLongitudeString.StartsWith(southAbbrev))
            {
                if(startWalkAdjustment + endWalkAdjustment > 0)
                {
                    return Double.NaN;
                }
                
                isNegative = true;
                startWalkAdjustment = southAbbrev.Length;
            }
            if(latitudeLongitudeString.EndsWith(southAbbrev))
            {
                if(startWalkAdjustment + endWalkAdjustment > 0)
                {
                    return Double.NaN;
                }

                isNegative = true;
                endWalkAdjustment = southAbbrev.Length;
            }
            if(latitudeLongitudeString.StartsWith(northAbbrev))
            {
                if(startWalkAdjustment + endWalkAdjustment > 0)
                {
                    return Double.NaN;
                }

                startWalkAdjustment = northAbbrev.Length;
            }
            if(latitudeLongitudeString.EndsWith(northAbbrev))
            {
                if(startWalkAdjustment + endWalkAdjustment > 0)
                {
                    return Double.NaN;
                }

                endWalkAdjustment = northAbbrev.Length;
            }

            if(startWalkAdjustment + endWalkAdjustment > 0)
            {
                // Removes the marker and any space next to it; a lone '-' is stripped this way
                // too, so the digits after it parse as positive.
                latitudeLongitudeString = latitudeLongitudeString.Substring(startWalkAdjustment,
                    latitudeLongitudeString.Length - startWalkAdjustment - endWalkAdjustment).Trim();
            }

            // Spaces, degree, minute and second marks and the 'º' character all split fields.
            // Empty pieces from runs of separators are dropped, so 12° 30' 36" becomes 12, 30 and
            // 36.
            string[] fieldSplit = latitudeLongitudeString.Split(new[] {' ', '°', '\'', '\"', 'º'});
            string[] fields = fieldSplit.Where(s => !s.StringIsNullOrWhiteSpace()).ToArray();
            if(latitudeLongitudeString.Length == 0 || fields.Length == 0 || fields.Length > 3)
            {
                return Double.NaN;
            }

            double degree;
            if(!GlobalUtilities.DoubleTryParse(fields[0], NumberFormatInfo.CurrentInfo, out degree))
            {
                return Double.NaN;
            }
            // A negative number can only get here when a second sign follows a marker, as in "S
            // -10", and it is rejected.
            if(degree < 0)
            {
                return Double.NaN;
            }

            if(fields.Length >= 2)
            {
                double minutes;
                if(!GlobalUtilities.DoubleTryParse(fields[1], NumberFormatInfo.CurrentInfo, out minutes))
                {
                    return Double.NaN;
                }
                if(minutes < 0 || minutes >= 60.0)
                {
                    return Double.NaN;
                }
                // Fields add as degrees, minutes over 60 and seconds over 3600; 12, 30 and 36 give
                // 12.51.
                degree += minutes / 60.0;

                if(fields.Length >= 3)
                {
                    double seconds;
                    if(!GlobalUtilities.DoubleTryParse(fields[2], NumberFormatInfo.CurrentInfo, out seconds))
                    {
                        return Double.NaN;
                    }
                    if(seconds < 0 || seconds >= 60.0)
                    {
                        return Double.NaN;
                    }
                    degree += seconds / 3600.0;
                }
            }

            // The limit applies to the summed magnitude, so exactly 90 or 180 is accepted.
            if(degree > (isLatitude ? 90 : 180))
            {
                return Double.NaN;
            }

            return isNegative ? -degree : degree;
        }

        #endregion
    }
}
