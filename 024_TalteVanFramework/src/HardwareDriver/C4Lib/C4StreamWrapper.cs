/*
 * Adapts a .NET Stream to the C4 IFileStream interface while making sure the backing stream can
 * seek. Seekable input is used directly. A ZipEntryStream whose uncompressed size is below a
 * platform limit is read fully into memory. Any other input is copied into a temporary file that
 * the wrapper owns and disposes. Read, write, position and size calls all go straight to the
 * chosen backing stream.
 */
using System;
using System.IO;
using CALDAREX.IO;
using TalteVan.Globals;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Framework.Tools;

namespace TalteVan.Framework.HardwareDriver.C4Lib
{
    public class C4StreamWrapper : IFileStream
    {
        #region Private Data Members
        /// <summary>
        /// Limits for the in-memory copy, in bytes: 4 MiB when PlatformUtilities.MinimizeMemoryUse
        /// is set, 40 MiB otherwise. The size must be strictly below the limit.
        /// </summary>
        private const Int32 MobileMaxMemoryBuffer = 4194304; //4MB
        private const Int32 DesktopMaxMemoryBuffer = 41943040; //40MB
        private TemporaryStorageFile _temporaryFile;
        private Stream _stream;
        private Boolean _isDisposed;
        #endregion

        #region Constructors

        public C4StreamWrapper(Stream inputStream)
        {
            // A seekable input is used as is, and Close and Dispose still dispose it. A
            // non-seekable stream that is not a ZipEntryStream counts as Int32.MaxValue and so
            // always takes the temporary-file route.
            if (inputStream.CanSeek)
                _stream = inputStream;
            else if (((inputStream as ZipEntryStream)?.ZipEntrySize ?? Int32.MaxValue) < (PlatformUtilities.MinimizeMemoryUse ? MobileMaxMemoryBuffer : DesktopMaxMemoryBuffer)) //if uncompressed size is less than X, then copy whole file to memory.  (mobile is 1/10 buffersize)
                _stream = new MemoryStream(PortableIO.ReadAllBytes(inputStream));
            else
            {
                //Otherwise, use a file.
                _temporaryFile = TemporaryStorageManager.GetTemporaryFile();
                _stream = PortableIO.FileCreate((string)_temporaryFile);
                inputStream.CopyTo(_stream); //Avoid OOM and performance by not constructing the CopyBuffer for each read.
                // Rewinds after the copy so the first read starts at offset 0.
                _stream.Seek(0, SeekOrigin.Begin);
            }

        }

        #endregion

        public void WriteBuffer(Byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        public int ReadBuffer(Byte[] buffer, int offset, int count) => _stream.Read(buffer, offset, count);

        /// <summary>
        /// Close disposes only the stream; the temporary file is released only by Dispose.
        /// </summary>
        public void Close() => _stream.Dispose();

        public void Flush() => _stream.Flush();

        public Int64 Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        public Int64 Size => _stream.Length;

        /// <summary>
        /// True exactly when position equals length; a position set past the end gives false.
        /// </summary>
        public Boolean IsEndOfFile => _stream.Position == _stream.Length;

        /// <summary>
        /// The flag makes repeated calls do nothing. The stream is disposed before the temporary
        /// file it was written to.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
            if (_temporaryFile != null)
            {
                _temporaryFile.Dispose();
                _temporaryFile = null;
            }
        }
    }
}
