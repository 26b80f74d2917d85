using System;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    public class HandheldDischargeTests
    {
        // A wading section: banks at 0 m and 6 m, five verticals measured at 0.6 depth.
        private static readonly double[] X = { 0, 1, 2, 3, 4, 5, 6 };
        private static readonly double[] D = { 0.2, 0.5, 0.8, 1.0, 0.7, 0.4, 0.2 };
        private static readonly double[] V = { 0, 0.3, 0.4, 0.5, 0.6, 0.7, 0 };
        private static readonly double[] Spread = { 0, 0.01, 0.02, 0.01, 0.03, 0.02, 0 };
        private const double LeftBankFactor = 0.7;

        private static DataFile Section(DischargeEquation equation, bool reversed = false)
        {
            var file = NewFile(equation);
            for (var i = 0; i < X.Length; i++)
            {
                var location = reversed ? 6 - X[i] : X[i];
                file.Stations.Add(i == 0 ? Station(StationType.LeftBank, location, D[i])
                    : i == X.Length - 1 ? Station(StationType.RightBank, location, D[i])
                    : SixTenths(location, D[i], V[i], Spread[i]));
            }
            file.Stations[0].CorrectionFactor = LeftBankFactor;
            return file;
        }

        [Fact]
        public void MidSectionDischargeWithIsoAndIveUncertainty()
        {
            var file = Section(DischargeEquation.MidSection);
            CalculationsHelper.DataFileRecalculateAll(file, true);

            // Mid-section, worked for these stations: each vertical stands for half the distance
            // to its neighbours (0.5 m at the banks, 1 m between); the left bank takes 0.7 times
            // its neighbour's 0.3 m/s, the right bank its neighbour's 0.7 m/s. Panel discharges
            // 0.021, 0.15, 0.32, 0.5, 0.42, 0.28, 0.07 m3/s; area 3.6 m2.
            Assert.Equal(1.761, file.Calculations.Discharge, 9);
            Assert.Equal(3.6, file.Calculations.Area, 9);
            Assert.Equal(6, file.Calculations.Width, 9);
            Assert.Equal(1.761 / 3.6, file.Calculations.Velocity.X, 9);
            Assert.Equal(0.5 / 1.761, file.Stations[3].Calculations.FractionOfTotalDischarge, 9);
            Assert.False(file.Calculations.Warnings.ValidationFailed());

            // ISO 748, from its tables: 5 verticals with velocities 7.76 %, systematic 1 %; per
            // vertical 0.5 % width, 0.5 % depth (deeper than 0.3 m), 7.5 % for one point, and the
            // standard error of 20 samples +-s (s / sqrt(19)) over the velocity. Over the five
            // measured verticals (1.67 m3/s) that gives 8.617 %.
            var iso = file.Calculations.UncertaintyIso;
            Assert.Equal(0.08617, iso.Overall, 5);
            Assert.Equal(0.07763, iso.NumberOfStations, 5);
            Assert.Equal(0.01, iso.Accuracy, 9);
            // Each part is what its term alone gives, so together they make up the whole.
            Assert.Equal(iso.Overall * iso.Overall, new[] { iso.NumberOfStations, iso.Accuracy, iso.Width, iso.Depth, iso.Method, iso.Velocity }.Sum(u => u * u), 12);

            // IVE (interpolated variance estimator): the depths of the three verticals away from
            // the banks lie 0.05, 0.25 and 0 m off the line through their neighbours, a scatter
            // of 0.147 m; their velocities lie on a line, so the velocity scatter is the floor,
            // 1 % of the mean velocity. With 0.5 % width and 1 % systematic that gives 10.24 %.
            Assert.Equal(0.10242, file.Calculations.UncertaintyIve.Overall, 5);
        }

        [Fact]
        public void MeanSectionDischargeAveragesNeighbouringVerticals()
        {
            var file = Section(DischargeEquation.MeanSection);
            file.Configuration.Discharge.DischargeUncertainty = DischargeUncertainty.Iso;
            CalculationsHelper.DataFileRecalculateAll(file, true);

            // Mean-section, worked for these stations: each 1 m panel lies between two verticals,
            // its trapezoid area times the mean of their velocities (the banks have none of their
            // own). Areas 0.35, 0.65, 0.9, 0.85, 0.55, 0.3 m2 (3.6 m2); velocities 0.15, 0.35,
            // 0.45, 0.55, 0.65, 0.35 m/s; panel discharges 0.0525, 0.2275, 0.405, 0.4675, 0.3575,
            // 0.105 m3/s.
            Assert.Equal(1.615, file.Calculations.Discharge, 9);
            Assert.Equal(3.6, file.Calculations.Area, 9);
            Assert.False(double.IsNaN(file.Calculations.UncertaintyIso.Overall));
            Assert.True(double.IsNaN(file.Calculations.UncertaintyIve.Overall)); // IVE is defined for mid-section only
        }

        [Theory]
        [InlineData(DischargeEquation.MidSection)]
        [InlineData(DischargeEquation.MeanSection)]
        public void StationsNumberedFromTheOtherBankGiveTheSameDischarge(DischargeEquation equation)
        {
            var forward = Section(equation);
            var reversed = Section(equation, true);
            CalculationsHelper.DataFileRecalculateAll(forward, true);
            CalculationsHelper.DataFileRecalculateAll(reversed, true);
            Assert.Equal(forward.Calculations.Discharge, reversed.Calculations.Discharge, 9);
            Assert.Equal(forward.Calculations.Area, reversed.Calculations.Area, 9);
        }

        [Fact]
        public void StationVelocityFollowsItsMethodAndFillsUnmeasuredVerticals()
        {
            var file = NewFile();
            file.Stations.Add(Station(StationType.LeftBank, 0, 0));
            file.Stations.Add(Station(StationType.OpenWater, 1, 1, VelocityMethod.TwoTenthsEightTenths,
                Point(0.8, Details(0.2)), Point(0.2, Details(0.4))));
            file.Stations.Add(Station(StationType.OpenWater, 2, 1.2)); // no velocity taken
            file.Stations.Add(Station(StationType.OpenWater, 3, 1.4, VelocityMethod.TwoTenthsSixTenthsEightTenths,
                Point(0.2, Details(0.6)), Point(0.6, Details(0.5)), Point(0.8, Details(0.2))));
            var ice = Station(StationType.Ice, 4, 1.0, VelocityMethod.SixTenths, Point(0.6, Details(0.3)));
            ice.Depth2 = 1.2;
            ice.WaterSurfaceToBottomOfIce = 0.3;
            file.Stations.Add(ice);
            var manual = Station(StationType.OpenWater, 5, 0.5, VelocityMethod.ManualEntry);
            manual.ManualVelocity = 0.25;
            file.Stations.Add(manual);
            file.Stations.Add(Station(StationType.RightBank, 6, 0));
            CalculationsHelper.DataFileRecalculateAll(file, true);

            double Velocity(int i) => file.Stations[i].Calculations.MeanVelocityInVertical.X;
            Assert.Equal(0.3, Velocity(1), 9);                   // (v0.2 + v0.8) / 2
            Assert.Equal((0.6 + 2 * 0.5 + 0.2) / 4, Velocity(3), 9); // (v0.2 + 2 v0.6 + v0.8) / 4
            Assert.Equal((0.3 + 0.45) / 2, file.Stations[2].Calculations.MeanPanelVelocity.X, 9); // from both neighbours
            Assert.Equal(0.25, Velocity(5), 9);
            // Two depth readings are averaged and the ice above the water is not flow area.
            Assert.Equal(1 * (1.1 - 0.3), file.Stations[4].Calculations.Area, 9);
            Assert.Equal(file.Stations.Sum(s => s.Calculations.Discharge), file.Calculations.Discharge, 9);

            // A multi-point vertical first averages readings taken at the same depth (0.5 and 0.7
            // at 0.6), then weights the depth bands: 0.2 x 0.6, 0.4 x (0.6 + 0.6) / 2,
            // 0.2 x (0.6 + 0.2) / 2, and 6/7 of the last 0.2 x 0.2.
            file.Stations[3].VelocityMethod = VelocityMethod.VerticalVelocityCurve;
            file.Stations[3].PointMeasurements.Add(Point(0.6, Details(0.7)));
            CalculationsHelper.DataFileRecalculateAll(file, true);
            Assert.Equal(0.12 + 0.24 + 0.08 + 0.04 * 6 / 7, Velocity(3), 9);

            // A point taken at a depth the method does not use leaves the vertical undefined.
            file.Stations[1].VelocityMethod = VelocityMethod.SixTenths;
            CalculationsHelper.DataFileRecalculateAll(file, true);
            Assert.True(double.IsNaN(Velocity(1)));
        }

        [Theory]
        [InlineData("first station is no bank")]
        [InlineData("locations go back")]
        [InlineData("bank inside the section")]
        [InlineData("depth-only vertical")]
        [InlineData("unpaired island edge")]
        public void InvalidSectionsAreRefused(string fault)
        {
            var file = NewFile();
            file.Stations.Add(Station(fault == "first station is no bank" ? StationType.OpenWater : StationType.LeftBank, 0, 0.2));
            file.Stations.Add(fault == "unpaired island edge" ? Station(StationType.IslandEdge, 1, 0.5) : SixTenths(1, 0.5, 0.3));
            file.Stations.Add(fault == "bank inside the section" ? Station(StationType.RightBank, 2, 0.6)
                : fault == "depth-only vertical" ? Station(StationType.OpenWater, 2, 0.6, VelocityMethod.DepthOnly)
                : SixTenths(fault == "locations go back" ? 0.5 : 2, 0.6, 0.4));
            file.Stations.Add(SixTenths(3, 0.6, 0.4));
            file.Stations.Add(Station(StationType.RightBank, 4, 0.2));
            CalculationsHelper.DataFileRecalculateAll(file, true);
            Assert.True(file.Calculations.Warnings.ValidationFailed());
            Assert.True(double.IsNaN(file.Calculations.Discharge));
        }
    }
}
