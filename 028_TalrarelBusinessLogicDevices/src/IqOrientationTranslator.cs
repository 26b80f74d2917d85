/*
 * Extension method that maps an IqOrientation value to its localized text. Values without a case
 * fall back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class IqOrientationTranslator
    {
        public static string Translate(this IqOrientation enumValue)
        {
            switch (enumValue)
            {
                case IqOrientation.UpLooking:
                    return Globals.Localization.Lang.Enum_IqOrientation_UpLooking;
                case IqOrientation.DownLooking:
                    return Globals.Localization.Lang.Enum_IqOrientation_DownLooking;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
