/*
 * Maps session content paths onto a folder on disk, with "/" standing for the folder itself. Each
 * public member normalizes the content path and converts it through GetAbsolutePath, which rejects
 * paths not starting with "/". Writes go straight to disk and no edits are tracked, so
 * HasUnsavedChanges is always false. PackedSessionReaderCachedWriter uses an instance made by
 * Create as its write cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Tools;
using TalteVan.Globals;

namespace TalteVan.Framework.Data.SessionStorage.SessionIO
{
    public class UnpackedSessionReaderWriter : IDataSessionReaderWriter
    {
         
        private readonly string _sessionPath;
        private bool _isDisposed;

        /// <summary>
        /// Throws IOException if the folder is missing.
        /// </summary>
        public static UnpackedSessionReaderWriter Open(string path)
        {
            return new UnpackedSessionReaderWriter(path, false);
        }
        
        /// <summary>
        /// Skips the existence check; the constructor does not create the folder itself.
        /// </summary>
        public static UnpackedSessionReaderWriter Create(string path)
        {
            return new UnpackedSessionReaderWriter(path, true);
        }

        private UnpackedSessionReaderWriter(string path, bool createNew)
        {
            _sessionPath = path;
            if (!createNew && !PortableIO.DirectoryExists(_sessionPath))
            {
                throw new IOException("Session folder not present");
            }
        }

        public bool HasUnsavedChanges => false;
        
        /// <summary>
        /// Determine if a file exists.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>True if the file exists.</returns>
        public bool FileExists(string path)
        {
            return PortableIO.FileExists(GetAbsolutePath(PortableIO.NormalizeContentPath(path)));
        }
        
        /// <summary>
        /// List the files contained within a directory.
        /// </summary>
        /// <param name="directory">The directory to search within.</param>
        /// <returns>The list of files within the directory.</returns>
        public IList<string> ListFiles(string directory)
        {
            // A missing directory gives an empty list rather than an error.
            var absolutePath = GetAbsolutePath(PortableIO.NormalizeContentPath(directory));
            if (!PortableIO.DirectoryExists(absolutePath))
            {
                return new string[0];
            }
            // Each result is built from the directory argument as passed, not the normalized form,
            // joined with the file name.
            return PortableIO.DirectoryGetFiles(absolutePath, "*")
                .Select(f => PortableIO.PathCombine(directory, System.IO.Path.GetFileName(f)))
                .OrderBy(f => f).ToArray();
        }
        
        /// <summary>
        /// List the sub-directories contained within a directory.
        /// </summary>
        /// <param name="directory">The directory to search within.</param>
        /// <returns>The list of subdirectories within the directory.</returns>
        public IList<string> ListDirectories(string directory)
        {
            var absolutePath = GetAbsolutePath(PortableIO.NormalizeContentPath(directory));
            if (!PortableIO.DirectoryExists(absolutePath))
            {
                return new string[0];
            }
            // Built the same way as ListFiles, but from subdirectory names.
            return PortableIO.DirectoryGetDirectories(absolutePath, "*")
                .Select(f => PortableIO.PathCombine(directory, System.IO.Path.GetFileName(f)))
                .OrderBy(f => f).ToArray();
        }
        
        /// <summary>
        /// Get data from the container.
        /// </summary>
        /// <param name="path">The path to the file within the </param>
        /// <returns>A stream for the data.</returns>
        public Stream GetData(string path)
        {
            return PortableIO.FileOpenRead(GetAbsolutePath(PortableIO.NormalizeContentPath(path)));
        }

        public void PutData(string path, Stream data)
        {
            // Copies from the stream's current position to its end. Only the file stream is
            // disposed here; the caller keeps ownership of data.
            using (var f = PortableIO.FileCreate(GetAbsolutePath(PortableIO.NormalizeContentPath(path)), true))
            {
                data.CopyTo(f);
            }
        }

        public void MoveTempFileToSessionData(string sourcePath, string destinationPath)
        {
            PortableIO.FileMove(sourcePath, GetAbsolutePath(PortableIO.NormalizeContentPath(destinationPath)), true, true);
        }

        public void DeleteFile(string path)
        {
            PortableIO.DeleteFileIfPresent(GetAbsolutePath(PortableIO.NormalizeContentPath(path)), false);
            // Attempt to remove the empty directory
            var directory = System.IO.Path.GetDirectoryName(path);
            if (ListFiles(directory).Count == 0)
            {
                DeleteDirectory(directory);
            }        
        }

        public void DeleteDirectory(string path)
        {
            PortableIO.DeleteDirectoryIfPresent(GetAbsolutePath(PortableIO.NormalizeContentPath(path)), false);
        }

        public void DeleteUnpackedDataAndDispose()
        {
            // Marks the object disposed and then removes the whole session folder and its
            // contents.
            Dispose();
            PortableIO.DeleteDirectoryIfPresent(_sessionPath, true);
        }

        /// <summary>
        /// Example: "/AdcpData/x" has its leading "/" dropped and is combined with the session
        /// folder. "/" alone maps to the folder itself, and any path without a leading "/" throws
        /// ArgumentException.
        /// </summary>
        private string GetAbsolutePath(string internalPath)
        {
            if (!internalPath.StartsWith("/"))
            {
                throw new ArgumentException(nameof(internalPath));
            }
            if (internalPath == "/")
                return _sessionPath;
            return PortableIO.PathCombine(_sessionPath, internalPath.Substring(1));
        }

        /// <summary>
        /// Only sets the flag; the instance keeps no open handles.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
        }
    }
}
