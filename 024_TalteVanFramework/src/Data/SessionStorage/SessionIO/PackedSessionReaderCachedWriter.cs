/*
 * Presents a zipped session as editable. Reads come from the zip, new data goes to an unpacked
 * cache folder in temporary storage, and deletions of zip entries are only recorded until Save
 * rewrites the zip. _addedFiles and _deletedFiles hold the pending edits and drive
 * HasUnsavedChanges. Each lookup normalizes the path and then checks the deleted set, the cache
 * and the zip in that order, so a cached file hides a zip entry with the same path. Save builds a
 * new zip from this merged view, swaps it in through a backup file, then reopens everything
 * through Reinitilize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Tools;
using TalteVan.Globals;
using TalteVan.Globals.Tools.TemporaryStorage;

namespace TalteVan.Framework.Data.SessionStorage.SessionIO
{
    public class PackedSessionReaderCachedWriter : IDataSessionReaderWriter
    {
        private readonly string _path;
        private SimpleZipReader _zipReader;
        private UnpackedSessionReaderWriter _cachedData;
        private bool _isDisposed;

        public static PackedSessionReaderCachedWriter Open(string path)
        {
            return new PackedSessionReaderCachedWriter(path);
        }

        public static PackedSessionReaderCachedWriter OpenAndForceDirtyTrue(string path)
        {
            var retval = new PackedSessionReaderCachedWriter(path);
            // Set after construction because Reinitilize, run by the constructor, resets
            // _forceDirty to false.
            retval._forceDirty = true;
            return retval;
        }
        private bool _forceDirty;
        private readonly HashSet<string> _addedFiles = new HashSet<string>();
        private readonly HashSet<string> _deletedFiles = new HashSet<string>();

        private PackedSessionReaderCachedWriter(string path)
        {
            _path = path;
            Reinitilize();
        }

        /// <summary>
        /// Clears all edit state and reopens the zip and a new cache folder. It is used by the
        /// constructor and after a successful Save. If any step fails, it disposes the object and
        /// rethrows, so the instance is unusable afterwards.
        /// </summary>
        private void Reinitilize()
        {
            try
            {
                _addedFiles.Clear();
                _deletedFiles.Clear();
                _forceDirty = false;
                _zipReader?.Dispose();
                _zipReader = null;
                _cachedData?.Dispose();
                _cachedData = null;
                _zipReader = new SimpleZipReader(_path);
                _cachedData = UnpackedSessionReaderWriter.Create(TemporaryStorageManager.GetTemporaryFolder(".packedwritecache"));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// True for a session opened with OpenAndForceDirtyTrue, or once anything is added or
        /// marked deleted. A successful Save resets all three.
        /// </summary>
        public bool HasUnsavedChanges => _forceDirty || _addedFiles.Any() || _deletedFiles.Any();

        /// <summary>
        /// Determine if a file exists.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>True if the file exists.</returns>
        public bool FileExists(string path)
        {
            path = PortableIO.NormalizeContentPath(path);
            if (_deletedFiles.Contains(path))
                return false;
            // The cache is checked before the zip, but a pending deletion overrides both.
            return _cachedData.FileExists(path) || _zipReader.Files.Contains(path);
        }

        /// <summary>
        /// List the files contained within a directory.
        /// </summary>
        /// <param name="directory">The directory to search within.</param>
        /// <returns>The list of files within the directory.</returns>
        public IList<string> ListFiles(string directory)
        {
            directory = PortableIO.NormalizeContentPath(directory);
            // Merges zip and cache listings, with Union removing duplicates, drops paths marked
            // deleted, and returns them sorted with the default string comparer.
            return _zipReader.ListFiles(directory)
                .Union(_cachedData.ListFiles(directory))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Except(_deletedFiles)
                .OrderBy(f => f)
                .ToList();
        }

        /// <summary>
        /// List the sub-directories contained within a directory.
        /// </summary>
        /// <param name="directory">The directory to search within.</param>
        /// <returns>The list of subdirectories within the directory.</returns>
        public IList<string> ListDirectories(string directory)
        {
            directory = PortableIO.NormalizeContentPath(directory);
            // Unlike ListFiles, no pending deletions are filtered out here; zip and cache
            // directories are merged and sorted.
            return _zipReader.ListDirectories(directory)
                .Union(_cachedData.ListDirectories(directory))
                .OrderBy(f => f)
                .ToList();
        }

        /// <summary>
        /// Get data from the container.
        /// </summary>
        /// <param name="path">The path to the file within the </param>
        /// <returns>A stream for the data.</returns>
        public Stream GetData(string path)
        {
            path = PortableIO.NormalizeContentPath(path);
            if (_deletedFiles.Contains(path))
            {
                // A pending deletion makes the file unreadable even though the zip still holds it.
                throw new IOException("File not found");
            }
            if (_cachedData.FileExists(path))
            {
                return _cachedData.GetData(path);
            }
            else
            {
                return _zipReader.GetFileStream(path);
            }
        }

        /// <summary>
        /// Writing clears any pending deletion of the same path, so the new content is visible and
        /// is included by Save.
        /// </summary>
        public void PutData(string path, Stream data)
        {
            path = PortableIO.NormalizeContentPath(path);
            _cachedData.PutData(path, data);
            _deletedFiles.Remove(path);
            _addedFiles.Add(path);
        }

        public void MoveTempFileToSessionData(string sourcePath, string destinationPath)
        {
            destinationPath = PortableIO.NormalizeContentPath(destinationPath);
            _cachedData.MoveTempFileToSessionData(sourcePath, destinationPath);
            _deletedFiles.Remove(destinationPath);
            _addedFiles.Add(destinationPath);
        }

        public void DeleteFile(string path)
        {
            path = PortableIO.NormalizeContentPath(path);
            // The cached copy is removed first, so the FileExists check below can only find the
            // path in the zip. A file that existed only in the cache therefore leaves no deletion
            // mark.
            _cachedData.DeleteFile(path);
            _addedFiles.Remove(path);
            if (FileExists(path))
            {
                _deletedFiles.Add(path);
            }
            // Data is not actually removed until re-packed
        }

        /// <summary>
        /// Deletes each file through DeleteFile, then recurses into subdirectories, so zip entries
        /// are only marked deleted.
        /// </summary>
        public void DeleteDirectory(string path)
        {
            foreach (var file in ListFiles(path))
            {
                DeleteFile(file);
            }
            foreach (var subPath in ListDirectories(path))
            {
                DeleteDirectory(subPath);
            }
        }

        public void DeleteUnpackedDataAndDispose()
        {
            Dispose();
        }

        public void Save(DataSessionProperties newDataSessionProperties)
        {
            var tempPath = _path +".temp";
            var backupZipPath = _path +".bak";
            // Clears leftovers from an earlier failed Save so the moves below do not collide with
            // them.
            PortableIO.DeleteFileIfPresent(tempPath, false);
            PortableIO.DeleteFileIfPresent(backupZipPath, false);
            var originalSessionDataPathMoved = false;
            try
            {
                // Reads through this object's own ListFiles and GetData, so the new zip reflects
                // cached writes and leaves out pending deletions.
                this.CopyDataWithEditsTo(tempPath, newDataSessionProperties);
                // The zip reader is closed so the original file can be moved.
                _zipReader.Dispose();
                _zipReader = null;
                // Order matters: the original is moved aside only after the new zip is fully
                // written, and it is restored from the backup if the following steps fail.
                PortableIO.FileMove(_path, backupZipPath, false, false);
                originalSessionDataPathMoved = true;
                PortableIO.FileMove(tempPath, _path, false, false);
                PortableIO.FileDelete(backupZipPath);
                try
                {
                    _cachedData?.Dispose();
                    _cachedData = null;
                    _addedFiles.Clear();
                    _deletedFiles.Clear();
                }
                catch { } // Ignore
                // Reopens the replaced zip and a fresh empty cache, resetting the edit sets and
                // _forceDirty.
                Reinitilize();
            }
            catch
            {
                // Undo what we can.
                PortableIO.DeleteFileIfPresent(tempPath, true);
                // The original is moved back only if it had left its path. If the failure came
                // before the cache was released, the cached edits and edit sets remain for another
                // try.
                if (originalSessionDataPathMoved)
                    PortableIO.FileMove(backupZipPath, _path, false, false);
                _zipReader?.Dispose();
                _zipReader = new SimpleZipReader(_path);
                throw;
            }
        }

        /// <summary>
        /// Runs only once. It deletes the cache folder, so any unsaved edits are lost.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            if (_zipReader != null)
            {
                _zipReader.Dispose();
                _zipReader = null;
            }
            if (_cachedData != null)
            {
                _cachedData.DeleteUnpackedDataAndDispose();
                _cachedData.Dispose();
                _cachedData = null;
            }
        }
    }
}
