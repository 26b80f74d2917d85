/*
 * Checks that a CircularBuffer built for 16 bytes takes a full 16-byte write and then reports all
 * 16 bytes as used.
 */
using CALDAREX.Collections;
using Xunit;

namespace CALDAREX.Tests
{
    public class CircularBufferTests
    {
        [Fact]
        public void BufferHoldsTheSizeAskedFor()
        {
            var buffer = new CircularBuffer(16);

            Assert.Equal(16, buffer.Write(new byte[16], 0, 16));
            Assert.Equal(16, buffer.UsedSpace);
        }
    }
}
