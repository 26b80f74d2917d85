/*
 * Holds the results of one discharge computation as settable properties: scalar totals and speeds,
 * plus two-element arrays for the area components and the velocities. Reset returns every value to
 * zero.
 */
namespace TalteVan.Framework.Calculations
{
    public class DischargeResults
    {
        #region Properties

        public double AreaInM3 { get; set; }

        public double[] AreaComponents { get; set; }

        public double TopInCms { get; set; }

        public double MidInCms { get; set; }

        public double BotInCms { get; set; }

        public double TotalInCms { get; set; }

        public double LeftInCms { get; set; }

        public double RightInCms { get; set; }

        public double[] RotatedMeanVelocityInMs { get; set; }

        public double[] RotatedTopVelocityInMs { get; set; }

        public double[] RotatedMidVelocityInMs { get; set; }

        public double[] RotatedBotVelocityInMs { get; set; }

        public double BoatSpeedInMs { get; set; }

        public double WaterSpeedInMs { get; set; }

        public double[] MeanFlowVelocityInMs { get; set; }

        public double MeanFlowAngleInDeg { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns new two-element arrays rather than clearing the existing ones, so an array a
        /// caller took before the reset keeps its old values. No constructor sets the array
        /// properties, so they stay null until Reset is first called.
        /// </summary>
        public void Reset()
        {
            AreaInM3 = 0.0;
            AreaComponents = new double[2];
            TopInCms = 0.0;
            MidInCms = 0.0;
            BotInCms = 0.0;
            TotalInCms = 0.0;
            LeftInCms = 0.0;
            RightInCms = 0.0;
            RotatedMeanVelocityInMs = new double[2];
            RotatedTopVelocityInMs = new double[2];
            RotatedMidVelocityInMs = new double[2];
            RotatedBotVelocityInMs = new double[2];
            BoatSpeedInMs = 0.0;
            WaterSpeedInMs = 0.0;
            MeanFlowVelocityInMs = new double[2];
            MeanFlowAngleInDeg = 0.0;
        }

        #endregion
    }
}
