namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// An enum used for mapping translations to analog output types.
    /// </summary>
    public static class AnalogOutputTypeTranslator
    {
        /// <summary>
        /// Translates the analog output type enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <returns>The translation of the enum value.</returns>
        public static string Translate(this AnalogOutputType enumValue)
        {
            // Unmapped values fall back to the enum member name.
            switch (enumValue)
            {
                case AnalogOutputType.Current:
                    return Globals.Localization.Lang.Enum_AnalogOutputType_Current;

                case AnalogOutputType.Voltage:
                    return Globals.Localization.Lang.Enum_AnalogOutputType_Voltage;

                default:
                    return enumValue.ToString();
            }
        }
    }
}
