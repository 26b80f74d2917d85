using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace CALDAREX.IO
{
    /// <summary>
    /// Port provider on System.IO.Ports. The BLE and S24 modem dongles are USB serial devices
    /// found by their vendor and product ids (the ids CALDAREX.Windows.IO.SonUsbConstants names),
    /// which Linux shows in sysfs under /sys/bus/usb/devices. Where there is no sysfs, no dongle
    /// ports are listed.
    /// </summary>
    public class SerialPortProvider : IPortProvider
    {
        const ushort VID_TALRAREL = 0x1695;
        const ushort PID_Taltevan_Ble_Dongle = 0xA004;
        const ushort PID_Taltevan_S24_Dongle = 0xA0F6;

        internal static string SysBusUsbDevices = "/sys/bus/usb/devices";

        public string[] EnumSerialPorts()
        {
            return SerialPort.GetPortNames();
        }

        public string[] EnumBleModemPorts()
        {
            return EnumUsbPorts(VID_TALRAREL, PID_Taltevan_Ble_Dongle);
        }

        public string[] EnumS24ModemPorts()
        {
            return EnumUsbPorts(VID_TALRAREL, PID_Taltevan_S24_Dongle);
        }

        /// <summary>
        /// A baud rate of 0 or less leaves the port's rate as it is.
        /// </summary>
        public ICommunicationStreamRS232 OpenSerialPort(string portName, int baudRate, bool flowControl = false)
        {
            var port = new ComPort();
            if (baudRate > 0)
                port.BaudRate = baudRate;
            port.FlowControl = flowControl;
            if (!port.Open(portName))
            {
                port.Dispose();
                throw new C4Exception(ErrorCode.AccessDenied, "Cannot open serial port " + portName);
            }
            return port;
        }

        public void ClosePort(ICommunicationStream port)
        {
            (port as ComPort)?.Dispose();
        }

        /// <summary>
        /// Each USB device in sysfs holds its ids; the tty of its serial interface is listed under
        /// the interface as tty/ttyACMn (modem class) or ttyUSBn (USB serial converters).
        /// </summary>
        static string[] EnumUsbPorts(ushort vid, ushort pid)
        {
            var result = new List<string>();
            if (!Directory.Exists(SysBusUsbDevices))
                return result.ToArray();
            foreach (string device in Directory.GetDirectories(SysBusUsbDevices))
            {
                if (ReadHexId(Path.Combine(device, "idVendor")) != vid || ReadHexId(Path.Combine(device, "idProduct")) != pid)
                    continue;
                foreach (string usbInterface in Directory.GetDirectories(device, Path.GetFileName(device) + ":*"))
                {
                    string ttyDir = Path.Combine(usbInterface, "tty");
                    if (Directory.Exists(ttyDir))
                        foreach (string tty in Directory.GetDirectories(ttyDir))
                            result.Add("/dev/" + Path.GetFileName(tty));
                    foreach (string tty in Directory.GetDirectories(usbInterface, "ttyUSB*"))
                        result.Add("/dev/" + Path.GetFileName(tty));
                }
            }
            result.Sort(StringComparer.Ordinal);
            return result.ToArray();
        }

        static int ReadHexId(string path)
        {
            try
            {
                return Convert.ToInt32(File.ReadAllText(path).Trim(), 16);
            }
            catch (Exception x) when (x is IOException || x is UnauthorizedAccessException || x is FormatException)
            {
                return -1;
            }
        }
    }
}
