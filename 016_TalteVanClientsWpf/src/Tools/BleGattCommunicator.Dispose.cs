using System;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Tools
{
  internal partial class BleGattCommunicator : IDisposable
  {
    /// <summary>
    /// Ends the background runner and releases the device and its GATT service. Waiting readers
    /// and writers see the disposed state and return.
    /// </summary>
    public void Dispose()
    {
      lock (_syncLock)
      {
        if (_isDisposed)
          return;
        _isDisposed = true;
      }

      if (_device != null)
        _device.ConnectionStatusChanged -= _device_ConnectionStatusChanged;
      ForceDisposeGattServices();
      _device?.Dispose();
      _device = null;
      // Wakes the runner so it sees the disposed state at once.
      GlobalUtilities.SetEventIgnoreDisposedError(_gattOperationReadyForProcessing);
      _gattOperationReadyForProcessing.Dispose();
    }

    /// <summary>
    /// Drops the GATT service and its characteristics (their handlers first), so a reconnect
    /// starts from scratch. The device itself is kept.
    /// </summary>
    private void ForceDisposeGattServices()
    {
      if (_receiveDataFromDeviceCharacteristic != null)
        _receiveDataFromDeviceCharacteristic.ValueChanged -= _receiveDataFromDeviceCharacteristic_ValueChanged;
      if (_receiveCreditsFromDeviceCharacteristic != null)
        _receiveCreditsFromDeviceCharacteristic.ValueChanged -= _receiveCreditsFromDeviceCharacteristic_ValueChanged;
      _receiveDataFromDeviceCharacteristic = null;
      _receiveCreditsFromDeviceCharacteristic = null;
      _sendDataToDeviceCharacteristic = null;
      _sendCreditsToDeviceCharacteristic = null;
      _gattDeviceService?.Dispose();
      _gattDeviceService = null;
    }
  }
}
