using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public class ProfileParameterData
    {
        /// <summary>
        /// Nominal depth of the first cell in meters
        /// </summary>
        public double CellStart { get; }

        /// <summary>
        /// Size of each cell in meters
        /// </summary>
        public double CellSize { get; }

        /// <summary>
        /// Nominal depth where interference was detected or cutoff. This 
        /// is applied during cell averaging method calculations. Cells 
        /// beneath this value will be ignored. If no interference is 
        /// detected, this value will be bottom range when setting up the 
        /// object.
        /// </summary>
        public double CellInterference { get; }

        /// <summary>
        /// Entire range of the profile in meters. TransducerDepth is less 
        /// than 0 (i.e. negative) be careful when displaying this.
        /// </summary>
        public double ProfileDepth { get; }

        /// <summary>
        /// Actual valid depth of the Profile in meters. The distance to the 
        /// first valid cell.
        /// </summary>
        public double WaterDepth { get; }

        /// <summary>
        /// List of cells sent to Accepted Profile Time Slate calculation
        /// </summary>
        public ReadOnlyCollection<double> Cells { get; }

        /// <summary>
        /// Index of the first valid cell in the profile (those 
        /// cells meeting the minimum amplitude requirement and 
        /// in the valid profile depth range). The first cells
        /// will either have been below the minimum depth or had
        /// low amplitude or both
        /// </summary>
        public int FirstValidCellIndex { get; }

        /// <summary>
        /// Count of valid cells
        /// </summary>
        public int ValidCellCount { get; }

        /// <summary>
        /// Holds one sample's cell layout and valid-cell range. The cells array is wrapped rather
        /// than copied, and a null array throws here.
        /// </summary>
        public ProfileParameterData(double cellStart, double cellSize, double cellInterference, double profileDepth,
            double waterDepth, double[] cells, int? firstValidCellIndex = null, int? lastValidCellIndex = null)
        {
            CellStart = cellStart;
            CellSize = cellSize;
            CellInterference = cellInterference;
            ProfileDepth = profileDepth;
            WaterDepth = waterDepth;
            Cells = new ReadOnlyCollection<double>(cells);
            // A missing or negative first index is treated as 0, so the valid range always starts
            // inside the profile.
            FirstValidCellIndex = Math.Max(firstValidCellIndex.GetValueOrDefault(), 0);
            // With no last index, every cell is counted, even when FirstValidCellIndex is above 0.
            if (lastValidCellIndex == null)
            {
                ValidCellCount = Cells.Count;
            }
            else
            {
                // If the last index is before the first, ValidCellCount stays 0. Example: first 2,
                // last 5 gives 4 valid cells.
                if (lastValidCellIndex >= FirstValidCellIndex)
                {
                    ValidCellCount = (lastValidCellIndex.Value - FirstValidCellIndex + 1);
                }
            }
        }
    }
}
