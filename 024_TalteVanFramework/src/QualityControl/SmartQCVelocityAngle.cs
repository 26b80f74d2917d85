using System;

namespace TalteVan.Framework.QualityControl
{
  /// <summary>
  /// Flags a point measurement whose horizontal flow direction is further off the section heading
  /// than the user's angle threshold.
  /// </summary>
  public class SmartQCVelocityAngle
  {
    public static Data.Calculations.QualityControlWarnings CheckForLargeVelocityAngleWarning(
      SmartQCUserSettings smartQCUserSettings,
      Data.PointMeasurement pointMeasurement)
    {
      // Large velocity angles indicate the flow direction is more than a user-defined threshold off from the cross
      // section heading. Fairly low velocity magnitudes can result in very-misleading angles, so we ignore some.
      var qualityControlWarning = Data.Calculations.QualityControlWarnings.None;
      // A NaN threshold means the check is turned off, so no warning is raised.
      if (double.IsNaN(smartQCUserSettings.VelocityAngleThreshold))
        return qualityControlWarning;
      // Angles are only trusted once the X velocity is at least 0.02 in magnitude; below that a
      // tiny X makes the angle swing wildly.
      if (Math.Abs(pointMeasurement.Calculations.Velocity.X) >= SmartQCConstants.MinVelocityAngleCheck)
      {
        var angle = pointMeasurement.Calculations.Velocity.XyAngle();
        // The sign of the angle only gives the side of the heading, so both sides are compared
        // against the same threshold.
        if (Math.Abs(angle) > smartQCUserSettings.VelocityAngleThreshold)
          qualityControlWarning |= Data.Calculations.QualityControlWarnings.LargeVelocityAngle;
      }
      return qualityControlWarning;
    }
  }
}
