/*
 * Holds the bursts collected for one sample structure, as a list of YdfTableData in the order they
 * were added. The indexer wraps a burst in a new YdfTable on each access, and RemoveAllData
 * empties each burst before clearing the list.
 */
using System;
using System.Collections.Generic;
using CALDAREX.Collections;

namespace CALDAREX.Ydf
{
	public class YdfBurstTable
	{
		private YdfSampleStructure structure;
		internal List<YdfTableData> bursts;

		public YdfBurstTable(YdfSampleStructure structure)
		{
		    bursts = new List<YdfTableData>();
			this.structure = structure;
		}

		public YdfSampleStructure Structure
		{
			get { return structure; }
		}

		public int BurstCount
		{
            get { return bursts.Count; }
		}

		// Burst related
        
        public YdfTable this[int sampleIndex]
		{
			get
			{
                if (sampleIndex < 0 || sampleIndex >= bursts.Count)
				    throw new IndexOutOfRangeException();

                return new YdfTable(bursts[sampleIndex]);
			}
		}

        internal void AddBurst(YdfTableData burst)
		{
            bursts.Add(burst);
		}

        internal void RemoveAllData()
        {
            foreach (YdfTableData burst in bursts)
            {
                burst.RemoveAllData();
            }
            bursts.Clear();
        }
	}
}
