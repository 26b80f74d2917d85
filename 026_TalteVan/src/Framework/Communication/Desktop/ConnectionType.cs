/*
 * Lists the link kinds: none, USB or Bluetooth.
 */
namespace TalteVan.Framework.Communication.Desktop
{
    public enum ConnectionType
    {
        None,
        Usb,
        Bluetooth
    }
}
