// Stand-in for InTheHand.Net.Sockets.BluetoothClient and BluetoothDeviceInfo (32feet.NET).
// Without a Bluetooth stack no device is in range and no connection can
// be opened.
using System;
using System.Net.Sockets;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress deviceAddress, string deviceName)
        {
            DeviceAddress = deviceAddress;
            DeviceName = deviceName;
        }

        public BluetoothAddress DeviceAddress { get; }

        public string DeviceName { get; }
    }

    public class BluetoothClient : IDisposable
    {
        public Socket Client { get; private set; }

        /// <summary>
        /// Finds no device: there is no radio to scan with.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevicesInRange()
        {
            return new BluetoothDeviceInfo[0];
        }

        public void Connect(BluetoothAddress address, Guid service)
        {
            throw new SocketException((int)SocketError.HostUnreachable);
        }

        public NetworkStream GetStream()
        {
            throw new InvalidOperationException("Not connected.");
        }

        public void Dispose()
        {
            Client?.Dispose();
            Client = null;
        }
    }
}
