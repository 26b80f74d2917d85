/*
 * Converts an ADCP measurement's identity to and from the directory name used as its ID, and gives
 * localized names for measurement types. An ID joins a zero-padded index of at least two digits,
 * the UTC start time as yyyyMMdd-HHmmss and the type name with underscores, with an optional local
 * time tag appended. The string constructor splits such a name back into the same parts. Both
 * constructors build the display name in the same way.
 */
using System;
using System.Globalization;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.Framework.Data.SessionStorage
{
    public class AdcpMeasurementStorageInfo
    {
        public AdcpMeasurementStorageInfo(int measurementIndex, DateTime measurementTime, AdcpMeasurementType measurementType, string localTimeTag)
        {
            // Only UTC times are accepted, because the ID stores the time without a zone and
            // parsing reads it back as UTC.
            if (measurementTime.Kind != DateTimeKind.Utc) throw new ArgumentException("Time not UTC");
            MeasurementIndex = measurementIndex;
            MeasurementTime = measurementTime;
            MeasurementType = measurementType;
            // An empty tag becomes null, so no trailing underscore is added. A tag that contains
            // an underscore yields an ID the string constructor rejects, because the ID then
            // splits into more than four parts.
            LocalTimeTag = string.IsNullOrEmpty(localTimeTag) ? null : localTimeTag;

            // The format drops sub-second parts, so a time parsed back from the ID can differ from
            // the one given. Index 7 with type Loop and tag X gives 07_<time>_Loop_X, and index
            // 123 keeps all three digits.
            MeasurementId = measurementIndex.ToString("00", NumberFormatInfo.InvariantInfo) + "_" +
                            measurementTime.ToString(DateTimeFileNameFormat, DateTimeFormatInfo.InvariantInfo) + "_" + measurementType +
                            (LocalTimeTag == null ? "" : "_" + LocalTimeTag);

            GenerateDisplayName();
        }

        public AdcpMeasurementStorageInfo(string measurementId)
        {
            MeasurementId = measurementId;
            string[] idParts = MeasurementId.Split('_');

            // Three parts mean no tag, and four mean a tag.
            if (idParts.Length < 3 || idParts.Length > 4)
                throw new ArgumentException("Invalid measurement ID");

            if (!int.TryParse(idParts[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int parsedIndex) ||
                parsedIndex < 0)
                throw new ArgumentException("Invalid measurement ID");
            MeasurementIndex = parsedIndex;

            if (!DateTime.TryParseExact(idParts[1], DateTimeFileNameFormat, DateTimeFormatInfo.InvariantInfo,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime parsedTime) ||
                parsedTime < FrameworkConstants.MinSensibleDate)
                throw new ArgumentException("Invalid measurement ID");
            MeasurementTime = parsedTime;

            // The match ignores case, and an unknown type name becomes Unsupported instead of
            // throwing.
            if (Enum.TryParse(idParts[2], true, out AdcpMeasurementType parsedType))
                MeasurementType = parsedType;
            else
                MeasurementType = AdcpMeasurementType.Unsupported;

            if (idParts.Length > 3) LocalTimeTag = idParts[3];

            GenerateDisplayName();
        }

        public const string DateTimeFileNameFormat = "yyyyMMdd-HHmmss";

        public string MeasurementId { get; }

        public int MeasurementIndex { get; }

        public DateTime MeasurementTime { get; }
        public AdcpMeasurementType MeasurementType { get; }
        public string LocalTimeTag { get; }

        public string DisplayName { get; private set; }

        private void GenerateDisplayName()
        {
            // For index 7, type Loop and tag X this gives 07-Loop_X; the time is left out.
            DisplayName = MeasurementIndex.ToString("00", NumberFormatInfo.InvariantInfo) + "-" + MeasurementType +
                          (LocalTimeTag == null ? "" : "_" + LocalTimeTag);
        }

        public static string GetDisplayNameFromId(string measurementId)
        {
            // Throws ArgumentException for any ID that the parsing constructor rejects.
            return new AdcpMeasurementStorageInfo(measurementId).DisplayName;
        }
    }

    public static class AdcpMeasurementTypeExtensions
    {
        public static string Translate(this AdcpMeasurementType enumValue)
        {
            switch (enumValue)
            {
                case AdcpMeasurementType.Transect:
                    return Lang.Common_Transect;
                case AdcpMeasurementType.Loop:
                    return Lang.Common_Loop;
                case AdcpMeasurementType.Smba:
                    return Lang.Common_SMBA;
                default:
                    // Types without their own string use the default translation.
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
