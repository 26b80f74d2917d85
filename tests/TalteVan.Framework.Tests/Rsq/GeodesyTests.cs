using System;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Utilities;
using Xunit;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// Sound speed, UTM and pressure-to-depth against published and physical values.
    /// </summary>
    public class GeodesyTests
    {
        [Fact]
        public void SoundSpeedMatchesTheUnescoCheckValues()
        {
            // Pure water at 0 C and the surface is the constant term; S 40, T 40 C, 10000 dbar is
            // the published check value 1731.995 m/s.
            Assert.Equal(1402.388, SoundSpeedCalculations.GetSoundSpeedPressure(0, 0, 0), 3);
            Assert.Equal(1731.995, SoundSpeedCalculations.GetSoundSpeedPressure(40, 40, 10000), 3);
        }

        /// <summary>
        /// The worked Transverse Mercator example of the map projection manual: Clarke 1866
        /// (ellipsoid 5), 40°30'N 73°30'W, zone 18: x 127106.5 m (+500000), y 4484124.4 m.
        /// </summary>
        [Fact]
        public void UtmConvertsAKnownPointBothWays()
        {
            UtmConverter.LatLonToUtm(5, 40.5, -73.5, out var easting, out var northing, out var zone, out var letter);
            Assert.Equal(627106.5, easting, 1);
            Assert.Equal(4484124.4, northing, 1);
            Assert.Equal(18, zone);
            Assert.Equal("N", letter);
            UtmConverter.UtmToLatLon(5, easting, northing, zone, letter, out var lat, out var lon);
            Assert.Equal(40.5, lat, 6);
            Assert.Equal(-73.5, lon, 6);

            // The southern hemisphere mirrors the northing about the 10000 km false northing.
            UtmConverter.LatLonToUtm(5, -40.5, -73.5, out easting, out northing, out zone, out letter);
            Assert.Equal("S", letter);
            Assert.Equal(10000000 - 4484124.4, northing, 1);
            UtmConverter.UtmToLatLon(5, easting, northing, zone, letter, out lat, out lon);
            Assert.Equal(-40.5, lat, 6);

            // A point just north of the equator, held in a southern zone, keeps its latitude.
            UtmConverter.LatLonToUtm(5, 0.01, -73.5, zone, letter, out easting, out northing);
            UtmConverter.UtmToLatLon(5, easting, northing, zone, letter, out lat, out lon);
            Assert.Equal(0.01, lat, 6);

            // Southwest Norway belongs to the widened zone 32.
            UtmConverter.LatLonToUtm(23, 60, 5, out _, out _, out zone, out _);
            Assert.Equal(32, zone);

            // A longitude past 180 is the same place as 360 degrees less.
            UtmConverter.LatLonToUtm(23, 10, -170, out var e1, out var n1, out var z1, out _);
            UtmConverter.LatLonToUtm(23, 10, 190, out var e2, out var n2, out var z2, out _);
            Assert.Equal((z1, e1, n1), (z2, e2, n2));
        }

        [Fact]
        public void PressureGivesDepth()
        {
            // Fresh water at 20 C (998.2063 kg/m3), no GPS (30 degrees): 1 dbar of gauge pressure
            // is p / (rho g) deep; the dynamic head of 1 m/s adds v^2 / 2g, the sensor offset
            // 0.05 m. The total depth adds the rod offset and the probe's bottom below the sensor.
            var g = 9.7803253359 * (1 + 0.001931852639275089 * 0.25) / Math.Sqrt(1 - 0.00669437999014 * 0.25);
            var probe = new ProbeInfo("FT", "1", "1", 3, new BeamStatistics[0], true, new XyzData(0, 0, 0.05), 1.0, -0.1, null);
            var reading = new PressureSensorMeasurementDetails(DateTime.UtcNow, 11.0, 10.0, 0, 20, probe, XyzData.UndefinedValue, 1.0, null, 0.2);
            var probeDepth = 1e4 / (998.2063 * g) + 0.5 / g + 0.05;
            Assert.Equal(probeDepth, reading.ComputedProbeDepth, 3);
            Assert.Equal(probeDepth + 0.2 + 0.1, reading.ComputedTotalDepth, 3);

            // Below the air pressure (out of the water) the probe depth stays at zero.
            Assert.Equal(0, new PressureSensorMeasurementDetails(DateTime.UtcNow, 9.0, 10.0, 0, 20, probe, XyzData.UndefinedValue, 0, null, 0.2).ComputedProbeDepth);
        }
    }
}
