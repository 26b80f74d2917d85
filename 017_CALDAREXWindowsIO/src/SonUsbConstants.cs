namespace CALDAREX.Windows.IO
{
    /// <summary>
    /// Constants as they come in from the C++
    /// </summary>
    public class SonUsbConstants
    {
        /// <summary>
        /// USB vendor id used with EnumUsbPorts together with the product ids below.
        /// </summary>
        public const ushort VID_TALRAREL = 0x1695;

        public const ushort PID_Taltevan_Ble_Dongle = 0xA004;
        public const ushort PID_Taltevan_S24_Dongle = 0xA0F6;
    }
}
