namespace TalteVan.Clients.Wpf.Tools
{
    /// <summary>
    /// CALDAREX's circular byte buffer, with the fill level under the name the Bluetooth LE code
    /// uses, dropping of unread data, and counts of all bytes written and read.
    /// </summary>
    internal sealed class CircularBuffer : CALDAREX.Collections.CircularBuffer
    {
        public CircularBuffer(int size) : base(size)
        {
        }

        public int ContentLength => UsedSpace;

        public long TotalBytesWrittenToBuffer { get; private set; }

        public long TotalBytesReadFromBuffer { get; private set; }

        public new int Write(byte[] srcBuffer, int offset, int count)
        {
            var written = base.Write(srcBuffer, offset, count);
            TotalBytesWrittenToBuffer += written;
            return written;
        }

        public new int Read(byte[] destBuffer, int offset, int count)
        {
            var read = base.Read(destBuffer, offset, count);
            TotalBytesReadFromBuffer += read;
            return read;
        }

        /// <summary>Discards up to count unread bytes (they count as read).</summary>
        public void DropData(int count)
        {
            Read(new byte[count], 0, count);
        }
    }
}
