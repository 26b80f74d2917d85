namespace TalteVan.Framework.FlowCalculations
{
  using System.Collections.Generic;
  using System.Linq;
  using Configuration;
  using Data;
  using Data.Calculations;
  using QualityControl;

  public class ComputeStation
  {
    /// <summary>
    /// Overall function to calculate all properties of a station
    /// </summary>
    /// <param name="dataCollectionConfiguration">data collection configuration to use</param>
    /// <param name="station">station to compute</param>
    public static void ComputeStationAll(DataCollectionConfiguration dataCollectionConfiguration, Station station)
    {
      // With either input missing nothing is computed; existing station values are cleared only
      // when the station and its calculations object exist.
      if (station == null || dataCollectionConfiguration == null)
      {
        if (station != null && station.Calculations != null)
        {
          station.Calculations.ClearValues();
        }

        return;
      }

      if (station.Calculations == null)
      {
        return;
      }

      // Point measurements are recomputed before the station check, so they are refreshed even
      // when the station itself has failed validation.
      foreach (PointMeasurement measurement in station.PointMeasurements)
      {
        if (measurement.Calculations.Warnings.ValidationFailed())
        {
          // Don't compute failed measurements
          continue;
        }

        FlowCalculationsPointMeasurement.ComputePointMeasurement(dataCollectionConfiguration, measurement);
      }

      // A failed station returns before ClearValues, so it keeps whatever values it already held.
      if (station.Calculations.Warnings.ValidationFailed())
      {
        // Don't compute failed stations
        return;
      }

      // Values are cleared before the mode check, so in General mode, which reads its point
      // measurements instead, the station ends up with no computed results.
      station.Calculations.ClearValues();

      if (dataCollectionConfiguration.DataCollectionMode != DataCollectionMode.Discharge)
      {
        return;
      }

      // Velocity is computed first; the other station values do not depend on it and could be
      // reordered.
      ComputeStationVelocity(dataCollectionConfiguration.Discharge.DischargeEquation, station);
      station.Calculations.Snr = ComputeStationSnr(station);
      station.Calculations.Temperature = ComputeStationTemperature(station);
      station.Calculations.VelocityAngle = ComputeStationVelocityAngle(station);
      station.Calculations.Tilt = ComputeStationTilt(station);
      station.Calculations.Spikes = ComputeStationSpikes(station);
      station.Calculations.VelocityStandardError = ComputeStationVelocityStandardError(station);
      station.Calculations.BoundaryAvoidance = ComputeStationBoundary(station);
      station.Calculations.Samples = ComputeStationNumberOfSamples(station);
    }

    /// <summary>
    /// Computes the best/worst boundary avoidance as computed from the point measurements at this station.
    /// </summary>
    private static BoundaryAvoidanceStatus ComputeStationBoundary(Station station)
    {
      // Undefined is returned for a station with no point measurements.
      BoundaryAvoidanceStatus boundary = BoundaryAvoidanceStatus.Undefined;
      if (station.PointMeasurements.Any())
      {
        var boundaries = station.PointMeasurements.Select(m => m.Calculations.BoundaryAvoidance);
        boundary = FlowCalculationsUtil.WorstBoundaryAvoidanceStatus(boundaries);
      }

      return boundary;
    }

    /// <summary>
    /// Computes number of points at this station
    /// </summary>
    private static int ComputeStationNumberOfSamples(Station station)
    {
      int samples = 0;
      // A station with no point measurements reports zero samples.
      if (station.PointMeasurements.Any())
      {
        IEnumerable<int> theSampleCounts = station.PointMeasurements.Select(m => m.Calculations.Samples);
        samples = theSampleCounts.Sum();
      }

      return samples;
    }

    /// <summary>
    /// Computes average signal to noise ratios as computed from the point measurements at this station.
    /// </summary>
    private static BeamData ComputeStationSnr(Station station)
    {
      // Each beam is averaged separately across the point measurements, so the result keeps one
      // value per beam.
      BeamData overallAverage = BeamData.UndefinedValue;
      if (station.PointMeasurements.Any())
      {
        var snrs = station.PointMeasurements.Select(m => m.Calculations.Snr).ToArray();
        overallAverage = new BeamData(
          SmartQCSnr.Mean(snrs.Select(b => b.Beam0)),
          SmartQCSnr.Mean(snrs.Select(b => b.Beam1)),
          SmartQCSnr.Mean(snrs.Select(b => b.Beam2)));
      }

      return overallAverage;
    }

    /// <summary>
    /// Count the total number of "spikes" of this station.
    /// </summary>
    private static int ComputeStationSpikes(Station station)
    {
      // A station with no point measurements reports zero spikes.
      int spikes = 0;
      if (station.PointMeasurements.Any())
      {
        var spikeCounts = station.PointMeasurements.Select(m => m.Calculations.Spikes);
        spikes = spikeCounts.Sum();
      }

      return spikes;
    }

    /// <summary>
    /// Computes average temperature as computed from the point measurements at this station.
    /// </summary>
    private static double ComputeStationTemperature(Station station)
    {
      // NaN is returned for a station with no point measurements; a NaN in any measurement also
      // makes the mean NaN.
      double overallAverage = double.NaN;
      if (station.PointMeasurements.Any())
      {
        var temperatures = station.PointMeasurements.Select(m => m.SampleStatistics.Temperature.Average);
        overallAverage = temperatures.Average();
      }

      return overallAverage;
    }

    /// <summary>
    /// Computes average tilt as computed from the point measurements at this station.
    /// </summary>
    private static double ComputeStationTilt(Station station)
    {
      // NaN is returned for a station with no point measurements; a NaN tilt in any measurement
      // also makes the mean NaN.
      double overallAverage = double.NaN;
      if (station.PointMeasurements.Any())
      {
        var tilts = station.PointMeasurements.Select(m => m.Calculations.Tilt);
        overallAverage = tilts.Average();
      }

      return overallAverage;
    }

    /// <summary>
    /// Computes the velocity vector (X, Y, Z) at this station
    /// </summary>
    /// <param name="dischargeEquation">discharge equation to use - some are slightly different</param>
    /// <param name="station">the station</param>
    public static void ComputeStationVelocity(DischargeEquation dischargeEquation, Station station)
    {
      XyzData velocity = XyzData.UndefinedValue;
      bool isJapanese = dischargeEquation == DischargeEquation.Japanese;
      // Velocities and depths are added in ascending fractional depth, so the two lists stay
      // index-aligned from shallowest to deepest.
      IEnumerable<PointMeasurement> sortedMeasurements =
        station.PointMeasurements.OrderBy(m => m.FractionalDepth);
      List<XyzData> theVelocities = new List<XyzData>();
      List<double> theFractionalDepths = new List<double>();
      foreach (PointMeasurement measurement in sortedMeasurements)
      {
        theVelocities.Add(measurement.Calculations.Velocity);
        theFractionalDepths.Add(measurement.FractionalDepth);
      }

      // A method without a case here leaves the velocity undefined.
      switch (station.VelocityMethod)
      {
        case VelocityMethod.SixTenths:
        case VelocityMethod.FiveTenths:
          velocity = StationVelocityMethod.OnePoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.TwoTenthsEightTenths:
          velocity = StationVelocityMethod.TwoPoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.TwoTenthsSixTenthsEightTenths:
          velocity = StationVelocityMethod.ThreePoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.FivePoint:
          velocity = StationVelocityMethod.FivePoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.SixPoint:
          velocity = StationVelocityMethod.SixPoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.Kreps:
          velocity = StationVelocityMethod.KrepsTwoPoint(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);

          break;
        case VelocityMethod.VerticalVelocityCurve:
          velocity = StationVelocityMethod.VerticalVelocityCurve(
            isJapanese, station.VelocityMethod, theVelocities, theFractionalDepths);
          break;
        case VelocityMethod.ManualEntry:
          velocity = StationVelocityMethod.InputVelocity(station);
          break;
        case VelocityMethod.None:
          velocity = StationVelocityMethod.None(station);
          break;
        case VelocityMethod.DepthOnly:
          velocity = XyzData.UndefinedValue;
          break;
      }

      // A NaN correction factor is treated as 1, so an unset factor leaves the velocity unchanged;
      // for example 0.5 m/s with factor 0.9 gives 0.45 m/s.
      station.Calculations.MeanVelocityInVertical = velocity *
        (double.IsNaN(station.CorrectionFactor) ? 1 : station.CorrectionFactor);
    }

    /// <summary>
    /// Computes the average horizontal flow angle at this station
    /// </summary>
    private static double ComputeStationVelocityAngle(Station station)
    {
      // The plain arithmetic mean of the angles, with no wrap-around handling; for example 350 and
      // 10 average to 180.
      double overallAverage = double.NaN;
      if (station.PointMeasurements.Any())
      {
        var flowAngles = station.PointMeasurements.Select(m => m.Calculations.FlowAngle);
        overallAverage = flowAngles.Average();
      }

      return overallAverage;
    }

    /// <summary>
    /// Computes the velocity variability (x, y, z) as computed from the point measurements at this station.
    /// </summary>
    private static XyzData ComputeStationVelocityStandardError(Station station)
    {
      // X, Y and Z are each averaged separately over the point measurements.
      XyzData overallAverage = XyzData.UndefinedValue;
      if (station.PointMeasurements.Any())
      {
        var standardErrors = station.PointMeasurements.Select(m => m.Calculations.VelocityStandardError);
        overallAverage = new XyzData(
          standardErrors.Average(v => v.X),
          standardErrors.Average(v => v.Y),
          standardErrors.Average(v => v.Z));
      }

      return overallAverage;
    }
  }
}
