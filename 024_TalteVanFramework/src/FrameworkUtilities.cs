using TalteVan.Localization;
using System;

namespace TalteVan.Framework
{
    public static class FrameworkUtilities
    {
        public static string GetUserFriendlyMessage(this Exception exception)
        {
            // An empty or whitespace message falls back to the generic error text rather than
            // showing a blank message.
            if (string.IsNullOrWhiteSpace(exception.Message))
                return Lang.Common_Error;
            else if (exception.Message.IndexOf("Ycp_ResponseTimeout", StringComparison.OrdinalIgnoreCase) >= 0)
                return Lang.Common_InstrumentCommunicationError;
            else
                return exception.Message;
        }

        /// <summary>
        /// The localized "Yes" or "No".
        /// </summary>
        public static string ToYesNo(this bool value)
        {
            return value ? Lang.Common_Yes : Lang.Common_No;
        }

        /// <summary>
        /// The probe's tilt in degrees: the angle between the gravity vector the accelerometer
        /// measures and the probe's Z axis, whichever way up the probe is (e.g. (0, 1, 1) gives
        /// 45). NaN when the reading is undefined.
        /// </summary>
        public static double ComputeTilt(TalteVan.Framework.Data.XyzData accelerometer)
        {
            var horizontal = Math.Sqrt(accelerometer.X * accelerometer.X + accelerometer.Y * accelerometer.Y);
            return Math.Atan2(horizontal, Math.Abs(accelerometer.Z)) * 180 / Math.PI;
        }
    }
}
