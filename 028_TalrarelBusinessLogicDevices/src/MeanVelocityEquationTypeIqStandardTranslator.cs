/*
 * Extension method that maps a MeanVelocityEquationTypeIqStd value to its localized text. Values
 * without a case fall back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class MeanVelocityEquationTypeIqStandardTranslator
    {
        public static string Translate(this MeanVelocityEquationTypeIqStd enumValue)
        {
            switch (enumValue)
            {
                case MeanVelocityEquationTypeIqStd.Theoretical:
                    // The text entries are keyed under MeanVelocityEquationType, not this enum's
                    // own name, so the shared entries serve both enums.
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical;
                case MeanVelocityEquationTypeIqStd.Theoretical_No_Skew:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_No_Skew;
                case MeanVelocityEquationTypeIqStd.Theoretical_Beam1Only:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_Beam1Only;
                case MeanVelocityEquationTypeIqStd.Theoretical_Beam2Only:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_Beam2Only;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
