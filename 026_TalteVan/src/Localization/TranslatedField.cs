namespace TalteVan.Localization
{
    /// <summary>
    /// One text of a language file: its id (the Lang field name), the English text and the
    /// translation (null when there is none). A '|' in a text stands for a line break.
    /// </summary>
    public sealed class TranslatedField
    {
        public TranslatedField(string id, string originalValue, string translatedValue)
        {
            Id = id;
            OriginalValue = originalValue;
            TranslatedValue = translatedValue;
        }

        public string Id { get; }

        public string OriginalValue { get; }

        public string TranslatedValue { get; }

        public TranslatedField GetCloneWithNewTranslatedValue(string translatedValue)
        {
            return new TranslatedField(Id, OriginalValue, translatedValue);
        }
    }
}
