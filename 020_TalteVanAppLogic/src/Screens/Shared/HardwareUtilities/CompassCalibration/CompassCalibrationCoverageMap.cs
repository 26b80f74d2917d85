/*
 * Counts how many (x, y) samples fall into each cell of a fixed grid, with x from 0 to 360 and y
 * from -maxY to maxY, and keeps every sample in an observable, append-only list. AddPoints and
 * AddPoint record a sample and raise its cell's counter. The indexer and
 * GetCellPointCountByLocation read the counters back, and SetBandValues overwrites whole rows. The
 * constructor sizes the cell array before it adds any initial data, because AddPoint writes into
 * that array.
 */
using System.Collections.Generic;
using TalteVan.Framework.Data;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public class CompassCalibrationCoverageMap
    {
        /// <summary>
        /// Receives every added point, including points outside the grid that no cell counts.
        /// </summary>
        public ObservableAppendOnlyThreadSafeCollection<XyData> Points { get; } = new ObservableAppendOnlyThreadSafeCollection<XyData>();

        private readonly int[,] _cells;

        public CompassCalibrationCoverageMap(int maxY, int cellWidth, int cellHeight, IEnumerable<XyData> initialData = null)
        {
            MinY = -maxY;
            MaxY = maxY;

            CellWidth = cellWidth;
            CellHeight = cellHeight;

            // Integer division: with maxY 90 and 30-unit cells this gives 12 columns and 6 rows,
            // and any leftover width past the last full cell belongs to no cell.
            HorizontalCellCount = (MaxX - MinX) / cellWidth;
            VerticalCellCount = (MaxY - MinY) / cellHeight;

            _cells = new int[HorizontalCellCount, VerticalCellCount];

            if (initialData != null)
            {
                AddPoints(initialData);
            }
        }

        public int MinX => 0;

        public int MaxX => 360;

        public int MinY { get; }

        public int MaxY { get; }

        public int CellWidth { get; }

        public int CellHeight { get; }

        public int HorizontalCellCount { get; }

        public int VerticalCellCount { get; }

        /// <summary>
        /// Reads the array directly, so indices outside the grid throw IndexOutOfRangeException
        /// instead of returning null as GetCellPointCountByLocation does.
        /// </summary>
        public int this[int cellX, int cellY] => _cells[cellX, cellY];

        public void AddPoint(double x, double y)
        {
            Points.Add(new XyData(x, y));

            // With the grid above, (45, -10) maps to column (int)(45/30) = 1 and row (int)(80/30)
            // = 2.
            int cellX = (int)((x - MinX) / CellWidth);
            int cellY = (int)((y - MinY) / CellHeight);

            if (cellX >= 0 && cellX < HorizontalCellCount && cellY >= 0 && cellY < VerticalCellCount)
            {
                _cells[cellX, cellY]++;
            }
        }

        public void AddPoints(IEnumerable<XyData> points)
        {
            foreach (XyData v in points)
            {
                AddPoint(v.X, v.Y);
            }
        }

        public int? GetCellPointCountByLocation(XyData location)
        {
            int cellX = (int)((location.X - MinX) / CellWidth);
            int cellY = (int)((location.Y - MinY) / CellHeight);

            if (cellX >= 0 && cellX < HorizontalCellCount && cellY >= 0 && cellY < VerticalCellCount)
            {
                return _cells[cellX, cellY];
            }

            return null;
        }

        public void SetBandValues(Range band, int value)
        {
            for (int i = 0; i < VerticalCellCount; i++)
            {
                int cellMinY = MinY + i * CellHeight;
                int cellMaxY = cellMinY + CellHeight;

                // Only rows lying wholly inside the band are overwritten. With MinY -90 and height
                // 30, a band of -30..30 changes rows 2 and 3, and a band of -20..30 changes only
                // row 3.
                if (cellMinY < band.Min || cellMaxY > band.Max)
                {
                    continue;
                }

                for (int j = 0; j < HorizontalCellCount; ++j)
                {
                    _cells[j, i] = value;
                }
            }
        }
    }
}
