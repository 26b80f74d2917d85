/*
 * Gives each MeanVelocityEquationType value its localized display text as an extension method.
 * Each call reads the string from the shared language resources, so the text follows whatever
 * language is active at that moment.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="MeanVelocityEquationType"/> enumeration.
    /// </summary>
    public static class MeanVelocityEquationTypeTranslator
    {
        public static string Translate(this MeanVelocityEquationType enumValue)
        {
            switch (enumValue)
            {
                case MeanVelocityEquationType.Theoretical:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical;
                case MeanVelocityEquationType.Index:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Index;
                case MeanVelocityEquationType.TheoreticalNoSkew:
                    // The resource keys for this case and the two below add underscores that the
                    // member names lack, so a search by the enum member name alone will not find
                    // them.
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_No_Skew;
                case MeanVelocityEquationType.TheoreticalBeam1Only:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_Beam1Only;
                case MeanVelocityEquationType.TheoreticalBeam2Only:
                    return Globals.Localization.Lang.Enum_MeanVelocityEquationType_Theoretical_Beam2Only;
            }
            // Values without a case return their ToString text, which is a name or a bare number,
            // rather than an empty string or an exception.
            return enumValue.ToString();
        }
    }
}
