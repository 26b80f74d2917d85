/*
 * Computes, once at type initialization, the folder and file locations the programs use.
 * Flash-disk and storage-card roots are chosen by platform, and the factory, upgrade and data
 * paths are built beneath them by string concatenation. Static fields initialize in textual order,
 * so IsRunningOnDesktop and DesktopRootFolder must stay above the paths that use them. The helpers
 * check that both roots exist, create the data folders and erase the data.
 */
using System;
using System.IO;

namespace TalteVan.Globals
{
    public static class GlobalPaths
	{
		/// <summary>
		/// Only the device runs Windows CE; any other system (Windows or Mono on a PC) is a desktop.
		/// </summary>
		public static readonly bool IsRunningOnDesktop = Environment.OSVersion.Platform != PlatformID.WinCE;
		/// <summary>
		/// The desktop build maps the device's root folders onto the folder named by the
		/// TALTEVAN_FT2_ROOT environment variable, or Temp/FT2 under the user's home, so the same
		/// relative layout is kept.
		/// </summary>
		private static readonly string DesktopRootFolder = Environment.GetEnvironmentVariable("TALTEVAN_FT2_ROOT") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Temp/FT2");
		/// <summary>
		/// Example: on the device this is "/FlashDisk"; on the desktop with the variable unset it
		/// is "&lt;home&gt;/Temp/FT2/FlashDisk".
		/// </summary>
		public static readonly string FlashDiskPath = (IsRunningOnDesktop ? DesktopRootFolder + "/FlashDisk" : "/FlashDisk");
		/// <summary>
		/// On the device the empty prefix gives "/SD Card", directly under the filesystem root.
		/// </summary>
		public static readonly string StorageCardPath = (IsRunningOnDesktop ? DesktopRootFolder : "") + "/SD Card";

		public static readonly string FactoryInstallationFolder = FlashDiskPath + "/FT_FactoryInstallation";
		public static readonly string FactoryFirmwareInstallationFolder = FactoryInstallationFolder + "/Firmware";
		public static readonly string FlowTrackerExeName = "TalteVan.FlowTracker.exe";
		public static readonly string FactoryLoaderInstallationFolder = FactoryInstallationFolder + "/Loader";
		public static readonly string AutoRunShortcutFile = FlashDiskPath + "/AutoRun/FlowTracker_Loader.lnk";

		/// <summary>
		/// Lives on the flash disk beside FactoryInstallationFolder.
		/// </summary>
		public static readonly string PendingFactoryInstallationReplacementFolder = FlashDiskPath + "/FT_PendingFactoryInstallation";

		/// <summary>
		/// Upgrades live on the storage card, with Active and Pending subfolders.
		/// </summary>
		public static readonly string UpgradeInstallationFolder = StorageCardPath + "/FT_UpgradeInstallation";
		public static readonly string ActiveUpgradeInstallationFolder = UpgradeInstallationFolder + "/Active";
		public static readonly string PendingUpgradeInstallationFolder = UpgradeInstallationFolder + "/Pending";

		public static readonly string RootDataFolder = (StorageCardPath + "/FT_Data");

		public static readonly string FactoryConfigurationSettingsFile = FlashDiskPath + "/FT_FactorySettings.dat";

		public static readonly string FontsFolder = FlashDiskPath + "/FT_Fonts";
		public const string LoaderExeName = "TalteVan.Loader.exe";
		public const string EmergencyDiagnosticsFileName = "EmergencyDiagnostics.exe";

		public const string UpgradeConfigurationFileName = "Upgrade.cfg";
		public const string UpgradeConfigurationParameterReplaceFactoryInstallation = "REPLACE_FACTORY_INSTALLATION";

		public const string ChecksumsFileName = "Checksums.dat";

		public static bool AreDrivesMounted()
		{
			// Both roots must exist; on the desktop that happens only once something creates them.
			return Directory.Exists(FlashDiskPath) && Directory.Exists(StorageCardPath);
		}

		public static void CreateMainFolders()
		{
			// Uploads, DataFiles and CrashReports all sit under RootDataFolder, which is created
			// first.
			GlobalUtilities.CreateFolderIfMissing(RootDataFolder);
			GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "Uploads"));
			GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "DataFiles"));
		    GlobalUtilities.CreateFolderIfMissing(Path.Combine(RootDataFolder, "CrashReports"));
		}

		public static void RecorderEraseAll()
		{
			// Deletes the whole data folder, then recreates the empty main folders so the paths
			// others rely on exist again.
			GlobalUtilities.DeleteFolderAndWaitForCompletion(RootDataFolder, true);
			CreateMainFolders();
		}
	}
}
