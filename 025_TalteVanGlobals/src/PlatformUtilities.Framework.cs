/*
 * Reports the running program's name and version, and passes file operations through to the host's
 * IPlatformUtilities, which PortableIO calls. Every pass-through member reads Instance, so calling
 * any of them before LibraryInitializer.Initialize throws InvalidOperationException instead of
 * touching the file system.
 */
using System.IO;
using System.Reflection;

namespace TalteVan.Globals
{
    public static partial class PlatformUtilities
    {
        /// <summary>
        /// Names the running program and its version (e.g. "TalteVan.RSQ 1.0.0.0"); data files
        /// record it as the program that last saved them.
        /// </summary>
        public static string GetRunningApplicationInfo()
        {
            // Falls back to this library's own assembly when there is no entry assembly, which
            // happens when the program is started from unmanaged code.
            var assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            return assemblyName.Name + " " + assemblyName.Version.ToString();
        }

        // The host's file operations, for PortableIO.
        internal static bool DirectoryExists(string path) => Instance.DirectoryExists(path);
        internal static void CreateDirectory(string path) => Instance.CreateDirectory(path);
        internal static string[] DirectoryGetFiles(string path, string searchPattern) => Instance.DirectoryGetFiles(path, searchPattern);
        internal static string[] DirectoryGetDirectories(string path, string searchPattern) => Instance.DirectoryGetDirectories(path, searchPattern);
        internal static void DirectoryDelete(string path) => Instance.DirectoryDelete(path);
        internal static bool FileExists(string path) => Instance.FileExists(path);
        internal static void FileDelete(string path) => Instance.FileDelete(path);
        internal static void FileMove(string sourceFileName, string destinationFileName) => Instance.FileMove(sourceFileName, destinationFileName);
        internal static void FileCopy(string sourceFileName, string destinationFileName) => Instance.FileCopy(sourceFileName, destinationFileName);
        internal static bool IsFileReadOnly(string path) => Instance.IsFileReadOnly(path);
    }
}
