/*
 * Holds the correction terms that CalPoint.CorrectRawPoint applies: hard-iron offsets that are
 * added first, per-axis soft-iron scales, and a 3×3 rotation matrix that frames the scaling.
 * RsSoftIronMatrix3X3 is a separate flat nine-element matrix.
 */
namespace G4CompassMath.Data
{
    public class CalCoefficients
    {
        public double[,] RotationMatrix
        {
            get;
            set;
        }

        public double[] RsSoftIronMatrix3X3
        {
            get;
            set;
        }

        public CalPoint SoftIronScales
        {
            get;
            set;
        }

        public CalPoint HardIronOffsets
        {
            get;
            set;
        }

        public CalCoefficients(CalPoint hardIronOffsets, CalPoint softIronScales,
        double[,] rotationMatrix, double[] rsSoftIronMatrix)
        {
            RotationMatrix = rotationMatrix;
            RsSoftIronMatrix3X3 = rsSoftIronMatrix;
            HardIronOffsets = hardIronOffsets;
            SoftIronScales = softIronScales;
        }

        public CalCoefficients()
        {
            Reset();
        }

        /// <summary>
        /// Sets a correction that changes nothing: zero offsets, unit scales and identity matrices.
        /// In the flat array, indices 0, 4 and 8 are the diagonal, so CorrectRawPoint then returns
        /// its input unchanged.
        /// </summary>
        public void Reset()
        {
            HardIronOffsets = new CalPoint();
            SoftIronScales = new CalPoint();
            SoftIronScales.X = 1;
            SoftIronScales.Y = 1;
            SoftIronScales.Z = 1;
            RotationMatrix = new double[3,3];
            RotationMatrix[0, 0] = 1;
            RotationMatrix[1, 1] = 1;
            RotationMatrix[2, 2] = 1;
            RsSoftIronMatrix3X3 = new double[9];
            RsSoftIronMatrix3X3[0] = 1;
            RsSoftIronMatrix3X3[4] = 1;
            RsSoftIronMatrix3X3[8] = 1;
        }
    }
}
