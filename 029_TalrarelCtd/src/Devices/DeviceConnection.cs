// Stand-in for the instrument connection: the CTD devices and the link to them are hardware
// these machines lack. No device is ever found, and a command sent to one fails as a lost
// connection would.
using System.Collections.Generic;
using System.IO;

namespace Talrarel.Ctd.Devices
{
    internal sealed class DeviceConnection
    {
        private DeviceConnection(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }

        /// <summary>Devices connected now, with or without firmware.</summary>
        public static IList<DeviceConnection> FindConnectedDevices()
        {
            return new DeviceConnection[0];
        }

        public DeviceStatusImmutable ReadStatus()
        {
            throw NotConnected();
        }

        /// <summary>Reads the files not downloaded yet into the folder; returns their paths.</summary>
        public IList<string> DownloadNewFiles(string folder)
        {
            throw NotConnected();
        }

        public void FormatMemory()
        {
            throw NotConnected();
        }

        public void UpgradeFirmware(byte[] firmware)
        {
            throw NotConnected();
        }

        public void ResetFactoryDefaults()
        {
            throw NotConnected();
        }

        public void WriteConfiguration(IDictionary<string, string> values)
        {
            throw NotConnected();
        }

        private IOException NotConnected()
        {
            return new IOException("Device " + SerialNumber + " is not connected.");
        }
    }
}
