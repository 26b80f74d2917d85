// Stand-in for WinUsbNet.WinUsbDevice and PipeStream (WinUSB device access).
// Devices are never listed by the stand-in manager, so none is ever opened.
using System;
using System.Collections.Generic;
using System.IO;

namespace WinUsbNet
{
    public class WinUsbDevice
    {
        public WinUsbDevice(string deviceName)
        {
            DeviceName = deviceName;
            PipeStreams = new List<PipeStream>();
        }

        /// <summary>
        /// The device path, holding its vendor and product id (e.g. "VID_168D&amp;PID_A003").
        /// </summary>
        public string DeviceName { get; }

        public IList<PipeStream> PipeStreams { get; }

        public void Open()
        {
            throw new IOException("WinUSB is not available.");
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// One bulk pipe of an open device; reads when CanRead, writes when CanWrite.
    /// </summary>
    public abstract class PipeStream : Stream
    {
    }
}
