/*
 * Pairs a cell size with its profile start; these are the entries of the lookup tables that map
 * cell sizes to starts.
 */
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public class CellSizeProfileStartPair
    {
        public CellSizeProfileStartPair(double cellSize, double profileStart)
        {
            CellSize = cellSize;
            ProfileStart = profileStart;
        }

        public double CellSize { get; }

        public double ProfileStart { get; }
    }
}
