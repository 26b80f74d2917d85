namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// An enum used for mapping translations to SDI-12 Output Formats.
    /// </summary>
    public static class Sdi12OutputFormatTranslator
    {
        /// <summary>
        /// Translates the SDI-12 Output Format enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <returns>The translated value.</returns>
        public static string Translate(this Sdi12OutputFormat enumValue)
        {
            // Unmapped values fall back to the enum member name.
            switch (enumValue)
            {
                case Sdi12OutputFormat.Default:
                    return Globals.Localization.Lang.Enum_Sdi12OutputFormat_Default;

                case Sdi12OutputFormat.Profile:
                    return Globals.Localization.Lang.Enum_Sdi12OutputFormat_Profile;

                case Sdi12OutputFormat.Profile2:
                    return Globals.Localization.Lang.Enum_Sdi12OutputFormat_Profile2;

                // Keeps the method total for any value, including ones cast from raw numbers.
                default:
                    return enumValue.ToString();
            }
        }
    }
}
