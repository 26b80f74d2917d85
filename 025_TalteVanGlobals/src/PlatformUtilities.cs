/*
 * Holds the single host implementation in one static field that Initialize sets. Most members
 * reach the host through Instance, which throws until that field is set. IsInitialized and
 * IsCommonException read the field directly instead, so they can run before initialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TalteVan.Globals.Tools;

namespace TalteVan.Globals
{
    /// <summary>
    /// Static access to the host's IPlatformUtilities, handed in by LibraryInitializer. Every member
    /// except IsInitialized and IsCommonException needs that initialization first.
    /// </summary>
    public static partial class PlatformUtilities
    {
        /// <summary>
        /// Null until Initialize runs; a later call to Initialize replaces it.
        /// </summary>
        private static IPlatformUtilities _platformUtilities;

        public static bool IsInitialized
        {
            get { return _platformUtilities != null; }
        }

        internal static void Initialize(IPlatformUtilities platformUtilities)
        {
            // Null is rejected so that IsInitialized being true always means a host is there to
            // call.
            if (platformUtilities == null) throw new ArgumentNullException(nameof(platformUtilities));
            _platformUtilities = platformUtilities;
        }

        /// <summary>
        /// Turns a call made too early into a clear InvalidOperationException rather than a
        /// NullReferenceException on the field.
        /// </summary>
        private static IPlatformUtilities Instance
        {
            get
            {
                if (_platformUtilities == null)
                    throw new InvalidOperationException("PlatformUtilities not initialized");
                return _platformUtilities;
            }
        }

        /// <summary>
        /// Common errors of the shared code plus those the host platform adds (before
        /// initialization, the shared ones only).
        /// </summary>
        public static bool IsCommonException(Exception exception)
        {
            // The host is asked only when the shared check fails, so an IOException returns true
            // without calling it.
            return GlobalUtilities.IsCommonException(exception) || (_platformUtilities?.IsCommonPlatformException(exception) ?? false);
        }

        /// <summary>
        /// These are read from the host each time and are not cached here.
        /// </summary>
        public static string OperatingSystemInfo => Instance.OperatingSystemInfo;
        public static bool MinimizeMemoryUse => Instance.MinimizeMemoryUse;
        public static float ChartingScale => Instance.ChartingScale;
        public static string InternalDataFolder => Instance.InternalDataFolder;
        public static bool IsDataStorageLocationConfigured => Instance.IsDataStorageLocationConfigured;

        public static string GetUserDataFolder() => Instance.GetUserDataFolder();

        public static bool DispatcherCheckAccess() => Instance.DispatcherCheckAccess();

        /// <summary>
        /// Throws unless the calling thread is the dispatcher's own.
        /// </summary>
        public static void DispatcherVerifyAccess()
        {
            // This goes through Instance, so before initialization it throws the "not initialized"
            // error rather than this one.
            if (!DispatcherCheckAccess())
                throw new InvalidOperationException("Not called on the dispatcher thread");
        }

        public static void DispatcherInvoke(Action action) => Instance.DispatcherInvoke(action);
        public static void DispatcherBeginInvoke(Action action) => Instance.DispatcherBeginInvoke(action);
        public static IDispatcherTimer NewDispatcherTimer(TimeSpan interval) => Instance.NewDispatcherTimer(interval);

        public static IList<string> GetBuiltInLanguages() => Instance.GetBuiltInLanguages();
        public static Stream OpenBuiltInLanguage(string name) => Instance.OpenBuiltInLanguage(name);

        public static IList<Assembly> GetLoadedAssemblies() => Instance.GetLoadedAssemblies();

        /// <summary>
        /// Internal, so other assemblies open files only through PortableIO.FileOpenRead and
        /// PortableIO.FileCreate.
        /// </summary>
        internal static Stream FileOpenRead(string path) => Instance.FileOpenRead(path);
        internal static Stream FileCreate(string path) => Instance.FileCreate(path);
    }
}
