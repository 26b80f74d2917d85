using System;
using System.Collections.Generic;

using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.IO;
using CALDAREX.Yss;

namespace CALDAREX.SessionModel
{

	/// <summary>
	/// YDFF file data container
	/// </summary>
	public class DataSession : IEquatable<DataSession>
	{
	
		/// <summary>
		/// Null on the error-constructor path, like the tables and sensor structures.
		/// </summary>
		internal InstrumentInfo instrumentInfo;
		internal PeldetroStructureList sensorStructures;
		internal PeldetroTypeSet structTypeSet;
		
		// Raw data 
		internal YdfTable[] tables;
		
		// List of messages related to the session (e.g File cannot be opened, wrong version, recording aborted, ...)
		private List<string> messages = new List<string>();
		private List<string> errors = new List<string>();
		
		// Set when session object is constructed after an error while open file
		private string filePath = "";
		private ErrorInfo error;
	
		private YdffDataReader.PerformanceStats readStats;
	
		#region Properties

		/// <summary>
		/// Session messages (user statements, warnings, errors, ...)
		/// </summary>
		public List<string> Messages { get { return messages; } }

		/// <summary>
		/// Session errors (fatal, non fatal)
		/// </summary>
		public List<string> Errors { get { return errors; } }

		/// <summary>
		/// Statistical data about file read performance. 
		/// </summary>
		public YdffDataReader.PerformanceStats ReadStats { get { return readStats; } internal set { readStats = value; } }
		
		#endregion


		#region Session object constructor

		/// <summary>
		/// Creates one empty table per structure, in the same order. Derived sessions that use
		/// Tables[0] depend on that order.
		/// </summary>
		public DataSession(InstrumentInfo instrumentInfo, PeldetroTypeSet structTypeSet, PeldetroStructureList sensorStructures, YdfSampleStructure[] tableStructures, string filePath)
		{
			this.filePath = filePath;

			this.structTypeSet = structTypeSet;
			this.instrumentInfo = instrumentInfo;
			this.sensorStructures = sensorStructures;
			this.tables = new YdfTable[tableStructures.Length];
			for (int tableIndex = 0; tableIndex < tableStructures.Length; tableIndex++)
			{
				tables[tableIndex] = new YdfTable(tableStructures[tableIndex]);
			}
		}
		
		/// <summary>
		/// The recording time is stamped with the local time at construction.
		/// </summary>
		public DataSession(YssSensorInfo sensorInfo, string filePath = "") : this(InstrumentInfo.FromYcp(sensorInfo.systemInfo, DateTime.Now), sensorInfo.TypeSet, sensorInfo.SensorConfiguration, sensorInfo.SampleTables, filePath)
		{
		}

		/// <summary>
		/// Session error constructor, for all errors that occur before/while opening the file (Not related to errors inside the file)
		/// </summary>
		public DataSession(string filePath, ErrorInfo error)
		{
			// Nothing else is set on this path, so Tables and InstrumentInfo stay null.
			this.error = error;
			if (error != null) 
			{
				// A null error is allowed. The session then has an empty error list.
				errors.Add(error.ToString());
			}
			this.filePath = filePath;
		}
		
		#endregion
		#region Properties for internal read-only members
		
		/// <summary>
		/// Session instrument info
		/// </summary>
		public InstrumentInfo InstrumentInfo { get { return instrumentInfo; } }
		
		/// <summary>
		/// Session file path
		/// </summary>
		public String FilePath { get { return filePath; } }
		
		/// <summary>
		/// Session error
		/// </summary>
		public ErrorInfo Error { get { return error; } }

		/// <summary>
		/// Configuration of sensors installed in an instrument, provided to help normalize data.
		/// </summary>
		public PeldetroStructureList SensorConfiguration { get { return sensorStructures; } }
	
		/// <summary>
		/// Type set for struct types, that were present in the YDFF file.
		/// They may reflect different sensor configurations, or internal memory version changes, 
		/// over the instrument version.
		/// </summary>
		public PeldetroTypeSet StructTypeSet { get { return structTypeSet; } }
		
		/// <summary>
		/// Ydf file data tables. Reflecting binary samples, as collected by instrument processor.
		/// </summary>
		public YdfTable[] Tables { get { return tables; } }

		#endregion
		#region Method

		/// <summary>
		/// Remove all existing data samples from tables.
		/// </summary>
		public void RemoveAllData()
		{
			// A session built by the error constructor has no tables. Nothing is done then.
			if (tables == null)
			{
				return;
			}
			foreach (YdfTable table in tables)
			{
				table.RemoveAllData();
			}
		}

		#endregion
		#region Object implementation

		public override int GetHashCode()
		{
			int hash = base.GetHashCode();
			return hash;
		}
		
		public bool Equals(DataSession other)
		{
			if (other == null)						{ return false; }
			
			// Compares instrument info, sensor structures and tables. File path, messages, errors
			// and the type set take no part.
			if (!object.Equals(instrumentInfo, other.instrumentInfo))		{ return false; }
			if (!object.Equals(sensorStructures, other.sensorStructures))	{ return false; }
			
			// A null table array counts as zero tables, so two error sessions compare equal on
			// this part.
			int tableCount = tables == null ? 0 : tables.Length;
			int otherTableCount = other.tables == null ? 0 : other.tables.Length;
			if (tableCount != otherTableCount)			{ return false; }
			
			for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
			{
				// Tables are compared pairwise in order, so the same tables in a different order
				// are not equal.
				if (!tables[tableIndex].Equals(other.tables[tableIndex]))				{ return false; }
			}
			
			return true;
		}

		
		public override bool Equals(object obj)
		{
			if (obj == null)						{ return false; }
			// Any object that is not a DataSession compares unequal.
			DataSession other = obj as DataSession;
			if (other == null)						{ return false; }
		
			return Equals(other);
		}
		
		#endregion
		#region Static methods

		/// <summary>
		/// Load data from YDFF file
		/// </summary>
		public static DataSession LoadYdffFile(string filePath)
		{
			// Load failures may come back as a session built by the error constructor, so check
			// Error or Errors.
			return YdffDataReader.LoadFile(filePath);
		}
		
		/// <summary>
		/// Load data from YDFF stream
		/// </summary>
		public static DataSession LoadYdffStream(string filePath, IFileStream fileStream)
		{
			return YdffDataReader.LoadStream(filePath, fileStream);
		}

		#endregion
		#region Methods
		
		/// <summary>
		/// Save data to YDFF file
		/// </summary>
		public void SaveYdffFile(string filePath, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
		{
			// Writes every table and the session metadata in the given format version.
			YdffDataWriter.SaveFile(this, filePath, ydffFormatVersion);
		}
		#endregion
	}
}
