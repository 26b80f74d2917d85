namespace TalteVan.Globals.Common {
    using System.Text;
    using CALDAREX;

    /// <summary>
    ///     Used to send and receive text with serial ports.
    ///     This class uses the low-level mainboard DLL for communication.
    /// </summary>
    public sealed class NativeSerialPortTextCommunicator {
        /// <summary>
        ///     Read buffer.
        /// </summary>
        private readonly byte[] _readBuffer = new byte[16384];

        /// <summary>
        ///     Native serial port to communicate with
        /// </summary>
        private readonly ICommunicationStreamRS232 _serialPort;

        public NativeSerialPortTextCommunicator(ICommunicationStreamRS232 serialPort) {
            _serialPort = serialPort;
            Init();
        }

        /// <summary>
        /// Defaults are ASCII and CRLF; callers may replace both afterwards.
        /// </summary>
        private void Init() {
            Encoding = Encoding.ASCII;
            NewLine = "\r\n";
        }

        /// <summary>
        ///     Gets or sets the character encoding
        /// </summary>
        /// <value><see cref="System.Text.Encoding" />. The default is <see cref="System.Text.Encoding.ASCII" />.</value>
        public Encoding Encoding { get; set; }

        /// <summary>
        ///     Gets or sets the line terminator string to be used.
        /// </summary>
        /// <value>The line terminator to be used.</value>
        public string NewLine { get; set; }

        /// <summary>
        ///     Gets the number of bytes available in read buffer.
        /// </summary>
        /// <value>The number of bytes in read buffer.</value>
        public int BytesToRead {
            get { return _serialPort.BytesInReadBuffer; }
        }

        public int BaudRate {
            get { return _serialPort.BaudRate; }
            set {
                // Leaves the port untouched when the rate already matches, so an unchanged rate
                // does not reconfigure the hardware.
                if (_serialPort.BaudRate == value)
                    return;
                _serialPort.BaudRate = value;
            }
        }

        /// <summary>
        ///     Reads all bytes from underlying buffer - returns instantly.
        /// </summary>
        /// <returns>The contents of the stream / file, as a string.</returns>
        public string ReadExisting() {
            // Returns empty without calling ReadNow when nothing is waiting.
            if (_serialPort.BytesInReadBuffer.Equals(0))
                return string.Empty;

            // One call reads at most 16384 bytes; anything beyond stays for the next call. A
            // multibyte character cut at the buffer end is decoded wrongly.
            int numOfReadBytes = _serialPort.ReadNow(_readBuffer, 0, _readBuffer.Length);
            // Only the bytes actually read are decoded, so stale data from earlier reads further
            // along the shared buffer never appears.
            return Encoding.GetString(_readBuffer, 0, numOfReadBytes);
        }

        /// <summary>
        ///     Writes a string to the port with default line break character appended.
        /// </summary>
        /// <param name="text">String to write.</param>
        public void WriteLine(string text) {
            // Each call sends exactly one terminator, encoded with the current Encoding;
            // characters outside ASCII are not sent as written.
            text += NewLine;
            byte[] buffer = Encoding.GetBytes(text);
            _serialPort.WriteBuffer(buffer, 0, buffer.Length);
        }

        /// <summary>
        ///     Clears read buffer.
        /// </summary>
        public void ClearReadBuffer() {
            _serialPort.ClearReadBuffer();
        }

        /// <summary>
        ///     Clears write buffer.
        /// </summary>
        public void ClearWriteBuffer() {
            _serialPort.ClearWriteBuffer();
        }
    }
}
