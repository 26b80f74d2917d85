
namespace TalteVan.AppLogic
{
    /// <summary>
    /// Initializer for this library; it is the last one started by GlobalLibraryInitializer.
    /// </summary>
    public static class LibraryInitializer
    {
        /// <summary>
        /// Gets a value indicating whether the library has been initialized.
        /// </summary>
        /// <value>Library inialization status</value>
        public static bool IsInitialized { get; private set; }
   
        /// <summary>
        /// Initializes the library.
        /// </summary>
        public static void Initialize()
        {
            // It sets no other state, and IsInitialized stays true on later calls.
            IsInitialized = true;
        }
    }
}
