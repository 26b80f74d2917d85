/*
 * Extension method that maps an IqSoundSpeedMode value to its localized text. Values without a
 * case fall back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class IqSoundSpeedModeTranslator
    {
        public static string Translate(this IqSoundSpeedMode enumValue)
        {
            switch (enumValue)
            {
                case IqSoundSpeedMode.Computed:
                    return Globals.Localization.Lang.Enum_IqSoundSpeedMode_Computed;
                case IqSoundSpeedMode.Fixed:
                    return Globals.Localization.Lang.Enum_IqSoundSpeedMode_Fixed;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
