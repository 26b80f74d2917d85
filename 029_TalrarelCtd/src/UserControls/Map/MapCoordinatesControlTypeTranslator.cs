/*
 * Extension method that maps a map-coordinates display mode to its localized label for the
 * settings UI.
 */
using Lang = Talrarel.Globals.Localization.Lang;

namespace Talrarel.Ctd.UserControls.Map
{
    public static class MapCoordinatesControlTypeTranslator
    {
        public static string Translate(this MapCoordinatesControlType enumValue)
        {
            switch (enumValue)
            {
                case MapCoordinatesControlType.Hidden:
                    return Lang.Dialogs_Settings_Map_MapCoordinatesDisplay_Hidden;
                case MapCoordinatesControlType.OneLine:
                    return Lang.Dialogs_Settings_Map_MapCoordinatesDisplay_OneLine;
                case MapCoordinatesControlType.TwoLines:
                    return Lang.Dialogs_Settings_Map_MapCoordinatesDisplay_TwoLines;
                // Any other value, including a numeric value with no named member, falls back to
                // ToString and shows its identifier or number.
                default:
                    return enumValue.ToString();
            }

        }
    }
}
