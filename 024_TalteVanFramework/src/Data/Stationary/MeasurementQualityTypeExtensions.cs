/*
 * Converts MeasurementQualityType to localized display text and decodes it from a single byte read
 * from a file. Each of the five known members has its own resource string, and any other enum
 * value goes to a generic translator.
 */
namespace TalteVan.Framework.Data.Stationary
{
    #region    Using Directives

    using Globals;
    using Localization;

    #endregion

    public static class MeasurementQualityTypeExtensions
    {
        public static string Translate(this MeasurementQualityType enumValue)
        {
            switch (enumValue)
            {
                case MeasurementQualityType.NotSpecified:
                    return Lang.Enum_Stationary_MeasurementQualityType_NotSpecified;

                case MeasurementQualityType.Poor:
                    return Lang.Enum_Stationary_MeasurementQualityType_Poor;

                case MeasurementQualityType.Fair:
                    return Lang.Enum_Stationary_MeasurementQualityType_Fair;

                case MeasurementQualityType.Good:
                    return Lang.Enum_Stationary_MeasurementQualityType_Good;

                case MeasurementQualityType.Excellent:
                    return Lang.Enum_Stationary_MeasurementQualityType_Excellent;

                // Only reached for values outside the five named members, for example an
                // out-of-range integer cast to the enum.
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }


        /// <summary>
        /// Bytes 0 to 4 map in order from NotSpecified through Excellent. Any other byte, such as
        /// 7, also yields NotSpecified, so this decoder never throws, unlike the discharge method
        /// decoder.
        /// </summary>
        public static MeasurementQualityType FromStaFile(byte value)
        {
            switch (value)
            {
                case 0:
                    return MeasurementQualityType.NotSpecified;
                case 1:
                    return MeasurementQualityType.Poor;
                case 2:
                    return MeasurementQualityType.Fair;
                case 3:
                    return MeasurementQualityType.Good;
                case 4:
                    return MeasurementQualityType.Excellent;
                default:
                    return MeasurementQualityType.NotSpecified;
            }
        }
    }
}
