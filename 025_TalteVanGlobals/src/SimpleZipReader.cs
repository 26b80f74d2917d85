using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace TalteVan.Globals
{
    /// <summary>
    /// Reads a zip file as a tree of content paths ("/folder/file"), the form SimpleZipWriter
    /// writes.
    /// </summary>
    public sealed class SimpleZipReader : IDisposable
    {
        private readonly ZipFile _zipFile;
        private readonly Dictionary<string, ZipEntry> _entries = new Dictionary<string, ZipEntry>();

        public SimpleZipReader(string path)
        {
            _zipFile = new ZipFile(path);
            foreach (ZipEntry entry in _zipFile)
            {
                if (entry.IsFile)
                    _entries["/" + entry.Name.Replace('\\', '/').TrimStart('/')] = entry;
            }
            Files = _entries.Keys.ToArray();
        }

        /// <summary>
        /// Every file's content path.
        /// </summary>
        public IList<string> Files { get; }

        /// <summary>
        /// The content paths of the files directly in the folder.
        /// </summary>
        public IList<string> ListFiles(string directory)
        {
            var folder = ToFolderPrefix(directory);
            return Files.Where(f => f.StartsWith(folder, StringComparison.Ordinal) && f.IndexOf('/', folder.Length) < 0).ToArray();
        }

        /// <summary>
        /// The content paths of the folders directly in the folder, found from the files below them.
        /// </summary>
        public IList<string> ListDirectories(string directory)
        {
            var folder = ToFolderPrefix(directory);
            return Files.Where(f => f.StartsWith(folder, StringComparison.Ordinal) && f.IndexOf('/', folder.Length) >= 0)
                .Select(f => f.Substring(0, f.IndexOf('/', folder.Length)))
                .Distinct().ToArray();
        }

        public Stream GetFileStream(string path)
        {
            if (!_entries.TryGetValue(path.Replace('\\', '/'), out var entry))
                throw new FileNotFoundException("File not found", path);
            return new ZipEntryStream(_zipFile.GetInputStream(entry), entry.Size);
        }

        public void Dispose()
        {
            ((IDisposable)_zipFile).Dispose();
        }

        private static string ToFolderPrefix(string directory)
        {
            return directory.Replace('\\', '/').TrimEnd('/') + "/";
        }
    }
}
