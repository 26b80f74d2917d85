/*
 * Wraps a generic data session for an ADV instrument and rejects any other instrument type. It
 * exposes the session's "Samples" and "Aux" tables as typed tables, each with a parser built from
 * that table's structure. Instrument info and data removal are passed straight to the wrapped
 * session.
 */
using CALDAREX;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Adv {

/////////////////////////////////////////////
// Public class AdvDataSession
/////////////////////////////////////////////

public class AdvDataSession : BaseDataSession
{
	private
		BaseTable<AuxSample> auxTable;
	private
		BaseTable<AdvSample> sampleTable;

	public AdvDataSession (DataSession ydfDataSession)
		: 	base (ydfDataSession)
	{
		// The type check runs before either table is looked up, so a non-ADV session fails with
		// NotSupported without building any parsers.
		if (ydfDataSession.instrumentInfo.InstrumentType != "ADV")
			throw new C4Exception (ErrorCode.NotSupported);
		YdfTable samples = ydfDataSession.Tables.GetByName ("Samples");
		YdfTable aux = ydfDataSession.Tables.GetByName ("Aux");
		
		AdvSampleParser sampleParser = new AdvSampleParser (samples.Structure);
		AuxSampleParser auxParser = new AuxSampleParser (aux.Structure);

		sampleTable = new BaseTable<AdvSample> (samples, sampleParser);
		auxTable = new BaseTable<AuxSample> (aux, auxParser);
	}

	public BaseTable<AuxSample> AuxTable
	{
		get {
			return auxTable;
		}
	}

	public BaseTable<AdvSample> SampleTable
	{
		get {
			return sampleTable;
		}
	}

	public InstrumentInfo InstrumentInfo
	{
		get {
			return ydfDataSession.InstrumentInfo;
		}
	}

	public void RemoveAllData ()
	{
		ydfDataSession.RemoveAllData ();
	}
}

}
