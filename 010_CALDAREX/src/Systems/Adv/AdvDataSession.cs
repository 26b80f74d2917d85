#define USE_CODE_SYSTEM_DOC


using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Adv
{
	#if USE_CODE_SYSTEM_DOC
	class NamespaceDoc {}
	#endif

	/// <summary>
	/// Data session object for ADV data.
	/// </summary>
	public class AdvDataSession : BaseDataSession
	{

		BaseTable<AuxSample> auxTable;
		BaseTable<AdvSample> sampleTable;
		
		public AdvDataSession(DataSession ydfDataSession) : base(ydfDataSession)
		{
			if (ydfDataSession.instrumentInfo.InstrumentType != "ADV")
			{
				throw new C4Exception(ErrorCode.NotSupported);
			}
			
			// Link to data tables, by instrument specific name
			YdfTable table = ydfDataSession.Tables.GetByName("Samples");
			YdfTable auxTable = ydfDataSession.Tables.GetByName("Aux");
			
			// Create sample parsers
			AdvSampleParser sampleParser = new AdvSampleParser(table.Structure);
			AuxSampleParser auxParser = new AuxSampleParser(auxTable.Structure);
			
			// Create typed data tables
			this.sampleTable = new BaseTable<AdvSample>(table, sampleParser);
			this.auxTable = new BaseTable<AuxSample>(auxTable, auxParser);
		}

		/// <summary>
		/// Table with AdvAux samples
		/// </summary>
		public BaseTable<AuxSample> AuxTable { get { return auxTable; } }

		/// <summary>
		/// Table with Adv samples
		/// </summary>
		public BaseTable<AdvSample> SampleTable { get { return sampleTable; } }

		/// <summary>
		/// Remove all existing data samples from tables.
		/// </summary>
		public void RemoveAllData()
		{
			ydfDataSession.RemoveAllData();
		}
	}
}
