/*
 * Holds running counters; Reset must run before the per-cell arrays are used, since they stay null
 * until it allocates them.
 */
namespace TalteVan.Framework.Calculations
{
    public class RiverAccumulator
    {
        public int SampleCount { get; set; }
        public int DepthCount { get; set; }

        public int[] VelCellCount { get; set; }
        public int[] AmpCellCount { get; set; }
        public int[] VelStdCellCount { get; set; }
        public int[] VelCorCellCount { get; set; }

        public void Reset()
        {
            SampleCount = 0;
            DepthCount = 0;
            // Each array gets 128 zero entries, indexes 0 to 127.
            VelCellCount = new int[128];
            AmpCellCount = new int[128];
            VelStdCellCount = new int[128];
            VelCorCellCount = new int[128];
        }
    }
}
