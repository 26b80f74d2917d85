using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.FlowCalculations
{
    internal class FlowCalculationsPointMeasurement
    {
        /// <summary>
        /// Null inputs leave the measurement unchanged. Otherwise results are cleared and rebuilt
        /// from the final velocity statistics.
        /// </summary>
        public static void ComputePointMeasurement(DataCollectionConfiguration dataCollectionConfiguration, PointMeasurement pointMeasurement)
        {
            if (dataCollectionConfiguration == null || pointMeasurement == null || pointMeasurement.Calculations == null) return;
            pointMeasurement.Calculations.ClearValues();
            var sampleStatistics = pointMeasurement.SampleStatistics.GetFinalVelocity();
            
            // Mounting correction computation.
            // This is the result of a point measurement - the magnitude of the velocity 
            // in the principle direction.  Hopefully this is close to V1 in all cases.  If not I know
            // at least that it is going to be the biggest factor and I defined the principle
            // direction to ensure that it is.
            // This needs to be corrected for any mounting positions.  In the case of upside
            // down mounting V1 positive becomes V1 negative.  So I need to find all
            // flows that are negative (which should account for mounting) and adjust these
            // flows accordingly.
            // ANOTHER CHANGE - this will no longer be a function of the mounting position,
            //   rather this should be a system constructed configuration parameter that
            //   would determine if any correction is made to the observed flow.
            double mountingFactor = sampleStatistics.X.Average < 0 ? 1 - dataCollectionConfiguration.MountingCorrection : 1 + dataCollectionConfiguration.MountingCorrection;
            // The correction scales only X, in the direction of its sign. With a correction of
            // 0.02, an X of 0.5 becomes 0.51 and -0.5 becomes -0.49. The Y and Z components are
            // not changed.
            pointMeasurement.Calculations.Velocity = new XyzData(sampleStatistics.X.Average * mountingFactor, sampleStatistics.Y.Average, sampleStatistics.Z.Average);

            // The X standard error gets the same factor as X velocity, so it stays consistent with
            // the corrected value.
            pointMeasurement.Calculations.VelocityStandardError = new XyzData(sampleStatistics.X.StandardError * mountingFactor, sampleStatistics.Y.StandardError, sampleStatistics.Z.StandardError);

            // This section computes are more derived quantities
            pointMeasurement.Calculations.FlowAngle = pointMeasurement.Calculations.Velocity.XyAngle();

            pointMeasurement.Calculations.Snr = new BeamData(pointMeasurement.SampleStatistics.Snr.Beam0.Average, pointMeasurement.SampleStatistics.Snr.Beam1.Average, pointMeasurement.SampleStatistics.Snr.Beam2.Average);

            pointMeasurement.Calculations.SnrStandardDeviation = new BeamData(pointMeasurement.SampleStatistics.Snr.Beam0.StandardDeviation, pointMeasurement.SampleStatistics.Snr.Beam1.StandardDeviation, pointMeasurement.SampleStatistics.Snr.Beam2.StandardDeviation);

            pointMeasurement.Calculations.Samples = pointMeasurement.SampleStatistics.OriginalVelocity.X.Count;
            // Spikes are the samples removed by despiking: original count minus despiked count,
            // e.g. 120 - 114 = 6.
            pointMeasurement.Calculations.Spikes = pointMeasurement.Calculations.Samples - pointMeasurement.SampleStatistics.DespikedVelocity.X.Count;

            // Tilt is average tilts of only the first pass
            pointMeasurement.Calculations.Tilt = pointMeasurement.SampleStatistics.Tilt.Average;

            // Boundary avoidance
            pointMeasurement.Calculations.BoundaryAvoidance = FlowCalculationsUtil.GetBoundaryAvoidance(pointMeasurement.Diagnostics.Boundary);
        }
    }
}
