/*
 * Holds one language's culture name and its texts, handing them out in the order of the list
 * given. The list is kept as passed, not copied, so later changes to it show through the
 * enumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talrarel.Globals.Localization
{
    /// <summary>
    /// The texts of one language file, in the culture it names.
    /// </summary>
    public sealed class Translation : IEnumerable<TranslatedField>
    {
        private readonly List<TranslatedField> _fields;

        public Translation(string cultureName, List<TranslatedField> fields)
        {
            CultureName = cultureName;
            // Enumeration reads this list directly.
            _fields = fields;
        }

        public string CultureName { get; private set; }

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
