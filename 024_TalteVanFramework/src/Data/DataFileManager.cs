/*
 * Lists, resolves and deletes data folders and files under the "DataFiles" folder of the root data
 * folder. Each name is resolved through GetFullPath, and the lists return bare names in sorted
 * order. A missing folder or file gives an empty list or a silent no-op, except in GetFolders,
 * which reads the DataFiles folder directly.
 */
using System.IO;
using System.Linq;
using TalteVan.Globals;

namespace TalteVan.Framework.Data
{
    public static class DataFileManager
    {
        #region Constants

        public const string DataFileExtension = ".ft";
        public const string MissingNameComponentReplacement = "---";

        #endregion

        #region Methods - Public

        public static string[] GetFolders()
        {
            // Directory.GetDirectories throws DirectoryNotFoundException if the DataFiles folder
            // itself doesn't exist.
            return Directory.GetDirectories(Path.Combine(GlobalPaths.RootDataFolder, "DataFiles")).Select(f => Path.GetFileName(f)).OrderBy(f => f).ToArray();
        }

        public static string[] GetFiles(string folderName)
        {
            string directory = GetFullPath(folderName);
            return Directory.Exists(directory) ? Directory.GetFiles(directory).Select(f => Path.GetFileName(f)).OrderBy(f => f).ToArray() : new string[0];
        }

        public static void RemoveFolder(string folderName)
        {
            string directory = GetFullPath(folderName);
            if (Directory.Exists(directory))
                GlobalUtilities.DeleteFolderAndWaitForCompletion(directory, true);
        }

        public static void RemoveFile(string folderName, string fileName)
        {
            string file = GetFullPath(folderName, fileName);
            if (File.Exists(file))
                File.Delete(file);
        }

        public static string GetFullPath(string folderName)
        {
            return GetFullPath(folderName, null);
        }

        public static string GetFullPath(string folderName, string fileName)
        {
            string path = GlobalUtilities.PathCombine(GlobalPaths.RootDataFolder, "DataFiles", folderName);
            // A null file name yields the folder path itself, which is how the one-argument
            // overload works.
            return fileName == null ? path : Path.Combine(path, fileName);
        }

        #endregion
    }
}
