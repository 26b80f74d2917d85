/*
 * Checks three numeric helpers against hand-worked results: a Gaussian kernel and the filter that
 * runs it over a series, a battery model that maps pack voltage and cell count to percent charge
 * and back, and latitude and longitude formatting in each notation. Any change to rounding,
 * clamping or table values shows up here.
 */
using System;
using System.IO;
using System.Linq;
using Talrarel.Globals.Batteries;
using Talrarel.Globals.Filters;
using Talrarel.Globals.LatitudeLongitude;
using Xunit;

namespace Talrarel.Tests
{
    public class CtdProcessingTests
    {
        [Fact]
        public void GaussianFilterSmoothsAndKeepsTheLevel()
        {
            // Sigma 1.0 with half-width 2 gives 2*2+1 = 5 taps, which must sum to 1 and mirror
            // each other.
            var coefficients = GaussianFilter.GetGaussFilterCoefficients(1.0, 2);
            Assert.Equal(5, coefficients.Length);
            Assert.Equal(1, coefficients.Sum(), 9);
            Assert.Equal(coefficients[0], coefficients[4]);

            Assert.All(FilterProcessor.ApplyFilter(new double[] { 3, 3, 3, 3 }, coefficients), v => Assert.Equal(3, v, 9));
            var spike = FilterProcessor.ApplyFilter(new double[] { 0, 0, 0, 10, 0, 0, 0 }, coefficients);
            // A lone spike of 10 comes out at its own index as 10 times the centre tap, and
            // spreads equally to both neighbours.
            Assert.Equal(10 * coefficients[2], spike[3], 9);
            Assert.Equal(spike[2], spike[4], 9);
            Assert.Throws<InvalidDataException>(() => FilterProcessor.ApplyFilter(new double[3], new double[2]));
        }

        [Fact]
        public void BatteryChargeIsEstimatedFromCellVoltage()
        {
            var alkaline = Batteries.Alkaline;
            // The pack voltage is divided by the cell count, so 3*1152 over 3 cells is read as
            // 1152 mV per cell, which gives 33 percent.
            Assert.Equal(33, alkaline.MillivoltsToPercentFull(3 * 1152, 3));
            Assert.Equal(38, alkaline.MillivoltsToPercentFull(3 * 1164, 3));
            // Out-of-range readings clamp: 2000 over 2 cells is 1000 mV per cell and gives 0, 6000
            // over 4 cells gives 100, and a negative reading gives -1.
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
            // 10.999999999 rounds up at two-decimal seconds, and the carry runs through minutes
            // into degrees, giving 11°00'00.00" rather than 10°59'60.00".
            Assert.Equal("11°00'00.00\"N", LatitudeLongitudeConverter.NumberToString(10.999999999, true, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection));
            Assert.Equal("-012:30:00.00", LatitudeLongitudeConverter.NumberToCarisSvpString(-12.5, false));
            Assert.Equal("004.25000E", LatitudeLongitudeConverter.NumberToString(4.25, false, LatitudeLongitudeFormat.DecimalDegreesDirection));
        }
    }
}
