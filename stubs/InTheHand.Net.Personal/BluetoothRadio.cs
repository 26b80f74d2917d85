// Stand-in for InTheHand.Net.Bluetooth.BluetoothRadio and BluetoothService (32feet.NET).
// This build has no Bluetooth stack: no radio is ever found.
using System;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothRadio
    {
        /// <summary>
        /// False: no Bluetooth radio is available to this build.
        /// </summary>
        public static bool IsSupported => false;
    }

    public static class BluetoothService
    {
        /// <summary>
        /// The Serial Port Profile service class id.
        /// </summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}
