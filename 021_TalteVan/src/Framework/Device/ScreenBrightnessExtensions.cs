/*
 * Maps each ScreenBrightness level to a fixed duty-cycle number and steps through the levels in a
 * cycle.
 */
using System;

namespace TalteVan.Framework.Device
{
    public static class ScreenBrightnessExtensions
    {
        public static int GetDutyCycle(this ScreenBrightness brightness)
        {
            switch (brightness)
            {
                case ScreenBrightness.Minimum:
                    return 0;
                case ScreenBrightness.Low:
                    return 10000;
                case ScreenBrightness.Medium:
                    return 20000;
                case ScreenBrightness.High:
                    return 40000;
                case ScreenBrightness.Maximum:
                    return 65536;
                default:
                    // Values outside the five named levels throw.
                    throw new NotImplementedException();
            }
        }

        public static ScreenBrightness NextLevel(this ScreenBrightness brightness)
        {
            if (brightness == ScreenBrightness.Maximum)
            {
                return ScreenBrightness.Minimum;
            }
            // Steps to the enum value one higher; Maximum wraps to Minimum, so repeated calls
            // cycle through every level.
            return brightness + 1;
        }
    }
}
