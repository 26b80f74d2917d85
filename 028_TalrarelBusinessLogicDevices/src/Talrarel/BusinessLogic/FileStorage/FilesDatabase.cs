/*
 * Builds an index of .iq device files and keeps it in a property-bag cache file so that files are
 * not parsed again on every run. The scanning constructor walks each subfolder of a root folder.
 * It matches each .iq file to the cache by its "folder\file" relative path and parses only files
 * the cache lacks. It then drops cached entries not marked as found, rebuilds the sorted lists of
 * distinct values, and rewrites the cache when anything changed. The other constructors and
 * RemoveFileFromSelectedFilesDictionary work on the separate selected-files cache instead of
 * scanning folders. Cancellation is polled through a callback and ends in a TaskCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.FileStorage
{
    public class FilesDatabase
    {
        /// <summary>
        /// Set true only after Files and every derived list have been filled; the scanning
        /// constructor leaves it unset when cancelled.
        /// </summary>
        public bool IsReady
        {
            get;
            private set;
        }
        /// <summary>
        /// Snapshot of the dictionary values; it is replaced, not changed, whenever the index is
        /// rebuilt.
        /// </summary>
        public ReadOnlyCollection<FileInfo> Files
        {
            get;
            private set;
        }
        /// <summary>
        /// Distinct values compared with CurrentCultureIgnoreCase, so the first casing met is kept,
        /// then sorted with the default string order; the next three lists are built the same way.
        /// </summary>
        public ReadOnlyCollection<string> SerialNumbers
        {
            get;
            private set;
        }
        public ReadOnlyCollection<string> SiteNames
        {
            get;
            private set;
        }
        public ReadOnlyCollection<string> IqStandardSettingsFileNames
        {
            get;
            private set;
        }
        public ReadOnlyCollection<string> Operators
        {
            get;
            private set;
        }

        /// <summary>
        /// cancelCheck is polled before each folder, each file and each new-file parse; a true
        /// result stops the work, keeps any cache changes already made and then throws
        /// TaskCanceledException.
        /// </summary>
        public FilesDatabase(string filesRootFolder, Func<bool> cancelCheck)
        {
            string cacheFilePath = Path.Combine(filesRootFolder, "FilesCache.dat");
            FilesDictionary filesDictionary = LoadCacheFile(cacheFilePath);
            bool cacheFileContentsChanged = false;
            bool cancelOperation = false;

            List<string> newFiles = new List<string>();

            // Only the direct subfolders of the root are searched, and only their top-level *.iq
            // files; files placed in the root itself are not indexed.
            foreach (string deviceStagingFolder in Directory.GetDirectories(filesRootFolder))
            {
                cancelOperation = cancelCheck();
                if (cancelOperation)
                {
                    break;
                }
                try
                {
                    foreach (string filePath in Directory.GetFiles(deviceStagingFolder, "*.iq"))
                    {
                        cancelOperation = cancelCheck();
                        if (cancelOperation)
                        {
                            break;
                        }
                        try
                        {
                            string relativePath = GetFileRelativePath(filePath);
                            FileInfo file;
                            if (filesDictionary.TryGetValue(relativePath, out file))
                            {
                                // Marks a cached entry as seen so that
                                // RemoveMissingFilesFromDictionary keeps it.
                                file.FileStillExistsInStorageFolder = true;
                            }
                            else
                            {
                                newFiles.Add(filePath);
                            }
                        }
                        catch (Exception x)
                        {
                            // A common exception on one file skips that file; any other exception
                            // ends construction.
                            if (!GlobalUtilities.IsCommonException(x))
                            {
                                throw;
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // A common exception while listing a folder skips the rest of that folder but
                    // continues with the next one.
                    if (!GlobalUtilities.IsCommonException(x))
                    {
                        throw;
                    }
                }
            }

            // New files are parsed only after the whole scan has finished without cancellation.
            if (!cancelOperation)
            {
                foreach (string filePath in newFiles)
                {
                    try
                    {
                        if (cancelOperation)
                        {
                            break;
                        }

                        if (cancelCheck())
                        {
                            cancelOperation = true;
                            break;
                        }

                        // Parsing goes through DeviceFileDataOrganizationInfo; a failure that
                        // IsCommonC3Exception accepts skips the file, so it stays new and is tried
                        // again on the next run.
                        FileInfo file = new FileInfo(GetFileRelativePath(filePath), new DeviceFileDataOrganizationInfo(filePath));
                        filesDictionary.Add(file.RelativePath, file);

                        cacheFileContentsChanged = true;
                    }
                    catch (Exception x)
                    {
                        if (!GlobalUtilities.IsCommonC3Exception(x))
                        {
                            throw;
                        }
                    }
                }

                if (!cancelOperation)
                {
                    // Uses |= so that additions made above still trigger a save even when nothing
                    // is removed.
                    cacheFileContentsChanged |= RemoveMissingFilesFromDictionary(filesDictionary);
                    this.Files = new ReadOnlyCollection<FileInfo>(filesDictionary.Values.ToArray());
                    this.SerialNumbers = new ReadOnlyCollection<string>(this.Files.Select(f => f.SerialNumber).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
                    this.SiteNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.SiteName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
                    this.IqStandardSettingsFileNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.IqStandardSettingsFileName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(fn => fn).ToArray());
                    this.Operators = new ReadOnlyCollection<string>(this.Files.Select(f => f.OperatorName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(o => o).ToArray());
                    this.IsReady = true;
                }
            }

            // Runs before the cancellation throw, so files parsed before a cancel are cached for
            // the next run; stale entries stay cached in that case because the removal step was
            // skipped.
            if (cacheFileContentsChanged)
            {
                SaveCacheFile(cacheFilePath, filesDictionary);
            }

            if (cancelOperation)
            {
                throw new TaskCanceledException();
            }
        }

        /// <summary>
        /// Adds each listed path to the selected-files cache. The empty catch skips unreadable
        /// files and also paths whose key already exists, because Dictionary.Add throws on
        /// duplicates. The cache is always saved.
        /// </summary>
        public FilesDatabase(IEnumerable<string> fileList)
        {
            string cacheFilePath = GlobalConstants.MainApplicationSelectedFilesCache;
            FilesDictionary filesDictionary = LoadCacheFile(cacheFilePath);

            foreach (string filePath in fileList)
            {
                try
                {
                    FileInfo file = new FileInfo(filePath, new DeviceFileDataOrganizationInfo(filePath));
                    filesDictionary.Add(file.RelativePath, file);
                }
                catch (Exception)
                {
                }
            }

            this.Files = new ReadOnlyCollection<FileInfo>(filesDictionary.Values.ToArray());
            this.SerialNumbers = new ReadOnlyCollection<string>(this.Files.Select(f => f.SerialNumber).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.SiteNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.SiteName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.IqStandardSettingsFileNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.IqStandardSettingsFileName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(fn => fn).ToArray());
            this.Operators = new ReadOnlyCollection<string>(this.Files.Select(f => f.OperatorName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(o => o).ToArray());
            this.IsReady = true;

            SaveCacheFile(cacheFilePath, filesDictionary);
        }

        /// <summary>
        /// Reads only the selected-files cache and never touches the file system beyond it or saves
        /// anything.
        /// </summary>
        public FilesDatabase()
        {
            string cacheFilePath = GlobalConstants.MainApplicationSelectedFilesCache;
            FilesDictionary filesDictionary = LoadCacheFile(cacheFilePath);
            this.Files = new ReadOnlyCollection<FileInfo>(filesDictionary.Values.ToArray());
            this.SerialNumbers = new ReadOnlyCollection<string>(this.Files.Select(f => f.SerialNumber).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.SiteNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.SiteName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.IqStandardSettingsFileNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.IqStandardSettingsFileName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(fn => fn).ToArray());
            this.Operators = new ReadOnlyCollection<string>(this.Files.Select(f => f.OperatorName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(o => o).ToArray());
            this.IsReady = true;
        }
        
        /// <summary>
        /// Keeps only the parent folder name and the file name, for example "root\A\b.iq" gives
        /// "A\b.iq", so the cache stays valid if the root folder moves.
        /// </summary>
        private static string GetFileRelativePath(string filePath)
        {
            return Path.Combine(Path.GetFileName(Path.GetDirectoryName(filePath)), Path.GetFileName(filePath));
        }
        /// <summary>
        /// A missing cache file gives an empty dictionary. For duplicate relative paths the first
        /// entry wins. A common exception skips one bad entry or, for the whole file, keeps
        /// whatever was loaded before it.
        /// </summary>
        private static FilesDictionary LoadCacheFile(string cacheFilePath)
        {
            FilesDictionary filesDictionary = new FilesDictionary();

            // If the file exists, open it and load its contents.
            if (File.Exists(cacheFilePath))
            {
                try
                {
                    PropertyBag cacheContents = PropertyBag.OpenExisting(cacheFilePath);
                    foreach (PropertyBag fPb in cacheContents.GetPropertyBagList("Files"))
                    {
                        try
                        {
                            FileInfo f = new FileInfo(fPb);
                            if (!filesDictionary.ContainsKey(f.RelativePath))
                            {
                                filesDictionary.Add(f.RelativePath, f);
                            }
                        }
                        catch (Exception x)
                        {
                            if (!GlobalUtilities.IsCommonException(x))
                            {
                                throw;
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    if (!GlobalUtilities.IsCommonException(x))
                    {
                        throw;
                    }
                }
            }
            return filesDictionary;
        }
        /// <summary>
        /// Writes every entry under the "Files" key, which is the list LoadCacheFile reads back.
        /// </summary>
        private static void SaveCacheFile(string cacheFilePath, FilesDictionary filesDictionary)
        {
            PropertyBag cacheContents = new PropertyBag();
            cacheContents.AddValue("Files", filesDictionary.Values.Select(f => f.Serialize()).ToList() as IList<PropertyBag>);
            cacheContents.SaveToFile(cacheFilePath);
        }
        private static bool RemoveMissingFilesFromDictionary(FilesDictionary filesDictionary)
        {
            bool cacheFileContentsChanged = false;
            
            // Looking for files in the dictionary that no longer exist on disk.
            var filesNoLongerOnDiskKeys = from f in filesDictionary.Values.ToList()
                                          where !f.FileStillExistsInStorageFolder
                                          select f.RelativePath;

            // Remove stale files from the dictionary.
            foreach (string key in filesNoLongerOnDiskKeys)
            {
                filesDictionary.Remove(key);
                cacheFileContentsChanged = true;
            }

            return cacheFileContentsChanged;
        }

        /// <summary>
        /// Reloads the selected-files cache from disk rather than using Files. It removes the key
        /// case-insensitively, rebuilds all lists and saves even when nothing matched. It returns
        /// whether an entry was removed.
        /// </summary>
        public bool RemoveFileFromSelectedFilesDictionary(string fileToRemove)
        {
            string cacheFilePath = GlobalConstants.MainApplicationSelectedFilesCache;
            FilesDictionary filesDictionary = LoadCacheFile(cacheFilePath);
            bool itemRemoved = filesDictionary.Remove(fileToRemove);
            this.Files = new ReadOnlyCollection<FileInfo>(filesDictionary.Values.ToArray());
            this.SerialNumbers = new ReadOnlyCollection<string>(this.Files.Select(f => f.SerialNumber).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.SiteNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.SiteName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(sn => sn).ToArray());
            this.IqStandardSettingsFileNames = new ReadOnlyCollection<string>(this.Files.Select(f => f.IqStandardSettingsFileName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(fn => fn).ToArray());
            this.Operators = new ReadOnlyCollection<string>(this.Files.Select(f => f.OperatorName).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(o => o).ToArray());
            this.IsReady = true;

            SaveCacheFile(cacheFilePath, filesDictionary);
            return itemRemoved;
        }

        /// <summary>
        /// Keys use OrdinalIgnoreCase, so "A\B.IQ" and "a\b.iq" refer to the same entry.
        /// </summary>
        private class FilesDictionary : Dictionary<string, FileInfo>
        {
            public FilesDictionary()
                : base(StringComparer.OrdinalIgnoreCase)
            {

            }
        }
    }
}
