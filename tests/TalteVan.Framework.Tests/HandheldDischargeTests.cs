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

            // Mid-section: each vertical stands for half the distance to its neighbours; a bank
            // takes its neighbour's velocity times its correction factor.
            var width = X.Select((x, i) => ((i == X.Length - 1 ? x : X[i + 1]) - (i == 0 ? x : X[i - 1])) / 2).ToArray();
            var panelVelocity = V.Select((v, i) => i == 0 ? LeftBankFactor * V[1] : i == X.Length - 1 ? V[i - 1] : v).ToArray();
            var q = width.Select((w, i) => w * D[i] * panelVelocity[i]).ToArray();
            var area = width.Select((w, i) => w * D[i]).Sum();
            Assert.Equal(q.Sum(), file.Calculations.Discharge, 9);
            Assert.Equal(area, file.Calculations.Area, 9);
            Assert.Equal(6, file.Calculations.Width, 9);
            Assert.Equal(q.Sum() / area, file.Calculations.Velocity.X, 9);
            Assert.Equal(q[3] / q.Sum(), file.Stations[3].Calculations.FractionOfTotalDischarge, 9);
            Assert.False(file.Calculations.Warnings.ValidationFailed());

            // ISO 748: the five measured verticals, one point each (7.5 % method error), standard
            // error of the samples relative to the velocity, 0.5 % width and depth (deeper than
            // 0.3 m), 1 % systematic and 0.32 * n^-0.88 for the number of verticals.
            double sum = 0, sum2 = 0;
            for (var i = 1; i <= 5; i++)
            {
                var ue = StandardError(Spread[i], 20) / V[i];
                sum += q[i];
                sum2 += q[i] * q[i] * (0.005 * 0.005 + 0.005 * 0.005 + 0.075 * 0.075 + ue * ue);
            }
            var iso = Math.Sqrt(Math.Pow(0.32 * Math.Pow(5, -0.88), 2) + 0.01 * 0.01 + sum2 / (sum * sum));
            Assert.Equal(iso, file.Calculations.UncertaintyIso.Overall, 9);

            // IVE (interpolated variance estimator): depth scatter from the verticals away from
            // the banks, where the depth deviates from the line through its neighbours; the
            // velocities lie on a line, so their scatter is the floor of 1 % of the mean velocity.
            var ud = Math.Sqrt((Math.Pow(0.8 - (0.5 + 1.0) / 2, 2) + Math.Pow(1.0 - (0.8 + 0.7) / 2, 2) + Math.Pow(0.7 - (1.0 + 0.4) / 2, 2)) / 1.5 / 2);
            var uv = 0.01 * q.Sum() / area;
            var ive2 = q.Select((qi, i) => qi * qi * (0.005 * 0.005 + Math.Pow(ud / D[i], 2) + Math.Pow(uv / panelVelocity[i], 2))).Sum();
            Assert.Equal(Math.Sqrt(0.01 * 0.01 + ive2 / Math.Pow(q.Sum(), 2)), file.Calculations.UncertaintyIve.Overall, 9);
        }

        [Fact]
        public void MeanSectionDischargeAveragesNeighbouringVerticals()
        {
            var file = Section(DischargeEquation.MeanSection);
            file.Configuration.Discharge.DischargeUncertainty = DischargeUncertainty.Iso;
            CalculationsHelper.DataFileRecalculateAll(file, true);

            // Each panel lies between two verticals: trapezoid area times the mean velocity (the
            // banks have none of their own).
            double q = 0, area = 0;
            for (var i = 0; i < X.Length - 1; i++)
            {
                var a = (X[i + 1] - X[i]) * (D[i] + D[i + 1]) / 2;
                area += a;
                q += a * (V[i] + V[i + 1]) / 2;
            }
            Assert.Equal(q, file.Calculations.Discharge, 9);
            Assert.Equal(area, file.Calculations.Area, 9);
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
