// Stand-in for WinUsbNet (WinUSB device access): WinUsbManager lists
// the USB devices of an interface class. This build has no WinUSB driver, so the list is always
// empty.
using System;
using System.Collections.Generic;

namespace WinUsbNet
{
    public class WinUsbManager
    {
        public WinUsbManager(Guid deviceInterfaceGuid)
        {
            DeviceInterfaceGuid = deviceInterfaceGuid;
            UsbDevices = new List<WinUsbDevice>();
        }

        public Guid DeviceInterfaceGuid { get; }

        public IList<WinUsbDevice> UsbDevices { get; }
    }
}
