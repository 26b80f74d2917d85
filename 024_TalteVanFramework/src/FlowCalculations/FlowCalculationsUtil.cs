namespace TalteVan.Framework.FlowCalculations
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using Configuration;
  using Data;
  using Data.Calculations;
  using Data.Probe.Diagnostics;

  public class FlowCalculationsUtil
  {
    /// <summary>
    /// Generates the boundary avoidance status for a boundary probe diagnostics object
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public static BoundaryAvoidanceStatus GetBoundaryAvoidance(BoundaryData boundary)
    {
      // Undefined is returned only when all three inputs are NaN; otherwise any NaN comparison
      // fails and the result falls through to Poor.
      BoundaryAvoidanceStatus status = BoundaryAvoidanceStatus.Undefined;

      // Not enough data to compute
      if (double.IsNaN(boundary.BoundaryRange) &&
          double.IsNaN(boundary.MaxPingPrecision) &&
          double.IsNaN(boundary.VelocityAmbiguity))
      {
        return status;
      }

      // BoundaryRange is used only in the no-data check; the rating comes from ambiguity and ping
      // precision alone.
      double distance = boundary.MaxPingPrecision;
      // Both limits must hold at a level. For example, ambiguity 0.95 with precision 0.015 misses
      // Best and rates Good.
      if (boundary.VelocityAmbiguity > 0.9 && distance < 0.01)
      {
        status = BoundaryAvoidanceStatus.Best;
      }
      else if (boundary.VelocityAmbiguity > 0.57 && distance < 0.02)
      {
        status = BoundaryAvoidanceStatus.Good;
      }
      else if (boundary.VelocityAmbiguity > 0.28 && distance < 0.04)
      {
        status = BoundaryAvoidanceStatus.Fair;
      }
      else
      {
        status = BoundaryAvoidanceStatus.Poor;
      }

      return status;
    }

    /// <summary>
    /// Returns the "worst" boundary avoidance out of all the provided status' in data.
    /// </summary>
    public static BoundaryAvoidanceStatus WorstBoundaryAvoidanceStatus(IEnumerable<BoundaryAvoidanceStatus> data)
    {
      BoundaryAvoidanceStatus ret = BoundaryAvoidanceStatus.Undefined;
      // Materialised once so the four Any scans do not enumerate a lazy source repeatedly.
      IList<BoundaryAvoidanceStatus> list = data as IList<BoundaryAvoidanceStatus> ?? data.ToArray();
      // Order of checks sets the ranking Poor, Fair, Good, Best; a list holding only Undefined
      // values, or an empty list, gives Undefined.
      if (list.Any(s => s == BoundaryAvoidanceStatus.Poor))
      {
        ret = BoundaryAvoidanceStatus.Poor;
      }
      else if (list.Any(s => s == BoundaryAvoidanceStatus.Fair))
      {
        ret = BoundaryAvoidanceStatus.Fair;
      }
      else if (list.Any(s => s == BoundaryAvoidanceStatus.Good))
      {
        ret = BoundaryAvoidanceStatus.Good;
      }
      else if (list.Any(s => s == BoundaryAvoidanceStatus.Best))
      {
        ret = BoundaryAvoidanceStatus.Best;
      }

      return ret;
    }

    /// <summary>
    /// Checks if the profile velocity at 0.2 is unusual compared to the .8 velocity
    /// For most flows (in rivers), the velocity direction and magnitude will be the same between .2 and .8.
    /// </summary>
    public static bool CheckStationHasUnusualPointTwoPointEightProfile(Station station)
    {
      if (station.VelocityMethod != VelocityMethod.TwoTenthsEightTenths)
      {
        throw new ArgumentException(".2/.8 station expected");
      }

      if (station.PointMeasurements.Count != 2)
      {
        throw new ArgumentException("a completed .2/.8 station expected");
      }

      // Relies on the stored order of PointMeasurements, not a sort, so the 0.2 point must come
      // first.
      PointMeasurement shallower = station.PointMeasurements.First();
      // Exact double equality; a depth stored as anything other than the literal 0.2 throws.
      if (shallower.FractionalDepth != .2)
      {
        throw new InvalidDataException();
      }

      PointMeasurement deeper = station.PointMeasurements.Last();
      if (deeper.FractionalDepth != .8)
      {
        throw new InvalidDataException();
      }

      // Get shallowest velocity
      XyzData shallow = shallower.Calculations.Velocity;

      // Check for normal profile
      if (Math.Abs(shallow.X) < Math.Abs(deeper.Calculations.Velocity.X))
      {
        return true;
      }

      if (Math.Abs(shallow.X) > 2 * Math.Abs(deeper.Calculations.Velocity.X))
      {
        return true;
      }

      // When either X value is zero the sign product is zero and this check does not fire.
      if (Math.Sign(shallow.X) * Math.Sign(deeper.Calculations.Velocity.X) < 0)
      {
        return true;
      }

      // Normal profile
      return false;
    }
  }
}
