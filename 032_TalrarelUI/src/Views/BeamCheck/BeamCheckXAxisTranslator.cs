/*
 * Extension method that turns a BeamCheckXAxis value into its localized label. Any value without a
 * case falls back to the enum's own name.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.BeamCheck
{
    public static class BeamCheckXAxisTranslator
    {
        public static string Translate(this BeamCheckXAxis enumValue)
        {
            switch (enumValue)
            {
                case BeamCheckXAxis.SNR:
                    return Lang.Enum_BeamCheckXAxis_SNR;

                case BeamCheckXAxis.Amplitude:
                    return Lang.Enum_BeamCheckXAxis_Amplitude;
            }

            return enumValue.ToString();
        }
    }
}
