/*
 * Holds application-wide constants: the application name, the settings registry path, the chart
 * limit, folder and file paths, and the defaults for depth calculation. Most paths are static
 * readonly fields, built once when the class is first used. Each one joins a fixed subfolder name
 * to one of three bases: the shared application data folder, the folder of the running assembly,
 * or the user's local application data folder. GetMapCacheFolder builds a per-map subfolder under
 * the tile cache folder on every call.
 */
using Talrarel.Ctd.CtdFiles;
using Talrarel.Globals;
using System.Reflection;
using System.IO;

using CU = Talrarel.Globals.CommonUtilities;

namespace Talrarel.Ctd
{
    public static class Constants
    {
        //
        // Arbitrary constants...
        //

        public const string ApplicationName = "CastAway™-CTD";
        public const string SettingsRegistryPath = @"SOFTWARE\TALRAREL\CastAway-CTD\00";

        //
        // Chart-related constants...
        //

        public const int MaxNumberOfCharts = 6;

        //
        // Folders and file paths...
        //

        public static readonly string ApplicationDataFolder = GlobalConstants.MainApplicationDataFolder;
        /// <summary>
        /// Static fields are initialized in the order they appear, so this field must stay above
        /// LanguagesFolder and TranslatorApplicationPath, which read it.
        /// </summary>
        public static readonly string ApplicationExeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Depends on ApplicationDataFolder having been set just above. Moving this field above it
        /// would change the value seen here.
        /// </summary>
        public static readonly string WorkingFilesFolder = CU.PathCombine(ApplicationDataFolder, @"Working Files");
        public static readonly string DownloadedFilesBackupFolder = CU.PathCombine(ApplicationDataFolder, @"Downloaded Files Backup");
        public static readonly string DatabaseFile = CU.PathCombine(ApplicationDataFolder, "Database", "CtdDatabase.sdf");
        /// <summary>
        /// Unlike the other data folders, the tile cache lives under the local application data
        /// folder, not under ApplicationDataFolder.
        /// </summary>
        public static readonly string MapTilesCacheFolder = CU.PathCombine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "TalteVan", "Map Cache");
        /// <summary>
        /// Uses Path.Combine directly rather than CU.PathCombine, and appends mapName exactly as
        /// passed.
        /// </summary>
        public static string GetMapCacheFolder(string mapName) { return Path.Combine(MapTilesCacheFolder, mapName); }
        public static readonly string LanguagesFolder = CU.PathCombine(ApplicationExeFolder, "Languages");
        public static readonly string CustomLanguagesFolder = CU.PathCombine(ApplicationDataFolder, "Custom Languages");
        public static readonly string HelpFileNamePrefix = "CastAway CTD Users Manual";
        public static readonly string TranslatorApplicationPath = CU.PathCombine(Constants.ApplicationExeFolder, "Talrarel.Ctd.Translator.exe");

        //
        // Other constants...
        //

        public static readonly CtdDiskFileInfo ReadErrorFileInfo = new CtdDiskFileInfo(null);
        public const double DefaultDepthCalculationLatitudeWhenUndefined = 32;  // In units of degrees.
        public const double DefaultDepthCalculationAltitudeWhenUndefined = 0;   // In units of meters.
    }
}
