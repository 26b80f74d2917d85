#define USE_CODE_SYSTEM_DOC


using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.Yss;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Rs2
{
	#if USE_CODE_SYSTEM_DOC
	class NamespaceDoc {}
	#endif

	public class Rs2AdpDataSession : BaseDataSession
	{
		
		BaseTable<AdpSample> sampleTable;
		AdpSampleParser sampleParser;
		
		#region Constructor
		
		public Rs2AdpDataSession(DataSession ydfDataSession) : base(ydfDataSession)
		{
			if (ydfDataSession.instrumentInfo.InstrumentType != "RS2" || ydfDataSession.instrumentInfo.InstrumentVersion < 40)
			{
				throw new C4Exception(ErrorCode.NotSupported);
			}
			
			// Link to samples table
			YdfTable table = ydfDataSession.Tables[0];
			
			// Create sample parser
			sampleParser = new AdpSampleParser(table.Structure);
			
			// Create sample table
			sampleTable = new BaseTable<AdpSample>(table, sampleParser);
		}
		
		#endregion
		#region Properties
		
		public BaseTable<AdpSample> SampleTable { get { return sampleTable; } }
		
		#endregion
		#region Methods
		
		/// <summary>
		/// Remove all existing data samples from tables.
		/// </summary>
		public void RemoveAllData()
		{
			ydfDataSession.RemoveAllData();
		}

		#endregion
		#region Static
		
		public static Rs2AdpDataSession LoadYdffFile(string path)
		{
			DataSession dataSession = DataSession.LoadYdffFile(path);
			return new Rs2AdpDataSession(dataSession);
		}

		public static implicit operator Rs2AdpDataSession(DataSession dataSession)
		{
			return new Rs2AdpDataSession(dataSession);
		}

		public static implicit operator DataSession(Rs2AdpDataSession adpDataSession)
		{
			return adpDataSession.ydfDataSession;
		}

		#endregion
	}
}
