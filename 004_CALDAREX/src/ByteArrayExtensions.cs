using System;
using System.IO;

namespace CALDAREX
{
    /// <summary>
    /// Provides extensions and helps to ease I/O work
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Creates a new ByteArrayView sharing its underlying buffer with source.
        /// </summary>
        public static ByteArrayView Range(this byte[] source, int offset, int length)
        {
            return new ByteArrayView(source, offset, length);
        }

        /// <summary>
        /// Creates a new ByteArrayView sharing its underlying buffer with source.
        /// </summary>
        public static ByteArrayView Range(this ByteArrayView source, int offset, int length)
        {
            return new ByteArrayView(source, offset, length);
        }

        /// <summary>
        /// Reads bytes from the current stream into a new arary
        /// </summary>
        /// <param name="stream">The IBaseStream of interest</param>
        /// <param name="length">The number of bytes desired</param>
        /// <returns></returns>
        public static ByteArrayView ReadByteArray(this IBaseStream stream, int length)
        {
            byte[] buffer = new byte[length];
            // A short read throws IOException instead of returning partial data; the stream is not
            // rewound, so bytes already consumed stay consumed.
            if (length != stream.ReadBuffer(buffer, 0, length))
                throw new IOException();

            return new ByteArrayView(buffer);
        }

        /// <summary>
        /// Reads bytes from the curren stream into the specified ByteArrayView
        /// </summary>
        public static int ReadIntoByteArray(this IBaseStream stream, ByteArrayView buffer)
        {
            return ReadIntoByteArray(stream, buffer, 0);
        }

        /// <summary>
        /// Reads bytes from the current stream into the specified ByteArrayView
        /// </summary>
        /// <remarks>
        /// If readLength is zero, the old behaivor applies. That is, use the length of the byte array rather than specified length
        /// </remarks>
        /// <returns></returns>
        public static int ReadIntoByteArray(this IBaseStream stream, ByteArrayView buffer, int readLength)
        {
            byte[] ar;
            int pos, len;

            buffer.GetRawBuffer(out ar, out pos, out len);
            if (readLength == 0)
                readLength = len;
            if (readLength > len)
                throw new ArgumentException();
            int read = stream.ReadBuffer(ar, pos, readLength);
            return read;
        }
    }
}
