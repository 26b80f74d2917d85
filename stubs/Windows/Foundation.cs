// Stand-in for the Windows Runtime (Windows.Foundation, Windows.Storage.Streams,
// Windows.Security.Cryptography): the event handler type and the byte buffers the RSQ program's
// Bluetooth LE code passes to and from GATT characteristics.
using System;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }
}

namespace Windows.Security.Cryptography
{
    using Windows.Storage.Streams;

    public static class CryptographicBuffer
    {
        public static IBuffer CreateFromByteArray(byte[] value) => new ByteBuffer((byte[])value.Clone());

        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            var bytes = ((ByteBuffer)buffer).Bytes;
            value = new byte[buffer.Length];
            Array.Copy(bytes, value, value.Length);
        }

        private sealed class ByteBuffer : IBuffer
        {
            public ByteBuffer(byte[] bytes)
            {
                Bytes = bytes;
                Length = (uint)bytes.Length;
            }

            public byte[] Bytes { get; }
            public uint Capacity => (uint)Bytes.Length;
            public uint Length { get; set; }
        }
    }
}
