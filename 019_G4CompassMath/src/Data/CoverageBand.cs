using System.Collections.Generic;

namespace G4CompassMath.Data
{
    public class CoverageBand
    {
        /* normalized by number of cells in band
         */
        public double Score
        {
            get;
            set;
        }

        /* Cells at a given tilt.
         */
        public List<CoverageCell> Cells
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with score 0 and no cells; cells must be added before CoverageMap can look them
        /// up.
        /// </summary>
        public CoverageBand()
        {
            Score = 0;
            Cells = new List<CoverageCell>();
        }
    }
}
