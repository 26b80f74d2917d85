using System.Collections.Generic;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class contains the variable used when stationary discharge is used extrapolate the
    /// top, middle and bottom of the data
    /// </summary>
    public class StationaryExtrapData
    {

        /// <summary>
        /// Measured velocity, normalized by section area
        /// </summary>
        public double[][] NormalVelocity { get; set; }

        /// <summary>
        /// Averaged Cell Depth
        /// </summary>
        public double[] AveragedCellDepth { get; set; }

        /// <summary>
        /// Averaged Normal Velocity
        /// </summary>
        public double[] AveragedNormalVelocity { get; set; }

        /// <summary>
        /// Averaged Cell Z
        /// </summary>
        public double[] AveragedCellZ { get; set; }

        /// <summary>
        /// Number of Vlid velocity cells
        /// </summary>
        public double[] NumberOfValidVelocityCells { get; set; }

        /// <summary>
        /// Averaged depth
        /// </summary>
        public double AveragedDepth { get; set; }

        /// <summary>
        /// Averaged measured normal velocity
        /// </summary>
        public double AveragedMeasuredNormalVelocity { get; set; }

        /// <summary>
        /// Cell size
        /// </summary>
        public double CellSize { get; set; }

        /// <summary>
        /// Identifies which velocity data was used for averaging.
        /// </summary>
        public List<int> ValidDataIndex { get; set; }

        /// <summary>
        /// This is the stationary extrapolation constructor
        /// </summary>
        /// <param name="sampleCount">Ensemble count</param>
        /// <param name="validCellCount">Valid cell count</param>
        public StationaryExtrapData(int sampleCount, int validCellCount)
        {
            // Only the outer array is sized; each ensemble's velocity row is null until assigned,
            // so readers must skip or fill missing rows.
            NormalVelocity = new double[sampleCount][];
            // The four averaged arrays share length validCellCount, so index i in each describes
            // the same averaged cell.
            AveragedCellDepth = new double[validCellCount];
            AveragedNormalVelocity = new double[validCellCount];
            AveragedCellZ = new double[validCellCount];
            NumberOfValidVelocityCells = new double[validCellCount];
            // The scalar averages start at zero, and zero cannot be told apart from a computed
            // zero, so callers need ValidDataIndex to know whether averaging has run.
            AveragedDepth = 0;
            AveragedMeasuredNormalVelocity = 0;
            CellSize = 0;
            // Starts empty rather than null, so indices of the ensembles used in averaging can be
            // added directly.
            ValidDataIndex = new List<int>();
        }
    }
}
