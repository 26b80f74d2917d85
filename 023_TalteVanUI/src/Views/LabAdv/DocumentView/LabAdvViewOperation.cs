/*
 * LabAdv view operations: data collection and the three pressure sensor calibration stages.
 */
namespace TalteVan.UI.Views.LabAdv.DocumentView
{
  public enum LabAdvViewOperation
  {
    DataCollection               = 0,
    PrePressureSensorCalibration = 1,
    PressureSensorCalibration    = 2,
    PostPressureSensorCalibration= 3,
  }
}
