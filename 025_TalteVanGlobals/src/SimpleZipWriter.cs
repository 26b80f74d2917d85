using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using TalteVan.Globals.Persistence;

namespace TalteVan.Globals
{
    /// <summary>
    /// Writes a new zip file entry by entry. Content paths are "/folder/file"; the leading '/' is
    /// not stored in the entry name.
    /// </summary>
    public sealed class SimpleZipWriter : IDisposable
    {
        private readonly ZipOutputStream _zipStream;

        public SimpleZipWriter(string path)
        {
            _zipStream = new ZipOutputStream(File.Create(path));
        }

        public void PutEntry(string path, Stream data)
        {
            _zipStream.PutNextEntry(new ZipEntry(path.Replace('\\', '/').TrimStart('/')));
            data.CopyTo(_zipStream);
            _zipStream.CloseEntry();
        }

        /// <summary>
        /// The bag is stored as its JSON text in UTF-8.
        /// </summary>
        public void PutEntry(string path, PropertyBag propertyBag)
        {
            using (var data = new MemoryStream(Encoding.UTF8.GetBytes(propertyBag.ToString())))
                PutEntry(path, data);
        }

        public void Dispose()
        {
            _zipStream.Dispose();
        }
    }
}
