/*
 * Builds the file and folder paths the programs share from two roots, a flash disk and a storage
 * card, which move under C:/Temp/FT2 when running on a desktop. Static fields initialize in the
 * order written, so each path can build on the ones above it, and IsRunningOnDesktop must stay
 * first. The class also checks that both roots exist and creates or erases the data folders under
 * the storage card.
 */
namespace TalteVan.Globals {
    using System.IO;

    public static class GlobalPaths {
        public const string LoaderExeName = "TalteVan.Loader.exe";
        public const string EmergencyDiagnosticsFileName = "EmergencyDiagnostics.exe";
        public const string UpgradeConfigurationFileName = "Upgrade.cfg";
        public const string UpgradeConfigurationParameterReplaceFactoryInstallation = "REPLACE_FACTORY_INSTALLATION";
        public const string ChecksumsFileName = "Checksums.dat";

        /// <summary>
        /// Path.GetTempFileName creates a temporary file and returns its name; a full path with a
        /// drive letter, such as one starting C:\, holds a colon and marks a desktop, while a path
        /// with no drive letter holds none.
        /// </summary>
        public static readonly bool IsRunningOnDesktop = Path.GetFullPath(Path.GetTempFileName()).Contains(":");

        public static readonly string FlashDiskPath = IsRunningOnDesktop ? @"C:/Temp/FT2/FlashDisk" : @"/FlashDisk";
        /// <summary>
        /// On a desktop this gives C:/Temp/FT2/SD Card; otherwise the prefix is empty and it gives
        /// /SD Card.
        /// </summary>
        public static readonly string StorageCardPath = (IsRunningOnDesktop ? @"C:/Temp/FT2" : "") + @"/SD Card";

        /// <summary>
        /// On the device the firmware folder below resolves to
        /// /FlashDisk/FT_FactoryInstallation/Firmware.
        /// </summary>
        public static readonly string FactoryInstallationFolder = FlashDiskPath + "/FT_FactoryInstallation";
        public static readonly string FactoryFirmwareInstallationFolder = FactoryInstallationFolder + "/Firmware";
        public static readonly string FlowTrackerExeName = "TalteVan.FlowTracker.exe";

        public static readonly string FactoryLoaderInstallationFolder = FactoryInstallationFolder + "/Loader";
        public static readonly string AutoRunShortcutFile = FlashDiskPath + "/AutoRun/FlowTracker_Loader.lnk";

        public static readonly string PendingFactoryInstallationReplacementFolder =
            FlashDiskPath + "/FT_PendingFactoryInstallation";

        public static readonly string UpgradeInstallationFolder = StorageCardPath + "/FT_UpgradeInstallation";
        public static readonly string ActiveUpgradeInstallationFolder = UpgradeInstallationFolder + "/Active";
        public static readonly string PendingUpgradeInstallationFolder = UpgradeInstallationFolder + "/Pending";

        public static readonly string RootDataFolder = StorageCardPath + "/FT_Data";

        public static readonly string FactoryConfigurationSettingsFile = FlashDiskPath + "/FT_FactorySettings.dat";
        public static readonly string FontsFolder = FlashDiskPath + "/FT_Fonts";

        public static bool AreDrivesMounted() {
            return Directory.Exists(FlashDiskPath) && Directory.Exists(StorageCardPath);
        }

        /// <summary>
        /// Creates the root before its three subfolders; Path.Combine joins with the platform
        /// separator, so on Windows a device path reads /SD Card/FT_Data\Uploads.
        /// </summary>
        public static void CreateMainFolders() {
            GlobalUtilities.CreateFolderIfMissing(RootDataFolder);
            GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "Uploads"));
            GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "DataFiles"));
            GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "CrashReports"));
        }

        /// <summary>
        /// Deletes the data root and waits for the delete to finish before rebuilding the folder
        /// layout, so callers find the same empty folders afterwards.
        /// </summary>
        public static void RecorderEraseAll() {
            // erase and wait to make sure it completes
            GlobalUtilities.DeleteFolderAndWaitForCompletion(RootDataFolder, true);

            // recreate folders
            CreateMainFolders();
        }
    }
}
