/*
 * Wraps a connected TcpClient whose NetworkStream takes writes and gives reads, counting the bytes
 * in each direction. BytesInReadBuffer, ReadNow and WaitForData look at client.Available, the
 * bytes received but not yet read, so they do not block on the stream.
 */
using System;
using System.Net.Sockets;

namespace CALDAREX.IO
{
    /// <summary>
    /// Communication stream over a TCP connection. Bytes are written out at once, so there is no
    /// write buffer to flush or clear.
    /// </summary>
    public class TcpSocket : ICommunicationStream
    {
        private TcpClient client;
        private NetworkStream stream;
        private int receivedByteCount;
        private int transmittedByteCount;

        public TcpSocket(string peerAddress, ushort portNumber)
        {
            try
            {
                client = new TcpClient(peerAddress, portNumber);
            }
            catch (SocketException x)
            {
                // A failed connection surfaces as a C4Exception with AccessDenied and the socket's
                // message.
                throw new C4Exception(ErrorCode.AccessDenied, x.Message);
            }
            // Turns off Nagle's algorithm, so short writes are sent without waiting to be
            // combined.
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public void Close()
        {
            client.Close();
        }

        public int BytesInReadBuffer
        {
            get { return client.Available; }
        }

        public int BytesInWriteBuffer
        {
            get { return 0; }
        }

        public int ReceivedByteCount
        {
            get { return receivedByteCount; }
        }

        public int TransmittedByteCount
        {
            get { return transmittedByteCount; }
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            transmittedByteCount += count;
        }

        public int ReadBuffer(byte[] buffer, int offset, int count)
        {
            // Blocks until at least one byte arrives; a result of 0 means the peer closed the
            // connection.
            int read = stream.Read(buffer, offset, count);
            receivedByteCount += read;
            return read;
        }

        public int ReadNow(byte[] buffer, int offset, int count)
        {
            // Capping at the bytes already received keeps Read from blocking; with none waiting,
            // the method returns 0 at once.
            count = Math.Min(count, client.Available);
            if (count == 0)
                return 0;
            return ReadBuffer(buffer, offset, count);
        }

        public void ClearReadBuffer()
        {
            byte[] discard = new byte[256];
            // Discards only the bytes already received, 256 at a time; bytes arriving after the
            // loop ends remain.
            while (ReadNow(discard, 0, discard.Length) > 0)
            {
            }
        }

        public void FlushWriteBuffer()
        {
            stream.Flush();
        }

        public void ClearWriteBuffer()
        {
        }

        /// <summary>
        /// nBytesToWaitFor of zero or less waits for one byte; a timeout of -1 waits forever.
        /// </summary>
        public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs)
        {
            if (nBytesToWaitFor <= 0)
                nBytesToWaitFor = 1;
            int t0 = Environment.TickCount;
            while (client.Available < nBytesToWaitFor)
            {
                // Polls about once a millisecond. With a 100 ms timeout and too few bytes, it
                // returns false once 100 ms have passed. Subtracting tick counts keeps the elapsed
                // time right when the counter wraps.
                if (nTimeoutInMs >= 0 && Environment.TickCount - t0 >= nTimeoutInMs)
                    return false;
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }
    }
}
