/*
 * Adds buffered-byte counts, buffer clearing and flushing, a bool-returning timed wait for a byte
 * count, and ReadNow to the base stream.
 */
namespace CALDAREX
{
    public interface ICommunicationStream : IBaseStream
    {
        int BytesInReadBuffer { get; }
        int BytesInWriteBuffer { get; }

        void ClearReadBuffer();
        void FlushWriteBuffer();
        bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs);
        int ReadNow(byte[] buffer, int offset, int count);
        void ClearWriteBuffer();
    }
}
