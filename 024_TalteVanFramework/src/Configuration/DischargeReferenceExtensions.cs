/*
 * Maps a DischargeReference to a localized display string: Measured and Rated return their own
 * Lang resource, and any other value falls back to DefaultTranslate.
 */
namespace TalteVan.Framework.Configuration
{
    using Localization;
    using Globals;
    using System;

    public static class DischargeReferenceExtensions
    {
        public static String Translate(this DischargeReference enumValue)
        {
            switch (enumValue)
            {
                case DischargeReference.Measured:
                    return Lang.SS_Enums_DischargeReference_Measured;

                case DischargeReference.Rated:
                    return Lang.SS_Enums_DischargeReference_Rated;

                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
