using System;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Peldetro;

namespace CALDAREX.Systems.Base
{
	/// <summary>
	/// System base class holding all sampling discipline for post deployment data evaluation (CALDAREX Ydf files).
	/// Provides conversion to engineering units, parameter retrieval, data access...
	/// </summary>
	public class BaseDataSession
	{
		/// <summary>
		/// Ydf data session passed in the constructor.
		/// </summary>
		internal DataSession ydfDataSession;

		/// <summary>
		/// Initializes a new instance of the BaseDataSession class with the specified Ydf data session.
		/// </summary>
		/// <param name="dataSession">The underlying Ydf data session.</param>
		public BaseDataSession(DataSession dataSession)
		{
			// A null session is rejected here so every member can use ydfDataSession without
			// checking it again.
			if (dataSession == null) {
				throw new ArgumentNullException();
			}

			ydfDataSession = dataSession;
		}

		/// <summary>
		/// Configuration and InstrumentInfo read through to the session on each call, so they
		/// follow any change to it.
		/// </summary>
		public PeldetroStructureList Configuration { get { return ydfDataSession.SensorStructures; } }

		public CALDAREX.SessionModel.InstrumentInfo InstrumentInfo {
			get { return ydfDataSession.InstrumentInfo; }
		}
	}
}
