/*
 * Extension method that maps an IqTemperatureMode value to its localized text. Values without a
 * case fall back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class IqTemperatureModeTranslator
    {
        public static string Translate(this IqTemperatureMode enumValue)
        {
            switch (enumValue)
            {
                case IqTemperatureMode.User:
                    return Globals.Localization.Lang.Enum_IqTemperatureMode_User;
                case IqTemperatureMode.Measured:
                    return Globals.Localization.Lang.Enum_IqTemperatureMode_Measured;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
