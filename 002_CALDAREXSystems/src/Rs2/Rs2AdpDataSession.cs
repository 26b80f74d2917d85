/*
 * Wraps a generic DataSession as a typed session for RS2 instruments whose InstrumentVersion is 40
 * or higher. It exposes the session's first table as a BaseTable of AdpSample, parsed by an
 * AdpSampleParser. The constructor rejects any other instrument, so every way in, including
 * LoadYdffFile and the implicit conversion, can throw. The reverse conversion and RemoveAllData
 * pass straight through to the wrapped session.
 */
using System;
using System.Runtime.CompilerServices;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Rs2
{
	public class Rs2AdpDataSession : BaseDataSession
	{
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		BaseTable<AdpSample> sampleTable;
		AdpSampleParser sampleParser;

		//--------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------

		public Rs2AdpDataSession (DataSession ydfDataSession) : base (ydfDataSession)
		{
			// This check is the exact complement of the one in Rs2DataSession. Version 39 belongs
			// there and version 40 belongs here, so an RS2 session fits only one of the two
			// wrappers.
			if (ydfDataSession.instrumentInfo.InstrumentType != "RS2" || ydfDataSession.instrumentInfo.InstrumentVersion < 40)
			{
				throw new C4Exception (ErrorCode.NotSupported);
			}

			// Only the first table is used. The parser is built from that table's structure before
			// the BaseTable that pairs the table with the parser.
			YdfTable sampleYdfTable = ydfDataSession.Tables[0];

			sampleParser = new AdpSampleParser(sampleYdfTable.Structure);
			sampleTable = new BaseTable<AdpSample> (sampleYdfTable, sampleParser);
		}

		//--------------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------------

		public BaseTable<AdpSample> SampleTable { get { return sampleTable; } }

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

		public static Rs2AdpDataSession LoadYdffFile (String path)
		{
			// Loads the file as a plain DataSession first, then wraps it, so a file from an
			// unsupported instrument throws only after it has been loaded.
			DataSession dataSession = DataSession.LoadYdffFile (path);

			return new Rs2AdpDataSession (dataSession);
		}

		//--------------------------------------------------------------------------------
		// Conversions
		//--------------------------------------------------------------------------------
		public static implicit operator Rs2AdpDataSession (DataSession dataSession)
		{
			// An implicit conversion runs the full constructor, so even a plain assignment from a
			// DataSession throws C4Exception for an unsupported instrument.
			return new Rs2AdpDataSession (dataSession);
		}
			
		public static implicit operator DataSession (Rs2AdpDataSession adpDataSession)
		{
			// Returns the session held since construction, which lets this wrapper be passed
			// wherever a DataSession is expected.
			return adpDataSession.ydfDataSession;
		}
	}
}
