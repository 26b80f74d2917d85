/*
 * Holds the result of one successful device probe: the device's serial number and the COM port
 * number and baud rate at which it answered.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public class ConnectionInfo
    {
        public string SerialNumber { get; private set; }
        public int ComportNumber { get; private set; }
        public int BaudRate { get; private set; }

        public ConnectionInfo(string serialNumber, int comportNumber, int baudRate)
        {
            SerialNumber = serialNumber;
            ComportNumber = comportNumber;
            BaudRate = baudRate;
        }
    }
}
