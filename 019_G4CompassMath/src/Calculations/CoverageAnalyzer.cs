using System;
using System.Collections.Generic;
using System.Linq;
using G4CompassMath.Data;


namespace G4CompassMath.Calculations
{
    
    public class CoverageAnalyzer
    {
        /// <summary>
        /// Each entry pairs a maximum tilt span with the cell height used when the covered span is
        /// no wider than it, ordered from coarse to fine.
        /// </summary>
        private List<CoverageCellConfiguration> CellConfigurations = new List<CoverageCellConfiguration>()
        {
            new CoverageCellConfiguration(180, 15),
            new CoverageCellConfiguration(90, 10),
            new CoverageCellConfiguration(45, 5),
            new CoverageCellConfiguration(24, 2),
            new CoverageCellConfiguration(12, 1)
        };

        public CoverageAnalyzer() { 
            Points = new List<CoveragePoint>();
            Passes = new List<CoverageMap>();
            MasterSetup = new CoverageSetup();
        }
        public List<CoveragePoint> Points { get; set; }
        public List<CoverageMap> Passes { get; set; }
        public CoverageSetup MasterSetup { get; set; }

        /***************************************************************************
        * Clear all computed passes and all accumulated samples.
        ****************************************************************************/
        public void Reset() {
            Passes.Clear();
            Points.Clear();
        }
        /***************************************************************************
        * Add a sample.
        * 
        * Samples are accumulated in a list and used when recalculating data maps.
        * 
        * @param heading The heading in degrees (0 - 360), where 0 is North,
        * 90 East, 180 is South, 270 is West, 360 is North again. These orientations
        * are relative to gravity reference vector, e.g. looking sidewise we could
        * say "magnetic north", "sky" and "gravity", but really the gravity vector
        * is the free rotating axis.
        * 
        * @param tilt The tilt in degrees (-90 to +90) where 0 is gravity direction
        * aka X vector, -90 is Z axis, +90 is -Z axis. Compare these six main directions
        * to heading: (0,0) is North, (180,0) is South, (0,-90) is zenith, (0,90) is nadir,
        * (90,0) is east, (270,0) is west.
        ****************************************************************************/
        public void AddPoint(double headingDeg, double tiltDeg)	{
            Points.Add(new CoveragePoint(headingDeg, tiltDeg));
        }
        /***************************************************************************
        * Add a coverage pass definition. If setup.CellHeight > 0 then one
        * coverage pass will be added, else a progressive series of coverage passes
        * with decreasing cell heights.
        * 
        * @param setup The coverage definition parameters. It becomes the MasterSetup.
        ****************************************************************************/
        public void Compute(CoverageSetup setup) 
        {
            MasterSetup = setup;
            CoverageMap map;
            // Compute a single fixed size map.
            if (Math.Abs(setup.CellHeight) > 0.001) 
            {
                map = ComputePass(setup);
                Passes.Add(map);
                return;
            }
            // No cell height defined, start with a coarse pass.
            CoverageSetup ms = MasterSetup;
            // ms refers to the same object as setup and MasterSetup, so this overwrites the
            // caller's CellHeight; the first pass below therefore runs with 20 degree cells.
            ms.CellHeight = 20;
            map = ComputePass(setup);
            Passes.Add(map);

            for (int i=0; i<CellConfigurations.Count; i++) {
                // Despite its name this is the tilt span covered by the previous pass; refinement
                // stops at the first configuration whose limit that span exceeds, so each finer
                // pass needs a narrower covered area.
                double maxTilt = map.Score.MaxTilt - map.Score.MinTilt;
                if (maxTilt > CellConfigurations[i].MaxTiltSpan) {
                    break;
                }
                // Setting the height on the shared setup also changes the Setup of every map
                // already in Passes, since they all hold this one object.
                ms.CellHeight = CellConfigurations[i].CellHeight;
                map = ComputePass(ms);
                Passes.Add(map);
            }
        }
        public CoverageMap GetMap() {
			// Returns null when Compute or GenerateMap has not been called since the last Reset.
			if (Passes.Count==0) return null;
			return Passes.Last();

        }
        /***************************************************************************
        * Computes one pass.
        * 
        * @param setup
        * @return The computed map.
        ****************************************************************************/
        public CoverageMap ComputePass(CoverageSetup setup) {
            // The steps run in this order because band scores read cell scores and the map score
            // reads band scores.
            CoverageMap map = new CoverageMap();
            map.Setup = setup;
            InitMapCells(ref map);
            PutPointsInMap(Points, ref map);
            ComputeCellScores(ref map);
            ComputeBandScores(ref map);
            ComputeMapScore(ref map);

            return map;
        }
        /***************************************************************************
        * Standard map covering 360 degrees and given tilt interval.
        *
        * @param minTilt
        * @param maxTilt
        ****************************************************************************/
        public void GenerateMap(double minTilt, double maxTilt) {
            double tiltRange = maxTilt - minTilt;
            // Picks the last configuration, in list order, whose span still exceeds the tilt
            // range; if even the first span is exceeded the coarsest one is kept.
            CoverageCellConfiguration config = CellConfigurations[0];
            foreach (CoverageCellConfiguration maxConfig in CellConfigurations)
            {
                if (tiltRange >= maxConfig.MaxTiltSpan)
                    break;
                config = maxConfig;
            }
            MasterSetup = new CoverageSetup();
            MasterSetup.CellHeight = config.CellHeight;
            MasterSetup.CellWidth = 20;
            // The map extends five cells beyond the requested range on each side and is clamped to
            // -90..90; for example 10 degree cells around -20..20 give -70..70.
            MasterSetup.TiltRangeMin = minTilt - 5*MasterSetup.CellHeight;
            MasterSetup.TiltRangeMax = maxTilt + 5*MasterSetup.CellHeight;
            if (MasterSetup.TiltRangeMin<-90) MasterSetup.TiltRangeMin = -90;
            if (MasterSetup.TiltRangeMax>90) MasterSetup.TiltRangeMax = 90;
            CoverageMap map = new CoverageMap();
            map.Setup = MasterSetup;
            InitMapCells(ref map);
            for (int hdg=0; hdg<360;hdg+=10) {
                // Stepping by half a cell height makes sure every band inside the range is hit at
                // least once.
                for (double tilt = minTilt; tilt < maxTilt; tilt+= MasterSetup.CellHeight/2) {
                    CoveragePoint point = new CoveragePoint(hdg, tilt);
                    int iBand=0;
                    int iCell=0;
                    map.FindCell(point, ref iBand, ref iCell);
                    // Synthetic cells get a fixed count and score, so cell score computation is
                    // skipped and band scores come straight from them.
                    map.Bands[iBand].Cells[iCell].PointCount = 10;
                    map.Bands[iBand].Cells[iCell].Score = 2;
                }
            }
            ComputeBandScores(ref map);
            ComputeMapScore(ref map);
            // The tilt span is overwritten with the requested range instead of the one
            // ComputeMapScore found.
            map.Score.MinTilt = minTilt;
            map.Score.MaxTilt = maxTilt;
            Passes.Add(map);
        }
        /***************************************************************************
        * Creates the empty bands and cells of a map from its setup.
        ****************************************************************************/
        public void InitMapCells(ref CoverageMap map) {
            double tiltRange = map.Setup.TiltRangeMax - map.Setup.TiltRangeMin;
            CoverageSetup setup = map.Setup;
            // For example a range of 180 with 20 degree cells gives 9 bands; a zero range still
            // gets one band.
            int bandCount = (int)(Math.Ceiling(tiltRange / setup.CellHeight));
            if (bandCount == 0) bandCount = 1;
            map.Bands.Clear();
            // For example a cell width of 20 gives 18 cells per band; 360 not divisible by the
            // width rounds up.
            map.CellsPerBand = (ushort)(Math.Ceiling(360.0 / setup.CellWidth));
            for (int i = 0; i < bandCount; i++)
            {
                map.Bands.Add(new CoverageBand());
                for (int j = 0; j < map.CellsPerBand; j++)
                {
                    map.Bands.Last().Cells.Add(new CoverageCell());
                }
            }
        }
        /***************************************************************************
        * Count the given points into the cells of the map.
        ****************************************************************************/
        public void PutPointsInMap(List<CoveragePoint> points, ref CoverageMap map) {

            // Fill map with points
            for (int i = 0; i < points.Count; i++)
            {
                CoveragePoint point = points[i];
                int iBand = 0, iCell = 0;
                map.FindCell(point, ref iBand, ref iCell);
                // Reject points that fall outside the map.
                if (iBand >= 0)
                {
                    CoverageCell cell = map.Bands[iBand].Cells[iCell];
                    if (cell != null)
                    {
                        map.Bands[iBand].Cells[iCell].PointCount += 1;
                    }
                }
            }
        }
		/***************************************************************************
        * Compute bands's score.
        ****************************************************************************/
		public void ComputeBandScores(ref CoverageMap map) {
			for (int i = 0; i < map.Bands.Count; i++)
			{
				CoverageBand band = map.Bands[i];
				double score = 0;
				// The band score is the average cell score, capped at the weakest cell plus 0.99,
				// so one empty cell keeps the band below 1 and ComputeMapScore treats it as a gap.
				double nulls = band.Cells[0].Score;
				for (int j = 0; j < band.Cells.Count; j++)
				{
					CoverageCell cell = band.Cells[j];
					score += cell.Score;
					if (cell.Score < nulls)
						nulls = cell.Score;
				}
				double pp = score / band.Cells.Count;
				if (pp > (nulls + 0.99))
					pp = nulls + 0.99;
				map.Bands[i].Score = pp;
			}
		}
		/***************************************************************************
        * Compute scores for cells
        ****************************************************************************/
		public void ComputeCellScores(ref CoverageMap map) {
			// Pass 1: Compute initial score for each cell based on adjacently located points.
			for (int r = 0; r < map.Bands.Count; r++)
			{
				CoverageBand band = map.Bands[r];
				for (int c = 0; c < band.Cells.Count; c++)
				{
					// Pass 1 reads only PointCount, so scores written earlier in the loop do not
					// affect later cells.
					ComputeCellScoreFromNeighbours(ref map, r, c);
				}
			}
			// Pass 2: Fill vertical gaps in each column.
			for (int c = 0; c < map.CellsPerBand; c++)
			{
				// Column gap filling runs before the horizontal pass, which treats a score of 2 or
				// more as a connected cell.
				ComputeColumnStrips(ref map, c);
			}
			// Pass 2.5. Connect all columns.
			for (int r = 0; r < map.Bands.Count; r++)
			{
				ComputeHorizontalStrips(ref map, r);
			}

			// Clear all scores over 3. They add no value.
			for (int r = 0; r < map.Bands.Count; r++)
			{
				CoverageBand band = map.Bands[r];
				for (int c = 0; c < band.Cells.Count; c++)
				{
					int newC = c;
					CoverageCell cell = map.GetCell(r, ref newC);
					if (cell.Score > 3)
					{
						// GetCell may adjust the column index through the ref argument, so the
						// write uses the adjusted index.
						map.Bands[r].Cells[newC].Score = 3;
					}
				}
			}
		}
		public void DefineHorizontalStrip(ref CoverageMap map, int row, int startCol, int endCol)
		{
			// endCol is exclusive, so the filled range never includes the closing connected cell.
			for (int c = startCol; c < endCol; c++)
			{
				// But only if not already defined as connected
				int newC = c;
				CoverageCell cell = map.GetCell(row, ref newC);
				// Only empty cells are raised to 1, so already scored cells keep their value.
				if (cell.Score == 0)
				{
					map.Bands[row].Cells[newC].Score = 1;
				}
			}
		}
		/***************************************************************************
        * We found a group of cells that qualify, fill in the gap.
        * 
        * @param map
        * @param col
        * @param startRow
        * @param endRow
        ****************************************************************************/
		public void DefineColumnStrip(ref CoverageMap map, int col, int startRow, int endRow)
		{
			for (int i = startRow; i < endRow; i++)
			{
				int newCol = col;
				int s = map.GetCell(i, ref newCol).Score;
				// Adds 1 to whatever score the cell already has, so a cell lying in two filled
				// gaps grows twice.
				map.Bands[i].Cells[newCol].Score = s + 1;
			}
		}

		/***************************************************************************
        * Compute region around one cell
        *
        * @param map
        * @param r
        * @param c
        ****************************************************************************/
		public void ComputeCellScoreFromNeighbours(ref CoverageMap map, int r, int c)
		{
			// The column offsets used below may be outside the band; GetCell is relied on to
			// handle neighbour indices off the map.
			CoverageCell cell = map.GetCell(r, c);
			cell.Score = 0;
			if (cell.PointCount > 0)
				cell.Score = cell.PointCount;
			int[] totalRow = new int[3];
			// Only the first three entries are used; totalCol[3] always stays zero.
			int[] totalCol = new int[4];
			// For the cell we check each of the 8 cells around it.
			// Neighbours with more than one point mark their row and column.
			// Below, row is 0
			if (map.GetCell(r - 1, c - 1).PointCount > 1)
			{
				totalRow[0] = 1;
				totalCol[0] = 1;
			}
			// Below, row is 0
			if (map.GetCell(r - 1, c).PointCount > 1)
			{
				totalRow[0] = 1;
				totalCol[1] = 1;
			}
			// Below, row is 0
			if (map.GetCell(r - 1, c + 1).PointCount > 1)
			{
				totalRow[0] = 1;
				totalCol[2] = 1;
			}
			// left
			if (map.GetCell(r, c - 1).PointCount > 1)
			{
				totalRow[1] = 1;
				totalCol[0] = 1;
			}
			// right
			if (map.GetCell(r, c + 1).PointCount > 1)
			{
				totalRow[1] = 1;
				totalCol[2] = 1;
			}
			// Above
			if (map.GetCell(r + 1, c - 1).PointCount > 1)
			{
				totalRow[2] = 1;
				totalCol[0] = 1;
			}
			// above
			if (map.GetCell(r + 1, c).PointCount > 1)
			{
				totalRow[2] = 1;
				totalCol[1] = 1;
			}
			// above
			if (map.GetCell(r + 1, c + 1).PointCount > 1)
			{
				totalRow[2] = 1;
				totalCol[2] = 1;
			}
			int rr = totalRow[0] + totalRow[1] + totalRow[2];
			int cc = totalCol[0] + totalCol[1] + totalCol[2];
			// Block feature 1 - center cell is connected to at least two rows
			// and at least two columns.
			if ((rr > 1) && (cc > 1))
				cell.Score += 2;
			// Block feature 2 - center cell is connected vertically
			// through its own column.
			else if ((cc == 1) && (rr >= 2) && (totalCol[1] == 1))
				cell.Score += 2;
			// Block feature 3 - center cell is connected horizontally
			// through its own row.
			else if ((rr == 1) && (cc >= 2) && (totalRow[1] == 1))
				cell.Score += 2;
			else
			{
				// Curve features (no sharp cut-offs)
				// Look two columns away from the side where a neighbour was found.
				int newC = c;
				// Checks the left side first, so when neighbours exist on both sides the
				// look-ahead goes two columns to the right.
				if (totalCol[0] > 0)
					newC = c + 2;
				else if (totalCol[2] > 0)
					newC = c - 2;
				if (newC != c)
				{
					int addScore = 0;
					// Find sides by examining surrounding cells
					if (map.GetCell(r - 1, newC).PointCount > 0)
					{
						totalRow[0] = 1;
						addScore = 1;
					}
					if (map.GetCell(r, newC).PointCount > 0)
					{
						totalRow[1] = 1;
						addScore = 1;
					}
					if (map.GetCell(r + 1, newC).PointCount > 0)
					{
						totalRow[2] = 1;
						addScore = 1;
					}
					// Recalculate feature 
					rr = totalRow[0] + totalRow[1] + totalRow[2];
					cc = totalCol[0] + totalCol[1] + totalCol[2] + addScore;
					if ((rr > 1) && (cc > 1))
						cell.Score += 1;
					else if ((rr == 1) && (cc >= 2) && (totalRow[1] == 1))
						cell.Score += 1;
				}
			}
			// The cell is written back because it may be a copy rather than a reference into the
			// band.
			map.Bands[r].Cells[c] = cell;
		}
		/***************************************************************************
        * Compute one column.
        *
        * @param map
        * @param col
        ****************************************************************************/
		public void ComputeColumnStrips(ref CoverageMap map, int col)
		{
			// For example 60 degrees with 10 degree cells allows gaps of up to 6 rows to be
			// filled.
			int maxSpace = (int)Math.Floor(map.Setup.MaxUndefinedVerticalStripInDegrees / map.Setup.CellHeight);
			int first = -1;
			for (int r = 0; r < map.Bands.Count; r++)
			{
				if (map.GetCell(r, col).Score >= 2)
				{
					if (first < 0)
					{
						first = r;
					}
					else
					{
						// Bands strictly between two well-scored cells in this column are raised
						// by one when they are at most maxSpace rows apart.
						if ((r - first) <= maxSpace)
						{
							// We found a gap to fill
							// Start one row after first
							DefineColumnStrip(ref map, col, first + 1, r);
						}
						first = r;
					}
				}
			}
		}
		// Horizontal strips below:
		// I.e. connections adjacent in latitude
		// 
		public void AnalyzeHorizontalStrip3Rows(ref CoverageMap map, int row, int startCol, int length)
		{
			int firstRow = -1, firstCenter = -1;
			int lastRow = -1, lastCenter = -1;
			for (int col = startCol; col < (startCol + length); col++)
			{
				if ((map.GetCell(row - 1, col).Score >= 2) ||
					(map.GetCell(row, col).Score >= 2))
				{
					if (firstRow == -1)
						firstRow = col;
					lastRow = col;
				}
				if ((map.GetCell(row + 1, col).Score >= 2) ||
					(map.GetCell(row, col).Score >= 2))
				{
					if (firstCenter == -1)
						firstCenter = col;
					lastCenter = col;
				}
			}
			// Connects a run from the row below with one from the row above, filling the cells of
			// this row between them.
			if ((firstRow < lastCenter) && (firstRow >= 0))
			{
				// We found a gap to fill
				// Start one col after first
				DefineHorizontalStrip(ref map, row, firstRow + 1, lastCenter);
			}
			if ((firstCenter < lastRow) && (firstCenter >= 0))
			{
				// We found a gap to fill
				// Start one col after first
				DefineHorizontalStrip(ref map, row, firstCenter + 1, lastRow);
			}
		}
		public void AnalyzeHorizontalStrip1Row(ref CoverageMap map, int row, int startCol, int length)
		{
			int first = -1;
			int last = -1;
			for (int col = startCol; col < (startCol + length); col++)
			{
				if (map.GetCell(row, col).Score >= 2)
				{
					if (first < 0)
						first = col;
					last = col;
				}
			}
			if ((first < last) && (first >= 0))
			{
				// We found a gap to fill
				// Start one col after first
				DefineHorizontalStrip(ref map, row, first + 1, last);
			}
		}
		/***************************************************************************
        * Find horizontal lines
        ****************************************************************************/
		public void ComputeHorizontalStrips(ref CoverageMap map, int row)
		{
			// The first and the last band are skipped.
			if ((row <= 0) || (row >= (map.Bands.Count - 1)))
				return;
			// For example 60 degrees with 20 degree cells gives a window of 4 columns and a
			// three-row window of 2, raised to the minimum of 3.
			int maxSpace = (int)((map.Setup.MaxUndefinedHorizontalStripInDegrees / map.Setup.CellWidth) + 1);
			int maxSpace2 = (int)((map.Setup.MaxUndefinedHorizontalStripInDegrees / 2 / map.Setup.CellWidth) + 1);
			if (maxSpace2 < 3)
				maxSpace2 = 3;

			// Analyze 1 and 3 rows
			for (int col = 0; col < map.CellsPerBand; col++)
			{
				// Windows start at every column and may run past the last column, relying on
				// GetCell for the column index.
				AnalyzeHorizontalStrip1Row(ref map, row, col, maxSpace);
				AnalyzeHorizontalStrip3Rows(ref map, row, col, maxSpace2);
			}
		}
		/***************************************************************************
        * Computes the score of the best continuous area of bands with a score
        * of at least 1 and stores it with its tilt range in the map.
        *
        ****************************************************************************/
		public void ComputeMapScore(ref CoverageMap map)
		{
			// The goal is to find a continuous area of bands, each with a score of
			// at least 1. The area score is the average band score, limited to
			// the lowest band score plus one.
			// 
			double minScore, score;
			double tiltMin = 1;
			int start = -1, end = -1;
			int oldStart = -1, oldEnd = -1;
			// maxSkip is the middle band, so an area spanning it gets a distance of zero and
			// otherwise the area nearest to it is kept.
			int maxSkip = map.Bands.Count / 2;
			for (int r = 0; r < map.Bands.Count; r++)
			{
				CoverageBand band = map.Bands[r];
				if (band.Score < 1)
				{
					// A band with a score below 1 ends the area.
					if (end >= 0)
					{
						/// We have found a relevant area
						int newGap = end - maxSkip;
						int oldGap = start - maxSkip;
						int d = Math.Min(Math.Abs(newGap), Math.Abs(oldGap));
						if (Math.Sign(oldGap) != Math.Sign(newGap))
							d = 0;
						if ((oldStart < 0) || (d < tiltMin))
						{
							// Here end holds the first band of the area and start the last, so
							// oldStart is the lower index.
							oldStart = end;
							oldEnd = start;
							tiltMin = d;
						}
					}
					start = -1;
					end = -1;
				}
				else
				{
					// This segment is available
					if (end < 0)
						end = r;
					start = r;
					map.Bands[r] = band;
				}
			}
			if (end >= 0)
			{
				/// We have found a relevant area
				int newGap = end - maxSkip;
				int oldGap = start - maxSkip;
				int d = Math.Min(Math.Abs(newGap), Math.Abs(oldGap));
				if (Math.Sign(oldGap) != Math.Sign(newGap))
					d = 0;
				if ((oldStart < 0) || (d < tiltMin))
				{
					oldStart = end;
					oldEnd = start;
					tiltMin = d;
				}
			}
			CoverageScore cov = map.Score;
			cov.MinTilt = 0;
			cov.MaxTilt = 0;
			cov.Score = 0;
			map.Score = cov;
			// With no band scoring at least 1 the map score and its tilt span stay zero.
			if (oldStart < 0)
				return;
			// Now compute the new area.
			double totalScore = 0.0;
			minScore = map.Bands[oldStart].Score;
			// We are sure oldEnd >= oldStart
			for (int r = oldStart; r <= oldEnd; r++)
			{
				CoverageBand band = map.Bands[r];
				totalScore += band.Score;
				if (band.Score < minScore)
					minScore = band.Score;
			}
			// Normalize with area height.
			score = totalScore / (1 + oldEnd - oldStart);
			// Capping at the weakest band plus one keeps a few strong bands from hiding a weak
			// one.
			if (score > (minScore + 1.0))
				score = minScore + 1.0;
			cov.Score = score;
			// Converts band indices to degrees; for example TiltRangeMin -90, height 20 and bands
			// 2..4 give -50..10.
			cov.MinTilt = map.Setup.TiltRangeMin + (map.Setup.CellHeight * oldStart);
			cov.MaxTilt = map.Setup.TiltRangeMin + (map.Setup.CellHeight * (oldEnd + 1));
			map.Score = cov;
		}
	}
}
