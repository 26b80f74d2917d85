// Stand-in for InTheHand.Net.BluetoothAddress (32feet.NET): a
// Bluetooth device address held as a 48-bit number.
namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly long _address;

        public BluetoothAddress(long address)
        {
            _address = address;
        }

        public long ToInt64()
        {
            return _address;
        }
    }
}
