/*
 * Maps a DischargeUncertainty to a localized display string. Iso, Ive and None each return their
 * own Lang resource, and any value without a case falls back to DefaultTranslate.
 */
namespace TalteVan.Framework.Configuration
{
    using Localization;
    using System;
    using Globals;

    public static class DischargeUncertaintyExtensions
    {
        public static String Translate(this DischargeUncertainty enumValue)
        {
            switch (enumValue)
            {
                case DischargeUncertainty.Iso:
                    return Lang.SS_Enums_DischargeUncertainty_Iso;

                case DischargeUncertainty.Ive:
                    return Lang.SS_Enums_DischargeUncertainty_Ive;

                case DischargeUncertainty.None:
                    return Lang.SS_Enums_DischargeUncertainty_None;

                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
