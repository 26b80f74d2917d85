using System.IO;
using TalteVan.Globals;

namespace TalteVan.Localization
{
    public static class LocalizationConstants
    {
        /// <summary>
        /// Where imported "*.lang-rsq" files are kept, under the platform's internal data folder.
        /// </summary>
        public static string CustomLanguagesFolder
        {
            get { return Path.Combine(PlatformUtilities.InternalDataFolder, "Languages"); }
        }
    }
}
