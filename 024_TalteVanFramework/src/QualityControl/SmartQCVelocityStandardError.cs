/*
 * Flags a point measurement whose despiked X-velocity standard error exceeds a threshold that
 * adapts to the whole section. When enough stations have a velocity method, the section's mean
 * despiked standard deviation is added to the user threshold, and the result is capped at a
 * maximum. The threshold is then lifted to a percentage of the point's mean X velocity if that is
 * larger.
 */
using System;
using System.Linq;

namespace TalteVan.Framework.QualityControl
{
  internal class SmartQCVelocityStandardError
  {
    public static Data.Calculations.QualityControlWarnings CheckForVelocityStandardErrorWarning(
      SmartQCUserSettings smartQCUserSettings, Data.PointMeasurement pointMeasurement, Data.DataFile dataFile)
    {
      // For discharge comparisons, high velocity standard error should indicate rough flow conditions and possibly a
      // need to take more samples. i.e., a high standard error should reduce our confidence in the discharge.
      var qualityControlWarning = Data.Calculations.QualityControlWarnings.None;
      if (double.IsNaN(smartQCUserSettings.VelocityStandardErrorThreshold))
        return qualityControlWarning;
      // The section adjustment and cap come before the velocity-percentage floor, so the floor on
      // the next line can push the threshold above the cap.
      var threshold = UpdateThreshold(dataFile, smartQCUserSettings.VelocityStandardErrorThreshold);
      if (pointMeasurement.Calculations.Velocity.X * SmartQCConstants.MaxStdErrorPercent / 100.0 > threshold)
        threshold = pointMeasurement.Calculations.Velocity.X * SmartQCConstants.MaxStdErrorPercent / 100.0;
      var despikedVelocityX = pointMeasurement.SampleStatistics.DespikedVelocity.X;
      // Standard error is the standard deviation over the square root of the sample count, so a
      // deviation of 0.2 from 100 samples gives 0.02. A result of exactly zero is flagged as well
      // as one above the threshold.
      var despikedVelocityStandardError = despikedVelocityX.StandardDeviation / Math.Sqrt(despikedVelocityX.Count);
      if (despikedVelocityStandardError == 0 || despikedVelocityStandardError > threshold)
        qualityControlWarning |= Data.Calculations.QualityControlWarnings.BadVelocityStandardError;
      // This second test uses the adjusted threshold and the series' own StandardError.
      if (despikedVelocityX.StandardError > threshold)
        qualityControlWarning |= Data.Calculations.QualityControlWarnings.BadVelocityStandardError;
      return qualityControlWarning;
    }

    public static double StandardErrorOfSection(Data.DataFile dataFile)
    {
      var count = 0;
      var sum = 0.0;
      foreach (var station in dataFile.Stations)
      {
        if (station.PointMeasurements == null)
          continue;
        foreach (var pointMeasurement in station.PointMeasurements)
        {
          sum += pointMeasurement.SampleStatistics.DespikedVelocity.X.StandardDeviation;
          ++count;
        }
      }
      // Averages the per-point standard deviations, not standard errors, and skips stations
      // without point measurements; NaN is returned when no point measurement exists.
      return count > 0 ? sum / count : double.NaN;
    }
    
    private static double UpdateThreshold(Data.DataFile dataFile, double threshold)
    {
      var validStationCount = dataFile.Stations.Where(s => s.VelocityMethod != Data.VelocityMethod.None).Count();
      if (validStationCount >= SmartQCConstants.MinStationsQCStats)
      {
        var stationError = StandardErrorOfSection(dataFile);
        // The section value is added to the threshold rather than replacing it, so 0.01 with a
        // section value of 0.03 becomes 0.04. A NaN section value fails this comparison and leaves
        // the threshold unchanged.
        if (stationError > threshold)
          threshold += stationError;
        if (threshold > SmartQCConstants.VelocityStandardErrorMaximumThreshold)
          threshold = SmartQCConstants.VelocityStandardErrorMaximumThreshold;
      }
      return threshold;
    }
  }
}
