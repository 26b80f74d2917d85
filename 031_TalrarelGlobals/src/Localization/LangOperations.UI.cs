using System.Globalization;
using System.Linq;

namespace Talrarel.Globals.Localization
{
    /// <summary>
    /// Language helpers of the flow meter program's settings (Talrarel.UI).
    /// </summary>
    public static partial class LangOperations
    {
        /// <summary>
        /// The culture's name in its own language, e.g. "Deutsch" for "de"; null for an invalid
        /// name.
        /// </summary>
        public static string GetCultureNativeName(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return null;
            }

            try
            {
                return CultureInfo.GetCultureInfo(cultureName).NativeName;
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// The untranslated text of a text shown in this translation; a text the translation does
        /// not hold is returned as it is.
        /// </summary>
        public static string GetOriginalValue(this Translation translation, string value)
        {
            var field = translation.FirstOrDefault(f => f.TranslatedValue == value) ?? translation.FirstOrDefault(f => f.OriginalValue == value);
            return field == null ? value : field.OriginalValue;
        }
    }
}
