/*
 * Gives the library an IPlatformUtilities backed by System.IO on the real file system, with a
 * private folder under the temp path. Use creates that folder and installs the instance through
 * LibraryInitializer.Initialize. Dispose clears the installed platform through reflection and
 * deletes the folder with everything in it. Every dispatcher call runs the action at once on the
 * calling thread. Languages and timers are not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalteVan.Globals;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// The desktop host's file operations on the real file system, for the session and data
    /// connection tests; <see cref="Use"/> installs it and the returned object takes it away again.
    /// </summary>
    internal sealed class DesktopPlatform : IPlatformUtilities, IDisposable
    {
        /// <summary>The platform is global: tests that install it run one at a time.</summary>
        public const string Collection = "Desktop platform";

        public static DesktopPlatform Use()
        {
            var platform = new DesktopPlatform();
            // Created before installing, because GetUserDataFolder hands this same folder to the
            // library.
            Directory.CreateDirectory(platform.InternalDataFolder);
            Globals.LibraryInitializer.Initialize(platform);
            return platform;
        }

        public void Dispose()
        {
            // Sets the private static field on PlatformUtilities back to null, so the next Use
            // starts with no platform installed. The name string must match that field.
            typeof(PlatformUtilities).GetField("_platformUtilities", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A recursive delete, so the files and folders the tests wrote go with it.
            Directory.Delete(InternalDataFolder, true);
        }

        /// <summary>
        /// The GUID gives each instance its own folder, so one test's files never meet another's.
        /// </summary>
        public string InternalDataFolder { get; } = Path.Combine(Path.GetTempPath(), "TalteVanRsqTests-" + Guid.NewGuid().ToString("N"));
        public bool IsCommonPlatformException(Exception exception) => false;
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public string[] DirectoryGetFiles(string path, string searchPattern) => Directory.GetFiles(path, searchPattern);
        public string[] DirectoryGetDirectories(string path, string searchPattern) => Directory.GetDirectories(path, searchPattern);
        public void DirectoryDelete(string path) => Directory.Delete(path, true);
        public bool FileExists(string path) => File.Exists(path);
        public void FileDelete(string path) => File.Delete(path);
        public void FileMove(string sourceFileName, string destinationFileName) => File.Move(sourceFileName, destinationFileName);
        public void FileCopy(string sourceFileName, string destinationFileName) => File.Copy(sourceFileName, destinationFileName);
        public Stream FileOpenRead(string path) => File.OpenRead(path);
        public Stream FileCreate(string path) => File.Create(path);
        public bool IsFileReadOnly(string path) => new FileInfo(path).IsReadOnly;
        public void SetFileReadOnlyFlag(string path, bool isReadOnly) => new FileInfo(path).IsReadOnly = isReadOnly;
        public bool DispatcherCheckAccess() => true;
        /// <summary>
        /// Runs at once rather than queuing, so code that posts work sees it done before the call
        /// returns.
        /// </summary>
        public void DispatcherBeginInvoke(Action action) => action();
        public void DispatcherInvoke(Action action) => action();
        public string OperatingSystemInfo => Environment.OSVersion.ToString();
        public bool MinimizeMemoryUse => false;
        public float ChartingScale => 1;
        public IList<string> GetBuiltInLanguages() => new string[0];
        /// <summary>
        /// Throws, like NewDispatcherTimer below, so any code under test that needs languages or
        /// timers fails here.
        /// </summary>
        public Stream OpenBuiltInLanguage(string name) => throw new NotSupportedException();
        public IDispatcherTimer NewDispatcherTimer(TimeSpan interval) => throw new NotSupportedException();
        public bool IsDataStorageLocationConfigured => true;
        public string GetUserDataFolder() => InternalDataFolder;
        public IList<Assembly> GetLoadedAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public IList<AssemblyName> GetReferencedAssemblies(Assembly assembly) => assembly.GetReferencedAssemblies().ToList();
    }
}
