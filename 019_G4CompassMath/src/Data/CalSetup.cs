/*
 * Holds the options for a calibration pass: the nominal cell size in degrees, the CalType and the
 * matrix-transformation flag.
 */
using G4CompassMath.Enums;

namespace G4CompassMath.Data
{
    public class CalSetup
    {
        public double NominalCellSizeDeg
        {
            get;
            set;
        }

        public CalType CalType
        {
            get;
            set;
        }

        public bool UseMatrixPointTransformation
        {
            get;
            set;
        }

        public CalSetup(double nominalCellSize, CalType calType, bool useMatrixPointTransformation)
        {
            NominalCellSizeDeg = nominalCellSize;
            CalType = calType;
            UseMatrixPointTransformation = useMatrixPointTransformation;
        }

        public CalSetup()
        {
            Reset();
        }

        /// <summary>
        /// Restores the defaults. A cell size of 0, if passed to
        /// CalStatistics.ComputeBinnedStdevPercent, falls below its 0.01 threshold, so the points
        /// would not be binned.
        /// </summary>
        public void Reset()
        {
            NominalCellSizeDeg = 0;
            CalType = CalType.kCompassCal_Auto;
            UseMatrixPointTransformation = false;
        }
    }
}
