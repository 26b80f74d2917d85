/*
 * Reads a YDFF file in two steps that must run in order. ReadHeader turns header items into a
 * DataSession, and ReadData then pushes each frame record through a YdfFrameParser into that
 * session's tables. Header items are sorted by name into a PELDETRO type resource, SampleInfo
 * structures and identification structures, and the type resource is what decodes the
 * identification structures. ReadData depends on the dataSession and startSection that ReadHeader
 * sets.
 */
using CALDAREX.Collections;
using CALDAREX.Ydff;
using CALDAREX.Ydf;
using CALDAREX.Peldetro;

namespace CALDAREX.SessionModel
{
	/// <summary>
	/// Provides a simple scheme for reading YDFF files, suitable
	/// for interactive usage.
	/// </summary>
	public class YdffDataReader
	{
		private YdffReader ydffReader;
		private DataSession dataSession;
		private IStatusHandler statusHandler;
        private YdffStartSection startSection;

		public YdffDataReader(IFileStream fileStream)
            : this(fileStream, null)
		{
		}

		public YdffDataReader(IFileStream fileStream, IStatusHandler statusHandler)
		{
			ydffReader = new YdffReader(fileStream);
			dataSession = null;
			this.statusHandler = statusHandler;
            this.startSection = null;
		}

		public DataSession ReadHeader()
		{
			YdffHeader header = ydffReader.ReadHeader();
            startSection = header.StartSection;
			ParseYdffHeaderAndCreateDataSession(header);
			return dataSession;
        }
        /// <summary>
        /// Calling this before ReadHeader fails on the null dataSession.
        /// </summary>
        public void ReadData()
        {
            YdffItem[] items = ydffReader.ReadDataSection();

            int itemCount = items.Length;
            YdfFrameParser.ComplexSampleHandling sampleHandling = YdfFrameParser.ComplexSampleHandling.Strict;

            // Files with no start section, or with a YDFF version below 3, use relaxed
            // complex-sample handling. Version 3 and later are strict.
            if (startSection == null || startSection.YdffVersion < 3)
                sampleHandling = YdfFrameParser.ComplexSampleHandling.Relaxed;

            YdfFrameParser parser = new YdfFrameParser(dataSession.tables, sampleHandling);

            for (int i = 0; i < itemCount; i++)
                ParseDataItem(parser, items[i]);
        }
        /// <summary>
        /// Items other than YdffYdfFrame2 records are skipped, and the record's code is used as the
        /// frame code.
        /// </summary>
        internal void ParseDataItem(YdfFrameParser parser, YdffItem item)
        {
            YdffYdfFrame2 dataItem = item as YdffYdfFrame2;
            if (dataItem == null)
                return;

            parser.ParseYdfFrame((YdfFrameCode)dataItem.Code, dataItem.RawData);
        }

        internal void ParseYdffHeaderAndCreateDataSession(YdffHeader header)
        {
            YdffStartSection startSection = header.StartSection;

            System.Collections.Generic.List<YdffHeaderItem> identificationItems =
                new System.Collections.Generic.List<YdffHeaderItem>();

            System.Collections.Generic.List<YdffHeaderItem> sampleInfoItems =
                new System.Collections.Generic.List<YdffHeaderItem>();

            YdffHeaderItem peldetroItem = null;

            // Names are compared case-insensitively. If several PELDETRO_DEFS_RESOURCE items
            // exist, the last one wins, and every item matching neither name counts as
            // identification data.
            foreach (YdffItem item in header.items)
            {
                YdffHeaderItem headerItem = item as YdffHeaderItem;

                if (headerItem != null)
                {
                    if (string.Compare(headerItem.Name, "PELDETRO_DEFS_RESOURCE", true) == 0)
                        peldetroItem = headerItem;
                    else if (string.Compare(headerItem.Name, "SampleInfo", true) == 0)
                        sampleInfoItems.Add(headerItem);
                    else
                        identificationItems.Add(headerItem);
                }
            }

            PeldetroStructureList identificationInfo = new PeldetroStructureList();

            PeldetroValue instrumentInfo = null;
            PeldetroTypeSet resourcePeldetroTypeSet = null;

            if (peldetroItem != null)
            {
                resourcePeldetroTypeSet = new PeldetroTypeSet();
                resourcePeldetroTypeSet.ReadFromResourceBuffer(peldetroItem.RawData);
            }
            else if (startSection.YdffVersion == 2 && startSection.InstrumentName == "FlowTracker")
            {
                // A version 2 FlowTracker file with no resource item falls back to a type set
                // loaded from an embedded resource.
                byte[] peldetroResourceBuffer = ResourceLoader.LoadBinaryResource("CALDAREX.FlowTracker.bin");
                resourcePeldetroTypeSet = new PeldetroTypeSet();
                resourcePeldetroTypeSet.ReadFromResourceBuffer(peldetroResourceBuffer);
            }

            // Without a type set the identification items cannot be decoded, so identificationInfo
            // stays empty. With no identification items the loop runs zero times.
            if (resourcePeldetroTypeSet == null && identificationItems.Count > 0)
            {
                ERROR(0, ErrorCode.Ydff_InvalidPeldetroResource, null);
            }
            else
            {
                for (int i = 0; i < identificationItems.Count; i++)
                {
                    YdffHeaderItem headerItem = identificationItems[i];

                    // Each identification item's name selects its structure type from the type
                    // set, and the item's raw bytes are decoded from offset 0.
                    PeldetroStructureType headerStructType = resourcePeldetroTypeSet[headerItem.Name];
                    PeldetroValue headerStructVal = new PeldetroValue(headerItem.RawData, 0, headerStructType);

                    identificationInfo.Add(headerStructVal);
                }
            }

            // This is null when no IdentificationInfo structure was decoded, and FromYdff then
            // keeps its defaults.
            instrumentInfo = identificationInfo.FindStructByName("IdentificationInfo");

            YdfSampleStructure[] sampleInfoStructs = null;

            YdfSampleStructure[] sampleInfoSingleIdStructs = new YdfSampleStructure[sampleInfoItems.Count];
            for (int i = 0; i < sampleInfoItems.Count; i++)
            {
                YdffHeaderItem sampleInfoItem = sampleInfoItems[i];

                YdfSampleStructure sampleInfoIdStruct = YdfSampleStructure.ReadFromBuffer(new BinaryStreamBuffer(sampleInfoItem.RawData));
                sampleInfoSingleIdStructs[i] = sampleInfoIdStruct;
            }
            // Each SampleInfo item is parsed into one structure. All of them go through
            // OrganizeDataStructures, whose result becomes the session's sample structures.
            sampleInfoStructs = YdfSampleStructure.OrganizeDataStructures(sampleInfoSingleIdStructs);

            dataSession = new DataSession(InstrumentInfo.FromYdff(startSection, instrumentInfo),
                identificationInfo, sampleInfoStructs);
        }
        private void ERROR(long fileOffset, ErrorCode code, string message)
        {
        }
	}
}
