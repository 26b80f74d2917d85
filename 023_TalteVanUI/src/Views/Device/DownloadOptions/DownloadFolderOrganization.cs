/*
 * Download folder layouts: same as device, by device serial number, or flat.
 */
namespace TalteVan.UI.Views.Device.DownloadOptions
{
  public enum DownloadFolderOrganization
  {
    SameAsDevice = 0,
    ByDeviceSerialNumber = 1,
    Flat = 2,
  }
}
