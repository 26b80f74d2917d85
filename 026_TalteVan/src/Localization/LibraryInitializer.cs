namespace TalteVan.Localization
{
    /// <summary>
    /// Started after TalteVan.Globals; loads the language in use, again on every restart.
    /// </summary>
    public static class LibraryInitializer
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            Lang.LoadCurrentTranslation();
            IsInitialized = true;
        }
    }
}
