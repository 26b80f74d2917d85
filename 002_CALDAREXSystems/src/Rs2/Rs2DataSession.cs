/*
 * Wraps a generic DataSession as a typed session for RS2 instruments whose InstrumentVersion is
 * below 40. It exposes the session's first table as a BaseTable of RiverSample, parsed by a
 * RiverSampleParser. The constructor rejects any other instrument, so LoadYdffFile and the
 * implicit conversion can throw as well. The reverse conversion and RemoveAllData pass straight
 * through to the wrapped session.
 */
using System;
using System.Runtime.CompilerServices;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Rs2
{
	public class Rs2DataSession : BaseDataSession
    {
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		BaseTable<RiverSample> sampleTable;
		RiverSampleParser sampleParser;

		//--------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------

		public Rs2DataSession (DataSession ydfDataSession) : base (ydfDataSession)
		{
			// This check is the exact complement of the one in Rs2AdpDataSession. Versions up to
			// 39 belong here and 40 or higher belong there, so an RS2 session fits only one of the
			// two wrappers.
			if (ydfDataSession.instrumentInfo.InstrumentType != "RS2" || ydfDataSession.instrumentInfo.InstrumentVersion >= 40)
			{
				throw new C4Exception (ErrorCode.NotSupported);
			}

			// Only the first table is used. Its structure builds the RiverSampleParser, whose
			// accessors and Profile burst index are tied to that structure.
			YdfTable sampleYdfTable = ydfDataSession.Tables[0];

			sampleParser = new RiverSampleParser (sampleYdfTable.Structure);
			sampleTable = new BaseTable<RiverSample> (sampleYdfTable, sampleParser);
		}

		//--------------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------------

		public BaseTable<RiverSample> SampleTable { get { return sampleTable; } }

		//--------------------------------------------------------------------------------
		// Methods
		//--------------------------------------------------------------------------------
		public void RemoveAllData ()
		{
			// Removes data in the wrapped session itself. The sampleTable built over that
			// session's first table is not rebuilt here.
			ydfDataSession.RemoveAllData();
		}

		//--------------------------------------------------------------------------------
		// Static methods
		//--------------------------------------------------------------------------------

		public static Rs2DataSession LoadYdffFile (String path)
		{
			// Loads the file as a plain DataSession first, then wraps it, so the version check
			// runs only after the file has been loaded.
			DataSession dataSession = DataSession.LoadYdffFile (path);

			return new Rs2DataSession (dataSession);
		}
		 
		//--------------------------------------------------------------------------------
		// Conversions
		//--------------------------------------------------------------------------------
		public static implicit operator Rs2DataSession (DataSession dataSession)
		{
			// An implicit conversion runs the full constructor, so assigning a DataSession from
			// another instrument or a newer RS2 version throws C4Exception.
			return new Rs2DataSession (dataSession);
		}
			
		public static implicit operator DataSession (Rs2DataSession riverDataSession)
		{
			// Returns the session held since construction, which lets this wrapper be passed
			// wherever a DataSession is expected.
			return riverDataSession.ydfDataSession;
		}
	}
}
