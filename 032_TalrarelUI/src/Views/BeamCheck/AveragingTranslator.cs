/*
 * Maps each Averaging value to its localized display text from the Lang resources as an extension
 * method, and falls back to the enum's own name for any value without a case.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.BeamCheck
{
    public static class AveragingTranslator
    {
        public static string Translate(this Averaging enumValue)
        {
            switch (enumValue)
            {
                case Averaging.Enabled:
                    return Lang.Enum_Averaging_Enabled;
                case Averaging.Disabled:
                    return Lang.Enum_Averaging_Disabled;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
