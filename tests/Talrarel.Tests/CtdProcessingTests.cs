using System;
using System.IO;
using System.Linq;
using Talrarel.Globals.Batteries;
using Talrarel.Globals.Filters;
using Talrarel.Globals.LatitudeLongitude;
using Talrarel.Globals.Processing;
using Xunit;

namespace Talrarel.Tests
{
    public class CtdProcessingTests
    {
        private static double TemperatureAt(double depth) { return 20 - 0.5 * depth; }
        private static double ConductivityAt(double depth) { return 50 - depth; }

        [Fact]
        public void CastIsSplitIntoDownAndUpPassesAndBinned()
        {
            // 8 samples a second, down to 10 m at 1 m/s and back up, on 10.13 dbar of air pressure.
            const double rate = 8;
            var depths = Enumerable.Range(0, 161).Select(i => i <= 80 ? i / rate : (160 - i) / rate).ToArray();
            var pressure = depths.Select(d => d + 10.13).ToArray();
            var temperature = depths.Select(TemperatureAt).ToArray();
            var conductivity = depths.Select(ConductivityAt).ToArray();
            conductivity[40] = double.NaN; // a lost sample the filter fills from its neighbour
            var sampleNumbers = Enumerable.Range(1, depths.Length).ToArray();
            var housing = depths.Select(d => 20.0).ToArray();

            double[] downC, downT, downP, upC, upT, upP, c, t, p;
            Assert.True(SampleProcessing.ProcessSamples(45, 0, rate, sampleNumbers, conductivity, temperature, pressure, housing,
                out downC, out downT, out downP, out upC, out upT, out upP, out c, out t, out p));

            Assert.Equal(10, p.Last(), 6);
            for (var i = 1; i < p.Length - 1; i++)
            {
                Assert.Equal(TemperatureAt(p[i]), downT[i], 0.05);
                Assert.Equal(TemperatureAt(p[i]), upT[i], 0.05);
                Assert.Equal(TemperatureAt(p[i]), t[i], 0.05);
                Assert.Equal(ConductivityAt(p[i]), c[i], 0.05);
            }

            // Too few samples, or a cast that never gets 0.5 m deep, is not processed.
            Assert.False(SampleProcessing.ProcessSamples(45, 0, rate, new[] { 1, 2, 3 }, new double[3], new double[3], new double[3], new double[3],
                out downC, out downT, out downP, out upC, out upT, out upP, out c, out t, out p));
            var shallow = depths.Select(d => d / 40 + 10.13).ToArray();
            Assert.False(SampleProcessing.ProcessSamples(45, 0, rate, sampleNumbers, conductivity, temperature, shallow, housing,
                out downC, out downT, out downP, out upC, out upT, out upP, out c, out t, out p));
        }

        [Fact]
        public void GaussianFilterSmoothsAndKeepsTheLevel()
        {
            var coefficients = GaussianFilter.GetGaussFilterCoefficients(1.0, 2);
            Assert.Equal(5, coefficients.Length);
            Assert.Equal(1, coefficients.Sum(), 9);
            Assert.Equal(coefficients[0], coefficients[4]);

            Assert.All(FilterProcessor.ApplyFilter(new double[] { 3, 3, 3, 3 }, coefficients), v => Assert.Equal(3, v, 9));
            var spike = FilterProcessor.ApplyFilter(new double[] { 0, 0, 0, 10, 0, 0, 0 }, coefficients);
            Assert.Equal(10 * coefficients[2], spike[3], 9);
            Assert.Equal(spike[2], spike[4], 9);
            Assert.Throws<InvalidDataException>(() => FilterProcessor.ApplyFilter(new double[3], new double[2]));
        }

        [Fact]
        public void BatteryChargeIsEstimatedFromCellVoltage()
        {
            var alkaline = Batteries.Alkaline;
            Assert.Equal(33, alkaline.MillivoltsToPercentFull(3 * 1152, 3));
            Assert.Equal(38, alkaline.MillivoltsToPercentFull(3 * 1164, 3));
            Assert.Equal(0, alkaline.MillivoltsToPercentFull(2000, 2));
            Assert.Equal(100, alkaline.MillivoltsToPercentFull(6000, 4));
            Assert.Equal(-1, alkaline.MillivoltsToPercentFull(-1, 4));
            Assert.Equal(4 * 1385, alkaline.PercentFullToMillivolts(100, 4));
            Assert.Equal(2 * 1163, alkaline.PercentFullToMillivolts(38, 2));
            Assert.Equal("NiMH Rechargeable", Batteries.NiMhRechargeable.ToString());
            Assert.Throws<ArgumentException>(() => new Battery(9, "x", new VoltageInfo(0, 1000), new VoltageInfo(100, 900)));
        }

        [Fact]
        public void PositionsAreFormattedInEachNotation()
        {
            Assert.Equal("33°30.0000'S", LatitudeLongitudeConverter.NumberToString(-33.5, true, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection));
            Assert.Equal(" 151.20000", LatitudeLongitudeConverter.NumberToString(151.2, false, LatitudeLongitudeFormat.SignDecimalDegrees));
            Assert.Equal("11°00'00.00\"N", LatitudeLongitudeConverter.NumberToString(10.999999999, true, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection));
            Assert.Equal("-012:30:00.00", LatitudeLongitudeConverter.NumberToCarisSvpString(-12.5, false));
            Assert.Equal("004.25000E", LatitudeLongitudeConverter.NumberToString(4.25, false, LatitudeLongitudeFormat.DecimalDegreesDirection));
        }
    }
}
