/*
 * Maps a DischargeEquation to a localized display string. MidSection, MeanSection and Japanese
 * each return their own Lang resource. Any value without a case here, including a newly added
 * member, falls back to DefaultTranslate.
 */
namespace TalteVan.Framework.Configuration
{
    using Globals;
    using Localization;
    using System;

    public static class DischargeEquationExtensions
    {
        public static String Translate(this DischargeEquation enumValue)
        {
            switch (enumValue)
            {
                case DischargeEquation.MidSection:
                    return Lang.SS_Enums_DischargeEquation_MidSection;

                case DischargeEquation.MeanSection:
                    return Lang.SS_Enums_DischargeEquation_MeanSection;

                case DischargeEquation.Japanese:
                    return Lang.SS_Enums_DischargeEquation_Japanese;

                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
