using System;
using System.IO;
using System.Collections.Generic;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.IO;
using CALDAREX.Collections;

namespace CALDAREX.SessionModel
{
	/// <summary>
	/// YdffDataReader provides reading data from yDataFlow files.
	/// </summary>
	public class YdffDataReader
    {
        /// <summary>
        /// Timings in milliseconds, summed over every call on one reader, so repeated reads add up
        /// rather than overwrite.
        /// </summary>
        public class PerformanceStats
        {
            public float openFile_ms = 0;
            public float readHeader_ms = 0;
            public float parseHeader_ms = 0;
            public float readData_ms = 0;

            /// <summary>
            /// Adds each field of rhs into this instance; rhs is not changed.
            /// </summary>
            public void Add(PerformanceStats rhs)
            {
                this.openFile_ms += rhs.openFile_ms;
                this.readHeader_ms += rhs.readHeader_ms;
                this.readData_ms += rhs.readData_ms;
                this.parseHeader_ms += rhs.parseHeader_ms;
            }
        };

        private YdffReader ydffReader;
        private DataSession dataSession;
        private IStatusHandler statusHandler;
        private YdffStartSection startSection;
        private string filePath;

        /// <summary>
        /// Construct reader for given file.
        /// </summary>
        public YdffDataReader(string fileName, IStatusHandler statusHandler = null) : this(fileName, StreamWrapper.OpenFileForRead(fileName), statusHandler)
        {
        }

		PerformanceStats performanceStats = new PerformanceStats();

        public YdffDataReader(string filePath, IFileStream fileStream, IStatusHandler statusHandler = null)
        {
           this.filePath = filePath;
			// 65536 is passed to YdffReader as a size argument.
			ydffReader = new YdffReader(fileStream, 65536);
			this.dataSession = null;
            this.statusHandler = statusHandler;
            this.startSection = null;
		}

		/// <summary>
		/// Reads just the header of the ydff file and returns the available information about the session.
		/// </summary>
		/// <returns>The session header.</returns>
		public DataSession ReadHeader()
		{
            var t0 = PTimer.Ticks;

            YdffHeader ydffHeader = ydffReader.ReadHeader();

            var t1 = PTimer.Ticks;

            this.startSection = ydffHeader.StartSection;

			// ReadData depends on this: it uses dataSession.tables, and reads the header itself
			// when dataSession is still null.
			ParseYdffHeaderAndCreateDataSession(ydffHeader);

            var t2 = PTimer.Ticks;

            performanceStats.readHeader_ms += PTimer.TicksToMilliceconds(t1 - t0);
            performanceStats.parseHeader_ms += PTimer.TicksToMilliceconds(t2 - t1);

            return this.dataSession;
		}

		/// <summary>
		/// Reads the data of the session. Data structures in the file which were not defined in the header are
		/// silently ignored. If the header data was not already read, this method reads thru the file header data
		/// as well. In either case, all available data is read and provided.
		/// </summary>
		public void ReadData()
		{
            if (dataSession == null)
                ReadHeader();

            var t0 = PTimer.Ticks;

            YdfFrameParser.ComplexSampleHandling csHandling = YdfFrameParser.ComplexSampleHandling.Strict;
			// A null startSection also gets relaxed
			// complex-sample handling.
			if (startSection == null || startSection.YdffVersion < 3) {
					// v1 ydff files can get tables with duplicate members in the group
					// to permit reading such files, we take a relaxed approach with regard to complex
				csHandling = YdfFrameParser.ComplexSampleHandling.Relaxed; 
			}

			// Both parsers write into the session's tables, so samples land in the tables built
			// from the header.
			var dataFrameParser = new YdfFrameParser(dataSession.tables, csHandling);
			var sFrameParser = new YdfSFrameParser(dataSession.tables);

            ydffReader.ReadThruDataSectionWithCallback((YdffItem item) => {
				var dataFrame = item as YdffYdfFrame2;

				// Non-frame items are skipped; returning true keeps the scan going to the end of
				// the data section.
				if (dataFrame == null)
					return true;

				var code = (YdfFrameCode)dataFrame.Code;
				// Codes within the S-frame range go to the S-frame parser; every other code goes
				// to the plain frame parser.
				if (code >= YdfFrameCode.SFrameFirstCode && code <= YdfFrameCode.SFrameLastCode)
					sFrameParser.ParseSFrame(code, dataFrame.RawData, dataFrame.FileOffset);
				else
					dataFrameParser.ParseYdfFrame(code, dataFrame.RawData, dataFrame.FileOffset);
				return true;
			});

			// Lets the S-frame parser handle anything still pending once the file ends.
			sFrameParser.EndOfData(0);

            var t1 = PTimer.Ticks;
            performanceStats.readData_ms += PTimer.TicksToMilliceconds(t1 - t0);
        }

		/// <summary>
		/// Closes the file reader.
		/// </summary>
		public void Close()
		{
			ydffReader.Close();
		}

		void OnMissingStructureDef(String structName)
		{
			if (structName.ToUpper() == "RIVERSITEINFO")
				return;
			throw new C4Exception(ErrorCode.Ydff_HeaderStructureMissingDefinition, "YDFF header: struct '"+structName+"' is missing PELDETRO defintion.");
		}

		/// <summary>
		/// Verifies that the YDFF header is correctly defined. 
		/// </summary>
		internal void ParseYdffHeaderAndCreateDataSession(YdffHeader header)
		{
			var structHeaderItems = new List<YdffHeaderItem>();

			var sampleInfoItems = new List<YdffHeaderItem>();

			YdffHeaderItem sampleInfoItem = null;

			// Step 1.  Separate the special header items from structure items
			// Note: the sample info might be in two or more parts in the case of v6 ydf
			// Also if we find the PELDETRO binary definition resource, we remember
			// this special header item
			YdffHeaderItem peldetroBinaryResourceHeaderItem = null;

			foreach (YdffItem item in header.items)
			{
				var headerItem = item as YdffHeaderItem;

				// The cast fails for items that are not header items, and those are skipped.
				if (headerItem != null) // Should always be true
				{
					if (String.Compare(headerItem.Name, "PELDETRO_DEFS_RESOURCE", StringComparison.OrdinalIgnoreCase) == 0 ||
						String.Compare(headerItem.Name, "PELDETRO_DEFS_RESOURCE_V6", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// As of YDF 5 the PELDETRO definitions are placed here (V6 files name the
						// item PELDETRO_DEFS_RESOURCE_V6)
						peldetroBinaryResourceHeaderItem = headerItem;
					}
					else if (String.Compare(headerItem.Name, "SampleInfo", StringComparison.OrdinalIgnoreCase) == 0)
					{
						sampleInfoItems.Add(headerItem);
						// When several SampleInfo items are present, the last one is the one
						// checked for the v6 sample info set.
						sampleInfoItem = headerItem;
					}
					else
					{
						// All remaining header items should be Structures
						structHeaderItems.Add(headerItem);
					}
				}
			}

			// Step 2.  Decode the PELDETRO definitions
			var peldetroStructList = new PeldetroStructureList();

			PeldetroValue identificationInfo = null;

			PeldetroTypeSet peldetroTypeSet = null;

			if (peldetroBinaryResourceHeaderItem != null)
			{
				peldetroTypeSet = PeldetroV6ResourceCodec.Decode(peldetroBinaryResourceHeaderItem.RawData);
			}
			else if (startSection.YdffVersion == 2 && startSection.InstrumentType == "FlowTracker")
			{
				var ftTypeSet = ResourceLoader.LoadBinaryResource("C4.Peldetro.FlowTracker.bin");
				peldetroTypeSet = PeldetroV6ResourceCodec.Decode(new ByteArrayView(ftTypeSet));
			}

			// Without a type set, structures cannot be decoded, so none are added and
			// identificationInfo ends up null.
			if (peldetroTypeSet == null && structHeaderItems.Count > 0) 
			{
				ERROR(0, ErrorCode.Ydff_InvalidPeldetroResource, null);
			}
			else
			{
				// Iterate thru each of the YDFF header items which all should
				// be structure instances, parse each structure, and add
				// it to the structure list
				for (int i = 0; i < structHeaderItems.Count; ++i)
				{
					YdffHeaderItem headerItem = structHeaderItems[i];

					PeldetroStructureType type = peldetroTypeSet.FindByNameOrNull(headerItem.Name);

					ByteArrayView rawBytes = headerItem.RawData;

					PeldetroValue instance = PeldetroValue.Null;

					// Items without raw data are not added to the structure list.
					if (rawBytes != null)
					{
						if (type == null)
						{
							OnMissingStructureDef(headerItem.Name); 

							// If we have an unknown struct we'll make up a PELDETRO struct for
							// it that simply has a large byte array, to enable us to read
							// in the file properly with correct offsets beginning at our next structure.

							// Struct has at most 0xFFFF bytes
							if (rawBytes.Length > 0xFFFF) {
								rawBytes = rawBytes[0, 0xFFFF];
							}

							var peldetroMemberDef = new PeldetroMemberDef(
								"rawBytes",
                                new PeldetroArrayType(new PeldetroType(PeldetroDataType.Byte, "", 1, 0), (ushort)rawBytes.Length), 
								(UInt16)0);

							type = new PeldetroStructureType(
								headerItem.Name,
								"",
								new PeldetroMemberDef[]{ peldetroMemberDef } );
						}

						instance = new PeldetroValue(rawBytes, 0, type);

						peldetroStructList.Add(instance);
					}
				}
			}

			identificationInfo = peldetroStructList.FindStructByName("IdentificationInfo");

            YdfSampleStructure[] sampleStructures = null;

            // One v6 SampleInfo item can describe every structure; otherwise each item is read as
            // one structure.
            if (sampleInfoItem != null && Ydf6SampleInfoDecoder.IsYdf6SampleInfoSet(sampleInfoItem.RawData))
            {
                sampleStructures = Ydf6SampleInfoCodec.Decode(sampleInfoItem.RawData);
            }
            else
            { 
                var sampleStructuresList = new YdfSampleStructure[sampleInfoItems.Count];

                // Build a list of data structure definitions for YDF-formatted samples
                // as defined in SampleInfo elements of the YDFF header
                for (int i=0; i < sampleInfoItems.Count; ++i) 
                {
                    YdffHeaderItem headerItem = sampleInfoItems[i];
                    YdfSampleStructure ydfSample = YdfSampleStructure.ReadFromBuffer(headerItem.RawData);
                    sampleStructuresList[i] = ydfSample;
                }

                sampleStructures = sampleStructuresList;
            }

            var dataStructures = YdfSampleStructure.OrganizeDataStructures(sampleStructures);

			// ReadStats shares this reader's stats object, so timings from a later ReadData also
			// show up in the session.
			dataSession = new DataSession(
                InstrumentInfo.FromYdff(startSection, identificationInfo),
				peldetroTypeSet,
				peldetroStructList,
                dataStructures,
				filePath);

			dataSession.ReadStats = performanceStats;
		}

		void ERROR(long fileOffset, ErrorCode code, string message)
		{
		}

		/// <summary>
		/// Loads all data from a given YDFF file, returning a DataSession upon success.
		/// On failure, throws an exception.
		/// </summary>
		/// <returns>The file.</returns>
		/// <param name="filePath">File path.</param>
		public static DataSession LoadFile(string filePath)
		{
			var dataReader	= new YdffDataReader(filePath);
			try {
				var session = dataReader.ReadHeader();
				dataReader.ReadData();
				return session;
			} finally {
				dataReader.Close();
			}
		}


		public static DataSession LoadStream(string filePath, IFileStream fileStream)
		{
			var dataReader	= new YdffDataReader(filePath, fileStream);
			try {
				var session = dataReader.ReadHeader();
				dataReader.ReadData();
				return session;
			} finally {
				dataReader.Close();
			}
		}
		/// <summary>
		/// Loads just the YDFF header from the file and returns the session header as a DataSession upon success.  On failure, throws an exception.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static DataSession LoadHeader(string filePath)
		{
			var dataReader	= new YdffDataReader(filePath);
			try {
				DataSession session = dataReader.ReadHeader();
				return session;
			} finally {
				dataReader.Close();
			}
		}
	}
}
