using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using Xunit;
using StationaryCalculationsHelper = TalteVan.Framework.Calculations.StationaryCalculationsHelper;
using StationaryCalculationsHelperStationData = TalteVan.Framework.Calculations.StationaryCalculationsHelperStationData;
using Station = TalteVan.Framework.Data.Stationary.Station;
using StationType = TalteVan.Framework.Data.Stationary.StationType;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// A stationary measurement across an 8 m channel: a vertical left bank 1 m deep at 0 m,
    /// verticals at 2, 4 and 6 m (2.2, 3.2 and 2.7 m deep, five samples each of water following
    /// the 1/6 power law u = 0.9 z^(1/6)), and the right bank's water edge at 8 m.
    /// </summary>
    public class StationaryTests
    {
        private static readonly double[] Depths = { 1.0, 2.2, 3.2, 2.7, 0 };
        private static readonly Func<double, double> Flow = SimulatedAdcp.PowerLaw(0.9);

        private static Station NewStation(int index, StationType type) => new Station(type, index + 1, "", 2 * index, false, true,
            SimulatedAdcp.TransducerDepth, 0, 0, double.NaN, type == StationType.LeftBank ? Depths[0] : 0, 0, 0, 0, false, 1.0, 5,
            SimulatedAdcp.Start, ExtrapolationConfiguration.Blank, XyData.UndefinedValue, VelocityCoefficientMethod.Manual, 0,
            Data.Stationary.VelocityMethod.FixedOrXyz, 0);

        private static List<StationaryCalculationsHelperStationData> Calculate(DischargeMethod method)
        {
            var session = SimulatedAdcp.Session();
            var stations = Enumerable.Range(0, 5).Select(i => new StationaryCalculationsHelperStationData(
                NewStation(i, i == 0 ? StationType.LeftBank : i == 4 ? StationType.RightBank : StationType.OpenWater), session,
                i == 0 || i == 4 ? new List<RiverSample>() : Enumerable.Range(1, 5).Select(n => SimulatedAdcp.Sample(n, Depths[i], Flow, 0, 0)).ToList()))
                .ToList();
            var system = new SystemConfiguration(0, 0, double.NaN, double.NaN, DepthReference.BottomTrack, TrackReference.System, method, HeadingSource.InternalCompass, null);
            var setup = new StationarySetup(SoftwareInformation.Blank, SystemInformation.Blank, SiteInformation.Blank, SystemTest.Blank,
                CompassCalibrationInfo.Blank, system, QualityConfiguration.Blank, CalculationThresholds.Blank, stations.Select(s => s.Station), new Station[0]);
            StationaryCalculationsHelper.Recalculate(setup, stations);
            return stations;
        }

        /// <summary>Depth-averaged speed of a vertical.</summary>
        private static double Mean(int i) => Flow(Depths[i]) / Depths[i];

        [Fact]
        public void MidSectionSumsWidthTimesDepthTimesMeanSpeed()
        {
            var results = Calculate(DischargeMethod.MidSection).Select(s => s.StationTableItem.StationMeasurementResults).ToList();

            // Each vertical stands for half the way to its neighbours; the power-law top and
            // bottom extrapolation gives the exact mean speed. The bank with a depth takes its
            // neighbour's speed over its own 1 m x 1 m.
            Assert.Equal(new[] { 1.0, 2, 2, 2, 1 }, results.Select(r => r.StationWidth));
            for (var i = 1; i < 4; i++)
                MovingBoatTests.Near(2 * Flow(Depths[i]), results[i].StationDischarge);
            MovingBoatTests.Near(1 * Depths[0] * Mean(1), results[0].StationDischarge);
            Assert.Equal(0, results[4].StationDischarge);
            MovingBoatTests.Near(Depths[0] * Mean(1) + 2 * (Flow(Depths[1]) + Flow(Depths[2]) + Flow(Depths[3])), results[4].TotalDischarge);
            MovingBoatTests.Near(1 * Depths[0] + 2 * (Depths[1] + Depths[2] + Depths[3]), results[4].TotalArea);
        }

        [Fact]
        public void MeanSectionAveragesNeighbouringVerticals()
        {
            var results = Calculate(DischargeMethod.MeanSection).Select(s => s.StationTableItem.StationMeasurementResults).ToList();

            // Each panel between two verticals has their mean depth and mean speed; next to a bank
            // only the vertical's own speed counts.
            double Panel(int i, double speed) => 2 * (Depths[i] + Depths[i - 1]) / 2 * speed;
            var expected = new[]
            {
                0, Panel(1, Mean(1)), Panel(2, (Mean(1) + Mean(2)) / 2), Panel(3, (Mean(2) + Mean(3)) / 2), Panel(4, Mean(3)),
            };
            for (var i = 1; i < 5; i++)
                MovingBoatTests.Near(expected[i], results[i].StationDischarge);
            MovingBoatTests.Near(expected.Sum(), results[4].TotalDischarge);
        }
    }
}
