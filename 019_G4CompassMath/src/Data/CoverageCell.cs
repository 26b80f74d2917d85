/*
 * Tracks one coverage grid cell: a ushort PointCount that wraps past 65535 in unchecked code, a
 * score, and its Row and Col. Either constructor leaves the fields it does not set at 0.
 */
namespace G4CompassMath.Data
{
    public class CoverageCell
    {
        public ushort PointCount
        {
            get;
            set;
        }

        public int Score
        {
            get;
            set;
        }

        public int Row // from top of unit sphere
        {
            get;
            set;
        }

        public int Col // from dateline of unit sphere going clockwise
        {
            get;
            set;
        }

        public CoverageCell()
        {
            PointCount = 0;
            Score = 0;
        }

        public CoverageCell(int row, int col)
        {
            Row = row;
            Col = col;
        }
    }
}
