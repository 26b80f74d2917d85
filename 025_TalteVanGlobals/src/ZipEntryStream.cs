/*
 * Wraps the stream of one zip entry so that readers needing a Length get the entry's uncompressed
 * size, which the caller supplies. Reads pass straight to the wrapped stream, while seeking,
 * writing and resizing throw NotSupportedException.
 */
using System;
using System.IO;

namespace TalteVan.Globals
{
    /// <summary>
    /// Read-only stream over one zip entry that also tells the entry's uncompressed size.
    /// </summary>
    public sealed class ZipEntryStream : Stream
    {
        private readonly Stream _entryStream;

        public ZipEntryStream(Stream entryStream, long zipEntrySize)
        {
            _entryStream = entryStream;
            ZipEntrySize = zipEntrySize;
        }

        public long ZipEntrySize { get; }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        /// <summary>
        /// Length is the size given at construction and is never measured from the stream.
        /// </summary>
        public override long Length => ZipEntrySize;

        public override long Position
        {
            get { return _entryStream.Position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) => _entryStream.Read(buffer, offset, count);
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            // The wrapper owns the entry stream, so disposing it also closes the entry.
            if (disposing)
                _entryStream.Dispose();
            base.Dispose(disposing);
        }
    }
}
