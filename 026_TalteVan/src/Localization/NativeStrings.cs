/*
 * Fixed strings for coordinate and unit display: superscript powers, degree, minute and second
 * marks, compass letters and an ellipsis, plus two English error messages. The symbols are const;
 * the two messages are static readonly fields.
 */
namespace TalteVan.Localization
{
    /// <summary>
    /// Strings that should not be automatically extracted for translation
    /// </summary>
    public static class NativeStrings
    {
        public const string Power2Symbol = "²";
        public const string Power3Symbol = "³";
        public const string DegreesSymbol = "°";
        public const string MinutesSymbol = "'";
        /// <summary>
        /// The seconds mark is a plain double-quote character.
        /// </summary>
        public const string SecondsSymbol = "\"";
        public const string NorthAbbreviation = "N";
        public const string SouthAbbreviation = "S";
        public const string EastAbbreviation = "E";
        public const string WestAbbreviation = "W";
        public const string EllipsisSymbol = "…";

        public static readonly string ErrorLoggedPleaseReboot = "Error logged - please reboot";
        public static readonly string HandheldPowerBoardCommunicationFailure = "PowerModule communication failure. Please remove and reinsert the batteries.";
    }
}
