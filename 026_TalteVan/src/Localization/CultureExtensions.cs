using System.Globalization;
using System.IO;

namespace TalteVan.Localization
{
    /// <summary>
    /// Culture lookups for language names as the language list gives them ("de", "fr-CA", or
    /// "*fr-CA" for a custom translation).
    /// </summary>
    public static class CultureExtensions
    {
        /// <summary>
        /// Throws InvalidDataException when the name is no known culture.
        /// </summary>
        public static CultureInfo GetCulture(this string languageName)
        {
            try
            {
                return CultureInfo.GetCultureInfo(languageName.TrimStart('*'));
            }
            catch (CultureNotFoundException e)
            {
                throw new InvalidDataException("Invalid culture code: " + languageName, e);
            }
        }

        /// <summary>
        /// Null for the invariant culture, which has no language of its own.
        /// </summary>
        public static string GetCultureNativeName(this CultureInfo culture)
        {
            return culture == null || culture.Equals(CultureInfo.InvariantCulture) ? null : culture.NativeName;
        }
    }
}
