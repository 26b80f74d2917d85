using System.Linq;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using Xunit;
using static TalteVan.Framework.Tests.Rsq.MovingBoatTests;
using StepType = TalteVan.Framework.Calculations.ProcessRiverState.MovingBoatStepType;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// The bed moves downstream (+x) at 0.1 m/s under 1 m/s of uniform flow, so the bottom track
    /// sees the boat drift upstream and the water 0.1 m/s too slow. A moving-bed test measures
    /// that speed, and the transect discharge is corrected with it. The crossings have no edges
    /// and constant top and bottom extrapolation, so the measured section is exactly 0.9 m/s over
    /// 20 m x 4.2 m.
    /// </summary>
    public class MovingBedTests
    {
        private const double Bed = 0.1, Water = 1.0;
        private static double Flow(double z) => Water * z;

        private static readonly ExtrapolationConfiguration Constant = new ExtrapolationConfiguration(
            new ProfilePart(ProfilePartType.Fraction, 0.1, 0),
            new ExtrapolationFit(ExtrapolationMethod.Constant, ProfilePart.Blank, 0.1667),
            new ExtrapolationFit(ExtrapolationMethod.Constant, ProfilePart.Blank, 0.1667));

        private static RiverData[] Processed(RiverData[] samples, TransectSetup setup, out AdcpMeasurementSummary summary)
        {
            var helper = new MovingBoatCalculationsHelper(setup, SimulatedAdcp.Session().RiverSystem);
            helper.AddSamples(samples);
            summary = helper.TransectSummary;
            return samples;
        }

        private static RiverData[] Test(int count, double boatY, int turnAt = int.MaxValue) => Enumerable.Range(1, count)
            .Select(n => new RiverData(SimulatedAdcp.Sample(n, Depth, Flow, 0, n <= turnAt ? boatY : -boatY, Bed), StepType.MovingBoatTransect))
            .ToArray();

        [Fact]
        public void LoopTestCorrectsTheTransectDischarge()
        {
            // 15 s out across the river and 15 s back: the bottom track closes 3 m upstream.
            var setup = Setup(null, 0, 0, Constant);
            var loopSamples = Processed(Test(30, -1, 15), setup, out _);
            var loop = new LoopMethod();
            var movingBedVelocity = loop.GetMovingBedVelocity(loopSamples);
            loop.CalculateMovingBedStatisticalParameters(loopSamples, MovingBoatCalculationsHelper.GetUserSetupFromTransectSetup(setup));
            Assert.Equal(3, loop.Dmg, 6);
            // The loop lasts from the first sample to the last, 29 s.
            Assert.Equal(29, loop.LoopTime);
            Assert.Equal(3 / 29.0, movingBedVelocity, 6);
            Assert.Equal(270, loop.MbDir, 3);
            Assert.Equal(90, loop.FlowDir, 3);
            Assert.Equal(Water - Bed, loop.FlowSpeed, 5);
            Assert.Equal(3 / 29.0 / (Water - Bed), loop.PercentQError, 5);
            // A bottom-track reading repeated unchanged counts as lost bottom track.
            Assert.True(loop.BtError);

            // The correction adds the moving-bed velocity to the water and the boat.
            Processed(Crossing(Flow, Bed), Setup(new MovingBedCorrection(MovingBedCorrectionType.Loop, movingBedVelocity, double.NaN, new string[0]), 0, 0, Constant), out var summary);
            Near(20 * Depth * (Water - Bed), summary.TotalDischarge);
            Near(20 * Depth * (Water - Bed + movingBedVelocity), summary.TotalDischargeCorrected);
        }

        [Fact]
        public void StationaryTestCorrectsTheTransectDischarge()
        {
            // 30 s holding still: the bottom track shows the bed's 0.1 m/s.
            var setup = Setup(null, 0, 0, Constant);
            var smba = new SmbaMethod();
            smba.CalculateSmbaMethodStatisticalParameters(Processed(Test(30, 0), setup, out _), MovingBoatCalculationsHelper.GetUserSetupFromTransectSetup(setup));
            Assert.Equal(Bed, smba.MeanMbVelocity, 6);
            Assert.Equal(Water, smba.MeanWaterVelocity, 6);
            Assert.Equal(Bed / Water, smba.PotentialError, 6);
            // The first sample is not counted as moved.
            Assert.Equal(29 * Bed, smba.DistanceMovedUpStream, 6);
            // The two deepest cells (0.7 m above the bed on average) taken to 10 % of the depth by
            // the 1/6 power law.
            Assert.Equal((Water - Bed) * System.Math.Pow(0.42 / 0.7, 1.0 / 6), smba.MeanNearBedVelocity, 6);

            Processed(Crossing(Flow, Bed), Setup(new MovingBedCorrection(MovingBedCorrectionType.Smba, smba.MeanMbVelocity, smba.MeanNearBedVelocity, new string[0]), 0, 0, Constant), out var summary);
            Near(20 * Depth * Water, summary.TotalDischargeCorrected);
        }
    }
}
