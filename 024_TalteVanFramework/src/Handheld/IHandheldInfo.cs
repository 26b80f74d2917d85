/*
 * Read-only identity strings: unit serial, boards info and CPU serial.
 */
using CALDAREX;

namespace TalteVan.Framework.Handheld
{
    public interface IHandheldInfo
    {
        string SerialNumber { get; }
        string BoardsInfo { get; }
        string CpuSerialNumber { get; }
    }
}
