using System.Collections.Generic;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class contains the variables used for normalize measured velocity data
    /// </summary> 
    public class NormalizedData
    {
        /// <summary>
        /// Cell depth, normalized to section depth
        /// </summary>
        public double[][] CellDepthNormalized { get; set; }

        /// <summary>
        /// Measured velocity, normalized to mean velocity of profile
        /// </summary>
        public double[][] UnitNormalized { get; set; }

        /// <summary>
        /// Median value of normalized velocity
        /// </summary>
        public double[] UnitNormalizedMedian { get; set; }

        /// <summary>
        /// Number of points used for each lattice of normalized velocity
        /// </summary>
        public double[] UnitNormalizedMedianNumber { get; set; }

        /// <summary>
        /// Normalized cell depth
        /// </summary>
        public double[] UnitNormalizedZ { get; set; }

        /// <summary>
        /// 25th percentile of normalized velocity
        /// </summary>
        public double[] UnitNormalized25 { get; set; }

        /// <summary>
        /// 75th percentile of normalized velocity
        /// </summary>
        public double[] UnitNormalized75 { get; set; }

        /// <summary>
        /// Discharge data type, true if used for disscharge estimation
        /// </summary>
        public bool IsDischargeDataType { get; set; }

        /// <summary>
        /// lower extent of profile
        /// </summary>
        public double LowerExtent { get; set; }

        /// <summary>
        /// upper extent of profile
        /// </summary>
        public double UpperExtent { get; set; }

        /// <summary>
        /// Identifies which normalized data was used for averaging.
        /// </summary>
        public List<int> ValidZDataIndex { get; set; }

        /// <summary>
        /// This is the normalized data constructor.
        /// </summary>
        /// <param name="sampleCount">Number of ensembles</param>
        /// <param name="numberOfPoints">Number of nodal points</param>
        public NormalizedData(int sampleCount, int numberOfPoints)
        {
            // Only the outer arrays are sized here; each per-ensemble row stays null until the
            // caller assigns it, so code reading these must allow for null rows.
            CellDepthNormalized = new double[sampleCount][];
            UnitNormalized = new double[sampleCount][];
            // The five per-point arrays share one length, numberOfPoints, so index i in each
            // refers to the same normalized depth point.
            UnitNormalizedMedian = new double[numberOfPoints];
            UnitNormalizedMedianNumber = new double[numberOfPoints];
            UnitNormalizedZ = new double[numberOfPoints];
            UnitNormalized25 = new double[numberOfPoints];
            UnitNormalized75 = new double[numberOfPoints];
            // Defaults to true, so a new instance counts as discharge data unless a caller clears
            // the flag.
            IsDischargeDataType = true;
            // The extents start at 0 and 100, spanning the whole profile, so no data is excluded
            // until a caller narrows the range.
            LowerExtent = 0;
            UpperExtent = 100;
            // Starts empty rather than null, so callers can add indices without checking for null
            // first.
            ValidZDataIndex = new List<int>();
        }
    }
}
