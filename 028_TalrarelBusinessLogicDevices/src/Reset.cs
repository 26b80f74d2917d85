using System.Collections.Generic;
using System.Linq;
using Taltevan.C3.Extensions;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Static class for reset operations.
    /// </summary>
    public static class Reset
    {
        /// <summary>
        /// Gets all the available ports.
        /// </summary>
        /// <returns>Returns an array of available serial port numbers.</returns>
        public static IList<ushort> GetAvailablePorts()
        {
            // Each call builds its own port object, so no port state is shared between these
            // static methods.
            var port = new Components3.ComPortClass();

            try
            {
                // Any failure while enumerating is swallowed below and reported as an empty list,
                // so callers cannot tell "no ports" from an error.
                var ports = (ushort[])port.EnumSystemPorts();

                // Sorted ascending so the list reads in port-number order.
                return ports.OrderBy(p => p).ToArray();
            }
            catch
            {
                return new ushort[0];
            }
        }

        /// <summary>
        /// Gets whether or not the port is open.
        /// </summary>
        /// <param name="portNumber">The port number to check.</param>
        /// <returns>True on port open; false otherwise.</returns>
        public static bool IsPortOpen(ushort portNumber)
        {
            var port = new Components3.ComPortClass();

            // The port is probed by opening it; Close runs on both paths so the probe does not
            // leave the port held.
            if (!port.Open(portNumber))
            {
                port.Close();
                return false;
            }

            port.Close();
            return true;
        }

        /// <summary>
        /// Resets the specified device.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="statusHandler">The status handler.</param>
        /// <returns>True on success; false otherwise.</returns>
        public static bool ResetDevice(ushort portNumber, OperationStatusHandler statusHandler)
        {
            var port = new Components3.ComPortClass();
            var ycpMaster = new Components3.YcpMasterClass();
            var fl = new Components3.FirmwareLoaderClass();

            // The result of Open is not checked here; a failed open surfaces later through the
            // port or loader calls.
            port.Open(portNumber);
            port.BaudRate = 9600;

            ////flush the port
            port.WriteLine("stop");
            ycpMaster.Init(port);
            port.WriteLine("stop");

            fl.StatusHandler = statusHandler;
            fl.Init(ycpMaster);

            // The call's outcome is reduced to whether a string came back; errors are expected to
            // arrive as exceptions rather than a null result.
            try
            {
                var result = fl.RxMonReset(9600) != null; //need the string result to throw, which it normally does in .NET

                return result;
            }
            finally
            {
                // The master is detached from the port before closing it.
                ycpMaster.Init(null);
                port.Close();
            }
        }
    }
}
