namespace Talrarel.Globals.Localization
{
    /// <summary>
    /// One text of Lang: the field name (Id), its English text and its translation (null when the
    /// language gives none).
    /// </summary>
    public sealed class TranslatedField
    {
        public TranslatedField(string id, string originalValue, string translatedValue)
        {
            Id = id;
            OriginalValue = originalValue;
            TranslatedValue = translatedValue;
        }

        public string Id { get; private set; }
        public string OriginalValue { get; private set; }
        public string TranslatedValue { get; private set; }
    }
}
