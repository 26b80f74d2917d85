/*
 * Holds fixed display strings: coordinate and unit symbols, plus two untranslated error messages.
 */
namespace TalteVan.Localization
{
    public static class NativeStrings
    {
        #region Special Symbols

        public const string Power2Symbol = "²";
        public const string Power3Symbol = "³";

        public const string DegreesSymbol = "°";
        /// <summary>
        /// Minutes and seconds use the plain ASCII apostrophe and double quote.
        /// </summary>
        public const string MinutesSymbol = "'";
        public const string SecondsSymbol = "\"";

        public const string NorthAbbreviation = "N";
        public const string SouthAbbreviation = "S";
        public const string EastAbbreviation = "E";
        public const string WestAbbreviation = "W";
        public const string EllipsisSymbol = "…";
        #endregion

        /// <summary>
        /// As static readonly fields rather than constants, these are read at run time and are not
        /// inlined into referencing assemblies.
        /// </summary>
        public static readonly string ErrorLoggedPleaseReboot = "Error logged - please reboot";
        public static readonly string HandheldPowerBoardCommunicationFailure = "PowerModule communication failure. Please remove and reinsert the batteries.";
    }
}
