using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Stationary.GpsProjectionLine
{
  public partial class GpsProjectionLineScreenModel
  {
    /// <summary>
    /// Shows the instrument's GPS fix as it arrives; the start and end of the line are taken from
    /// it by the dialog. Until both are taken they are undefined (NaN).
    /// </summary>
    public GpsProjectionLineScreenModel(C4ConnectionHolder c4ConnectionHolder) : base(Lang.Common_GpsProjectionLine)
    {
      _startLatitude = _startLongitude = _endLatitude = _endLongitude = double.NaN;
      _currentLatitude = _currentLongitude = double.NaN;
      InstrumentSamplesReader.Start(c4ConnectionHolder, () => _isDisposed, sample =>
      {
        CurrentLatitude = sample.gps.latitude_deg;
        CurrentLongitude = sample.gps.longtitude_deg;
        CurrentHdop = sample.gps.hdop_DOP;
        CurrentQuality = sample.gps.quality;
        CurrentSatelliteCount = sample.gps.sateliteCount;
        SampleCount++;
      });
    }
  }
}
