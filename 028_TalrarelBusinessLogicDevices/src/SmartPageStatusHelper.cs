using System;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Provides useful functions for operation status objects.
    /// </summary>
    public static class SmartPageStatusHelper
    {
        /// <summary>
        /// Gets the minimum status value that corresponds to a Red status.
        /// </summary>
        public const byte MinRedValue = 1;

        /// <summary>
        /// Gets the maximum status value that corresponds to a Red status.
        /// </summary>
        public const byte MaxRedValue = 99;

        /// <summary>
        /// Gets the minimum status value that corresponds to a Yellow status.
        /// </summary>
        public const byte MinYellowValue = 101;

        /// <summary>
        /// Gets the maximum status value that corresponds to a Yellow status.
        /// </summary>
        public const byte MaxYellowValue = 199;

        /// <summary>
        /// Gets the minimum status value that corresponds to a Green status.
        /// </summary>
        public const byte MinGreenValue = 201;

        /// <summary>
        /// Gets the maximum status value that corresponds to a Green status.
        /// </summary>
        public const byte MaxGreenValue = 255;

        /// <summary>
        /// Returns whether the given value has a UI translation.
        /// </summary>
        /// <param name="enumValue">The enum value to check.</param>
        /// <returns>True if the value has a translation; false otherwise.</returns>
        public static bool HasTranslation(SmartPageStatus enumValue)
        {
            // Translation success is detected by catching the exception raised for unmapped
            // values; other exception types still propagate.
            try
            {
                SmartPageStatusTranslator.Translate(enumValue, throwExceptionIfUnknown: true);
                return true;
            }
            catch (NotImplementedException)
            {
                return false;
            }
        }
    }
}
