using System;

namespace TalteVan.Framework.QualityControl
{
  /// <summary>
  /// Flags a point measurement whose average rod tilt exceeds the user threshold.
  /// </summary>
  public class SmartQCWadingRodAngle
  {
    public static Data.Calculations.QualityControlWarnings CheckForLargeWadingRodAngleWarning(
      SmartQCUserSettings smartQCUserSettings,
      Data.PointMeasurement pointMeasurement)
    {
      // Large wading rod angles indicate a vertically unevenly-distributed flow condition. Flow will tend to be
      // non-uniformly (un-) distributed around the head of the rod, resulting in a higher momentum force exerted
      // on one side.
      var qualityControlWarning = Data.Calculations.QualityControlWarnings.None;
      // A NaN threshold disables the check.
      if (double.IsNaN(smartQCUserSettings.WadingRodAngleThreshold))
        return qualityControlWarning;
      // Tilt direction does not matter, only its size.
      var wadingRodAngle = Math.Abs(pointMeasurement.SampleStatistics.Tilt.Average);
      if (wadingRodAngle > smartQCUserSettings.WadingRodAngleThreshold)
        qualityControlWarning |= Data.Calculations.QualityControlWarnings.LargeWadingRodAngle;
      return qualityControlWarning;
    }
  }
}
