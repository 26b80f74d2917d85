/*
 * Wraps arrays and views as ByteArrayView ranges, and moves the bytes of whole views to and from
 * an IBaseStream. GetRawBuffer supplies the view's underlying array, offset and capacity for the
 * stream calls.
 */
using System;
using CALDAREX.IO;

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

        public static ByteArrayView ReadByteArray(this IBaseStream stream, int length)
        {
            var buf = new byte[length];
            // Throws IOException unless exactly length bytes arrive from a single ReadBuffer call;
            // a short read is not retried.
            if (length != stream.ReadBuffer(buf, 0, length))
                throw new System.IO.IOException();
            return new ByteArrayView(buf, 0, -1);
        }

        public static int ReadIntoByteArray(this IBaseStream stream, ByteArrayView buffer, int readLength = 0)
        {
            byte[] data;
            int offset;
            int cap;
            buffer.GetRawBuffer(out data, out offset, out cap);
            // A readLength of 0 means the view's full capacity, and more than capacity throws. The
            // result is the count ReadBuffer reports, which can be smaller.
            if (readLength == 0)
                readLength = cap;

            if (readLength > cap)
                throw new ArgumentException();

            var res = stream.ReadBuffer(data, offset, readLength);
            return res;
        }

        public static void Write(this IBaseStream stream, ByteArrayView buffer)
        {
            byte[] data;
            int offset;
            int cap;
            buffer.GetRawBuffer(out data, out offset, out cap);

            // Writes all cap bytes of the view, starting at its offset in the raw array.
            stream.WriteBuffer(data, offset, cap);
        }
    }
}
