/*
 * Implements IPlatformUtilities for the WPF client, giving shared logic one object for the file
 * system, language files, UI-thread dispatch and settings. File and directory calls pass straight
 * to System.IO. Built-in languages are .lang-rsq files in a Languages folder beside the
 * executable, and storage and charting values come from WpfSettings. Every dispatcher method
 * marshals to the Dispatcher given to the constructor, so that dispatcher defines which thread
 * counts as the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using TalteVan.Globals.Tools;

namespace TalteVan.Clients.Wpf.Tools
{
    public class WpfPlatformUtilities : IPlatformUtilities
    {
        /// <summary>
        /// Computed once from the executable folder, when the type is first used.
        /// </summary>
        private static readonly string LanguagesFolder = Path.Combine(WpfConstants.ApplicationExeFolder, "Languages");
        private readonly Dispatcher _dispatcher;

        public WpfPlatformUtilities(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            // Captured at construction and never read again.
            InternalDataFolder = WpfConstants.InternalDataFolder;
        }

        public bool IsCommonPlatformException(Exception exception)
        {
            // Only Win32Exception and its subclasses count as common platform exceptions.
            return exception is Win32Exception;
        }

        /// <summary>
        /// The result is the OS version string followed by something like "; 64bit OS; 32bit
        /// process".
        /// </summary>
        public string OperatingSystemInfo =>
            Environment.OSVersion.VersionString + "; " +
            (Environment.Is64BitOperatingSystem ? "64" : "32") + "bit OS; " +
            (Environment.Is64BitProcess ? "64" : "32") + "bit process";

        public bool MinimizeMemoryUse => false;
        public float ChartingScale => (float)WpfSettings.ChartingScale;
        public string InternalDataFolder { get; }
        public bool DirectoryExists(string path) { return Directory.Exists(path); }
        public void CreateDirectory(string path) { Directory.CreateDirectory(path); }
        public string[] DirectoryGetFiles(string path, string searchPattern) { return Directory.GetFiles(path, searchPattern); }
        public string[] DirectoryGetDirectories(string path, string searchPattern) { return Directory.GetDirectories(path, searchPattern); }
        /// <summary>
        /// Deletes recursively, taking all files and subfolders with it.
        /// </summary>
        public void DirectoryDelete(string filePath) { Directory.Delete(filePath, true); }
        public bool FileExists(string filePath) { return File.Exists(filePath); }
        public void FileDelete(string filePath) { File.Delete(filePath); }
        /// <summary>
        /// File.Move here and File.Copy below do not overwrite; an existing destination makes them
        /// throw IOException.
        /// </summary>
        public void FileMove(string sourceFileName, string destinationFileName) { File.Move(sourceFileName, destinationFileName); }
        public void FileCopy(string sourceFileName, string destinationFileName) { File.Copy(sourceFileName, destinationFileName); }
        public Stream FileOpenRead(string path) { return File.OpenRead(path); }
        public Stream FileCreate(string path) { return File.Create(path); }

        public bool IsFileReadOnly(string path)
        {
            // Masking the attributes means other flags, such as Hidden, do not affect the result.
            return (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        public void SetFileReadOnlyFlag(string path, bool isReadOnly)
        {
            // Existing attributes are kept. Only the read-only bit is added or removed, and only
            // when it differs from the requested state.
            FileAttributes existingAttributes = File.GetAttributes(path);

            if (isReadOnly && (File.GetAttributes(path) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
            {
                File.SetAttributes(path, existingAttributes | FileAttributes.ReadOnly);
            }
            else if (!isReadOnly && (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(path, existingAttributes & ~FileAttributes.ReadOnly);
            }
        }

        public IList<string> GetBuiltInLanguages()
        {
            List<string> builtInLanguages = new List<string>();

            if (Directory.Exists(LanguagesFolder))
            {
                // File names lose their extension, so X.lang-rsq is listed as X; a missing folder
                // gives an empty list.
                builtInLanguages.AddRange(Directory.GetFiles(LanguagesFolder, "*.lang-rsq")
                    .Select(Path.GetFileNameWithoutExtension).ToList());
            }

            return builtInLanguages;
        }

        public Stream OpenBuiltInLanguage(string name)
        {
            // The name should be one returned by GetBuiltInLanguages; the caller owns the returned
            // stream and must dispose it.
            return File.OpenRead(Path.Combine(LanguagesFolder, name + ".lang-rsq"));
        }

        public bool DispatcherCheckAccess() { return _dispatcher.CheckAccess(); }

        public void DispatcherBeginInvoke(Action action)
        {
            // Either branch returns at once, and the action runs later on the dispatcher thread,
            // never inside this call.
            if (_dispatcher.CheckAccess())
            {
                // On UI thread. Invoke as task to avoid exceptions and synchronization issues
                Task.Run(() => _dispatcher.BeginInvoke(action));
            }
            else
            {
                // No task necessary because it would invoke the action on the UI thread
                _dispatcher.BeginInvoke(action);
            }
        }

        public void DispatcherInvoke(Action action)
        {
            // On the UI thread the action runs inline. From other threads the caller blocks until
            // the dispatcher has run the action, and a cancelled invoke returns silently.
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                try
                {
                    _dispatcher.Invoke(action);
                }
                catch (TaskCanceledException)
                {
                    // This can happen if the application is exiting
                }
            }
        }

        /// <summary>
        /// Each call returns a new WpfDispatcherTimer with the given interval.
        /// </summary>
        public IDispatcherTimer NewDispatcherTimer(TimeSpan interval) { return new WpfDispatcherTimer(interval); }
        /// <summary>
        /// A null or empty storage setting counts as not configured.
        /// </summary>
        public bool IsDataStorageLocationConfigured => !string.IsNullOrEmpty(WpfSettings.DataStorageLocation);

        public string GetUserDataFolder()
        {
            // An unset location throws IOException, so IsDataStorageLocationConfigured is the
            // check to make first.
            if (!IsDataStorageLocationConfigured)
            {
                throw new IOException("Data storage folder not defined");
            }

            return WpfSettings.DataStorageLocation;
        }

        public IList<Assembly> GetLoadedAssemblies()
        {
            // The returned array is fixed-size, so Add or Remove through the IList throws
            // NotSupportedException.
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public IList<AssemblyName> GetReferencedAssemblies(Assembly assembly)
        {
            return assembly.GetReferencedAssemblies();
        }
    }
}
