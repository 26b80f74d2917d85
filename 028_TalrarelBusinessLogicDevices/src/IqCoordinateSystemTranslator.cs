/*
 * Extension method that maps an IqCoordinateSystem value to its localized text. Values without a
 * case fall back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class IqCoordinateSystemTranslator
    {
        public static string Translate(this IqCoordinateSystem enumValue)
        {
            switch (enumValue)
            {
                case IqCoordinateSystem.Xyz:
                    return Globals.Localization.Lang.Enum_IqCoordinateSystem_Xyz;
                case IqCoordinateSystem.Beam:
                    return Globals.Localization.Lang.Enum_IqCoordinateSystem_Beam;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
