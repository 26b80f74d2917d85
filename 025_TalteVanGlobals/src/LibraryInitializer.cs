using TalteVan.Globals.Tools;

namespace TalteVan.Globals
{
    /// <summary>
    /// Started first by the host, which hands in its platform utilities.
    /// </summary>
    public static class LibraryInitializer
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// A reset of all settings asked for during the previous run is carried out here, before
        /// any library reads its settings.
        /// </summary>
        public static void Initialize(IPlatformUtilities platformUtilities)
        {
            PlatformUtilities.Initialize(platformUtilities);
            SettingsManager.ApplyPendingReset();
            IsInitialized = true;
        }
    }
}
