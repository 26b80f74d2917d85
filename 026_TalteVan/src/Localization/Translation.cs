using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TalteVan.Globals;

namespace TalteVan.Localization
{
    /// <summary>
    /// The contents of a language file: its culture name and its texts.
    /// </summary>
    public sealed class Translation : IEnumerable<TranslatedField>
    {
        private readonly IList<TranslatedField> _fields;

        public Translation(string cultureName, IList<TranslatedField> fields)
        {
            CultureName = cultureName;
            _fields = fields;
        }

        public string CultureName { get; }

        /// <summary>
        /// Writes the language file: UTF-8 with a byte order mark, the header
        /// "CultureName,en,&lt;culture&gt;", then one "Id,English,Translation" line per text.
        /// The stream is left open.
        /// </summary>
        public void ExportToCsv(Stream stream)
        {
            var writer = new StreamWriter(stream, new UTF8Encoding(true));
            writer.Write("CultureName,en," + GlobalUtilities.QuoteCsvFieldValueIfNeeded(CultureName) + "\r\n");
            foreach (var field in _fields)
                writer.Write(field.Id + "," + GlobalUtilities.QuoteCsvFieldValueIfNeeded(field.OriginalValue) + "," + GlobalUtilities.QuoteCsvFieldValueIfNeeded(field.TranslatedValue) + "\r\n");
            writer.Flush();
        }

        public IEnumerator<TranslatedField> GetEnumerator()
        {
            return _fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
