using System;

namespace CALDAREX.Collections
{
    /// <summary>
    /// Implementation of a circular buffer of bytes.
    /// </summary>
    public class CircularBuffer
    {
        #region Pseudo Constructors

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="size">Requested size of circular buffer.</param>
        public CircularBuffer(int size)
        {
            Size = size;
        }

        /// <summary>
        /// Converts the circular buffer to a debug string.
        /// </summary>
        /// <returns>Debug string.</returns>
        public override string ToString()
        {
            return string.Format("{0}/{1}b (r={2},w={3})", UsedSpace, Size, readPos, writePos);
        }
        #endregion // ToString

        #region Public Instance Properties

        /// <summary>
        /// Gets or sets the size of the circular buffer.
        /// Changing the size of the circular buffer will discard all of its contents.
        /// </summary>
        /// <remarks>
        /// The resulting size is always a power of 2.
        /// </remarks>
        public int Size
        {
            get
            {
                return buffer.Length;
            }
            set
            {
                int requestedSize = value;

                int newSize = 1;

                if (requestedSize < 0) //not much of a buffer!
                {
                    requestedSize = 1;
                }

                //force the size to a power of two.
                for (; newSize < requestedSize; newSize *= 2)
                {
                }
                requestedSize = newSize;

                buffer = new byte[requestedSize];
                // Resizing discards all data, because both positions restart at zero.
                readPos = writePos = 0;
            }
        }

        /// <summary>
        /// Gets the amount of used space.
        /// </summary>
        public int UsedSpace
        {
            get
            {
                // Positions only ever increase and are reduced by the mask when indexing, so their
                // difference is the fill level. It stays correct across int overflow because the
                // subtraction wraps the same way.
                return this.writePos - this.readPos;
            }
        }

        /// <summary>
        /// Gets the amount of free space.
        /// </summary>
        public int FreeSpace
        {
            get
            {
                return this.buffer.Length - (this.writePos - this.readPos);
            }
        }
        #endregion // Public Instance Properties

        #region Public Instance Methods

        /// <summary>
        /// Clears the buffer.
        /// </summary>
        public void Clear()
        {
            // Since read and write can be reused, clearing the buffer we simply
            // move the read pointer to the write position.
            this.readPos = this.writePos;
        }

        public int Write(ByteArrayView buffer)
        {
            byte[] rawbuf;
            int offset;
            int len;
            buffer.GetRawBuffer(out rawbuf, out offset, out len);
            return Write(rawbuf, offset, len);
        }

        /// <summary>
        /// Writes bytes from buffer to circular buffer.
        /// </summary>
        /// <param name="srcBuffer">Buffer that provides the bytes.</param>
        /// <param name="offset">Offset into the buffer.</param>
        /// <param name="count">Number of bytes to write. If there isn't enough room, not all bytes will be written</param>
        /// <returns>Amount of bytes written.</returns>
        public int Write(byte[] srcBuffer, int offset, int count)
        {
            var freeSize = this.FreeSpace;
            if (count > freeSize)
            {
                count = freeSize;
            }

            var n = count;

            // The mask works only because the length is always a power of two.
            var mask = this.buffer.Length - 1;
            int writePos = this.writePos;

            while (n > 0)
            {
                var offsetBuffer = writePos & mask;
                this.buffer[offsetBuffer] = srcBuffer[offset];
                ++offset;
                ++writePos;
                --n;
            }

            // The write position is published only after all bytes are stored, so a reader on
            // another thread never sees unwritten bytes as available.
            this.writePos = writePos;
            return count;
        }

        /// <summary>
        /// Reads bytes from the circular buffer.
        /// </summary>
        /// <param name="destBuffer">Buffer to store the bytes to read.</param>
        /// <param name="offset">Offset location into the buffer.</param>
        /// <param name="count">Number of bytes to copy. If there aren't enough bytes available, not all will be copied.</param>
        /// <returns>Amount of bytes read.</returns>
        public int Read(byte[] destBuffer, int offset, int count)
        {
            var usedSize = this.UsedSpace;
            if (count > usedSize)
            {
                count = usedSize;
            }

            var n = count;

            int readPos = this.readPos;
            var mask = this.buffer.Length - 1;

            while (n > 0)
            {
                var offsetBuffer = readPos & mask;
                destBuffer[offset] = this.buffer[offsetBuffer];
                ++offset;
                ++readPos;
                --n;
            }

            // The read position advances only after copying, so the writer cannot overwrite bytes
            // that are still being read.
            this.readPos = readPos;
            return count;
        }
        #endregion // Public Instance Methods

        #region Private Instance Fields

        private byte[] buffer;

        private volatile int readPos;
        private volatile int writePos;
        #endregion // Private Instance Fields
    }
}
