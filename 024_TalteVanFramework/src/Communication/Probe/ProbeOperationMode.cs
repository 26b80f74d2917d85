/*
 * Probe operation modes, each pinned to an explicit integer value.
 */
namespace TalteVan.Framework.Communication.Probe
{
    public enum ProbeOperationMode
    {
        Off = 0,
        Diagnostics = 1,
        DataCollection = 2,
        ForceFirmwareUpgrade = 3
    }
}
