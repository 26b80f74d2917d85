using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Common;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    public static class StationHelper
    {
        // Determine the set of any missing measurements at needed fractional depths for the equation
        public static double[] GetMissingFractionalPointMeasurements(this Station station, DischargeEquation equation, bool returnOnlyNotRepeatedMeasurementsIfJapaneseEquation)
        {
            // A null result from GetFractionalDepthsForVelocityMethod means the method uses no
            // fixed fractional depths, so nothing can be missing.
            double[] expectedFractionalDepths = station.VelocityMethod.GetFractionalDepthsForVelocityMethod();
            if(expectedFractionalDepths == null)
            {
                // No fractional depths required for this method
                return new double[0];
            }

            //Determine the number of measurements needed for this equation.
            int numberOfMeasurementsNeeded = equation == DischargeEquation.Japanese ? 2 : 1;

            // A depth is missing when it has fewer readings than needed. For example, with the
            // Japanese equation, expected depths 0.2 and 0.8, and readings at 0.2, 0.2 and 0.8,
            // only 0.8 is returned.
            double[] missingFractionalDepths = expectedFractionalDepths.Where(fd => station.PointMeasurements.Count(pm => pm.FractionalDepth == fd) < numberOfMeasurementsNeeded).ToArray();

            // If we are using the japanese equation, we need to determine if there are multiple measurements at a fractional depth.  If there are an even number, then we dont have a 
            // correct set!  This logic is only used if the station has been used in a calculation, because we need to know if the discharge calculation computed. After we know this, we
            // can determine if repeated even frequency fractional depths would cause a problem or not.
            if (equation == DischargeEquation.Japanese)
            {
                // This replaces the count-based result rather than adding to it, and only when at
                // least one depth has an odd count.
                if (returnOnlyNotRepeatedMeasurementsIfJapaneseEquation)                
                {
                    // These are depths with an odd number of readings, including depths with a
                    // single reading. Depths with no readings never appear here, so a depth with
                    // no readings is dropped from the result whenever some other depth has an odd
                    // count.
                    double[] calcMissingFractionalDepths = station.PointMeasurements.GroupBy(pm => pm.FractionalDepth).Where(g => g.Count() % 2 == 1).Select(g => g.Key).ToArray();
                    if (calcMissingFractionalDepths.Any())
                    {
                        // There are some repeated frequencies but with an uneven number of measurements, we will return those values.
                        missingFractionalDepths = calcMissingFractionalDepths;
                    } 
                }
            }

            return missingFractionalDepths;
        }

        // Get the set of point measurements with incompatible fractional depths (None or repeated, extraneous)
        public static PointMeasurement[] GetIncompatiblePointMeasurements(this Station station)
        {
            // A vertical velocity curve has no fixed set of depths, so no reading is treated as
            // incompatible.
            if (station.VelocityMethod == VelocityMethod.VerticalVelocityCurve)
            {
                return new PointMeasurement[0];
            }

            double[] neededFractionalDepths = station.VelocityMethod.GetFractionalDepthsForVelocityMethod();

            // With no expected depths, every reading counts as extraneous.
            if (neededFractionalDepths == null)
            {
                return station.PointMeasurements.ToArray();
            }

            // Depths are matched by exact double equality, so a stored 0.6 must equal the method's
            // 0.6 bit for bit. A depth that appears more than once is not flagged here.
            return station.PointMeasurements.Where(pm => neededFractionalDepths.All(fd => fd != pm.FractionalDepth)).ToArray();
        }

        // returns an array of fractional depths and average velocities that are compatible with the equation.
        public static IList<FractionalDepthVelocity> GetCombinedFractionalDepthVelocities(this Station station)
        {
            // Get the collection of point measurements at identical fractional depths (If there are any extraneous point measurements from a manual entry edit, those will be included)
            FractionalDepthVelocity[] fractionalDepthVelocities = station.PointMeasurements
                                                                         .Select(pm => new FractionalDepthVelocity(pm.FractionalDepth, pm.Calculations.Velocity))
                                                                         .GroupBy(fpm => fpm.FractionalDepth).Select(
                                                                                  (g) => new FractionalDepthVelocity(g.Key, new XyzData(g.Average(pm => pm.Velocity.X),
                                                                                                                        g.Average(pm => pm.Velocity.Y),
                                                                                                                        g.Average(pm => pm.Velocity.Z)))).ToArray();

            // The result has one entry per distinct depth, with each velocity component averaged
            // on its own. For example, readings at 0.6 with X values 1.0 and 1.4 become a single
            // entry at 0.6 with X = 1.2. Order follows the first appearance of each depth in
            // PointMeasurements.
            return fractionalDepthVelocities;
        }

        // Get the final depth needed for calculations.  If there are 2 depths, it is the avg of them.
        public static double GetFinalDepth(this Station station)
        {
            // Depth2 is NaN when only one depth was taken. If Depth is NaN, the result is NaN in
            // either case.
            if (!double.IsNaN(station.Depth2))
            {
                // The average of both depths. For example, 2.0 and 2.4 give 2.2.
                return (station.Depth + station.Depth2) / 2;
            }

            return station.Depth;
        }

        // Get the last depth taken, even if there are multiple depth points.
        public static double GetLastDepth(this Station station)
        {
            if (!double.IsNaN(station.Depth2))
            {
                return station.Depth2;
            }

            return station.Depth;
        }

        // Returns the Water Surface to Bottom of ice - if this is a slush station, ths the water surface to bottom of slush will be returned.  This will be needed to determine the real "Depth" to water bottom!
        public static double GetWaterSurfaceToBottomOfIceOrSlush(this Station station)
        {
            // Only ice stations subtract a cover; other station types return 0, so their effective
            // depth is the final depth.
            if (station.StationType == StationType.Ice)
            {
                // Slush takes precedence over ice when it has been recorded, because it lies below
                // the ice.
                if (!double.IsNaN(station.WaterSurfaceToBottomOfSlush))
                {
                    return station.WaterSurfaceToBottomOfSlush;
                }
                else
                {
                    return station.WaterSurfaceToBottomOfIce;
                }
            }

            return 0.0;
        }
        // The effective depth needed in making an ice only station calculations.
        public static double GetEffectiveDepth(this Station station)
        {
            // For example, with a final depth of 3.0 and a surface-to-bottom-of-slush of 0.5, the
            // effective depth is 2.5. On an ice station with no ice or slush values, the result is
            // NaN.
            return station.GetFinalDepth() - station.GetWaterSurfaceToBottomOfIceOrSlush();
        }

    }
}
