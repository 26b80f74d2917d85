using System.Linq;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Adv
{
	/// <summary>
	/// System dependant class for post deployment data evaluation. (CALDAREX Ydf files)
	/// Provides conversion to engineering units, parameter retrieval, data access...
	/// </summary>
	public class AdvDataSession : BaseDataSession
	{
		private BaseTable<AuxSample> auxTable;
		private BaseTable<AdvSample> sampleTable;

		/// <summary>
		/// Initializes a new instance of the AdvDataSession class with the specified Ydf data session.
		/// </summary>
		/// <param name="dataSession">The underlying Ydf data session.</param>
		public AdvDataSession(DataSession ydfDataSession)
			: base(ydfDataSession)
		{
			// Only sessions recorded by an ADV instrument are accepted; any other type fails
			// before a table is looked up.
			if (ydfDataSession.instrumentInfo.InstrumentType != "ADV")
				throw new C4Exception(ErrorCode.NotSupported);

			// Both the "Samples" and the "Aux" table must exist, because their structures are used
			// at once to build the parsers.
			YdfTable samplesTable = ydfDataSession.Tables.GetByName("Samples");
			YdfTable auxTable = ydfDataSession.Tables.GetByName("Aux");
			AdvSampleParser sampleParser = new AdvSampleParser(samplesTable.Structure);
			AuxSampleParser auxSampleParser = new AuxSampleParser(auxTable.Structure);
			this.sampleTable = new BaseTable<AdvSample>(samplesTable, sampleParser);
			this.auxTable = new BaseTable<AuxSample>(auxTable, auxSampleParser);
		}

		public BaseTable<AuxSample> AuxTable { get { return auxTable; } }
		public BaseTable<AdvSample> SampleTable { get { return sampleTable; } }
		/// <summary>
		/// This property hides the base InstrumentInfo with the same body, so both return the same
		/// value.
		/// </summary>
		public CALDAREX.SessionModel.InstrumentInfo InstrumentInfo {
			get { return ydfDataSession.InstrumentInfo; }
		}

		/// <summary>
		/// Removes all data from all tables (samples + aux + messages).
		/// </summary>
		public void RemoveAllData()
		{
			// This clears the whole session, not only the two tables wrapped here.
			ydfDataSession.RemoveAllData();
		}
	}
}
