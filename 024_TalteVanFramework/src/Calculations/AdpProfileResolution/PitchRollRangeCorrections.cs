/*
 * Corrects bottom-track ranges of a vertical beam and four slanted beams for pitch and roll. The
 * constructor checks and stores the slanted-beam geometry. Each correction builds one rotation
 * matrix from pitch and roll and rebuilds each beam's bottom point in instrument coordinates. It
 * then rotates that point and reports minus its Z as the corrected vertical range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNumerics.LinearAlgebra;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.Calculations.AdpProfileResolution
{
    public class PitchRollRangeCorrections
    {
        private readonly double[] _sideBeamAzimuthsRadians;
        private readonly double[] _sideBeamElevationsRadians;
        /// <summary>
        /// Used to turn each side beam's vertical range back into a slant length.
        /// </summary>
        private readonly double _sideBeamElevationsAverageRadians;

        public PitchRollRangeCorrections(
            double[] sideBeamAzimuthsRadians,
            double[] sideBeamElevationsRadians)
        {
            // Both arrays must hold exactly four angles.
            if (sideBeamAzimuthsRadians is null || sideBeamAzimuthsRadians.Length != 4 ||
                sideBeamElevationsRadians is null || sideBeamElevationsRadians.Length != 4)
            {
                throw new ArgumentException(@"Invalid beamAzimuths or beamElevations");
            }
            _sideBeamAzimuthsRadians = sideBeamAzimuthsRadians;
            _sideBeamElevationsRadians = sideBeamElevationsRadians;
            _sideBeamElevationsAverageRadians = _sideBeamElevationsRadians.Average();
        }

        public void ComputePitchRollCorrectedRanges(
            double pitchDegrees,
            double rollDegrees,
            double verticalBeamRange,
            IList<double> sideBeamRanges,
            out double correctedVerticalBeamRange,
            out double[] correctedSideBeamRanges)
        {
            var matrix = CalculateXyzToEnuMatrix(pitchDegrees, rollDegrees);

            //Note: No area change compensation for pitchroll <5deg
            //Note: No area change compensation for platform due to known beam geometry
            correctedVerticalBeamRange = -TransformPoint(matrix, new XyzData(0, 0, -verticalBeamRange)).Z;

            // `sideBeamRanges` must have at least four entries; the same matrix is applied to
            // every beam.
            correctedSideBeamRanges = Enumerable.Range(0, 4).Select(ix => ComputeCorrectedSideBeamBtRange(sideBeamRanges[ix],
                _sideBeamAzimuthsRadians[ix],
                _sideBeamElevationsRadians[ix],
                matrix)).ToArray();
        }

        /// <summary>
        /// Elevation is measured from vertical here. At 25° for every beam, a range of 10 gives a
        /// slant length of about 11.03, a horizontal offset of about 4.66 and Z = -10, so a level
        /// instrument returns 10.
        /// </summary>
        private double ComputeCorrectedSideBeamBtRange(double uncorrectedBtRange, double beamAzimuthRadians, double beamElevationRadians, Matrix xyzToEnuMatrix)
        {
            var norm = uncorrectedBtRange / Math.Cos(_sideBeamElevationsAverageRadians);
            var horizontalDistanceMeters = norm * Math.Sin(beamElevationRadians);
            var xyzOrthogonal =
                new XyzData(
                    Math.Cos(beamAzimuthRadians) * horizontalDistanceMeters,
                    -Math.Sin(beamAzimuthRadians) * horizontalDistanceMeters,
                    -norm * Math.Cos(beamElevationRadians));

            //Note: No area change compensation for pitchroll <5deg
            //Note: No area change compensation for platform due to known beam geometry
            return -TransformPoint(xyzToEnuMatrix, xyzOrthogonal).Z;
        }

        /// <summary>
        /// Starts from the identity, multiplies in a rotation about Y by minus the pitch, then a
        /// rotation about X by the roll. Angles within 1e-7 degrees of zero are skipped.
        /// </summary>
        private static Matrix CalculateXyzToEnuMatrix(double pitchDegrees, double rollDegrees)
        {
            var matrix = new Matrix(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } });
            //Pitch
            if (Math.Abs(pitchDegrees) > 0.0000001)
            {
                var rad = -pitchDegrees * Math.PI / 180;
                double sinPitch = Math.Sin(rad);
                double cosPitch = Math.Cos(rad);
                matrix = matrix * new Matrix(new double[,] { { cosPitch, 0, sinPitch }, { 0, 1, 0 }, { -sinPitch, 0, cosPitch } });
            }

            //Roll
            if (Math.Abs(rollDegrees) > 0.0000001)
            {
                var rad = rollDegrees * Math.PI / 180;
                double sinRoll = Math.Sin(rad);
                double cosRoll = Math.Cos(rad);
                matrix = matrix * new Matrix(new double[,] { { 1, 0, 0 }, { 0, cosRoll, -sinRoll }, { 0, sinRoll, cosRoll } });
            }

            return matrix;
        }

        /// <summary>
        /// The point is multiplied as a 3x1 column vector.
        /// </summary>
        private static XyzData TransformPoint(Matrix matrix, XyzData point)
        {
            var vector = matrix * new Matrix(
                new double[,] {
                    { point.X },
                    { point.Y },
                    { point.Z }
                } );
            return new XyzData(vector[0, 0], vector[1, 0], vector[2, 0]);
        }
    }
}
