/*
 * Maps an ExtrapMethodFitType value to localized display text: Measurement and Transect have their
 * own Lang strings, and any other value falls back to DefaultTranslate.
 */
using System;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public static class ExtrapMethodFitTypeExtensions
    {
        public static string Translate(this ExtrapMethodFitType enumValue)
        {
            switch(enumValue)
            {
                case ExtrapMethodFitType.Measurement: return Lang.Enum_ExtrapMethodFitType_Measurement;
                case ExtrapMethodFitType.Transect: return Lang.Enum_ExtrapMethodFitType_Transect;

                default: return ((Enum)enumValue).DefaultTranslate();
            }
        }
    }
}
