/*
 * Maps each AlignSampleToHour value to its localized display text from Lang, as an extension
 * method so callers can write value.Translate().
 */
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Devices
{
    public static class AlignSampleToHourTranslator
    {
        public static string Translate(this AlignSampleToHour enumValue)
        {
            switch (enumValue)
            {
                case AlignSampleToHour.DoNotAlign:
                    return Lang.Enum_AlignSampleToHour_Donotalign;
                case AlignSampleToHour.StartsAtTheTopOfAnHour:
                    return Lang.Enum_AlignSampleToHour_Samplestartsatthetopofanhour;
                case AlignSampleToHour.EndsAtTheTopOfAnHour:
                    return Lang.Enum_AlignSampleToHour_Sampleendsatthetopofanhour;
                case AlignSampleToHour.DeployStartDateTime:
                    return Lang.Enum_AlignSampleToHour_DeployStartDateTime;
                // Values without a case here, such as an integer cast to the enum, fall back to
                // the enum's own ToString text.
                default:
                    return enumValue.ToString();
            }
        }
    }
}
