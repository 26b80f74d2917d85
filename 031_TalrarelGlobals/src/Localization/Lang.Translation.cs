using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Talrarel.Globals.Utilities;

namespace Talrarel.Globals.Localization
{
    public static partial class Lang
    {
        /// <summary>
        /// Every public static text of Lang, in declaration order. CurrentTranslationLanguageFilePath
        /// is a setting, not a text, and is left out.
        /// </summary>
        private static IEnumerable<FieldInfo> TranslationFields
        {
            get
            {
                return typeof(Lang).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.FieldType == typeof(string) && f.Name != "CurrentTranslationLanguageFilePath");
            }
        }

        /// <summary>
        /// Reads a language file: CSV rows "Id,English,Translation" (or "Id,Translation"), one of
        /// them "CultureName,...,culture". The result has one entry per Lang text, holding the file's
        /// translation for it or null; ids the file has and Lang lacks are dropped. Null data gives
        /// English ("en") with no translations. Text that is not such a file throws
        /// InvalidDataException.
        /// </summary>
        public static Translation ParseTranslationData(string data)
        {
            string cultureName = "en";
            var translated = new Dictionary<string, string>();
            if (data != null)
            {
                cultureName = null;
                foreach (var row in CsvParser.ParseCsv(data).Where(r => r.Any(cell => cell.Length > 0)))
                {
                    if (row.Length < 2 || row.Length > 3)
                        throw new InvalidDataException("A language file row must have 2 or 3 values.");
                    if (row[0] == "CultureName")
                        cultureName = row[row.Length - 1];
                    else if (!translated.ContainsKey(row[0]))
                        translated.Add(row[0], row[row.Length - 1]);
                }
                if (string.IsNullOrEmpty(cultureName))
                    throw new InvalidDataException("The language file names no culture.");
            }

            string value;
            return new Translation(cultureName, TranslationFields
                .Select(f => new TranslatedField(f.Name, SavedOriginalValues[f.Name], translated.TryGetValue(f.Name, out value) ? value : null))
                .ToList());
        }
    }
}
