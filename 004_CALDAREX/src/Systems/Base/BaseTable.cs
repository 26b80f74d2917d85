using System.Linq;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.Systems.Base
{
	/// <summary>
	/// Base class that offers sample base access to YdfTable. It hides common YDF table 
	/// details like access and fields. 
	/// </summary>
	public class BaseTable<SampleType>
	{
		private YdfTable ydfTable;
		private BaseSampleParser<SampleType> parser;

		internal BaseTable(YdfTable ydfTable, BaseSampleParser<SampleType> parser)
		{
			this.ydfTable = ydfTable;
			this.parser = parser;
		}

		/// <summary>
		/// The source YDF table.
		/// </summary>
		public YdfTable YdfTable { get { return ydfTable; } }

		public int SampleCount { get { return ydfTable.SampleCount; } }

		/// <summary>
		/// Gets a sample in the table.
		/// </summary>
		/// <param name="sampleIndex">The index of the sample.</param>
		/// <returns>The sample object.</returns>
		public SampleType this[int sampleIndex] {
			get {
				// Each index access parses the record again and returns a new object, so a caller
				// that reads the same sample twice should keep the result.
				return parser.ParseSample(ydfTable[sampleIndex]);
			}
		}

		/// <summary>
		/// Removes all data from the table.
		/// </summary>
		public void RemoveAllData()
		{
			// Only this table is cleared; other tables in the session are kept.
			ydfTable.RemoveAllData();
		}

	}
}
