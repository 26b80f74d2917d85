/*
 * Checks the serial port provider: opening a listed port at a given rate and closing it, a modem
 * port search when no ports exist, and finding dongle ports by USB vendor and product id in a
 * directory tree built to look like the system's USB device list. Platform.PortProvider and
 * SerialPortProvider.SysBusUsbDevices are static, so the tests that change them restore them in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALDAREX.Connect.Modems;
using CALDAREX.IO;
using Xunit;

namespace CALDAREX.Tests
{
    public class SerialPortProviderTests
    {
        [Fact]
        public void ListedSerialPortOpensAtTheRateAskedAndCloses()
        {
            Platform.Init();
            IPortProvider provider = Platform.PortProvider;
            // Mono cannot open a pseudo-terminal (it sets DTR), so this needs a real port; a
            // machine without one checks only the refusal below.
            string portName = provider.EnumSerialPorts().FirstOrDefault();
            // Appending "-missing" gives a name no port has, so opening throws C4Exception with
            // AccessDenied; this check runs even on a machine with no port.
            Assert.Equal(ErrorCode.AccessDenied, Assert.Throws<C4Exception>(() => provider.OpenSerialPort((portName ?? "/dev/ttyS0") + "-missing", 9600)).Code);
            if (portName == null)
                return;

            var port = (ComPort)provider.OpenSerialPort(portName, 57600);
            Assert.True(port.IsOpen);
            Assert.Equal(57600, port.BaudRate);
            provider.ClosePort(port);
            Assert.False(port.IsOpen);

            // Rate 0, as the port scanner opens, leaves the port at the serial default of 9600.
            port = (ComPort)provider.OpenSerialPort(portName, 0);
            Assert.Equal(9600, port.BaudRate);
            provider.ClosePort(port);
        }

        /// <summary>
        /// A provider listing no ports of any kind; opening one throws, so any attempt would show
        /// up as a failure.
        /// </summary>
        class NoPorts : IPortProvider
        {
            public string[] EnumSerialPorts() { return new string[0]; }
            public string[] EnumBleModemPorts() { return new string[0]; }
            public string[] EnumS24ModemPorts() { return new string[0]; }
            public ICommunicationStreamRS232 OpenSerialPort(string portName, int baudRate, bool flowControl = false) { throw new NotSupportedException(); }
            public void ClosePort(ICommunicationStream port) { }
        }

        [Fact]
        public void ModemPortSearchWithNoSerialPortsTimesOut()
        {
            Platform.PortProvider = new NoPorts();
            try
            {
                // The search runs on the thread pool so a search that never ends cannot hang the
                // test; 100 is the short limit passed to it.
                var search = Task.Run(() => TaltevanBleModem.DetectModemPort(100));
                // The 5-second wait bounds the test, and the faulted task's inner exception must
                // be the connect timeout.
                Assert.True(((IAsyncResult)search).AsyncWaitHandle.WaitOne(5000), "the search did not end");
                var error = Assert.IsType<C4Exception>(search.Exception.InnerException);
                Assert.Equal(ErrorCode.C4_Connect_Timeout, error.Code);
            }
            finally
            {
                Platform.Init();
            }
        }

        [Fact]
        public void DonglePortsAreFoundByVendorAndProductId()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Each device is a directory with idVendor and idProduct files holding hex ids and
            // newlines, plus a tty path whose last part is the device name.
            void Device(string name, string vendor, string product, string tty)
            {
                Directory.CreateDirectory(Path.Combine(root, name, tty));
                File.WriteAllText(Path.Combine(root, name, "idVendor"), vendor + "\n");
                File.WriteAllText(Path.Combine(root, name, "idProduct"), product + "\n");
            }
            // Only 1-1 and 1-2 have vendor 1695; 1-3 shares product a004 but not the vendor, so it
            // must appear in neither list.
            Device("1-1", "1695", "a004", "1-1:1.0/tty/ttyACM3");
            Device("1-2", "1695", "a0f6", "1-2:1.0/ttyUSB1");
            Device("1-3", "0403", "a004", "1-3:1.0/ttyUSB0");
            string saved = SerialPortProvider.SysBusUsbDevices;
            try
            {
                SerialPortProvider.SysBusUsbDevices = root;
                var provider = new SerialPortProvider();
                // Product a004 lands in the BLE modem list and a0f6 in the S24 list, each named by
                // its tty under /dev.
                Assert.Equal(new[] { "/dev/ttyACM3" }, provider.EnumBleModemPorts());
                Assert.Equal(new[] { "/dev/ttyUSB1" }, provider.EnumS24ModemPorts());
            }
            finally
            {
                SerialPortProvider.SysBusUsbDevices = saved;
                Directory.Delete(root, true);
            }
        }
    }
}
