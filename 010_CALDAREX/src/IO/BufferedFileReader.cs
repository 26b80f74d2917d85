/*
 * Serves reads from a byte window holding the file bytes from bufferStart to bufferStart +
 * bufferCount, with bufferPos as the read point inside it. ReadBuffer copies out of the window and
 * calls Fill whenever the window is used up. Setting Position either moves inside the window or
 * drops it, so the next read refills from the new place.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.IO
{
    /// <summary>
    /// Reads a file stream through a buffer, so the many small reads of a file parser do not each
    /// reach the file. A read past the end of the file throws System.IO.EndOfStreamException.
    /// </summary>
    public class BufferedFileReader
    {
        private IFileStream file;
        private byte[] buffer;
        /// <summary>
        /// File offset of buffer[0]. The constructor takes it from the file, so reading starts
        /// where the stream stood.
        /// </summary>
        private long bufferStart;
        private int bufferCount;
        private int bufferPos;

        public BufferedFileReader(IFileStream file, int bufferSize)
        {
            this.file = file;
            this.buffer = new byte[bufferSize];
            this.bufferStart = file.Position;
        }

        public long Position
        {
            get { return bufferStart + bufferPos; }
            set
            {
                // The window end is inclusive. With a 4096-byte window at 0, setting 4096 keeps
                // the window with bufferPos at its end, and the next Fill starts at 4096. Setting
                // 5000 drops the window, and bufferCount 0 makes Fill read from 5000.
                if (value >= bufferStart && value <= bufferStart + bufferCount)
                {
                    bufferPos = (int)(value - bufferStart);
                    return;
                }
                bufferStart = value;
                bufferCount = 0;
                bufferPos = 0;
            }
        }

        public long Size
        {
            get { return file.Size; }
        }

        public bool IsEndOfFile
        {
            get { return Position >= file.Size; }
        }

        public int ReadBuffer(byte[] dest, int offset, int count)
        {
            int done = 0;
            while (done < count)
            {
                // At the end of the file Fill finds no bytes, and the loop stops with fewer than
                // count bytes copied.
                if (bufferPos == bufferCount && !Fill())
                    break;
                int n = Math.Min(count - done, bufferCount - bufferPos);
                Buffer.BlockCopy(buffer, bufferPos, dest, offset + done, n);
                bufferPos += n;
                done += n;
            }
            return done;
        }

        public ByteArrayView ReadByteArray(int size)
        {
            byte[] data = new byte[size];
            if (ReadBuffer(data, 0, size) != size)
                throw new System.IO.EndOfStreamException();
            return data;
        }

        public void Close()
        {
            file.Close();
        }

        private bool Fill()
        {
            // Moving past the bytes just consumed makes the new window follow the old one, or
            // start at a newly set Position when bufferCount was reset to 0.
            bufferStart += bufferCount;
            bufferPos = 0;
            bufferCount = 0;
            file.Position = bufferStart;
            while (bufferCount < buffer.Length)
            {
                int n = file.ReadBuffer(buffer, bufferCount, buffer.Length - bufferCount);
                if (n <= 0)
                    break;
                bufferCount += n;
            }
            return bufferCount > 0;
        }
    }
}
