using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Ydf {
	public class YdfSample : YdfDataView {
		YdfTable table;
		YdfTableData[] bursts;

		/// <summary>
		/// Allocates a zeroed buffer of the structure's total size and one empty burst table per
		/// burst structure. Bursts stay null when the structure has none.
		/// </summary>
		public YdfSample(YdfSampleStructure structure)
			: base(new ByteArrayView((int)structure.TotalSampleSize), structure) {
			if( structure.BurstStructures != null ) {
				int n = structure.BurstStructures.Length;

				bursts = new YdfTableData[n];

				for( int i = 0; i < n; ++i )
					bursts[i] = new YdfTableData(structure.BurstStructures[i]);
			}
		}

		/// <summary>
		/// Shares the given buffer and bursts array rather than allocating new ones.
		/// </summary>
		internal YdfSample(ByteArrayView buffer, YdfTable table, YdfTableData[] bursts)
			: base(buffer, table.Structure) {
			this.table = table;
			this.bursts = bursts;
		}

		public YdfTable Table {
			get {
				return table;
			}
		}

		public YdfTableData[] Bursts {
			get {
				return bursts;
			}
		}
	}
}
