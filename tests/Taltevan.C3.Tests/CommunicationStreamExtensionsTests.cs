/*
 * Tests the line and byte read/write extension methods on ICommunicationStream against an
 * in-memory stream. Written bytes join the same queue that reads drain, so each test writes or
 * preloads text and then reads it back through the extensions; the other stream members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Components3;
using Taltevan.C3.Extensions;
using Xunit;

namespace Taltevan.C3.Tests
{
    public class CommunicationStreamExtensionsTests
    {
        // Loopback link: bytes written become readable, as a device echoing them would.
        private sealed class Loopback : ICommunicationStream
        {
            /// <summary>
            /// One queue serves as both the read and the write buffer; tests inspect it directly to
            /// see the raw bytes written.
            /// </summary>
            public readonly Queue<byte> Bytes = new Queue<byte>();
            /// <summary>
            /// Preloaded text becomes readable bytes as ASCII, one byte per character.
            /// </summary>
            public Loopback(string text = "") { foreach (byte b in Encoding.ASCII.GetBytes(text)) Bytes.Enqueue(b); }
            public uint BytesInReadBuffer => (uint)Bytes.Count;
            public int ReadByte() => Bytes.Dequeue();
            public bool WriteByte(byte val) { Bytes.Enqueue(val); return true; }
            public uint BytesInWriteBuffer => throw new NotSupportedException();
            public bool ReadBuffer(out byte buf, uint nSize, out uint pRead) => throw new NotSupportedException();
            public bool WriteBuffer(ref byte buf, uint nSize) => throw new NotSupportedException();
            public object ReadByteArray(uint nSize) => throw new NotSupportedException();
            public bool WriteByteArray(object byteArray) => throw new NotSupportedException();
            public void ClearReadBuffer() => throw new NotSupportedException();
            public void FlushWriteBuffer() => throw new NotSupportedException();
            public bool WaitForData(uint bytesToWait, ushort nTimeoutInMs) => throw new NotSupportedException();
            public uint ReadNow(out byte pv, uint cb) => throw new NotSupportedException();
        }

        [Fact]
        public void WrittenLinesComeBackOneAtATime()
        {
            var link = new Loopback();
            link.WriteLine("stop");
            link.WriteLineLf("x");

            // WriteLine ends a line with \r and WriteLineLf with \n, so both lines share one
            // queue.
            Assert.Equal("stop\rx\n", Encoding.ASCII.GetString(link.Bytes.ToArray()));
            // The read returns the text before the first \r, without the terminator.
            Assert.Equal("stop", link.ReadLine(100, null));
        }

        [Fact]
        public void ReadLineSkipsLineFeedsAndLeavesTheRestBuffered()
        {
            // The leading \n and the \n after each \r are dropped; "part" has no \r.
            var link = new Loopback("\nOK\r\nnext\r\npart");
            Assert.Equal("OK", link.ReadLine(100, null));
            Assert.Equal("next", link.ReadLine(100, null));
            // A line without its \r ends in a timeout, which reads as "".
            Assert.Equal("", link.ReadLine(20, null));
        }

        [Fact]
        public void TypedReadLineConvertsOrReportsFailure()
        {
            Assert.True(new Loopback("42\r").ReadLine(100, null, out int value));
            Assert.Equal(42, value);
            // A value that does not parse returns false and leaves the out value at 0.
            Assert.False(new Loopback("x\r").ReadLine(100, null, out int bad));
            Assert.Equal(0, bad);
            Assert.False(new Loopback("").ReadLine(10, null, out int none));
            // A byte read that times out gives -1; otherwise the byte's value, here 65 for 'A'.
            Assert.Equal(-1, new Loopback("").ReadByte(10, null));
            Assert.Equal('A', new Loopback("A").ReadByte(10, null));
        }
    }
}
