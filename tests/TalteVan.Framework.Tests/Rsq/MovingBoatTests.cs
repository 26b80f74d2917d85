using System;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Calculations.ExtrapMethod;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using Xunit;
using StepType = TalteVan.Framework.Calculations.ProcessRiverState.MovingBoatStepType;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// Moving-boat discharge of a crossing over a 4.2 m deep channel whose water follows a known
    /// profile: 3 s at the left bank (3 m to the bank), 20 s across at 1 m/s, 3 s at the right
    /// bank (2 m), both edges sloped (coefficient 0.3535).
    /// </summary>
    public class MovingBoatTests
    {
        internal const double Depth = 4.2;

        internal static TransectSetup Setup(MovingBedCorrection movingBedCorrection = null, double leftDistance = 3, double rightDistance = 2,
            ExtrapolationConfiguration extrapolation = null, Data.CoordinateSystem coordinateSystem = Data.CoordinateSystem.Xyz)
        {
            var system = new SystemConfiguration(SimulatedAdcp.TransducerDepth, 0, 0, double.NaN, double.NaN, 0, 0, 0, 0, 0,
                coordinateSystem, Data.DepthReference.BottomTrack, Data.TrackReference.BottomTrack,
                Data.HeadingSource.InternalCompass, movingBedCorrection ?? MovingBedCorrection.None);
            var edges = new EdgeConfiguration(EdgeType.LeftBank,
                new Edge(leftDistance, EdgeMethod.Slope, double.NaN, 3, false, 0, SimulatedAdcp.Start, 0.3535),
                new Edge(rightDistance, EdgeMethod.Slope, double.NaN, 3, false, 0, SimulatedAdcp.Start, 0.3535));
            return TransectSetup.Blank.CloneWithChanges(systemConfiguration: system, edgeConfiguration: edges,
                extrapolationConfiguration: extrapolation ?? ExtrapolationConfiguration.Blank);
        }

        /// <summary>
        /// Starting at the left bank the boat heads to -y (right of the +x flow); at the banks it
        /// creeps at 5 cm/s.
        /// </summary>
        internal static RiverData[] Crossing(Func<double, double> flowIntegral, double bedX = 0, double? heading = null)
        {
            var n = 0;
            RiverData Next(StepType step, double boatY) =>
                new RiverData(SimulatedAdcp.Sample(++n, Depth, flowIntegral, 0, boatY, bedX, 0, heading), step);
            return Enumerable.Range(0, 3).Select(_ => Next(StepType.MovingBoatStartEdge, -0.05))
                .Concat(Enumerable.Range(0, 20).Select(_ => Next(StepType.MovingBoatTransect, -1)))
                .Concat(Enumerable.Range(0, 3).Select(_ => Next(StepType.MovingBoatEndEdge, -0.05)))
                .ToArray();
        }

        /// <summary>Equal within 1e-4 relative: the fits use the exponent 0.1667.</summary>
        internal static void Near(double expected, double actual) => Assert.Equal(expected, actual, Math.Abs(expected) * 1e-4);

        [Fact]
        public void CrossingDischargeMatchesTheProfileIntegral()
        {
            var flow = SimulatedAdcp.PowerLaw(0.9);
            var helper = new MovingBoatCalculationsHelper(Setup(), SimulatedAdcp.Session().RiverSystem);
            helper.AddSamples(Crossing(flow));
            var summary = helper.TransectSummary;

            // The cells from 0.5 m below the surface (transducer, blanking and pulse) down to the
            // last 10 % of the range (0.45 m above the bed) are measured; the 1/6 power fit
            // extrapolates the rest exactly. The edges carry 0.3535 * distance * depth * mean speed.
            Near(20 * (flow(Depth) - flow(3.7)), summary.TopDischarge);
            Near(20 * (flow(3.7) - flow(0.45)), summary.MiddleDischarge);
            Near(20 * flow(0.45), summary.BottomDischarge);
            Near(0.3535 * 3 * flow(Depth), summary.LeftDischarge);
            Near(0.3535 * 2 * flow(Depth), summary.RightDischarge);
            Near((20 + 0.3535 * 5) * flow(Depth), summary.TotalDischarge);
            Assert.Equal(Depth, summary.MaxDepth, 6);

            // With a beam switched off each velocity is solved from the other three.
            var threeBeam = Crossing(flow);
            foreach (var sample in threeBeam)
                sample.DisabledBeamIndex = 2;
            helper = new MovingBoatCalculationsHelper(Setup(), SimulatedAdcp.Session().RiverSystem);
            helper.AddSamples(threeBeam);
            Near(summary.TotalDischarge, helper.TransectSummary.TotalDischarge);

            // In east/north coordinates an instrument heading 60 degrees measures the same, and
            // its track runs south from the start of the transect.
            var enu = Crossing(flow, 0, 60);
            helper = new MovingBoatCalculationsHelper(Setup(null, 3, 2, null, Data.CoordinateSystem.Enu), SimulatedAdcp.Session(true).RiverSystem);
            helper.AddSamples(enu);
            Near(summary.TotalDischarge, helper.TransectSummary.TotalDischarge);
            var end = enu.Last().RiverMoving.PResult.SpatialTrack.EndLocationInM;
            Assert.Equal(0, end[0], 4);
            Assert.Equal(-20.15, end[1], 4);
        }

        [Fact]
        public void ExtrapolationFitIsSelectedFromTheProfileShape()
        {
            var riverSystem = SimulatedAdcp.Session().RiverSystem;
            var method = new MovingBoatExtrapMethod();
            SelectFit Select(Func<double, double> flowIntegral)
            {
                var samples = Crossing(flowIntegral);
                new MovingBoatCalculationsHelper(Setup(), riverSystem).AddSamples(samples);
                return method.GetSelectFit(method.CalculateNormData(new ObservableCollection<RiverData>(samples)));
            }

            // A 1/6 power law is fitted as power top and bottom with its own exponent.
            var power = Select(SimulatedAdcp.PowerLaw(0.9));
            Assert.Equal(ExtrapolationMethod.PowerFit, power.TopMethodAuto);
            Assert.Equal(ExtrapolationMethod.PowerFit, power.BottomMethodAuto);
            Assert.Equal(1.0 / 6, power.ExponentAuto, 2);

            // Wind driving the surface water upstream: constant top, no-slip bottom.
            var wind = Select(z => 0.9 * Math.Pow(z, 7.0 / 6) * 6 / 7 - 0.04 * Math.Pow(z, 4) / 4);
            Assert.Equal(ExtrapolationMethod.Constant, wind.TopMethodAuto);
            Assert.Equal(ExtrapolationMethod.NoSlip, wind.BottomMethodAuto);
        }

        [Fact]
        public void ExtrapolatedDischargeFollowsTheChosenTopMethod()
        {
            var flow = SimulatedAdcp.PowerLaw(0.9);
            var samples = Crossing(flow);
            var q = new MovingBoatExtrapMethod().CalculateExtrapQ(samples, Setup(), SimulatedAdcp.Session().RiverSystem,
                ExtrapolationMethod.Constant, ExtrapolationMethod.PowerFit, ProfilePartType.NumberOfCells, ProfilePartType.Full, 1.0 / 6);

            // A constant top carries the top cell's speed (0.5 to 0.75 m deep) up to the surface;
            // the edges use the mean speed of that profile.
            var top = (flow(3.7) - flow(3.45)) / 0.25 * 0.5;
            var perMetre = top + flow(3.7);
            Near((20 + 0.3535 * 5) * perMetre, q);
        }
    }
}
