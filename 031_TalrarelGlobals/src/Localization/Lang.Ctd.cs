using System.IO;
using System.Linq;
using System.Text;

namespace Talrarel.Globals.Localization
{
    public static partial class Lang
    {
        /// <summary>Culture of the language in use, e.g. "en" or "de-DE".</summary>
        public static string CultureName
        {
            get { return CurrentTranslation.CultureName; }
        }

        /// <summary>
        /// Writes a translation as a language file: a "CultureName" row, then one row per text with
        /// its name, the English text and, where there is one, the translation.
        /// </summary>
        public static void ExportToCsv(string filePath, Translation translation)
        {
            var text = new StringBuilder();
            text.Append("CultureName,").Append(QuoteCsv(translation.CultureName)).Append("\r\n");
            foreach (var field in translation)
            {
                text.Append(QuoteCsv(field.Id)).Append(',').Append(QuoteCsv(field.OriginalValue));
                if (field.TranslatedValue != null)
                    text.Append(',').Append(QuoteCsv(field.TranslatedValue));
                text.Append("\r\n");
            }
            File.WriteAllText(filePath, text.ToString(), new UTF8Encoding(true));
        }

        private static string QuoteCsv(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
