/*
 * Download conflict choices: keep both, skip or overwrite, numbered 0 to 2.
 */
namespace TalteVan.UI.Views.Device.DownloadOptions
{
  public enum DownloadConflictResolution
  {
    KeepBoth = 0,
    Skip = 1,
    Overwrite = 2,
  }
}
