/*
 * Gives each SurveyOrigin value its localized display text, read from the shared language
 * resources.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="SurveyOrigin"/> enumeration.
    /// </summary>
    public static class SurveyOriginTranslator
    {
        public static string Translate(this SurveyOrigin enumValue)
        {
            switch (enumValue)
            {
                // The member names speak of the edge of the water, but the resource keys they use
                // are the left-bank and right-bank texts.
                case SurveyOrigin.LeftEdgeOfWater:
                    return Globals.Localization.Lang.Enum_SurveyOrigin_LeftBank;
                case SurveyOrigin.RightEdgeOfWater:
                    return Globals.Localization.Lang.Enum_SurveyOrigin_RightBank;
            }
            return enumValue.ToString();
        }
    }
}
