/*
 * Gives each screen brightness level its duty-cycle value and the level that follows it, cycling
 * back to Minimum after Maximum.
 */
using System;
using TalteVan.Globals;

namespace TalteVan.Framework.Device
{
    public static class ScreenBrightnessExtensions
    {
        public static int GetDutyCycle(this ScreenBrightness brightness)
        {
            switch (brightness)
            {
                case ScreenBrightness.Minimum: return 0;
                case ScreenBrightness.Low: return 10000;
                case ScreenBrightness.Medium: return 20000;
                case ScreenBrightness.High: return 40000;
                case ScreenBrightness.Maximum: return 65536;
                // Any value outside the five levels throws.
                default: throw new NotImplementedException();
            }
        }

        public static ScreenBrightness NextLevel(this ScreenBrightness brightness)
        {
            switch (brightness)
            {
                case ScreenBrightness.Maximum: return ScreenBrightness.Minimum;
                // Stepping by +1 relies on the levels having consecutive enum values from Minimum
                // to Maximum.
                default: return (ScreenBrightness)((int)brightness + 1);
            }
        }
    }
}
