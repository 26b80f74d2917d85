// Stand-in for the Windows Runtime Bluetooth LE API (Windows.Devices.Bluetooth and its
// GenericAttributeProfile and Advertisement namespaces). The internal Bluetooth LE radio is an
// operating system feature that only Windows offers: here no advertisement is ever received and
// no device answers at an address, so the RSQ program's internal-BLE connection reports that it
// cannot connect.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected,
        Connected
    }

    public enum BluetoothCacheMode
    {
        Cached,
        Uncached
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        private BluetoothLEDevice()
        {
        }

        /// <summary>Null: no device answers.</summary>
        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress) => Task.FromResult<BluetoothLEDevice>(null);

        /// <summary>
        /// Always Disconnected here, whereas on Windows the device reports its live link state.
        /// </summary>
        public BluetoothConnectionStatus ConnectionStatus => BluetoothConnectionStatus.Disconnected;

        /// <summary>
        /// Handlers are dropped, so this event is never raised here, unlike Windows, which raises
        /// it when the link comes up or goes down.
        /// </summary>
        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Always Unreachable with no services here, without contacting any device, whereas Windows
        /// queries the device.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid, BluetoothCacheMode cacheMode) =>
            Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, new GattDeviceService[0]));

        public void Dispose()
        {
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success,
        Unreachable,
        ProtocolError,
        AccessDenied
    }

    public enum GattWriteOption
    {
        WriteWithResponse,
        WriteWithoutResponse
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None,
        Notify,
        Indicate
    }

    public sealed class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public sealed class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(GattCommunicationStatus status, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Status = status;
            Characteristics = characteristics;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    /// <summary>No device gives out services here, so none is ever created.</summary>
    public sealed class GattDeviceService : IDisposable
    {
        private GattDeviceService()
        {
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync() =>
            Task.FromResult(new GattCharacteristicsResult(GattCommunicationStatus.Unreachable, new GattCharacteristic[0]));

        public void Dispose()
        {
        }
    }

    public sealed class GattReadResult
    {
        internal GattReadResult(GattCommunicationStatus status, IBuffer value)
        {
            Status = status;
            Value = value;
        }

        public GattCommunicationStatus Status { get; }
        public IBuffer Value { get; }
    }

    public sealed class GattValueChangedEventArgs
    {
        private GattValueChangedEventArgs()
        {
        }

        public IBuffer CharacteristicValue { get; private set; }
    }

    /// <summary>No device gives out characteristics here, so none is ever created.</summary>
    public sealed class GattCharacteristic
    {
        private GattCharacteristic()
        {
        }

        public Guid Uuid { get; private set; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged
        {
            add { }
            remove { }
        }

        public IReadOnlyList<object> GetAllDescriptors() => new object[0];

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value) =>
            Task.FromResult(GattCommunicationStatus.Unreachable);

        /// <summary>
        /// Reading, writing and configuring notifications all end Unreachable here with no data,
        /// whereas on Windows they reach the device and report its answer.
        /// </summary>
        public Task<GattReadResult> ReadValueAsync() => Task.FromResult(new GattReadResult(GattCommunicationStatus.Unreachable, null));

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption) =>
            Task.FromResult(GattCommunicationStatus.Unreachable);
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode
    {
        Passive,
        Active
    }

    public sealed class BluetoothLEAdvertisement
    {
        public string LocalName { get; set; }
    }

    public sealed class BluetoothLEAdvertisementReceivedEventArgs
    {
        private BluetoothLEAdvertisementReceivedEventArgs()
        {
        }

        public BluetoothLEAdvertisement Advertisement { get; private set; }
        public ulong BluetoothAddress { get; private set; }
    }

    /// <summary>Listens, but no advertisement ever arrives.</summary>
    public sealed class BluetoothLEAdvertisementWatcher
    {
        public BluetoothLEScanningMode ScanningMode { get; set; }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received
        {
            add { }
            remove { }
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
