/*
 * Checks compass calibration against synthetic data whose distortion is known. Sample rotates a
 * fixed Earth field and a 1000-count gravity vector into the body frame with WorldToBody, then
 * passes the field through a soft-iron matrix and adds a hard-iron offset; Samples sweeps heading
 * while pitch and roll oscillate. Calibrate hands a CompassCalibration its setup, the raw samples
 * and an empty check, and only then runs ComputeAll. TrueHpr undoes the applied distortion with
 * Invert to give reference headings, and HeadingDifference compares headings across the 0/360
 * wrap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using G4CompassMath.Calculations;
using G4CompassMath.Data;
using G4CompassMath.Enums;
using Xunit;

namespace G4CompassMath.Tests
{
    public class CompassCalibrationTests
    {
        // Earth field in east, north, up; about 492 counts.
        private static readonly double[] Field = { 0, 200, -450 };
        /// <summary>
        /// Serves as the alignment matrix in every setup and HPR computation, and as the soft-iron
        /// matrix where a test wants no soft-iron distortion.
        /// </summary>
        private static readonly double[,] Identity = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        private static readonly double[,] SoftIron = { { 1.15, 0.08, -0.04 }, { 0.08, 0.9, 0.05 }, { -0.04, 0.05, 1.0 } };
        /// <summary>
        /// The calibration reports the offset it removes, so the first test expects these values
        /// negated.
        /// </summary>
        private static readonly double[] HardIron = { 120, -80, 45 };

        /// <summary>
        /// Matrix times column vector: entry r of the result is the dot product of row r of m with
        /// v.
        /// </summary>
        private static double[] Mul(double[,] m, double[] v) =>
            Enumerable.Range(0, 3).Select(r => m[r, 0] * v[0] + m[r, 1] * v[1] + m[r, 2] * v[2]).ToArray();

        /// <summary>
        /// Plain 3x3 product a·b; the new array starts at zero, so the k loop can accumulate into
        /// it.
        /// </summary>
        private static double[,] Mul(double[,] a, double[,] b)
        {
            var c = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        c[i, j] += a[i, k] * b[k, j];
            return c;
        }

        // World-to-body rotation: the body x axis points to the heading (clockwise from north),
        // roll turns about x and pitch about y.
        private static double[,] WorldToBody(double headingDeg, double pitchDeg, double rollDeg)
        {
            // Pitch enters with its sign reversed before its rotation is built.
            double h = headingDeg * Math.PI / 180, p = -pitchDeg * Math.PI / 180, r = rollDeg * Math.PI / 180;
            double[,] heading = { { Math.Sin(h), Math.Cos(h), 0 }, { -Math.Cos(h), Math.Sin(h), 0 }, { 0, 0, 1 } };
            double[,] roll = { { 1, 0, 0 }, { 0, Math.Cos(r), Math.Sin(r) }, { 0, -Math.Sin(r), Math.Cos(r) } };
            double[,] pitch = { { Math.Cos(p), 0, -Math.Sin(p) }, { 0, 1, 0 }, { Math.Sin(p), 0, Math.Cos(p) } };
            // Applied right to left: heading first, then roll about the new x axis, then pitch
            // about y.
            return Mul(pitch, Mul(roll, heading));
        }

        // A raw sample: accelerometer towards gravity, magnetometer through soft iron plus hard iron.
        private static CalSample Sample(double headingDeg, double pitchDeg, double rollDeg,
            double[,] soft, double[] hard, double fieldScale = 1)
        {
            var rotation = WorldToBody(headingDeg, pitchDeg, rollDeg);
            // Gravity is 1000 counts straight down in world axes, so the accelerometer reads that
            // vector rotated into the body frame.
            var a = Mul(rotation, new double[] { 0, 0, -1000 });
            // The field is scaled before rotating, so fieldScale changes its magnitude but not its
            // direction; soft iron then acts in body axes, before the hard-iron offset is added.
            var m = Mul(soft, Mul(rotation, Field.Select(f => f * fieldScale).ToArray()));
            return new CalSample(new CalPoint(a[0], a[1], a[2]), new CalPoint(m[0] + hard[0], m[1] + hard[1], m[2] + hard[2]));
        }

        // Turns around heading several times while pitch and roll swing within their amplitudes.
        private static List<CalSample> Samples(int count, double pitchAmplitude, double rollAmplitude,
            double[,] soft, double[] hard, double fieldScale = 1) =>
            Enumerable.Range(0, count).Select(i => Sample(i * 3.0 % 360,
                pitchAmplitude * Math.Cos(2 * Math.PI * i / 131), rollAmplitude * Math.Sin(2 * Math.PI * i / 97),
                soft, hard, fieldScale)).ToList();

        /// <summary>
        /// Gives an up-facing compass with identity alignment, the samples and a new empty
        /// CompassCheck before running the requested calibration type; cellSizeDeg is passed
        /// through unchanged.
        /// </summary>
        private static CompassCalibration Calibrate(List<CalSample> samples, CalType calType, double cellSizeDeg = 0)
        {
            var calibration = new CompassCalibration();
            calibration.CompSetup = new CompassSetup(CompassOrientation.kCompassOrientation_Up,
                SystemOrientation.kSystemOrientationUp, Identity);
            calibration.AddRawData(samples, samples.Count);
            calibration.CompCheck = new CompassCheck();
            calibration.ComputeAll(calType, cellSizeDeg, false);
            return calibration;
        }

        /// <summary>
        /// Yields the heading the sensor would report without iron effects, the reference a
        /// corrected heading must match.
        /// </summary>
        private static Hpr TrueHpr(CalSample distorted, double[,] soft, double[] hard)
        {
            // Undo the distortion the test applied, then compute HPR from the true field.
            var m = Mul(Invert(soft), new[] { distorted.M.X - hard[0], distorted.M.Y - hard[1], distorted.M.Z - hard[2] });
            var hpr = new Hpr();
            CompassG2Math.ComputeHPR_withTilt(distorted.A.X, distorted.A.Y, distorted.A.Z, m[0], m[1], m[2], Identity,
                (byte)SystemOrientation.kSystemOrientationUp, ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
            return hpr;
        }

        /// <summary>
        /// Inverse as adjugate over determinant; it expects a nonsingular matrix, since det = 0
        /// would give infinite or NaN entries.
        /// </summary>
        private static double[,] Invert(double[,] m)
        {
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                       + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            var inv = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    // Taking the rows after j and the columns after i cyclically yields the signed
                    // cofactor of m[j, i] with no sign term, and the swapped indices give the
                    // transpose the adjugate needs.
                    int r0 = (j + 1) % 3, r1 = (j + 2) % 3, c0 = (i + 1) % 3, c1 = (i + 2) % 3;
                    inv[i, j] = (m[r0, c0] * m[r1, c1] - m[r0, c1] * m[r1, c0]) / det;
                }
            return inv;
        }

        /// <summary>
        /// Maps the difference into -180..180 before taking its size, so headings either side of
        /// north compare as close: a = 359, b = 1 gives 898 % 360 - 180 = -2, so 2 degrees. Holds
        /// while a - b is at least -540, which headings in 0..360 keep.
        /// </summary>
        private static double HeadingDifference(double a, double b) => Math.Abs((a - b + 540) % 360 - 180);

        [Fact]
        public void CalibrationRecoversKnownHardAndSoftIron()
        {
            // At 3 degrees of heading per sample, 1200 samples make ten turns; pitch and roll
            // periods of 131 and 97 samples differ from the 120-sample turn, so each turn meets
            // different tilts.
            var samples = Samples(1200, 20, 20, SoftIron, HardIron);
            var calibration = Calibrate(samples, CalType.kCompassCal_Auto, -1);
            var coefs = calibration.MasterPass.Coefs;

            Assert.Contains("3D", calibration.MasterPass.Name);
            // Each offset must match to one decimal place.
            Assert.Equal(-HardIron[0], coefs.HardIronOffsets.X, 1);
            Assert.Equal(-HardIron[1], coefs.HardIronOffsets.Y, 1);
            Assert.Equal(-HardIron[2], coefs.HardIronOffsets.Z, 1);
            // The soft-iron matrix undoes the distortion up to one common scale.
            var rs = coefs.RsSoftIronMatrix3X3;
            // rs is row-major; each diagonal of the product is compared to undone[0, 0] rather
            // than to 1, and each off-diagonal to zero, at three decimals.
            var undone = Mul(new[,] { { rs[0], rs[1], rs[2] }, { rs[3], rs[4], rs[5] }, { rs[6], rs[7], rs[8] } }, SoftIron);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(i == j ? undone[0, 0] : 0, undone[i, j], 3);
            Assert.InRange(calibration.MasterPass.Statistics.CalErrorInDegrees, 0, 0.05);
            // Stepping by 37 checks 33 samples, indices 0 to 1184, spread over all ten turns.
            for (int i = 0; i < samples.Count; i += 37)
            {
                Assert.InRange(HeadingDifference(calibration.CorrectedHpr[i].HeadingDeg, TrueHpr(samples[i], SoftIron, HardIron).HeadingDeg), 0, 0.05);
                // The uncorrected heading is far off.
                Assert.True(HeadingDifference(calibration.RawHpr[i].HeadingDeg, TrueHpr(samples[i], SoftIron, HardIron).HeadingDeg) > 0.5);
            }
        }

        [Fact]
        public void CoverageBandsTakeTheWiderTiltSpanForPitchAndRoll()
        {
            // Pitch held within ±5°, roll swung ±30°: each analyzer finds its own covered band, and
            // both bands are then given the wider (roll) width around their own centre.
            var calibration = Calibrate(Samples(400, 5, 30, Identity, HardIron), CalType.kCompassCal_Hard);
            var score = calibration.TiltScore;

            Assert.Equal(-30, score.RollBandMinInDegrees, 0);
            Assert.Equal(30, score.RollBandMaxInDegrees, 0);
            Assert.Equal(60, score.PitchBandMaxInDegrees - score.PitchBandMinInDegrees, 0);
            // A sum within ±10 puts the pitch band's centre within ±5 degrees, inside the pitch
            // actually swung.
            Assert.InRange(score.PitchBandMinInDegrees + score.PitchBandMaxInDegrees, -10, 10);
        }

        [Fact]
        public void RealignedCoverageUsesOnlyTheRealignedTilts()
        {
            var calibration = Calibrate(Samples(400, 5, 30, Identity, HardIron), CalType.kCompassCal_Hard);
            calibration.CompSetup.AlignmentMatrix = (double[,])Identity.Clone(); // realigning writes into it
            double t = 20 * Math.PI / 180;
            // A 20-degree rotation about the y axis.
            calibration.ChangeAlignmentAndRecomputeResults(new[,] { { Math.Cos(t), 0, Math.Sin(t) }, { 0, 1, 0 }, { -Math.Sin(t), 0, Math.Cos(t) } });
            // The midpoint of -25 and -13 is -19; the assert allows three degrees either side.
            var score = calibration.TiltScore;

            // tilted 20° about y, the pitch now swings -25..-13: its band is centred there, not
            // between the old and the new tilts
            Assert.InRange((score.PitchBandMinInDegrees + score.PitchBandMaxInDegrees) * 0.5, -22, -16);
        }

        [Theory]
        // |Field| = sqrt(200² + 450²) = 492.443, so the mean field is 492.443 * fieldScale.
        [InlineData(25.0, 0.462)]      // mean 12311.07: each stdev gains (12311.07 - 10000) / 5000 = 0.462
        [InlineData(40.0, 501.940)]    // mean 19697.72: every stdev is set to 500, then gains 1.940
        public void StrongFieldsAddToThePassScore(double fieldScale, double expectedScore)
        {
            var calibration = Calibrate(Samples(600, 20, 20, Identity, HardIron, fieldScale), CalType.kCompassCal_3D);

            // The window is lopsided: the score may exceed the expected value by up to 0.01 but
            // fall short by only 0.001.
            Assert.InRange(calibration.MasterPass.Statistics.PassScore - expectedScore, -0.001, 0.01);
        }

        [Fact]
        public void LevelTurnsRejectThe3DFitAndCalibrateIn2D()
        {
            // Level turns only, with half a count of noise: the samples lie on a flat ellipse, which
            // no ellipsoid fits, so the 3D pass is rejected and Auto keeps the 2D fit.
            var samples = Enumerable.Range(0, 360).Select(i => Sample(i, 0, 0, SoftIron, HardIron)).ToList();
            for (int i = 0; i < samples.Count; i++)
            {
                samples[i].M.X += 0.5 * Math.Cos(i * 2.3);
                samples[i].M.Z += 0.5 * Math.Sin(i * 1.7);
            }
            var calibration = Calibrate(samples, CalType.kCompassCal_Auto);

            var pass3D = calibration.Passes.Single(p => p.Name.Contains("3D"));
            // A score of 1000 and zero hard-iron offsets are what mark the 3D pass as rejected
            // here.
            Assert.Equal(1000, pass3D.Statistics.PassScore);
            Assert.Equal(0, pass3D.Coefs.HardIronOffsets.Magnitude());
            Assert.Contains("(2D", calibration.MasterPass.Name);
            // With no tilt, sample i was taken at heading i degrees, so i itself is the true
            // heading.
            for (int i = 0; i < samples.Count; i++)
                Assert.InRange(HeadingDifference(calibration.CorrectedHpr[i].HeadingDeg, i), 0, 0.5);
        }

        [Fact]
        public void CompassCheckFromSavedCalibration()
        {
            var calibration = Calibrate(Samples(1200, 20, 20, SoftIron, HardIron), CalType.kCompassCal_Auto);
            foreach (var heading in new[] { 0.0, 90, 180, 270 })
                calibration.CompCheck.Points.Add(new CheckPoint(Sample(heading, 0, 0, SoftIron, HardIron), new CalPoint(), heading, new CheckPointResult()));
            // A check without reference heading whose field reads 5% strong: its error comes from the magnitude.
            var strong = Sample(45, 0, 0, SoftIron, HardIron, 1.05);
            calibration.CompCheck.Points.Add(new CheckPoint(strong, new CalPoint(), double.NaN, new CheckPointResult()));
            // Unique temporary name; the finally block removes the file even when an assert fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccal");
            try
            {
                Assert.True(calibration.SaveToCcalFile(path));
                // Reloads the calibration from the file; the points were added with empty results,
                // so the values asserted below are filled in along the save and reload.
                var check = new CompassCalibration(path).CompCheck;

                Assert.Equal(5, check.Points.Count);
                var referenced = check.Points.Take(4).Select(p => p.Result).ToList();
                Assert.All(referenced, r => Assert.InRange(Math.Abs(r.HeadingErrorDegrees), 0, 0.1));
                Assert.All(referenced, r => Assert.InRange(Math.Abs(r.MagneticErrorPercent), 0, 0.1));
                Assert.Equal(5, check.Points[4].Result.MagneticErrorPercent, 1);
                // A 5% stronger field gives a heading error of atan(0.05), about 2.86 degrees,
                // matched to one decimal.
                Assert.Equal(Math.Atan(0.05) * 180 / Math.PI, check.Points[4].Result.HeadingErrorDegrees, 1);
                Assert.Equal(5, check.MaxMagneticErrorPercent, 1);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
