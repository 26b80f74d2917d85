using System;
using System.IO.Ports;
using CALDAREX.IO;
using Parity = CALDAREX.IO.Parity;

namespace CALDAREX
{
    /// <summary>
    /// Communication port (Serial port and USB/RS232).
    /// </summary>
    public sealed class ComPort : ICommunicationStreamRS232 , IDisposable
    {
        private bool _isDisposed = false;

        SerialPort port = new SerialPort();
        int receivedByteCount;
        int transmittedByteCount;

        /// <summary>
        /// Open the named port. The port name may depend on the machine/OS: "COM1"
        /// </summary>
        public bool Open(string portName)
        {
            // Open keeps retrying for about 2 seconds, every 50 ms, because the port can briefly
            // fail to open (for example just after it was closed). It returns false rather than
            // throwing when every try fails.
            port.PortName = portName;
            int t0 = Environment.TickCount;
            do
            {
                try
                {
                    // The buffer sizes are set inside the retry loop because SerialPort only
                    // accepts them while the port is closed, so they have to be set before each
                    // Open attempt.
                    port.ReadBufferSize = 32768;
                    port.WriteBufferSize = 32768;
                    port.Open();
                    return true;
                }
                catch { }
                System.Threading.Thread.Sleep(50);
            }
            while (Environment.TickCount - t0 < 2000);
            return false;
        }

        /// <summary>
        /// The name of the port (as passed to the open method).
        /// </summary>
        public string PortName {get {return port.PortName; }}

        /// <summary>
        /// Gets the port names that are supported by the host OS.
        /// </summary>
        public static string[] EnumeratePortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Close the communication port.
        /// </summary>
        public void Close()
        {
            if (port.IsOpen)
            {
                port.Close();
            }
        }

        /// <summary>
        /// Is Serial communication open.
        /// </summary>
        public bool IsOpen { get { return port.IsOpen; } }

        public void SetBreak(bool set)
        {
            port.BreakState = set;
        }

        /// <summary>
        /// RTS/CTS hardware handshake; set it before Open.
        /// </summary>
        public bool FlowControl
        {
            get { return port.Handshake == Handshake.RequestToSend; }
            set { port.Handshake = value ? Handshake.RequestToSend : Handshake.None; }
        }

        public int BaudRate
        {
            get { return port.BaudRate; }
            set 
            {
                port.BaudRate = value; 
            }
        }

        /// <summary>
        /// Only data bits and parity are applied; stop bits is always set to One, and any other
        /// parity value maps to None. The method always returns true.
        /// </summary>
        public bool SetCommOptions( Parity parity, int dataBits, int stopBits)
        {
            port.DataBits = dataBits;
            port.StopBits = System.IO.Ports.StopBits.One;
            System.IO.Ports.Parity pty = System.IO.Ports.Parity.None;
            if (parity == Parity.Even) { pty = System.IO.Ports.Parity.Even; }
            if (parity == Parity.Mark) { pty = System.IO.Ports.Parity.Mark; }
            if (parity == Parity.Space) { pty = System.IO.Ports.Parity.Space; }
            if (parity == Parity.Odd) { pty = System.IO.Ports.Parity.Odd; }
            port.Parity = pty;
            return true;
        }

        void ICommunicationStreamRS232.SetCommOptions(Parity parity, int dataBits, int stopBits)
        {
            SetCommOptions(parity, dataBits, stopBits);
        }

        public int ReceivedByteCount { get { return receivedByteCount; } }

        public int TransmittedByteCount { get { return transmittedByteCount; } }

        /// <summary>
        /// Number of bytes currently available in the read buffer.
        /// </summary>
        public int BytesInReadBuffer { get { return port.BytesToRead; } }

        /// <summary>
        /// Number of bytes currently waiting in the transmit buffer, to be send.
        /// </summary>
        public int BytesInWriteBuffer { get { return port.BytesToWrite; } }


        /// <summary>
        /// Throw away all data currently in the read buffer.
        /// </summary>
        public void ClearReadBuffer()
        {
            port.DiscardInBuffer();
        }

        /// <summary>
        /// Block until all data has been send.
        /// </summary>
        public void FlushWriteBuffer()
        {
            port.BaseStream.Flush();
        }

        public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs)
        {
            // A timeout of zero only checks the buffer once and does not wait.
            if (nTimeoutInMs == 0)
            {
                return (BytesInReadBuffer >= nBytesToWaitFor);
            }

            int t0 = Environment.TickCount;
            do 
            {
                if (BytesInReadBuffer >= nBytesToWaitFor)
                {
                    return true;
                }
                // Polls every millisecond. The final check after the loop catches data that
                // arrived during the last sleep.
                System.Threading.Thread.Sleep(1);
            }
            while (Environment.TickCount - t0 < nTimeoutInMs);
            return (BytesInReadBuffer >= nBytesToWaitFor);
        }

        /// <summary>
        /// Never blocks waiting for data: count is cut to what is already buffered, so this can
        /// return 0.
        /// </summary>
        public int ReadNow(byte[] buffer, int offset, int count)
        {
            int max = BytesInReadBuffer;
            if (count > max)
            {
                count = max;
            }
            return ReadBuffer(buffer, offset, count);
        }

        /// <summary>
        /// Throw away all pending data to be send.
        /// </summary>
        public void ClearWriteBuffer()
        {
            port.DiscardOutBuffer();
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            port.Write(buffer, offset, count);
            transmittedByteCount += count;
        }

        public int ReadBuffer(byte[] buffer, int offset, int count)
        {
            int read = port.Read(buffer, offset, count);
            if (read < 0)
            {
                read = 0;
            }
            receivedByteCount += read;
            return read;
        }

        /// <summary>
        /// Repeated calls do nothing. Dispose only closes the port.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            Close();
        }
    }
}
