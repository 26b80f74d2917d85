/*
 * A coverage grid of tilt bands, each split into heading cells, along with its CoverageSetup and
 * overall score. FindCell turns a point's tilt and heading into band and cell indexes. GetCell
 * fetches a cell, wrapping the column around the band so that neighbours across the heading seam
 * can be reached.
 */
using System;
using System.Collections.Generic;
using G4CompassMath.Calculations;

namespace G4CompassMath.Data
{
    public class CoverageMap
    {
        public CoverageSetup Setup
        {
            get;
            set;
        }

        public ushort CellsPerBand
        {
            get;
            set;
        }

        public CoverageScore Score
        {
            get;
            set;
        }

        public List<CoverageBand> Bands
        {
            get; set;
        }

        public CoverageMap()
        {
            Setup = new CoverageSetup();
            CellsPerBand = 0;
            Score = new CoverageScore();
            Bands = new List<CoverageBand>();
        }

        // given the heading and tilt, return the band index (row) and column index
        public void FindCell(CoveragePoint point,
            ref int bandIndexOut, ref int cellIndexOut)
        {
            // The casts truncate toward zero, so a tilt less than one CellHeight below
            // TiltRangeMin still maps to band 0. A band outside the grid sets bandIndexOut to -1
            // and leaves cellIndexOut untouched. The column wraps only once: with 12 cells of
            // width 30, heading 370 gives 12, which wraps to 0, but 730 gives 24 and wraps only to
            // 12.
            int bandIndex = (int)((point.Tilt - Setup.TiltRangeMin) / Setup.CellHeight);
            if (bandIndex < 0 || bandIndex >= Bands.Count)
            {
                bandIndexOut = -1; // signal bad index
                return;
            }

            var band = Bands[bandIndex];
            int cellIndex = (int)(point.Heading / Setup.CellWidth);
            if (cellIndex < 0)
                cellIndex += band.Cells.Count;
            if (cellIndex >= band.Cells.Count)
                cellIndex -= band.Cells.Count;

            bandIndexOut = bandIndex;
            cellIndexOut = cellIndex;
        }

        /// <summary>
        /// Writes the wrapped column back through col. A row outside the grid returns a new zero
        /// cell that belongs to no band, so any changes to it are lost.
        /// </summary>
        public CoverageCell GetCell(int row, ref int col)
        {
            var retVal = new CoverageCell
            {
                PointCount = 0,
                Score = 0
            };

            if (row < 0 || row >= Bands.Count)
                return retVal;
            var band = Bands[row];

            if (col < 0)
                col = col + band.Cells.Count;
            if (col >= band.Cells.Count)
                col = col - band.Cells.Count;

            retVal = band.Cells[col];
            return retVal;
        }


        /// <summary>
        /// Performs the same lookup but leaves the caller's column unchanged.
        /// </summary>
        public CoverageCell GetCell(int row, int col)
        {
            var retVal = new CoverageCell
            {
                PointCount = 0,
                Score = 0
            };

            if (row < 0 || row >= Bands.Count)
                return retVal;
            var band = Bands[row];

            if (col < 0)
                col += band.Cells.Count;
            if (col >= band.Cells.Count)
                col -= band.Cells.Count;

            return band.Cells[col];
        }
    }
}
