/*
 * Checks the beam, instrument (xyz) and earth (ENU) velocity transforms by building beam
 * velocities from a known xyz velocity and expecting that velocity back. BeamVelocities projects a
 * velocity onto four beams, and Near compares arrays to four decimals. A beam-to-xyz matrix for an
 * upward looking system is applied directly, inverted, combined with heading, pitch and roll
 * matrices, and applied row by row to a profile. Wrong array sizes and a one-beam setup must
 * throw.
 */
using System;
using CALDAREX.Processing;
using Xunit;

namespace CALDAREX.Tests
{
    public class CoordinateSystemsTests
    {
        /// <summary>
        /// Every beam is tilted 0.4 rad, which weights the horizontal part by sin 0.4 ≈ 0.389 and
        /// the vertical part by cos 0.4 ≈ 0.921.
        /// </summary>
        static readonly float[] Elevation = { 0.4f, 0.4f, 0.4f, 0.4f };
        /// <summary>
        /// Quarter-turn azimuths put the beams in two opposite pairs, one along x and one along y.
        /// </summary>
        static readonly float[] Azimuth = { 0, (float)Math.PI / 2, (float)Math.PI, 3 * (float)Math.PI / 2 };

        /// <summary>
        /// Projects the velocity onto each beam. For (1, 2, 3), beam 0 at azimuth 0 gets 0.389 + 3
        /// × 0.921 ≈ 3.15.
        /// </summary>
        static float[] BeamVelocities(double vx, double vy, double vz)
        {
            var beams = new float[4];
            for (int i = 0; i < 4; i++)
                beams[i] = (float)(vx * Math.Sin(Elevation[i]) * Math.Cos(Azimuth[i]) + vy * Math.Sin(Elevation[i]) * Math.Sin(Azimuth[i]) + vz * Math.Cos(Elevation[i]));
            return beams;
        }

        /// <summary>
        /// Element-wise comparison to four decimal places, because the float round trips through
        /// matrices are not exact.
        /// </summary>
        static void Near(float[] expected, float[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 4);
        }

        [Fact]
        public void BeamVelocitiesTransformToXyzAndEnuAndBack()
        {
            Matrix beamToXyz = CoordinateSystems.SetupBeamToXyzMatrix(4, Elevation, Azimuth, SystemOrientation.Up);
            float[] beams = BeamVelocities(1, 2, 3);

            // The fourth output is zero because all four beams come from one consistent velocity.
            Near(new[] { 1f, 2f, 3f, 0f }, CoordinateSystems.TransformVelocity(beams, beamToXyz));
            // The inverted matrix maps xyz plus a zero fourth term back to the same beam
            // velocities.
            Near(beams, CoordinateSystems.TransformVelocity(new[] { 1f, 2f, 3f, 0f }, CoordinateSystems.GetReverseTransformationMatrix(beamToXyz)));

            // Heading 90 degrees points x east, heading 0 points it north.
            Matrix east = CoordinateSystems.SetupXyzToEnuMatrixFromHpr(CoordinateSystems.DegToRad(90), 0, 0);
            // At heading 90 degrees x already points east and y north, so the ENU result equals
            // xyz.
            Near(new[] { 1f, 2f, 3f, 0f }, CoordinateSystems.TransformVelocity(beams, CoordinateSystems.SetupBeamToEnuMatrix(beamToXyz, east)));
            Matrix north = CoordinateSystems.SetupXyzToEnuMatrixFromHpr(0, 0, 0);
            // At heading 0 x points north, so the 2 along y ends up as −2 east and the 1 along x
            // as 1 north.
            Near(new[] { -2f, 1f, 3f, 0f }, CoordinateSystems.TransformVelocity(new[] { 1f, 2f, 3f, 0f }, north));
            // A vector along +y only reads 90 degrees, so the angle is counted from x toward y.
            Assert.Equal(90f, CoordinateSystems.RadToDeg(CoordinateSystems.GetVelocityDirection2d(new[] { 0f, 2f, 0f })), 4);

            // A downward looking system sees y and z turned over.
            Matrix down = CoordinateSystems.SetupBeamToXyzMatrix(4, Elevation, Azimuth, SystemOrientation.Down);
            // For (1, 2, 3) the down matrix gives (1, −2, −3), with x kept.
            Near(new[] { 1f, -2f, -3f, 0f }, CoordinateSystems.TransformVelocity(beams, down));
        }

        [Fact]
        public void TiltedHeadingMatrixKeepsTheSpeed()
        {
            Matrix m = CoordinateSystems.SetupXyzToEnuMatrixFromHpr(0.5f, 0.2f, 0.3f);
            float[] enu = CoordinateSystems.TransformVelocity(new[] { 1f, 2f, 3f, 0f }, m);

            // A pure rotation keeps the length, so √(1 + 4 + 9) = √14 comes out whatever the
            // angles are. The fourth element is left out of the length.
            Assert.Equal(Math.Sqrt(14), Math.Sqrt(enu[0] * enu[0] + enu[1] * enu[1] + enu[2] * enu[2]), 4);
        }

        [Fact]
        public void ProfileRowsTransformLikeSingleVelocities()
        {
            Matrix beamToXyz = CoordinateSystems.SetupBeamToXyzMatrix(4, Elevation, Azimuth, SystemOrientation.Up);
            // Cell 0 is pure x, and cell 1 mixes −y with some vertical velocity.
            float[] cell0 = BeamVelocities(1, 0, 0), cell1 = BeamVelocities(0, -1, 0.5);
            var profile = new float[2, 4];
            for (int i = 0; i < 4; i++) { profile[0, i] = cell0[i]; profile[1, i] = cell1[i]; }

            // Each row of the profile is one cell's four beam values, transformed like a single
            // velocity.
            float[,] xyz = CoordinateSystems.TransformVelocityProfile(profile, beamToXyz);

            // Row 1 must come back as the velocity it was built from.
            Near(new[] { 0f, -1f, 0.5f, 0f }, new[] { xyz[1, 0], xyz[1, 1], xyz[1, 2], xyz[1, 3] });
            Assert.Equal(1f, xyz[0, 0], 4);
            // An output array with three rows does not fit a two-row profile.
            Assert.Throws<ArgumentException>(() => CoordinateSystems.TransformVelocityProfile(profile, beamToXyz, new float[3, 4]));
            // Three beam values do not fit a four-beam matrix.
            Assert.Throws<ArgumentException>(() => CoordinateSystems.TransformVelocity(new float[3], beamToXyz));
            // A one-beam setup cannot be solved for a velocity, so it throws a C4Exception with
            // ParameterOutOfRange.
            Assert.Equal(ErrorCode.ParameterOutOfRange, Assert.Throws<C4Exception>(() => CoordinateSystems.SetupBeamToXyzMatrix(1, Elevation, Azimuth, SystemOrientation.Up)).Code);
        }
    }
}
