/*
 * Maps each AreaEquationType value to its localized name from Lang, falling back to the enum's
 * ToString for any value not listed.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Devices
{
    public static class AreaEquationTypeTranslator
    {
        public static string Translate(this AreaEquationType enumValue)
        {
            switch (enumValue)
            {
                case AreaEquationType.Quadratic:
                    return Lang.Enum_AreaEquationType_Quadratic;
                case AreaEquationType.Power:
                    return Lang.Enum_AreaEquationType_Power;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
