/*
 * Uses a Components3 serial port to list system ports, to check whether a port can be opened, and
 * to flash firmware through the STM32 programmer. Each method creates its own port object and
 * closes it before returning, so the calls share no state and can be made in any order.
 */
using System.Collections.Generic;

namespace Talrarel.BusinessLogic.Devices
{
    public static class FlowDisplayUpgrade
    {
        public static IList<ushort> GetAvailablePorts()
        {
            Components3.ComPort comPort = new Components3.ComPortClass();
            // EnumSystemPorts returns an untyped value, and the cast throws InvalidCastException
            // if it is not a ushort array.
            var ports = (ushort[])comPort.EnumSystemPorts();
            return ports;
        }

        public static bool IsPortOpen(ushort portNumber)
        {
            Components3.ComPort comPort = new Components3.ComPortClass();
            // Close is called even when Open fails, so the probe leaves nothing half-open.
            if (comPort.Open(portNumber) == false)
            {
                comPort.Close();
                return false;
            }
            comPort.Close();
            return true;
        }

        public static bool UpgradeFirmware(ushort portNumber, string filePath, OperationStatusHandler statusHandler)
        {
            const uint flashOffset = 0x08000000;

            Components3.ComPort comPort = new Components3.ComPortClass();
            comPort.Open(portNumber);
            // The baud rate is set after Open and before the programmer uses the port.
            comPort.BaudRate = 115200;

            bool success;
            try
            {
                // The port is passed as its RS232 stream interface, with a null callback. The
                // programmer's result is returned unchanged.
                success = Taltevan.C3.DeviceDrivers.Stm32.Stm32Programmer.ProgramVerifyAndRun((Components3.ICommunicationStreamRS232)comPort, (System.Action)null, filePath, flashOffset, statusHandler);
            }
            finally
            {
                // Close runs whether ProgramVerifyAndRun returns or throws, so the port is not
                // left open.
                comPort.Close();
            }

            return success;
        }

    }
}
