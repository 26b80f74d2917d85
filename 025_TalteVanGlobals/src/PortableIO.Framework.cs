using System.Collections.Generic;
using System.IO;

namespace TalteVan.Globals
{
    /// <summary>
    /// The file operations TalteVan.Framework's session storage and data files use; like the
    /// others, they go through the platform's file operations.
    /// </summary>
    public static partial class PortableIO
    {
        public static string PathCombine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// Brings a path inside a session's content to one form: '/' separators, rooted at '/',
        /// no trailing '/' (e.g. "AdcpData\1\" gives "/AdcpData/1").
        /// </summary>
        public static string NormalizeContentPath(string path)
        {
            var normalized = "/" + path.Replace('\\', '/').Trim('/');
            while (normalized.Contains("//"))
                normalized = normalized.Replace("//", "/");
            return normalized;
        }

        public static bool FileExists(string path)
        {
            return PlatformUtilities.FileExists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return PlatformUtilities.DirectoryExists(path);
        }

        public static bool IsFileReadOnly(string path)
        {
            return PlatformUtilities.FileExists(path) && PlatformUtilities.IsFileReadOnly(path);
        }

        /// <summary>
        /// Creates the file (replacing one already there), first creating its folder when asked.
        /// </summary>
        public static Stream FileCreate(string path, bool createDirectoryIfMissing)
        {
            if (createDirectoryIfMissing)
                CreateDirectoryIfMissing(Path.GetDirectoryName(path));
            return FileCreate(path);
        }

        public static void CreateDirectoryIfMissing(string path)
        {
            if (!string.IsNullOrEmpty(path) && !PlatformUtilities.DirectoryExists(path))
                PlatformUtilities.CreateDirectory(path);
        }

        public static void FileDelete(string path)
        {
            PlatformUtilities.FileDelete(path);
        }

        /// <summary>
        /// Copies a file; an existing destination is replaced.
        /// </summary>
        public static void FileCopy(string sourcePath, string destinationPath)
        {
            if (PlatformUtilities.FileExists(destinationPath))
                PlatformUtilities.FileDelete(destinationPath);
            PlatformUtilities.FileCopy(sourcePath, destinationPath);
        }

        /// <summary>
        /// Moves a file; an existing destination is replaced only when overwrite is set, and the
        /// destination's folder is created only when asked.
        /// </summary>
        public static void FileMove(string sourcePath, string destinationPath, bool overwrite, bool createDirectoryIfMissing)
        {
            if (createDirectoryIfMissing)
                CreateDirectoryIfMissing(Path.GetDirectoryName(destinationPath));
            if (overwrite && PlatformUtilities.FileExists(destinationPath))
                PlatformUtilities.FileDelete(destinationPath);
            PlatformUtilities.FileMove(sourcePath, destinationPath);
        }

        /// <summary>
        /// Deletes the file if it exists; with ignoreErrors a file that cannot be deleted is left.
        /// </summary>
        public static void DeleteFileIfPresent(string path, bool ignoreErrors)
        {
            try
            {
                if (PlatformUtilities.FileExists(path))
                    PlatformUtilities.FileDelete(path);
            }
            catch (System.Exception ex) when (ignoreErrors && PlatformUtilities.IsCommonException(ex))
            {
            }
        }

        /// <summary>
        /// Deletes the folder with its contents if it exists (the platform's delete is
        /// recursive); with ignoreErrors a folder that cannot be deleted is left, as for files.
        /// </summary>
        public static void DeleteDirectoryIfPresent(string path, bool ignoreErrors)
        {
            try
            {
                if (PlatformUtilities.DirectoryExists(path))
                    PlatformUtilities.DirectoryDelete(path);
            }
            catch (System.Exception ex) when (ignoreErrors && PlatformUtilities.IsCommonException(ex))
            {
            }
        }

        public static IList<string> DirectoryGetFiles(string path, string searchPattern)
        {
            return PlatformUtilities.DirectoryGetFiles(path, searchPattern);
        }

        public static IList<string> DirectoryGetDirectories(string path, string searchPattern)
        {
            return PlatformUtilities.DirectoryGetDirectories(path, searchPattern);
        }

        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static byte[] ReadAllBytes(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
