/*
 * Wraps a serial port as a text line. ReadExisting decodes whatever bytes are already buffered
 * with Encoding, and WriteLine appends NewLine, encodes the text and writes it. The constructor
 * sets ASCII and CRLF as defaults, and the other members pass straight through to the port.
 */
using System.Text;
using CALDAREX.IO;

namespace TalteVan.Globals.Common
{
    public sealed class NativeSerialPortTextCommunicator
    {
        private readonly ICommunicationStreamRS232 _serialPort;

        /// <summary>
        /// Limits a single ReadExisting call to 16384 bytes; anything beyond is left for the next
        /// call.
        /// </summary>
        private readonly byte[] _readBuffer = new byte[1024 * 16];

        public NativeSerialPortTextCommunicator(ICommunicationStreamRS232 serialPort)
        {
            _serialPort = serialPort;
            Init();
        }

        private void Init()
        {
            Encoding = Encoding.ASCII;
            NewLine = "\r\n";
        }

        public Encoding Encoding { get; set; }

        public string NewLine { get; set; }

        public int BytesToRead
        {
            get
            {
                return _serialPort.BytesInReadBuffer;
            }
        }

        public int BaudRate
        {
            get
            {
                return _serialPort.BaudRate;
            }
            set
            {
                if (_serialPort.BaudRate == value)
                {
                    return;
                }
                _serialPort.BaudRate = value;
            }
        }

        public string ReadExisting()
        {
            // Returns an empty string without calling ReadNow when nothing is waiting.
            if (_serialPort.BytesInReadBuffer == 0)
            {
                return string.Empty;
            }
            var bytesRead = _serialPort.ReadNow(_readBuffer, 0, _readBuffer.Length);
            return Encoding.GetString(_readBuffer, 0, bytesRead);
        }

        public void WriteLine(string text)
        {
            // Encoding and NewLine are read on every call, so changing them affects the next
            // write.
            text += NewLine;
            var bytes = Encoding.GetBytes(text);
            _serialPort.WriteBuffer(bytes, 0, bytes.Length);
        }

        public void ClearReadBuffer()
        {
            _serialPort.ClearReadBuffer();
        }

        public void ClearWriteBuffer()
        {
            _serialPort.ClearWriteBuffer();
        }
    }
}
