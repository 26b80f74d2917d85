/*
 * Progress callback shapes: a percent alone, or a percent with a message and typed info.
 */
namespace TalteVan.UI.Mvvm.SharedModels.Device
{
  public delegate void ProgressReportCallback(double progressPercent);
  public delegate void ProgressReportCallback<T>(double progressPercent, string progressMessage, T info);
}
