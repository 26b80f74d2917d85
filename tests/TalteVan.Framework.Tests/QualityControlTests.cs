/*
 * Checks the quality-control warnings that recalculation puts on point measurements and stations,
 * and the warnings given for a station before it joins a section. Each test builds a small wading
 * section from the HandheldData helpers, runs CalculationsHelper.DataFileRecalculateAll, and reads
 * the warning flags back from a point or station. A station carries its point's warnings. The flag
 * passed to recalculation decides whether a station's share is judged against the section's own
 * discharge or against the rated discharge.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    public class QualityControlTests
    {
        /// <summary>Banks at 0 and 4 m, verticals at 1, 2, 3 m; the middle one takes the given point.</summary>
        private static DataFile Section(PointMeasurement middle)
        {
            var file = NewFile();
            file.Stations.Add(Station(StationType.LeftBank, 0, 0.2));
            file.Stations.Add(SixTenths(1, 0.5, 0.4));
            // Only this vertical varies between cases, so any point warning in a test comes from
            // the point passed in.
            file.Stations.Add(Station(StationType.OpenWater, 2, 0.6, VelocityMethod.SixTenths, middle));
            file.Stations.Add(SixTenths(3, 0.6, 0.4));
            file.Stations.Add(Station(StationType.RightBank, 4, 0.2));
            return file;
        }

        [Fact]
        public void RecalculationFlagsTheDoubtfulPointAndItsStation()
        {
            // An 8 degree rod tilt with otherwise default details raises LargeWadingRodAngle and
            // nothing else on that point.
            var file = Section(Point(0.6, Details(0.5, tiltDegrees: 8)));
            CalculationsHelper.DataFileRecalculateAll(file, true);

            var middle = file.Stations[2];
            Assert.Equal(QualityControlWarnings.LargeWadingRodAngle, middle.PointMeasurements[0].Calculations.Warnings);
            // The station carries its point's warnings, and each vertical here holds more than
            // 10 % of the section discharge.
            Assert.Equal(QualityControlWarnings.LargeWadingRodAngle | QualityControlWarnings.HighPercentOfDischarge, middle.Calculations.Warnings);
            // The neighbouring vertical's point was built with default details and has no warning,
            // so the rod-angle flag belongs to the tilted point alone.
            Assert.Equal(QualityControlWarnings.None, file.Stations[1].PointMeasurements[0].Calculations.Warnings);
        }

        [Theory]
        [InlineData("clean", QualityControlWarnings.None)]
        [InlineData("snr", QualityControlWarnings.LowSnr | QualityControlWarnings.SnrChangeMidTransect)]
        [InlineData("fading snr", QualityControlWarnings.ApproachingLowSnr | QualityControlWarnings.LowSnr | QualityControlWarnings.SnrChangeMidTransect)]
        [InlineData("angle", QualityControlWarnings.LargeVelocityAngle)]
        [InlineData("rough", QualityControlWarnings.BadVelocityStandardError)]
        [InlineData("spikes", QualityControlWarnings.TooManyVelocitySpikes)]
        [InlineData("boundary", QualityControlWarnings.BoundaryInterference)]
        [InlineData("depth", QualityControlWarnings.FractionalDepthOutOfRange)]
        public void EachPointRuleRaisesItsWarning(string fault, QualityControlWarnings expected)
        {
            // Each case changes one reading from the default Details(0.5); "clean" and "depth"
            // keep the default.
            var details = fault == "snr" ? Details(0.5, snr: 3)
                : fault == "fading snr" ? Details(0.5, snr: 5.5)
                : fault == "angle" ? Details(0.5, vy: 0.3)          // 31 degrees off the section normal
                : fault == "rough" ? Details(0.5, spread: 0.2, count: 4) // standard error 0.115 m/s, over the 0.094 m/s the section allows
                : fault == "spikes" ? Details(0.5, spikes: 3)       // 3 of 20 samples, limit 10 %
                : fault == "boundary" ? Details(0.5, ambiguity: 0.6)
                : Details(0.5);
            // The depth case keeps the details and moves the point to 1.2 of the depth, a fraction
            // below the bottom.
            var file = Section(Point(fault == "depth" ? 1.2 : 0.6, details));
            CalculationsHelper.DataFileRecalculateAll(file, true);
            Assert.Equal(expected, file.Stations[2].PointMeasurements[0].Calculations.Warnings);
        }

        [Theory]
        [InlineData(4, 0.7, QualityControlWarnings.None)]
        [InlineData(1.5, 0.55, QualityControlWarnings.StationOrder)]
        [InlineData(-1, 0.2, QualityControlWarnings.LocationOutsideEdge | QualityControlWarnings.StationOrder)]
        [InlineData(6, 0.6, QualityControlWarnings.StationSpacing)]
        [InlineData(4, 1.2, QualityControlWarnings.WaterDepth)]
        public void NewStationIsCheckedAgainstTheSectionSoFar(double location, double depth, QualityControlWarnings expected)
        {
            // The section so far runs from the left bank at 0 m through verticals 1 m apart to 3 m
            // and has no right bank. So 1.5 m falls behind the last station, -1 m lies past the
            // left bank, 6 m leaves a 3 m gap, and 1.2 m doubles the last depth of 0.6 m.
            var file = NewFile();
            file.Stations.Add(Station(StationType.LeftBank, 0, 0.2));
            file.Stations.Add(SixTenths(1, 0.5, 0.4));
            file.Stations.Add(SixTenths(2, 0.6, 0.4));
            file.Stations.Add(SixTenths(3, 0.6, 0.4));
            var proposed = Station(StationType.OpenWater, location, depth);
            // The proposed station is never added to file.Stations, so each case is judged against
            // the same four stations.
            Assert.Equal(expected, CalculationsHelper.GetDischargeStationComputePreStationWarnings(file, proposed));
        }

        [Fact]
        public void StationShareIsJudgedOnTheRatedDischargeUntilTheSectionEnds()
        {
            var file = Section(Point(0.6, Details(0.5)));
            // A rated discharge of 10 m3/s is far above what this small section carries, so
            // against it no vertical reaches a high share.
            file.SupplementalData.Add(new SupplementalDataRecord { Time = T0, RatedDischarge = 10 });
            CalculationsHelper.DataFileRecalculateAll(file, false);
            Assert.False(file.Stations[2].Calculations.Warnings.HasFlag(QualityControlWarnings.HighPercentOfDischarge));
            // Once the section is treated as finished, the share is taken of the section's own
            // discharge, and the middle vertical holds more than 10 % of it.
            CalculationsHelper.DataFileRecalculateAll(file, true);
            Assert.True(file.Stations[2].Calculations.Warnings.HasFlag(QualityControlWarnings.HighPercentOfDischarge));
        }
    }
}
