using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.AppLogic
{
    public static class AppLogicUtilities
    {
        /// <summary>
        /// Returns the primary folder used to store recorded data files.
        /// </summary>
        /// <returns>The folder path.</returns>
        public static string GetRecordedFilesStorageFolder()
        {
            // Every process folder sits under this path, so changing the name "RecordedFiles"
            // moves all recorded data.
            return PortableIO.PathCombine(new string[] { PlatformUtilities.GetUserDataFolder(), "RecordedFiles" });
        }

        /// <summary>
        /// Returns the folder where recorded data files are stored for the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>The folder path.</returns>
        public static string GetRecordedFilesStorageFolderForProcess(DataCollectionProcess process)
        {
            // The folder name is the enum member name, so renaming a DataCollectionProcess member
            // changes where its files are stored.
            return PortableIO.PathCombine(new string[] { GetRecordedFilesStorageFolder(), process.ToString() });
        }

        /// <summary>
        /// Ensures the primary folder where recorded data files are stored exists.
        /// </summary>
        public static void EnsureRecordedFilesStorageFolderExists()
        {
            PortableIO.CreateDirectoryIfMissing(GetRecordedFilesStorageFolder());
        }

        /// <summary>
        /// Creates the folder where recorded data files are stored for the specified process if the process-specific folder does not exist.
        /// </summary>
        /// <param name="process">The process.</param>
        public static void EnsureRecordedFilesStorageFolderForProcessExists(DataCollectionProcess process)
        {
            // This goes straight to the process folder without first calling
            // EnsureRecordedFilesStorageFolderExists.
            PortableIO.CreateDirectoryIfMissing(GetRecordedFilesStorageFolderForProcess(process));
        }
    }
}
