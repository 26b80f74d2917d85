using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Security.Cryptography;
using TalteVan.Localization;
using Windows.Storage.Streams;

namespace TalteVan.Clients.Wpf.Tools
{
  internal partial class BleGattCommunicator
  {
    private static readonly Guid ServiceId = new Guid("6E400001-B5A3-F393-E0A9-E50E24DCCA9E");
    private static readonly Guid SendDataToDeviceCharacteristicId = new Guid("6E400002-B5A3-F393-E0A9-E50E24DCCA9E");
    private static readonly Guid ReceiveDataFromDeviceCharacteristicId = new Guid("6E400003-B5A3-F393-E0A9-E50E24DCCA9E");
    private static readonly Guid SendCreditsToDeviceCharacteristicId = new Guid("6E400005-B5A3-F393-E0A9-E50E24DCCA9E");
    private static readonly Guid ReceiveCreditsFromDeviceCharacteristicId = new Guid("6E400004-B5A3-F393-E0A9-E50E24DCCA9E");
    public static readonly int PacketSize = 243;

    private BluetoothLEDevice _device;
    private GattDeviceService _gattDeviceService;
    private GattCharacteristic _receiveDataFromDeviceCharacteristic;
    private GattCharacteristic _sendDataToDeviceCharacteristic;
    private GattCharacteristic _receiveCreditsFromDeviceCharacteristic;
    private GattCharacteristic _sendCreditsToDeviceCharacteristic;
    private readonly AutoResetEvent _gattOperationReadyForProcessing;

    private const int SendReceiveBufferSize = 16384;

    private readonly CircularBuffer _receiveBuffer;
    private volatile int _receiveBufferCreditsCounter;

    private readonly CircularBuffer _sendBuffer;
    private volatile int _sendBufferCreditsCounter;

    private readonly object _syncLock;
    private bool _isDisposed;

    public BleGattCommunicator(long bluetoothAddress)
    {
      // Starts signalled so the first loop pass runs at once and reports the full 16384-byte
      // receive space.
      _gattOperationReadyForProcessing = new AutoResetEvent(initialState: true);

      _receiveBuffer = new CircularBuffer(SendReceiveBufferSize);
      // The receive counter starts at buffer capacity and grows only by bytes removed from the
      // buffer. So the credits granted never exceed free space, and a device that honours them
      // cannot overflow the receive buffer.
      _receiveBufferCreditsCounter = SendReceiveBufferSize;

      _sendBuffer = new CircularBuffer(SendReceiveBufferSize);

      _syncLock = new Object();

      try
      {
        // Can't await an async method in the constructor, but must wait for it to complete before we continue executing. The following will allow the async method to run on a thread
        // pool thread, and then wait for completion on the current thread.
        //   NOTE: Task.Run requires at minimum .Net 4.5. In .Net 4, it must be Task.Factory.StartNew(async () => ...,..,..).Unwrap
        Task.Run(async () => await ConnectAsync(bluetoothAddress, reconnect: false)).Wait();

        // ConnectAsync never throws, so a null device is the only failure detected here.
        if (_device == null)
        {
          throw new IOException(Lang.Common_BleConnectionFailedAndScanningStarted);
        }

        _device.ConnectionStatusChanged += _device_ConnectionStatusChanged;

        CommunicationStream = new C4CommunicationStream(this);

        new Thread(GattBackgroundRunner) { IsBackground = true }.Start();
      }
      catch (IOException)
      {
        Dispose();
        throw;
      }
    }

    public bool IsConnected
    {
      get { return _device?.ConnectionStatus == BluetoothConnectionStatus.Connected; }
    }

    public bool IsGattDeviceServiceAvailable
    {
      get { return _gattDeviceService != null; }
    }

    public CALDAREX.IO.ICommunicationStream CommunicationStream { get; set; }

    private bool IsSendCreditsToDeviceNeeded()
    {
      // Credits are granted in batches, only once at least half the receive buffer (8192 bytes) is
      // free. This keeps credit writes from following every small read.
      return _receiveBufferCreditsCounter >= (SendReceiveBufferSize / 2);
    }

    /// <summary>
    /// Background pump for one connection. It grants receive credits, sends queued data within the
    /// device's credits, and ends on disposal, disconnect or a failed write.
    /// </summary>
    private async void GattBackgroundRunner()
    {
      try
      {
        while (!_isDisposed)
        {
          // Will wait for _gattOperationReadyForProcessing notification but with timeout in case we're holding off due
          // to lack of credits.
          GlobalUtilities.WaitOneIgnoreDisposedError(_gattOperationReadyForProcessing, 2000);

          if (_isDisposed)
            break;

          if (!IsConnected)
            break;

          if (_device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            break;

          if (IsSendCreditsToDeviceNeeded())
          {
            // In order to transfer credits to other gatt side, we need to report the actual available buffer space we have
            int receivedBufferSpaceAvailable = _receiveBufferCreditsCounter;

            // To transfer long datatypes (e.g. int), we must convert the datatype to its individual bytes
            IBuffer oneOctetValue = CryptographicBuffer.CreateFromByteArray(BitConverter.GetBytes((UInt16)receivedBufferSpaceAvailable));

            // A null characteristic means the services were already released, for example after a
            // disconnect.
            if (_sendCreditsToDeviceCharacteristic == null)
            {
              ForceDisposeGattServices();
              break;
            }

            // Must wait for write to complete in order to avoid overlapping writes. Results in slower but complete writes
            GattCommunicationStatus status = await _sendCreditsToDeviceCharacteristic.WriteValueAsync(oneOctetValue, GattWriteOption.WriteWithoutResponse);
            if (status != GattCommunicationStatus.Success)
            {
              throw new IOException("Failed to send credits");
            }

            lock (_syncLock)
            {
              // Subtract the snapshot rather than zeroing the counter. ReadNow and ClearReadBuffer
              // may add credits between the snapshot and this lock, and those must still be
              // reported later. Example: snapshot 9000, then 300 bytes are read, so the counter
              // becomes 300, not 0.
              _receiveBufferCreditsCounter -= receivedBufferSpaceAvailable;
            }
          }

          // At this point, we've reported our own available buffer space to the other gatt side if needed. If we have data
          // in our send buffer, we can now send some. What we send will depend on the transfer credits that the other
          // gatt side provided.
          if (_sendBuffer.ContentLength == 0
            || _sendBufferCreditsCounter < PacketSize)
            continue;

          byte[] sendBuffer = null;
          lock (_syncLock)
          {
            int bytesToSend = PacketSize;
            if (bytesToSend > _sendBufferCreditsCounter)
              bytesToSend = _sendBufferCreditsCounter;
            if (bytesToSend > _sendBuffer.ContentLength)
              bytesToSend = _sendBuffer.ContentLength;
            if (bytesToSend > 0)
            {
              sendBuffer = new byte[bytesToSend];
              _sendBuffer.Read(sendBuffer, 0, bytesToSend);
              // Credits are spent under the lock before the write. The credit notification handler
              // adds to the same counter from another thread.
              _sendBufferCreditsCounter -= bytesToSend;
            }
          }

          if (sendBuffer != null)
          {
            IBuffer dataPacket = CryptographicBuffer.CreateFromByteArray(sendBuffer);

            if (_sendDataToDeviceCharacteristic == null)
            {
              ForceDisposeGattServices();
              break;
            }

            // Must wait for write to complete in order to avoid overlapping writes. Results in slower but complete writes
            GattCommunicationStatus status = await _sendDataToDeviceCharacteristic.WriteValueAsync(dataPacket, GattWriteOption.WriteWithoutResponse);
            if (status != GattCommunicationStatus.Success)
            {
              throw new IOException("Failed to send data");
            }
          }

          // As long as there's items to send the thread won't sleep.
          if (_sendBuffer.ContentLength > 0)
          {
            // Re-signalling keeps the loop going without waiting while queued data remains.
            _gattOperationReadyForProcessing.Set();
          }
        }
      }
      catch (IOException)
      {
        ForceDisposeGattServices();
      }
      catch (ObjectDisposedException)
      {
        // Nothing to retry, break out of loop and thread will die
        ForceDisposeGattServices();
      }
    }

    private async Task ConnectAsync(long bluetoothAddress, bool reconnect)
    {
      // Connect to the service (device could be in range but not turned on, or something else)
      try
      {
        _device = await BluetoothLEDevice.FromBluetoothAddressAsync((UInt64)bluetoothAddress);
        if (_device == null)
        {
          throw new Exception("Failed to connect. Device is null.");
        }

        GattDeviceServicesResult services = await _device.GetGattServicesForUuidAsync(ServiceId, BluetoothCacheMode.Uncached);
        if (services.Status != GattCommunicationStatus.Success)
        {
          throw new Exception("Failed to connect. Services is null.");
        }

        // An empty service list throws here. Missing characteristics make First throw below. Both
        // land in the catch-all.
        _gattDeviceService = services.Services[0];
        if (_gattDeviceService == null)
        {
          throw new Exception("Failed to get GATT service.");
        }

        // List all characteristics for our service so we can locate the characteristics we're interested in.
        GattCharacteristic[] characteristics = (await _gattDeviceService.GetCharacteristicsAsync()).Characteristics.ToArray();

        _sendDataToDeviceCharacteristic = characteristics.First(x => x.Uuid == SendDataToDeviceCharacteristicId);
        _sendCreditsToDeviceCharacteristic = characteristics.First(x => x.Uuid == SendCreditsToDeviceCharacteristicId);
        _receiveDataFromDeviceCharacteristic = characteristics.First(x => x.Uuid == ReceiveDataFromDeviceCharacteristicId);
        _receiveCreditsFromDeviceCharacteristic = characteristics.First(x => x.Uuid == ReceiveCreditsFromDeviceCharacteristicId);

        _receiveDataFromDeviceCharacteristic.GetAllDescriptors();

        // Enable notifications on the descriptor. The gatt value changed event will not be triggered until
        // notification is enabled.
        GattCommunicationStatus status1 = await _receiveDataFromDeviceCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
        if (status1 != GattCommunicationStatus.Success)
        {
          throw new Exception("Failed to connect.");
        }
        _receiveDataFromDeviceCharacteristic.ValueChanged += _receiveDataFromDeviceCharacteristic_ValueChanged;

        // Enable notifications on the descriptor. The gatt value changed event will not be triggered until
        // notification is enabled.
        GattCommunicationStatus status2 = await _receiveCreditsFromDeviceCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
        if (status2 != GattCommunicationStatus.Success)
        {
          throw new Exception("Failed to connect.");
        }

        // Notifications are enabled before this read, but the handler is attached only after it.
        // The read sets the counter outright and the handler adds to it. Attaching first would let
        // this assignment overwrite credits already added.
        GattReadResult readValueResult = await _receiveCreditsFromDeviceCharacteristic.ReadValueAsync();
        CryptographicBuffer.CopyToByteArray(readValueResult.Value, out byte[] value);
        // The credit value must be at least two bytes long and is read in machine byte order.
        UInt16 valueAsShort = BitConverter.ToUInt16(value, 0);
        _sendBufferCreditsCounter = valueAsShort;
        _receiveCreditsFromDeviceCharacteristic.ValueChanged += _receiveCreditsFromDeviceCharacteristic_ValueChanged;
      }
      catch (Exception)
      {
        // Exceptions are always swallowed. On a first connect, the constructor's null-device check
        // is the only failure test.
        if (reconnect)
        {
          // Release resources
          ForceDisposeGattServices();
        }
      }
    }

    public void Reconnect(long bluetoothAddress)
    {
      Task.Run(async () => await ConnectAsync(bluetoothAddress, reconnect: true)).Wait();
      if (_gattDeviceService == null)
      {
        return;
      }

      // The new connection starts with the current free receive space to report.
      lock (_syncLock)
      {
        _receiveBufferCreditsCounter = _receiveBuffer.FreeSpace;
      }
      new Thread(GattBackgroundRunner) { IsBackground = true }.Start();
    }

    private void _receiveCreditsFromDeviceCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
    {
      lock (_syncLock)
      {
        CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out byte[] value);
        UInt16 valueAsShort = BitConverter.ToUInt16(value, 0);
        // Credits from the device accumulate. They are only spent by the background loop.
        _sendBufferCreditsCounter += valueAsShort;

        // Wake the sender only if there is something to send.
        if (_sendBuffer.ContentLength > 0)
        {
          _gattOperationReadyForProcessing.Set();
        }
      }
    }

    private void _receiveDataFromDeviceCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
    {
      lock (_syncLock)
      {
        CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out byte[] value);
        // Written under the lock, because readers take data and adjust credits under the same
        // lock.
        _receiveBuffer.Write(value, 0, value.Length);
      }
    }

    private void _device_ConnectionStatusChanged(BluetoothLEDevice sender, object args)
    {
      if (_device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
      {
        // When the device is disconnected, GATT services cannot be used anymore.
        ForceDisposeGattServices();
      }
    }

    private class C4CommunicationStream : CALDAREX.IO.ICommunicationStream
    {
      private readonly BleGattCommunicator _communicator;

      public C4CommunicationStream(BleGattCommunicator communicator)
      {
        _communicator = communicator;
      }

      public int BytesInReadBuffer
      {
        get { return _communicator._receiveBuffer.ContentLength; }
      }

      public int BytesInWriteBuffer
      {
        get { return _communicator._sendBuffer.ContentLength; }
      }

      public int ReadBuffer(byte[] buffer, int offset, int count)
      {
        // Returns the requested count. It polls in 10 ms waits until that many bytes have been
        // copied or the communicator is disposed.
        int result = count;

        while (!_communicator._isDisposed && count > 0)
        {
          int bytesRead = ReadNow(buffer, offset, count);
          offset += bytesRead;
          count -= bytesRead;

          if (count > 0)
            WaitForData(1, 10);
        }

        return result;
      }

      public int ReadNow(byte[] buffer, int offset, int count)
      {
        // Unlocked fast path for an empty buffer. The lock is only taken when there is data.
        if (_communicator._receiveBuffer.ContentLength == 0)
          return 0;

        int result;

        lock (_communicator._syncLock)
        {
          result = Math.Min(count, _communicator._receiveBuffer.ContentLength);
          _communicator._receiveBuffer.Read(buffer, offset, result);
          // Every byte consumed frees buffer space and becomes a credit to grant to the device.
          _communicator._receiveBufferCreditsCounter += result;
        }

        // If credits counter is high enough, we will need to do another gatt operation (e.g. notify GATT side of available credits).
        if (_communicator.IsSendCreditsToDeviceNeeded())
          GlobalUtilities.SetEventIgnoreDisposedError(_communicator._gattOperationReadyForProcessing);

        return result;
      }

      public void ClearReadBuffer()
      {
        lock (_communicator._syncLock)
        {
          int bytesToDrop = _communicator._receiveBuffer.ContentLength;
          _communicator._receiveBuffer.DropData(bytesToDrop);
          // Dropped bytes free space just like read bytes, so they also become credits.
          _communicator._receiveBufferCreditsCounter += bytesToDrop;
        }

        // If credits counter is high enough, we will need to do another gatt operation (e.g. notify GATT side of available credits).
        if (_communicator.IsSendCreditsToDeviceNeeded())
          GlobalUtilities.SetEventIgnoreDisposedError(_communicator._gattOperationReadyForProcessing);
      }

      public bool WaitForData(int bytesToWaitFor, int timeoutInMilliseconds)
      {
        // Sleep / poll until bufferToWaitFor or timeout (whichever comes first)
        var start = DateTime.UtcNow;
        var end = start.AddMilliseconds(timeoutInMilliseconds);
        var currentTime = DateTime.UtcNow;
        // Checking start <= currentTime ends the wait if the clock moves backward.
        while (!_communicator._isDisposed && start <= currentTime && currentTime < end && _communicator._receiveBuffer.ContentLength < bytesToWaitFor)
        {
          Thread.Sleep(1);

          currentTime = DateTime.UtcNow;
        }

        return (_communicator._receiveBuffer.ContentLength >= bytesToWaitFor);
      }

      public void WriteBuffer(byte[] buffer, int offset, int count)
      {
        while (!_communicator._isDisposed && count > 0)
        {
          lock (_communicator._syncLock)
          {
            // Writes at most the free space. When the buffer is full this writes nothing, and the
            // loop sleeps 50 ms and retries.
            int dataToWrite = Math.Min(count, _communicator._sendBuffer.FreeSpace);
            _communicator._sendBuffer.Write(buffer, offset, dataToWrite);
            offset += dataToWrite;
            count -= dataToWrite;
          }

          // Wake the background loop so the new data can go out.
          GlobalUtilities.SetEventIgnoreDisposedError(_communicator._gattOperationReadyForProcessing);

          if (count > 0)
            Thread.Sleep(50);
        }
      }

      public void FlushWriteBuffer()
      {
        // Done once everything has left the send buffer. The last packet may still be in its
        // write.
        while (!_communicator._isDisposed && _communicator._sendBuffer.ContentLength > 0)
        {
          Thread.Sleep(50);
        }
      }

      public void ClearWriteBuffer()
      {
        // Send credits are untouched, because they track the device's buffer, not this one.
        lock (_communicator._syncLock)
        {
          int bytesToDrop = _communicator._sendBuffer.ContentLength;
          _communicator._sendBuffer.DropData(bytesToDrop);
        }
      }

      public int ReceivedByteCount
      {
        get { return (int)_communicator._receiveBuffer.TotalBytesWrittenToBuffer; }
      }

      public int TransmittedByteCount
      {
        get { return (int)_communicator._sendBuffer.TotalBytesReadFromBuffer; }
      }
    }
  }
}
