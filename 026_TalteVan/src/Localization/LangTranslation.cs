using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TalteVan.Globals;

namespace TalteVan.Localization
{
    /// <summary>
    /// Reading language files and writing their texts over the English ones. A language file is
    /// CSV: a header row "CultureName,[en,]&lt;culture&gt;", then one row per text, either
    /// "Id,English,Translation" or "Id,Translation". In stored texts a '|' stands for a line break.
    /// </summary>
    public static partial class Lang
    {
        private static readonly FieldInfo[] TranslationFields;

        /// <summary>
        /// The English texts as compiled, by field name, taken before any translation is applied.
        /// </summary>
        private static readonly Dictionary<string, string> SavedOriginalValues;

        /// <summary>
        /// Runs after every text field has its English value.
        /// </summary>
        static Lang()
        {
            TranslationFields = typeof(Lang).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string) && f.IsInitOnly).ToArray();
            SavedOriginalValues = TranslationFields.ToDictionary(f => f.Name, f => (string)f.GetValue(null));
            LoadCurrentTranslation();
        }

        /// <summary>
        /// One entry per text, in English, with the translation in use (null where there is none).
        /// </summary>
        public static Translation CurrentTranslation { get; private set; }

        /// <summary>
        /// The language file in use on the handheld and FlowTracker desktop, or null for English.
        /// </summary>
        public static string CurrentTranslationLanguageFilePath { get; private set; }

        /// <summary>
        /// Reads a language file from the stream (UTF-8, or as its byte order mark says) and matches
        /// it to the current texts, as ParseTranslationData does. The stream is left open.
        /// </summary>
        public static Translation LoadTranslationData(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.UTF8, true);
            return ParseTranslationData(reader.ReadToEnd());
        }

        /// <summary>
        /// Gives one entry per current text, with its English text and the translation the file
        /// holds for it (null where it holds none or an empty one); ids the program no longer has
        /// are dropped. Null text gives the English-only translation "en". A malformed file (no
        /// CultureName header, a row without two or three values, an open quote) throws
        /// InvalidDataException.
        /// </summary>
        public static Translation ParseTranslationData(string text)
        {
            if (text == null)
                return new Translation("en", TranslationFields.Select(f => new TranslatedField(f.Name, ToStoredText(SavedOriginalValues[f.Name]), null)).ToList());

            var fileTranslation = ParseTranslationDataPreserveOriginalsAndNotMatchToCurrentFields(text);
            var translatedValues = new Dictionary<string, string>();
            foreach (var field in fileTranslation)
            {
                if (!translatedValues.ContainsKey(field.Id))
                    translatedValues.Add(field.Id, field.TranslatedValue);
            }
            return new Translation(fileTranslation.CultureName, TranslationFields
                .Select(f => new TranslatedField(f.Name, ToStoredText(SavedOriginalValues[f.Name]), translatedValues.TryGetValue(f.Name, out var value) ? value : null))
                .ToList());
        }

        /// <summary>
        /// The rows of the file as they stand: every id in file order, with the English text the
        /// file holds (null in two-value rows).
        /// </summary>
        public static Translation ParseTranslationDataPreserveOriginalsAndNotMatchToCurrentFields(string text)
        {
            var rows = ParseCsvRows(text.TrimStart('\uFEFF'));
            if (rows.Count == 0 || rows[0].Length < 2 || !rows[0][0].Equals("CultureName", StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Language file has no CultureName header");

            var fields = new List<TranslatedField>();
            for (var i = 1; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.Length != 2 && row.Length != 3)
                    throw new InvalidDataException("Language file row " + (i + 1) + " has " + row.Length + " values instead of 2 or 3");
                fields.Add(new TranslatedField(row[0], row.Length == 3 ? ToStoredText(row[1]) : null, EmptyToNull(ToStoredText(row[row.Length - 1]))));
            }
            return new Translation(rows[0][rows[0].Length - 1], fields);
        }

        /// <summary>
        /// Chooses the language in use and writes its texts over the English ones. Hosts with
        /// platform utilities use the language saved by LocalizationUtilities; the handheld and
        /// FlowTracker desktop use LangOperations.GetBestLanguageFile. A file that cannot be read
        /// or is malformed leaves the English texts.
        /// </summary>
        internal static void LoadCurrentTranslation()
        {
            Translation translation;
            try
            {
                if (PlatformUtilities.IsInitialized)
                {
                    CurrentTranslationLanguageFilePath = null;
                    var language = LocalizationUtilities.GetActiveLanguage();
                    if (language == null)
                        translation = ParseTranslationData(null);
                    else
                        using (var stream = LocalizationUtilities.OpenLanguageFile(language))
                            translation = LoadTranslationData(stream);
                }
                else
                {
                    CurrentTranslationLanguageFilePath = LangOperations.GetBestLanguageFile();
                    translation = ParseTranslationData(CurrentTranslationLanguageFilePath == null ? null : File.ReadAllText(CurrentTranslationLanguageFilePath, Encoding.UTF8));
                }
            }
            catch (Exception e) when (GlobalUtilities.IsCommonException(e))
            {
                translation = ParseTranslationData(null);
            }

            CurrentTranslation = translation;
            foreach (var field in translation)
            {
                // Every text goes back to English first, so a text the new file lacks does not
                // keep an earlier language.
                var fieldInfo = TranslationFields.First(f => f.Name == field.Id);
                fieldInfo.SetValue(null, field.TranslatedValue == null ? SavedOriginalValues[field.Id] : field.TranslatedValue.Replace("|", "\r\n"));
            }
        }

        private static string ToStoredText(string text)
        {
            return text?.Replace("\r\n", "|").Replace("\n", "|");
        }

        private static string EmptyToNull(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// Splits CSV text into rows of values (separated by commas, or by the separator given).
        /// Quoted values may hold separators, line breaks and doubled quotes; blank lines are skipped.
        /// </summary>
        internal static List<string[]> ParseCsvRows(string text, char separator = ',')
        {
            var rows = new List<string[]>();
            var values = new List<string>();
            var value = new StringBuilder();
            var inQuotes = false;
            for (var i = 0; i <= text.Length; i++)
            {
                var c = i < text.Length ? text[i] : '\n';
                if (inQuotes)
                {
                    if (i == text.Length)
                        throw new InvalidDataException("Language file ends inside a quoted value");
                    if (c != '"')
                        value.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        value.Append(text[++i]);
                    else
                        inQuotes = false;
                }
                else if (c == '"')
                    inQuotes = true;
                else if (c == separator)
                {
                    values.Add(value.ToString());
                    value.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    values.Add(value.ToString());
                    value.Clear();
                    if (values.Count > 1 || values[0].Length > 0)
                        rows.Add(values.ToArray());
                    values.Clear();
                }
                else
                    value.Append(c);
            }
            return rows;
        }
    }
}
