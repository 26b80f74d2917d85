/*
 * Link states, including the ProbeDirect mode set by SystemCommand.
 */
namespace TalteVan.Framework.Communication.Desktop
{
    public enum DesktopCommunicatorMode
    {
        Off,
        CommunicationOn,
        BluetoothToProbeDirectOn
    }
}
