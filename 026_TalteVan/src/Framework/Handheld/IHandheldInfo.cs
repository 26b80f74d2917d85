/*
 * Read-only serial numbers and board details of a handheld.
 */
namespace TalteVan.Framework.Handheld
{
    public interface IHandheldInfo
    {
        string SerialNumber { get; }
        string BoardsInfo { get; }
        string CpuSerialNumber { get; }
    }
}
