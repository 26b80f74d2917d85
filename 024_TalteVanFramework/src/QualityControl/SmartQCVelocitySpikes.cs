/*
 * Detects velocity spikes in point-measurement samples and judges whether too many were removed.
 * GetVelocityMaskForSpikes sorts each axis, takes the lower and upper quartiles, and builds fences
 * on each axis from the interquartile range. A sample is marked when any of its three components
 * falls outside that axis's fences. CheckForVelocitySpikePercentWarning counts removed samples as
 * the difference between the original and despiked counts and compares it with a percentage of the
 * original count.
 */
using System.Linq;

namespace TalteVan.Framework.QualityControl
{
  internal class SmartQCVelocitySpikes
  {
    public static Data.Calculations.QualityControlWarnings CheckForVelocitySpikePercentWarning(
      SmartQCUserSettings smartQCUserSettings,
      Data.PointMeasurement pointMeasurement)
    {
      var qualityControlWarning = Data.Calculations.QualityControlWarnings.None;
      if (double.IsNaN(smartQCUserSettings.PercentOfSpikesThreshold))
        return qualityControlWarning;
      var originalSampleCount = pointMeasurement.SampleStatistics.OriginalVelocity.X.Count;
      var despikedSampleCount = pointMeasurement.SampleStatistics.DespikedVelocity.X.Count;
      var spikeCount = originalSampleCount - despikedSampleCount;
      // The percentage becomes a sample count and is truncated, so 5 percent of 250 samples gives
      // 12.5, cast to 12, and the warning is raised once 13 or more samples were removed.
      var thresholdCount = (int)(smartQCUserSettings.PercentOfSpikesThreshold * originalSampleCount / 100.0);
      if (spikeCount > thresholdCount)
        qualityControlWarning |= Data.Calculations.QualityControlWarnings.TooManyVelocitySpikes;
      return qualityControlWarning;
    }

    public static bool[] GetVelocityMaskForSpikes(double[] velX, double[] velY, double[] velZ)
    {
      var sampleSize = velX.Length;
      var velMask = new bool[sampleSize];
      // Below the minimum sample size the mask stays all false, so no sample is treated as a
      // spike.
      if (sampleSize >= SmartQCConstants.MinPointsToEnableSpikeFiltering)
      {
        SetVelocityMaskSpikeLimits(velX, velY, velZ, out var lowerLimit, out var upperLimit);
        for (var i = 0; i < sampleSize; i++)
        {
          if (velX[i] < lowerLimit.X || velY[i] < lowerLimit.Y || velZ[i] < lowerLimit.Z ||
              velX[i] > upperLimit.X || velY[i] > upperLimit.Y || velZ[i] > upperLimit.Z)
            velMask[i] = true;
        }
      }
      return velMask;
    }

    private static void SetVelocityMaskSpikeLimits(double[] velX, double[] velY, double[] velZ,
      out Data.XyzData lowerLimit, out Data.XyzData upperLimit)
    {
      var sampleSize = velX.Length;
      var velXSorted = velX.OrderBy(v => v).ToArray();
      var velYSorted = velY.OrderBy(v => v).ToArray();
      var velZSorted = velZ.OrderBy(v => v).ToArray();
      // Quartiles are picked by position in the sorted arrays: for 20 samples iQ1 is 4 and iQ3 is
      // 14, and each axis is sorted on its own.
      var iQ1 = sampleSize / 4 - 1;
      var iQ3 = 3 * sampleSize / 4 - 1;
      var interQuartileRange = new Data.XyzData(velXSorted[iQ3] - velXSorted[iQ1], velYSorted[iQ3] - velYSorted[iQ1],
        velZSorted[iQ3] - velZSorted[iQ1]);
      SetVelocityMaskFences(interQuartileRange.X, velXSorted[iQ1], velXSorted[iQ3], out var lowerFenceX,
        out var upperFenceX);
      SetVelocityMaskFences(interQuartileRange.Y, velYSorted[iQ1], velYSorted[iQ3], out var lowerFenceY,
        out var upperFenceY);
      SetVelocityMaskFences(interQuartileRange.Z, velZSorted[iQ1], velZSorted[iQ3], out var lowerFenceZ,
        out var upperFenceZ);
      lowerLimit = new Data.XyzData(lowerFenceX, lowerFenceY, lowerFenceZ);
      upperLimit = new Data.XyzData(upperFenceX, upperFenceY, upperFenceZ);
    }

    private static void SetVelocityMaskFences(double interQuartileRange, double quartile1, double quartile3,
      out double lowerFence, out double upperFence)
    {
      // With a wide spread the fences sit two IQRs beyond the quartiles: Q1 0.40 and Q3 0.50 give
      // an IQR of 0.10 and fences of 0.20 and 0.70. A narrow spread falls back to a fixed margin
      // of 0.03, and at an IQR of exactly 0.015 both rules give the same 0.03 margin.
      if (interQuartileRange > 0.015)
      {
        lowerFence = quartile1 - interQuartileRange * 2.0;
        upperFence = quartile3 + interQuartileRange * 2.0;
      }
      else
      {
        lowerFence = quartile1 - 0.03;
        upperFence = quartile3 + 0.03;
      }
    }
  }
}
