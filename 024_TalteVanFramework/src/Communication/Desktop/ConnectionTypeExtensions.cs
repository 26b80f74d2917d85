/*
 * Maps each connection type to its localized display text. Values without a dedicated string fall
 * back to the shared default translation.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Desktop
{
    public static class ConnectionTypeExtensions
    {
        public static string Translate(this ConnectionType enumValue)
        {
            switch (enumValue)
            {
                case ConnectionType.None: return Lang.HH_Enums_ConnectionType_None;
                case ConnectionType.Usb: return Lang.HH_Enums_ConnectionType_Usb;
                case ConnectionType.Bluetooth: return Lang.HH_ConnectionType_Bluetooth;
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
