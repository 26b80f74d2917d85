/*
 * Implements the platform interface for view-model tests on the real file system, rooted in a new
 * temporary folder per instance, with one lock acting as the UI dispatcher. Use creates the folder
 * and then initializes all libraries with the instance. Dispose discards any open collection
 * session, clears the connection driver and the static platform field, and deletes the folder.
 * Test code, dispatcher calls and timer ticks all go through Invoke, so they hold the same lock
 * and never run at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TalteVan.AppLogic;
using TalteVan.AppLogic.DataCollection;
using TalteVan.Globals;
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic.Tests
{
    /// <summary>
    /// The desktop host for the view-model tests: real file system under a temporary folder, and a
    /// "dispatcher" that runs work from any thread one piece at a time, as the UI thread would.
    /// </summary>
    internal sealed class TestPlatform : IPlatformUtilities, IDisposable
    {
        public const string Collection = "AppLogic platform";
        /// <summary>
        /// All dispatcher work runs while holding this monitor, and Monitor locks are reentrant, so
        /// dispatcher work that calls DispatcherInvoke again on the same thread runs at once
        /// instead of deadlocking.
        /// </summary>
        private readonly object _dispatcher = new object();

        /// <summary>
        /// The folder is created before libraries are initialized with this platform; the caller
        /// owns the returned instance and disposes it to undo the global setup.
        /// </summary>
        public static TestPlatform Use()
        {
            var platform = new TestPlatform();
            Directory.CreateDirectory(platform.InternalDataFolder);
            GlobalLibraryInitializer.InitializeAllLibraries(platform, false);
            return platform;
        }

        public void Dispose()
        {
            // A collection a failed test left open would block the next test's.
            DataCollectionSessionFilesManager.DiscardDataCollectionSession();
            AppLogicContext.Connection.ConnectionDriver = null;
            // Sets the private static _platformUtilities field of PlatformUtilities to null by
            // reflection, so nothing is left in it after the test.
            typeof(PlatformUtilities).GetField("_platformUtilities", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The delete is recursive; an IOException, such as a file still open, is ignored so
            // cleanup cannot fail the test, but other exceptions still propagate.
            try { Directory.Delete(InternalDataFolder, true); } catch (IOException) { }
        }

        /// <summary>Runs test code as dispatcher work, so it never overlaps with background updates.</summary>
        public T Invoke<T>(Func<T> func)
        {
            lock (_dispatcher)
                return func();
        }

        public void Invoke(Action action)
        {
            lock (_dispatcher)
                action();
        }

        /// <summary>Waits (at most 20 s) until the condition, checked as dispatcher work, holds.</summary>
        public void WaitUntil(Func<bool> condition)
        {
            // Polls every 50 ms up to 400 times, which is 400 × 50 ms = 20 s, and each check takes
            // the lock; if the condition holds on the third check, the loop sleeps twice, about
            // 100 ms, then exits.
            for (var i = 0; i < 400 && !Invoke(condition); i++)
                Thread.Sleep(50);
            // Checked once more after the loop, so a condition that turns true during the last
            // sleep still passes; otherwise the test fails with "Timed out".
            Assert(Invoke(condition));
        }

        private static void Assert(bool condition) => Xunit.Assert.True(condition, "Timed out");

        /// <summary>Ticks as dispatcher work, like a UI timer.</summary>
        private sealed class Timer : IDispatcherTimer
        {
            private readonly System.Threading.Timer _timer;

            public Timer(TestPlatform platform, TimeSpan interval)
            {
                // The threading timer calls back on a pool thread, first after one interval and
                // then every interval; raising Tick inside Invoke makes handlers wait for the
                // lock, as UI timer ticks wait behind other dispatcher work.
                _timer = new System.Threading.Timer(_ => platform.Invoke(() => Tick?.Invoke(this, EventArgs.Empty)), null, interval, interval);
            }

            public event EventHandler Tick;
            public void Dispose() => _timer.Dispose();
        }

        public string InternalDataFolder { get; } = Path.Combine(Path.GetTempPath(), "TalteVanAppLogicTests-" + Guid.NewGuid().ToString("N"));
        public bool IsCommonPlatformException(Exception exception) => exception is IOException || exception is UnauthorizedAccessException;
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
        /// <summary>
        /// True only on the thread currently inside Invoke, which is how callers learn they are
        /// already on the dispatcher.
        /// </summary>
        public bool DispatcherCheckAccess() => Monitor.IsEntered(_dispatcher);
        /// <summary>
        /// Runs at once rather than queueing, so the caller waits for the action and sees its
        /// effects on return.
        /// </summary>
        public void DispatcherBeginInvoke(Action action) => Invoke(action);
        public void DispatcherInvoke(Action action) => Invoke(action);
        public string OperatingSystemInfo => Environment.OSVersion.ToString();
        public bool MinimizeMemoryUse => false;
        public float ChartingScale => 1;
        public IList<string> GetBuiltInLanguages() => new[] { "en" };
        public Stream OpenBuiltInLanguage(string name) => throw new NotSupportedException();
        public IDispatcherTimer NewDispatcherTimer(TimeSpan interval) => new Timer(this, interval);
        public bool IsDataStorageLocationConfigured => true;
        public string GetUserDataFolder() => InternalDataFolder;
        public IList<Assembly> GetLoadedAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public IList<AssemblyName> GetReferencedAssemblies(Assembly assembly) => assembly.GetReferencedAssemblies().ToList();
    }
}
