/*
 * Extension helpers that make ByteArrayView windows over arrays or other views, and that move
 * bytes from an IBaseStream into views. ReadByteArray allocates a new array for an exact-length
 * read. ReadIntoByteArray fills the caller's view in place through its underlying array, offset
 * and length.
 */
using System;
using System.IO;

namespace CALDAREX.Collections
{
    public static class ByteArrayExtensions
    {
        public static ByteArrayView Range(this byte[] source, int offset, int length)
        {
            return new ByteArrayView(source, offset, length);
        }
        public static ByteArrayView Range(this ByteArrayView source, int offset, int length)
        {
            return new ByteArrayView(source, offset, length);
        }
        /// <summary>
        /// A single ReadBuffer call must return all length bytes. A shorter count throws
        /// IOException instead of returning a partial view.
        /// </summary>
        public static ByteArrayView ReadByteArray(this IBaseStream stream, int length)
        {
            byte[] bytes = new byte[length];
            if (length != stream.ReadBuffer(bytes, 0, length))
                throw new IOException();

            return new ByteArrayView(bytes);
        }
        public static int ReadIntoByteArray(this IBaseStream stream, ByteArrayView buffer)
        {
            return ReadIntoByteArray(stream, buffer, 0);
        }
        /// <summary>
        /// A readLength of 0 means the whole view, and one larger than the view throws
        /// ArgumentException. One ReadBuffer call is made and its count is returned unchanged, so
        /// callers must check it.
        /// </summary>
        public static int ReadIntoByteArray(this IBaseStream stream, ByteArrayView buffer, int readLength)
        {
            byte[] rawBuffer;
            int offset, length;

            buffer.GetRawBuffer(out rawBuffer, out offset, out length);

            if (readLength == 0)
                readLength = length;

            if (readLength > length)
                throw new ArgumentException();

            int bytesRead = stream.ReadBuffer(rawBuffer, offset, readLength);
            return bytesRead;
        }
    }
}
