using System;
using System.IO;

namespace TalteVan.Globals.Tools.TemporaryStorage
{
    /// <summary>
    /// Hands out unique paths in one folder under the system temp folder. Each item is removed
    /// when it is disposed.
    /// </summary>
    public static class TemporaryStorageManager
    {
        private static readonly string RootFolder = Path.Combine(Path.GetTempPath(), "TalteVanTemporaryStorage");

        /// <summary>
        /// The file itself is not created; the caller writes it. The extension includes its dot,
        /// e.g. ".rsqmb"; null gives ".tmp".
        /// </summary>
        public static TemporaryStorageFile GetTemporaryFile(string extension = null)
        {
            return new TemporaryStorageFile(GetUniquePath(extension ?? ".tmp"));
        }

        /// <summary>
        /// The folder is created empty. The suffix, if any, is appended to its name.
        /// </summary>
        public static TemporaryStorageFolder GetTemporaryFolder(string suffix = null)
        {
            var path = GetUniquePath(suffix ?? "");
            Directory.CreateDirectory(path);
            return new TemporaryStorageFolder(path);
        }

        public static bool IsPathInTemporaryStorage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(RootFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetUniquePath(string suffix)
        {
            GlobalUtilities.CreateFolderIfMissing(RootFolder);
            return Path.Combine(RootFolder, Guid.NewGuid().ToString("N") + suffix);
        }
    }
}
