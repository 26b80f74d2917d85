/*
 * Holds the burst records that belong to one sample structure. AddBurst appends raw table data,
 * and the indexer wraps one stored burst in a new YdfTable on each read. RemoveAllData empties
 * each burst's contents before it empties the list.
 */
namespace CALDAREX.Ydf
{
	using System;
	using System.Collections.Generic;

	using CALDAREX.Collections;


	

	// Contains data and structure information that belongs to an YDF burst packet.
	public class YdfBurstTable
	{
		private YdfSampleStructure structure;
		internal List<YdfTableData> bursts;

		
		public YdfBurstTable(YdfSampleStructure structure)
		{
			this.bursts = new List<YdfTableData>();
			this.structure = structure;
		}

		public YdfSampleStructure Structure
		{
			get { return this.structure; }
		}

		public int BurstCount
		{
			get { return this.bursts.Count; }
		}

		/// <summary>
		/// The bounds are checked here, so a bad index throws IndexOutOfRangeException instead of
		/// the list's ArgumentOutOfRangeException. Each read builds a new YdfTable over the stored
		/// burst object.
		/// </summary>
		public YdfTable this[int sampleIndex]
		{
			get 
			{
				if (sampleIndex < 0 || sampleIndex >= bursts.Count)
				{
					throw new IndexOutOfRangeException();
				}

				return new YdfTable(bursts[sampleIndex]);
			}
		}

		////////////////////////////////////////////////////////////////

		internal void AddBurst(YdfTableData burst)
		{
			bursts.Add(burst);
		}

		internal void RemoveAllData()
		{
			// Each burst's own data is removed, not just its entry in the list.
			foreach (YdfTableData burst in bursts)
			{
				burst.RemoveAllData();
			}
			bursts.Clear();
		}
	}

	
	////////////////////////////////////////////////////////////////
}
