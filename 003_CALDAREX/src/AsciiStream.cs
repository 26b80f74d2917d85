/*
 * Reads and writes ASCII text lines over an ICommunicationStream. Writing sends each character as
 * one byte through a 256-byte transmit buffer, then appends CR or CR LF. Reading polls the stream
 * and passes the received bytes to ParseAscii, which splits them into lines at CR, drops LF and
 * queues each finished line. ReadLine then returns the queued lines one at a time. The
 * partial-line builder and the line queue are shared state, and both are reset when the stream is
 * replaced or the read buffer is cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALDAREX.IO;

namespace CALDAREX
{
    /// <summary>
    /// Ascii protocol: read/write ascii lines from a communication stream.
    /// Line endings are CR or CRLF.
    /// </summary>
    public class AsciiStream
    {
        ICommunicationStream stream;
        /// <summary>
        /// Characters of the line still being received, before its terminating CR arrives.
        /// </summary>
        StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Finished lines that ReadLine has not yet returned; ParseAscii and ReadLineFromQueue
        /// touch it only while holding a lock on the queue itself.
        /// </summary>
        Queue<string> lines = new Queue<string>();
        byte[] txBuffer = new byte[256];
        byte[] rxBuffer = new byte[256];

        public AsciiStream()
        { }

        public AsciiStream(ICommunicationStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// The stream that is used
        /// </summary>
        public ICommunicationStream Stream
        {
            get { return stream; }
            set 
            {
                // Switching streams drops the half-received line and any queued lines, so data
                // from the old stream is never returned for the new one.
                stream = value;
                sb = new StringBuilder();
                lines.Clear();
            }
        }

        /// <summary>
        /// Write a string to the stream.
        /// </summary>
        public void Write(string text)
        {
            char []data = text.ToCharArray();
            int remain = data.Length;
            int o = 0;
            while (remain > 0)
            {
                // Text is sent in chunks of at most 256 bytes; for example, 600 characters go out
                // as 256, 256 and 88 bytes.
                int n = remain;
                if (n > txBuffer.Length)
                {
                    n = txBuffer.Length;
                }
                for (int i = 0; i < n; i++)
                {
                    // The cast keeps only the low 8 bits of each char, so each character becomes
                    // exactly one byte on the wire.
                    txBuffer[i] = (byte) data[o];
                    o++;
                }
                this.stream.WriteBuffer(txBuffer, 0, n);
                remain -= n;
            }
        }

        /// <summary>
        /// Write an ascii line to the stream.
        /// </summary>
        public void WriteLine(string line)
        {
            Write(line);
            // txBuffer is reused as a one-byte scratch area for the CR (13) after the text itself
            // has been written.
            this.txBuffer[0] = 13;
            stream.WriteBuffer(txBuffer, 0, 1);
        }

        public void WriteLineCrLf(string line)
        {
            Write(line);
            txBuffer[0] = 13;
            txBuffer[1] = 10;
            stream.WriteBuffer(txBuffer, 0, 2);
        }

        /// <summary>
        /// Returns an already queued line if there is one. Otherwise it reads whatever bytes are
        /// available, parses them and checks the queue again, until a line is complete or timeoutMs
        /// has passed, and then returns null. With a timeout of 0 or less, at most one read is
        /// tried.
        /// </summary>
        public string ReadLine(int timeoutMs)
        {
            string line = ReadLineFromQueue();
            if (line != null)
            {
                return line;
            }
            int t0 = Environment.TickCount;
            while (true)
            {
                // try reading from stream.
                int n = stream.ReadNow(rxBuffer, 0, rxBuffer.Length);
                if (n > 0)
                {
                    ParseAscii(rxBuffer, n);
                    line = ReadLineFromQueue();
                    if (line != null)
                    {
                        return line;
                    }
                }
                // Measuring elapsed time by subtracting TickCount values stays correct when the
                // tick counter wraps around.
                if (Environment.TickCount - t0 >= timeoutMs)
                {
                    return null;
                }
                // Waits up to about 1 ms for at least one byte before polling again, so the loop
                // does not spin at full speed.
                stream.WaitForData(1, 1);
            }
        }

        /// <summary>
        /// Appends the received bytes to the current line. Each CR ends the line and moves it into
        /// the queue; a bare CR queues an empty string. Because LF is ignored, CRLF produces
        /// exactly one line.
        /// </summary>
        private void ParseAscii(byte[] buffer, int readCount)
        {
            StringBuilder sb = this.sb;
            for (int i = 0; i < readCount; i++)
            {
                char c = (char)buffer[i];
                if (c == '\r')
                {
                    lock (lines)
                    {
                        lines.Enqueue(sb.ToString());
                    }
                    sb = new StringBuilder();
                    this.sb = sb;
                }
                else if (c == '\n')
                {
                }
                else
                {
                    sb.Append(c);
                    // A run of more than 4096 characters without a CR is thrown away, and
                    // collection starts again from an empty line.
                    if (sb.Length > 4096)
                    {
                        sb = new StringBuilder();
                        this.sb = sb;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the oldest queued line under the queue lock, or returns null when the queue is
        /// empty.
        /// </summary>
        private string ReadLineFromQueue()
        {
            string line = null;
            lock(lines)
            {
                if (lines.Count > 0)
                {
                    line = lines.Dequeue();
                }
            }
            return line;
        }

        /// <summary>
        /// Discards unread bytes in the underlying stream as well as the partial line and queued
        /// lines here, so the next ReadLine sees only new input.
        /// </summary>
        public void ClearReadBuffer()
        {
            stream.ClearReadBuffer();
            sb = new StringBuilder();
            lines.Clear();
        }

        public void FlushWriteBuffer()
        {
            stream.FlushWriteBuffer();
            
        }
    }
}
