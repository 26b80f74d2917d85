using System.IO;
using TalteVan.Globals.Persistence;

namespace TalteVan.Globals.Tools
{
    /// <summary>
    /// Named settings, each kept as a PropertyBag file in the settings folder.
    /// </summary>
    public static class SettingsManager
    {
        private const string ResetMarkerFileName = "ResetAllSettings.flag";

        /// <summary>
        /// Under the platform's internal data folder; without platform utilities (the handheld),
        /// the handheld's settings folder.
        /// </summary>
        public static string SettingsFolderPath
        {
            get
            {
                return PlatformUtilities.IsInitialized
                    ? Path.Combine(PlatformUtilities.InternalDataFolder, "Settings")
                    : GlobalConstants.ApplicationSettingsFolder;
            }
        }

        /// <summary>
        /// An empty bag when nothing was saved under the name. A damaged file throws
        /// PersistenceException.
        /// </summary>
        public static PropertyBag LoadSettings(string name)
        {
            var path = GetSettingsFilePath(name);
            return File.Exists(path) ? new PropertyBag(path) : new PropertyBag();
        }

        public static void SaveSettings(string name, PropertyBag settings)
        {
            GlobalUtilities.CreateFolderIfMissing(SettingsFolderPath);
            settings.Save(GetSettingsFilePath(name));
        }

        /// <summary>
        /// Only marks the reset; the settings in use stay until the libraries start again.
        /// </summary>
        public static void ResetAllSettingsToDefaultOnNextRestart()
        {
            GlobalUtilities.CreateFolderIfMissing(SettingsFolderPath);
            GlobalUtilities.FileWriteAllText(Path.Combine(SettingsFolderPath, ResetMarkerFileName), "");
        }

        internal static void ApplyPendingReset()
        {
            if (File.Exists(Path.Combine(SettingsFolderPath, ResetMarkerFileName)))
                GlobalUtilities.DeleteFolderAndWaitForCompletion(SettingsFolderPath, true);
        }

        private static string GetSettingsFilePath(string name)
        {
            return Path.Combine(SettingsFolderPath, name + ".json");
        }
    }
}
