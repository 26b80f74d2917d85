using System.Collections.Generic;

using CALDAREX.Ydf;

namespace CALDAREX.Systems.Base
{

	/// <summary>
	/// Typed YDFF data table. Uses a sample parser to translate generic YDF samples and bursts to 
	/// typed samples/burststypes. 
	/// </summary>
	public class BaseTable<SampleType>
	{

		/// <summary>
		/// The typed table holds no samples of its own. Every read goes through the underlying
		/// table.
		/// </summary>
		YdfTable ydfTable;
		BaseSampleParser<SampleType> parser;
		
		#region Constructor
		
		/// <summary>
		/// Create table object using YDFF data and parser.
		/// </summary>
		internal BaseTable(YdfTable ydfTable, BaseSampleParser<SampleType> parser)
		{
			this.ydfTable = ydfTable;
			this.parser = parser;
		}

		#endregion
		#region Properties

		/// <summary>
		/// YDFF data table.
		/// </summary>
		public YdfTable YdfTable { get { return ydfTable; } }

		/// <summary>
		/// Number of samples
		/// </summary>
		public int SampleCount { get { return ydfTable.SampleCount; } }

		/// <summary>
		/// Typed sample indexer.
		/// </summary>
		public SampleType this[int sampleIndex]
		{
			get
			{
				// Parses again on every access and returns a new object each time. Changes made to
				// a returned sample do not reach the table.
				return parser.ParseSample(ydfTable[sampleIndex]);
			}
		}

		/// <summary>
		/// Return an iterator object that iterates all data samples.
		/// </summary>
		public IEnumerable<SampleType> Samples
		{
			get
			{
				// The count is taken once when enumeration starts. Samples added later are not
				// visited.
				int sampleCount = SampleCount;
				for (int sampleIndex=0; sampleIndex<sampleCount; sampleIndex++)
				{
					yield return this[sampleIndex];
				}
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Remove all existing data samples from table.
		/// </summary>
		public void RemoveAllData()
		{
			// Clears only this table, not the other tables of the session.
			ydfTable.RemoveAllData();
		}

		#endregion
	}
}
