using System;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Diagnostics;
using Components3;

namespace Taltevan.C3.Extensions
{
    /// <summary>
    /// Extension methods for line and byte I/O on the device link. Timeouts are in milliseconds,
    /// measured from the call's start.
    /// </summary>
    public static class ICommunicationStreamExtensions
    {

        /// <summary>
        /// Reads a line of data from the ICommunicationStream.  A \r 
        /// is treated as the end of line transmission.
        /// Returns a string containing the contents, or an empty string on timeout.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string ReadLine(
            this ICommunicationStream stream,
            uint timeout,
            IStatusHandler statusHandler)
        {
            Stopwatch stimer = new Stopwatch();
            StringBuilder sb = new StringBuilder();
            stimer.Start();
            do
            {
                // Only the bytes counted at the start of each pass are drained. Later arrivals
                // wait for the next pass, and bytes after a \r stay buffered for the next call.
                for (uint i = stream.BytesInReadBuffer; i != 0; i--)
                {
                    // Each byte becomes one char, so only single-byte text comes through intact.
                    char inc = (char)stream.ReadByte();

                    // A \r ends the line even when nothing was collected, so an empty line returns
                    // "", just like a timeout or abort.
                    if (inc == '\r')
                    {
                        return sb.ToString();
                    }
                    else if (inc != '\n')
                    {
                        sb.Append(inc);
                    }
                }
                //allow aborting the transfer.
                if (statusHandler != null && statusHandler.CheckAbort(1))
                {
                    return "";
                }

            } while (stimer.ElapsedMilliseconds <= timeout);
            
            //If we got to here return nothing.
            return "";
        }

        /// <summary>
        /// Reads a byte from the ICommunicationStream.  
        /// Returns an int containing the value of the byte.  
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static int ReadByte(
            this ICommunicationStream stream,
            uint timeout,
            IStatusHandler statusHandler)
        {
            Stopwatch stimer = new Stopwatch();
            stimer.Start();
            do
            {
                uint bytesInBuffer = stream.BytesInReadBuffer;
                if (bytesInBuffer > 0)
                {
                    return stream.ReadByte();
                }
                //allow aborting the transfer.
                if (statusHandler != null && statusHandler.CheckAbort(1))
                {
                    // -1 marks abort or timeout.
                    return -1;
                }
            } while (stimer.ElapsedMilliseconds <= timeout);

            //If we got to here return an error.
            return -1;
        }

        /// <summary>
        /// Writes a line of data to the ICommunication stream.
        /// The \r character is treated as the end of line.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="line"></param>
        public static void WriteLine(this ICommunicationStream stream, string line)
        {
            char[] chrs = line.ToCharArray();

            foreach (char c in chrs)
            {
                // The cast keeps only the low 8 bits, so '€' (0x20AC) goes out as 0xAC.
                stream.WriteByte((byte)c);
            }

            // The \r terminator matches what ReadLine waits for.
            stream.WriteByte((byte)'\r');
        }

        /// <summary>
        /// Writes a line of data to the ICommunication stream.
        /// The \n character is treated as the end of line.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="line"></param>
        public static void WriteLineLf(this ICommunicationStream stream, string line)
        {
            char[] chrs = line.ToCharArray();

            foreach (char c in chrs)
            {
                stream.WriteByte((byte)c);
            }

            stream.WriteByte((byte)'\n');
        }

        /// <summary>
        /// Reads a line of data from the ICommunicationStream and converts
        /// it to the requested type.
        /// Returns true if a line was read and converted.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="retVal"></param>
        /// <returns></returns>
        public static bool ReadLine<T>(
            this ICommunicationStream stream,
            uint timeout,
            IStatusHandler statusHandler,
            out T retVal)
        {
            string line = ReadLine(stream, timeout, statusHandler);
            // An empty line, an abort and a timeout all land here, so "" is never converted.
            if (line.Length == 0)
            {
                retVal = default(T);
                return false;
            }

            try
            {
                // ChangeType parses with the current culture, so "1.5" may fail where ',' is the
                // decimal mark. Bad format and overflow both return false.
                retVal = (T)Convert.ChangeType(line, typeof(T));
            }
            catch (Exception)
            {
                retVal = default(T);
                return false;
            }

            return true;
        }
	}
}
