/*
 * Declares the services a platform implementation gives shared code, grouped as exception
 * classification, system and storage settings, file and directory operations, streams for built-in
 * languages, dispatcher calls and timers, and enumeration of loaded and referenced assemblies.
 * Callers depend only on these signatures, so each implementation decides how the work is carried
 * out on its platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TalteVan.Globals.Tools
{
  public interface IPlatformUtilities
  {
    bool IsCommonPlatformException(Exception exception);

    string OperatingSystemInfo { get; }

    bool MinimizeMemoryUse { get; }

    float ChartingScale { get; }

    string InternalDataFolder { get; }

    bool DirectoryExists(string path);

    void CreateDirectory(string path);

    string[] DirectoryGetFiles(string path, string searchPattern);

    string[] DirectoryGetDirectories(string path, string searchPattern);

    void DirectoryDelete(string path);

    bool FileExists(string path);

    void FileDelete(string path);

    void FileMove(string sourceFileName, string destinationFileName);

    void FileCopy(string sourceFileName, string destinationFileName);

    Stream FileOpenRead(string path);

    Stream FileCreate(string path);

    bool IsFileReadOnly(string path);

    void SetFileReadOnlyFlag(string path, bool isReadOnly);

    IList<string> GetBuiltInLanguages();

    Stream OpenBuiltInLanguage(string name);

    bool DispatcherCheckAccess();

    void DispatcherBeginInvoke(Action action);

    void DispatcherInvoke(Action action);

    /// <summary>
    /// Returns an IDispatcherTimer built for the given interval, which the caller disposes through
    /// its IDisposable base.
    /// </summary>
    IDispatcherTimer NewDispatcherTimer(TimeSpan interval);

    bool IsDataStorageLocationConfigured { get; }

    string GetUserDataFolder();

    IList<Assembly> GetLoadedAssemblies();

    IList<AssemblyName> GetReferencedAssemblies(Assembly assembly);
  }
}
