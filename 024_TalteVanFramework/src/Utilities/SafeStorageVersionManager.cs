/*
 * Keeps numbered versions of serialized data in one folder. Each save writes a file numbered one
 * past the name that sorts last, then deletes the names that sort first until five files remain.
 * Loading reads the file that sorts last; if allowed, it deletes one that fails with a common
 * exception and retries the next. Every file in the folder takes part in the ordering and the
 * count.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Utilities
{
    public class SafeStorageVersionManager
    {
        private const int NumberOfVersionsToKeep = 5;
        private readonly string _storageFolder;

        public SafeStorageVersionManager(string storageFolder)
        {
            _storageFolder = storageFolder;
        }

        public void SaveNewVersion(IPropertyBagSerializable data)
        {
            GlobalUtilities.CreateFolderIfMissing(_storageFolder);

            // The new file is written before pruning, so it is counted among the five kept.
            var nextRecentFilePath = GetInProgressDataFileNextVersionPath();
            var propertyBag = data.Serialize();
            propertyBag.Save(nextRecentFilePath);

            var existingRecentDataFiles =
                Directory.GetFiles(_storageFolder)
                    .Select(f => GlobalUtilities.ToUpperInvariant(Path.GetFileName(f)))
                    .OrderBy(fn => fn)
                    .ToList();

            // With six files after a save, the first name in sorted order is deleted, leaving
            // five.
            while (existingRecentDataFiles.Count > NumberOfVersionsToKeep)
            {
                File.Delete(Path.Combine(_storageFolder, existingRecentDataFiles.First()));
                existingRecentDataFiles.RemoveAt(0);
            }
        }

        private string GetInProgressDataFileNextVersionPath()
        {
            var num = 1;
            // The name that sorts last is taken as the latest; if its base name is not an integer,
            // numbering restarts at 1.
            var latestVersionPath = Directory.GetFiles(_storageFolder)
                .Select(f => GlobalUtilities.ToUpperInvariant(Path.GetFileName(f))).OrderBy(fn => fn)
                .LastOrDefault();
            if (latestVersionPath != null)
            {
                var versionIntegerAsString = Path.GetFileNameWithoutExtension(latestVersionPath);
                int latestVersionParsed;
                if (!string.IsNullOrEmpty(versionIntegerAsString) &&
                    GlobalUtilities.Int32TryParse(versionIntegerAsString,
                        global::System.Globalization.NumberFormatInfo.InvariantInfo,
                        out latestVersionParsed))
                {
                    // For a latest file named 0000007.DAT, num becomes 8 and the path ends in
                    // 0000008.DAT.
                    num = latestVersionParsed + 1;
                }
            }
            // Seven-digit zero padding keeps name order equal to numeric order up to 9999999.
            return Path.Combine(_storageFolder, num.ToString("0000000") + ".DAT");
        }

        public T LoadFile<T>(bool allowOlderVersionRecovery, Func<PropertyBag, T> loaderFunc) where T : class, IPropertyBagSerializable
        {
            GlobalUtilities.CreateFolderIfMissing(_storageFolder);
            while (true)
            {
                var newestVersionPath = Directory.GetFiles(_storageFolder)
                    .Select(f => GlobalUtilities.ToUpperInvariant(Path.GetFileName(f))).OrderBy(fn => fn)
                    .LastOrDefault();
                if (newestVersionPath != null)
                {
                    var filePath = Path.Combine(_storageFolder, newestVersionPath);
                    try
                    {
                        var propertyBag = new PropertyBag(filePath);
                        // Failures thrown by loaderFunc are handled in the same way as failures
                        // reading the file.
                        var result = loaderFunc(propertyBag);
                        return result;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions outside the common set are rethrown even when recovery is
                        // allowed.
                        if (!GlobalUtilities.IsCommonException(ex))
                        {
                            throw;
                        }
                        if (!allowOlderVersionRecovery)
                        {
                            throw;
                        }
                        // The unreadable newest file is deleted and the loop retries with the
                        // next; once the folder is empty, the method returns null.
                        File.Delete(filePath);
                        continue;
                    }                 
                }
                break;
            }

            return null;
        }

        public void RemoveExistingData()
        {
            // Creating the folder first keeps GetFiles from failing on a missing folder; every
            // file in it is then deleted.
            GlobalUtilities.CreateFolderIfMissing(_storageFolder);
            foreach (var previousVersion in Directory.GetFiles(_storageFolder))
            {
                File.Delete(previousVersion);
            }
        }
    }
}
