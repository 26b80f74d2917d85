/*
 * Maps an OverrideDecimalSeparatorCharacter value to localized text: Period and Comma have their
 * own Lang strings, and any other value leaves the switch and falls back to DefaultTranslate.
 */
using System;
using TalteVan.Globals;
using TalteVan.Localization;


namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public static class OverrideDecimalSeparatorCharacterExtensions
    {
        public static string Translate(this OverrideDecimalSeparatorCharacter enumValue)
        {
            switch (enumValue)
            {
                case OverrideDecimalSeparatorCharacter.Period: return Lang.Enum_DecimalSeparatorCharacter_Period;
                case OverrideDecimalSeparatorCharacter.Comma: return Lang.Enum_DecimalSeparatorCharacter_Comma;
            }

            return ((Enum)enumValue).DefaultTranslate();
        }
    }
}
