/*
 * Finds devices on serial ports by probing either every port the system lists or one manually
 * chosen port, up to 30 at a time in parallel. Each probe checks within a fixed wait that the port
 * can be opened. It then reopens the port, connects a YCP master and reads system information.
 * Ports that yield an accepted instrument become ConnectionInfo entries sorted by serial number.
 * The static YBoot flag is shared by all concurrent probes and is reset when a scan starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrarel.Globals;
using Components3;

namespace Talrarel.BusinessLogic.Devices
{
    public static class Scanner
    {
        #region IQ Device detection methods
        /// <summary>
        /// Cleared when a scan starts and set by any probe that finds a device in YBoot.
        /// </summary>
        public static bool DetectSystemInYBoot = false;

        public static IList<ConnectionInfo> DetectConnectedDevices(bool searchForDevicesAtBaudRatesBelow57600, bool initialConnection, Func<bool> checkAbort, int? manualPortNumber)
        {
            DetectSystemInYBoot = false;

            var port = new ComPort();
            ushort[] activePorts = manualPortNumber.HasValue ? new[] { (ushort)manualPortNumber.Value } : (ushort[])port.EnumSystemPorts();

            // Probes run in parallel, so only the final sort fixes the order; a null result marks
            // a port with no accepted device.
            var returnValue = activePorts.AsParallel().WithDegreeOfParallelism(30).Select(pn => DetectSerial(pn, searchForDevicesAtBaudRatesBelow57600, initialConnection, checkAbort)).Where(d => d != null).OrderBy(d => d.SerialNumber).ToList();

            return returnValue;
        }

        #region Test Port
        private static bool TestPort(ushort portNumber)
        {
            ComPort port = new ComPort();

            try
            {
                // Any exception while opening counts as the port being unusable.
                port.Open(portNumber);
            }
            catch (System.Exception)
            {
                return false;
            }


            if (port.IsOpen)
            {
                port.Close();
                return true;
            }

            return false;
        }
        #endregion

        private static ConnectionInfo DetectSerial(ushort portNumber, bool searchForDevicesAtBaudRatesBelow57600, bool initialConnection, Func<bool> checkAbort)
        {
            bool isSerialPortOk = false;

            var portCheckThread = new System.Threading.Thread(() => isSerialPortOk = TestPort(portNumber));
            portCheckThread.Start();
            // The probe thread gets a fixed 500 ms; if TestPort has not finished by then, the flag
            // stays false and the port is skipped.
            System.Threading.Thread.Sleep(500);
            portCheckThread.Abort();

            var port = new ComPort();

            if (isSerialPortOk)
            {
                port.Open(portNumber);
            }
            else
            {
                return null;
            }
            try
            {
                return DetectSerialYcp(port, searchForDevicesAtBaudRatesBelow57600, initialConnection, checkAbort);
            }
            finally
            {
                // The port is closed whether detection returns a device, returns null or throws.
                port.Close();
            }
        }

        private static ConnectionInfo DetectSerialYcp(ComPort port, bool searchForDevicesAtBaudRatesBelow57600, bool initialConnection, Func<bool> checkAbort )
        {
            // Checked once per port before any connection attempt, so an abort skips only the
            // probes that have not yet reached this point.
            if (checkAbort != null && checkAbort())
            {
                return null;
            }

            // Create master
            var ycpMaster = new YcpMaster();
            port.BaudRate = 460800;

            // Connect DataStream to master
            ycpMaster.Init(port);

            if (initialConnection)
            {
                // A first connection uses the quick variant with 200 as its argument; later scans
                // use the full auto-connect.
                if (!ycpMaster.AutoConnectQuick(200))
                {
                    return null;
                }
            }
            else
            {
                if (!ycpMaster.AutoConnect())
                {
                    return null;
                }
            }

            if (ycpMaster.ReadSystemInfo() == null)
            {
                return null;
            }

            // A device is rejected only when it is neither a supported subtype, nor in YBoot, nor
            // a side-looker; any one of these admits it.
            if (!Talrarel.Globals.GlobalUtilities.CheckInstrumentIsSupported(ycpMaster.SystemInfo.InstrumentSubType) &&
                (!Talrarel.Globals.GlobalUtilities.CheckInstrumentIsInYBoot(ycpMaster.SystemInfo.InstrumentType, ycpMaster.SystemInfo.InstrumentSubType)) &&
                (!Talrarel.Globals.GlobalUtilities.CheckInstrumentIsSideLooker(ycpMaster.SystemInfo.InstrumentSubType)))
            {
                return null;
            }

            if (Talrarel.Globals.GlobalUtilities.CheckInstrumentIsInYBoot(ycpMaster.SystemInfo.InstrumentType, ycpMaster.SystemInfo.InstrumentSubType))
            {
                DetectSystemInYBoot = true;
            }

            string serialNumber = ycpMaster.SystemInfo.SerialNumber;

            // The serial number is read before the master is detached from the port, and the baud
            // rate is read back from the port as it stands after connecting.
            ycpMaster.Init(null);
            return new ConnectionInfo(serialNumber, port.PortNumber, (int)port.BaudRate);
        }
        #endregion IQ Device detection methods
    }
}
