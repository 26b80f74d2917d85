/*
 * Bundles everything for one calibration run: name, setup, input points, coefficients, corrected
 * points with and without binning, and statistics. The full constructor copies the setup values
 * into a new CalSetup and builds new lists. The CalPoint elements, the coefficient offset, scale
 * and matrix objects, and the CalStatistics instance stay shared with the caller, so later changes
 * to them show up in both.
 */
using System.Collections.Generic;

namespace G4CompassMath.Data
{
    public class CalPass
    {
        public string Name { get; set; }
        public CalSetup Setup { get; set; }
        public List<CalPoint> InputData { get; set; }
        public CalCoefficients Coefs { get; set; }
        public List<CalPoint> CorrectedDataNoBins { get; set; }
        public List<CalPoint> CorrectedData { get; set; }
        public CalStatistics Statistics { get; set; }

        public CalPass(string name, CalSetup setup, List<CalPoint> inputData,
            CalCoefficients coefs, List<CalPoint> correctedDataNoBins, List<CalPoint> correctedData,
            CalStatistics statistics)
        {
            Name = name;
            Setup = new CalSetup(
                setup.NominalCellSizeDeg, setup.CalType, setup.UseMatrixPointTransformation);
            InputData = new List<CalPoint>(inputData);
            Coefs = new CalCoefficients(coefs.HardIronOffsets, coefs.SoftIronScales,
                coefs.RotationMatrix, coefs.RsSoftIronMatrix3X3);
            CorrectedDataNoBins = new List<CalPoint>(correctedDataNoBins);
            CorrectedData = new List<CalPoint>(correctedData);
            Statistics = statistics;
        }

        public CalPass()
        {
            Name = "Cal Pass";
            Setup = new CalSetup();
            InputData = new List<CalPoint>();
            Coefs = new CalCoefficients();
            CorrectedData = new List<CalPoint>();
            CorrectedDataNoBins = new List<CalPoint>();
            Statistics = new CalStatistics();
        }

        /// <summary>
        /// Resets setup, coefficients and statistics in place and empties InputData and
        /// CorrectedData; CorrectedDataNoBins and Name keep their contents.
        /// </summary>
        public void Reset()
        {
            Setup.Reset();
            InputData.Clear();
            Coefs.Reset();
            CorrectedData.Clear();
            Statistics.Reset();
        }
    }
}
