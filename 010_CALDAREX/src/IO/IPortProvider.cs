/*
 * Lists serial and modem port names, and opens or closes serial ports; flow control stays off
 * unless requested.
 */
using Xml = System.Xml;

namespace CALDAREX.IO
{
    public interface IPortProvider
    {
        string[] EnumSerialPorts();
        string[] EnumBleModemPorts();
        string[] EnumS24ModemPorts();

        ICommunicationStreamRS232 OpenSerialPort(string portName, int baudRate, bool flowControl = false);
        void ClosePort(ICommunicationStream port);
    }
}
