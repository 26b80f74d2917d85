/*
 * Three calibration data sources valued 0 to 2; RealTime is the default.
 */
namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public enum CompassCalibrationDataType
    {
        RealTime,
        FromDevice,
        FullCalibrationData,
    }
}
