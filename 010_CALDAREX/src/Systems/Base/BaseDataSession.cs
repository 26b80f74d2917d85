using System;
using CALDAREX.SessionModel;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;

namespace CALDAREX.Systems.Base
{

	/// <summary>
	/// This base class wraps a YDFF data session object.
	/// Derived classes add typed sample tables on top of it.
	/// </summary>
	public class BaseDataSession
	{
		
		/// <summary>
		/// Shared with derived sessions and with the implicit conversion back to DataSession. It is
		/// never null after construction.
		/// </summary>
		internal DataSession ydfDataSession;
		
		#region Constructor

		/// <summary>
		/// Initialize with YDFF data object
		/// </summary>
		public BaseDataSession(DataSession dataSession)
		{
			// Derived constructors read instrument info and tables from this object, so null is
			// rejected up front.
			if (dataSession == null)
			{
				throw new ArgumentNullException();
			}
			ydfDataSession = dataSession;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Sensor configuration collected when this data set was recorded (or null)
		/// </summary>
		public PeldetroStructureList SensorConfiguration { get { return ydfDataSession.SensorConfiguration; } }

		/// <summary>
		/// Information type for the instrument that recorded this data set.
		/// </summary>
		public InstrumentInfo InstrumentInfo { get { return ydfDataSession.InstrumentInfo; } }

		/// <summary>
		/// YDFF data object
		/// </summary>
		public DataSession DataSession { get { return ydfDataSession; } }

		#endregion
		#region Methods

		/// <summary>
		/// Save data to YDFF file
		/// </summary>
		public void SaveYdffFile(string filePath, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
		{
			// Saves the whole underlying session, including tables not exposed by the derived
			// class.
			ydfDataSession.SaveYdffFile(filePath, ydffFormatVersion);
		}

		#endregion
	}

}
