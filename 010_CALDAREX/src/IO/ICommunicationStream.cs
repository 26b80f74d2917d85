namespace CALDAREX.IO
{
    public interface ICommunicationStream : IBaseStream
    {
        // NOTE:
        // ReadBuffer(), Read() will block and wait or will return < count data if the read operation cannot be completed instantly and completely.
        // In the latter case. Make sure you call BytesInReadBuffer and use ReadFromBuffer() to read the remaining part of the data.

        // number of bytes available in the read buffer right now.
        int BytesInReadBuffer { get; }

        // number of bytes that have been sent to the port, but not yet transmitted out, i.e. waiting for CTS-CD-DSR signals.
        int BytesInWriteBuffer { get; }

        // Empties the read buffer.
        void ClearReadBuffer();
        /// <summary>
        /// Sends the buffered bytes out, unlike ClearWriteBuffer, which throws them away.
        /// </summary>
        void FlushWriteBuffer();

        // blocks for given time  (-1 = forever) waiting for nBytesToWaitFor (<= 0 waits for at least one byte) or catching an Abort / Interrupt.
        bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs);

        // Reads data that is immediately available. Does not block if the buffer is not filled up to required count.
        int ReadNow(byte[] buffer, int offset, int count);

        // Empties the write buffer immediately (as opposed to empty it over a time while the bytes are transmitted out)
        void ClearWriteBuffer();

        /// <summary>
        /// These counters are int and will overflow after 2^31 bytes.
        /// </summary>
        int ReceivedByteCount { get; }
        int TransmittedByteCount { get; }
    }

    // BaudRate-support is optional, as RS-232 wrappers other than COM port wrappers are unlikelty to support Baud rates.
    public interface ICommunicationStreamRS232 : ICommunicationStream
    {
        // NOTE: It is not guaranteed that the port will change actual baud rate to the set one.
        // For example, COM port driver may decide that the rate is too high for the hardware and would fall back to a lower rate.
        // GATE can correctly report the actual baud rate after such change.
        // -1 means not set.
        void SetBreak(bool set);
        /// <summary>
        /// Setting the rate may not take effect; read it back for the rate actually in use. -1
        /// means it has not been set.
        /// </summary>
        int BaudRate { get; set; }
        /// <summary>
        /// Has the same values as YgsParity, so the two convert by cast.
        /// </summary>
        void SetCommOptions(Parity parity, int dataBits, int stopBits);
    }

    public enum Parity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3, // parity bit is always 1.
        Space = 4, // parity bit is always 0
    }
}
