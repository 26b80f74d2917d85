/*
 * Writes session data into a YDFF file. StartFile opens the file and writes the start section, the
 * structure resource plus each structure value as a named header item, the sample descriptions and
 * the data-section start; samples then follow as data frames, and Close ends the data section.
 * Format versions below the V6 compression format write each sample as one frame or as a
 * complex-sample sequence of burst frames. Versions at or above it group samples into S-frames
 * announced by a leading frame. StartFile must come before any sample write, and the open state is
 * tracked only by a non-empty filePath.
 */
using System;

using CALDAREX.Yss;
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.Ydff;

namespace CALDAREX.SessionModel
{
    using CALDAREX.IO;

    public partial class YdffDataWriter
    {
        /// <summary>
        /// An empty value means no file is open; it is set only after StartFile has written the
        /// whole header.
        /// </summary>
        string filePath = "";
        YdffWriter ydffWriter;
        YdffFormatVersion ydffFormatVersion;
        /// <summary>
        /// The next S-frame id for WriteSample's V6 path; it starts at 0 and every Close resets it.
        /// </summary>
        uint ydf_next_sframe_id;
        /// <summary>
        /// The byte budget for burst rows in one S-frame; WriteSFrame divides it by the row size.
        /// </summary>
        const int maxSFrameSize = 2048;

        /// <summary>
        /// Control blocks reused by the legacy complex-sample layout: 2 bytes for a sample frame
        /// and 10 bytes for each burst frame.
        /// </summary>
        ByteArrayView controlBufferSample = new ByteArrayView(2);
        ByteArrayView controlBufferBurst = new ByteArrayView(10);
        BitStreamWriter encodingBufferStream1 = new BitStreamWriter(new ByteArrayView(4096), -1);
        BitStreamWriter encodingBufferStream2 = new BitStreamWriter(new ByteArrayView(4096), -1);

        public void StartFile(string path, YssSensorInfo sensorInfo, DateTime startTime, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
        {
            StartFile(path, 
                InstrumentInfo.FromYcp(sensorInfo.SystemInfo, startTime),
                sensorInfo.TypeSet, sensorInfo.configurationStructures,
                sensorInfo.SampleTables,
                ydffFormatVersion
                );
        }

        void StartFile(string path, InstrumentInfo sysInfo, PeldetroTypeSet typeSet, PeldetroStructureList structList, YdfSampleStructure[] rootTables, YdffFormatVersion ydffFormatVersion)
        {
            // Ends any file still open before the new one is created.
            Close();
            IFileStream fileStream = StreamWrapper.OpenFileForWrite(path);
            ydffWriter = new YdffWriter(fileStream);

            // Only the exact V6 compression version gets the longer start section with subtype and
            // full name.
            if (ydffFormatVersion == YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)
            {
                ydffWriter.WriteStartSectionV6(
                    sysInfo.InstrumentFamily,
                    sysInfo.InstrumentType,
                    sysInfo.InstrumentSubType,
                    sysInfo.InstrumentFullName,
                    sysInfo.InstrumentVersion,
                    sysInfo.SerialNumber,
                    sysInfo.StartTime
                    );
            }
            else
            {
                ydffWriter.WriteStartSection(
                    sysInfo.InstrumentFamily,
                    sysInfo.InstrumentType,
                    sysInfo.InstrumentVersion,
                    sysInfo.SerialNumber,
                    sysInfo.StartTime
                    );
            }

            // A null structure list skips both the resource and the per-value items.
            if (structList != null)
            {
                if (ydffFormatVersion == YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)
                {
                    ByteArrayView encodedData = PeldetroV6ResourceCodec.Encode(structList);
                    ydffWriter.WriteHeaderItem("PELDETRO_DEFS_RESOURCE_V6", encodedData);
                }
                else
                {
                    //1.) Enkodiere Ressource
                    ByteArrayView encodedData = PeldetroResourceCodec.Encode(structList);
                    ydffWriter.WriteHeaderItem("PELDETRO_DEFS_RESOURCE", encodedData);
                }

                // 2.) Gib alle in der Ressource enthaltenen Strukturwerte noch einmal einzeln im Header aus
                foreach (PeldetroValue val in structList)
                {
                    // Each value in the list must carry a PeldetroStructureType, or this cast throws.
                    PeldetroStructureType structType = (PeldetroStructureType)val.Type;
                    ydffWriter.WriteHeaderItem(structType.TypeName, val.RawData);
                }
            }

            //2b.) Gib alle Sampleinfos im Header aus
            this.ydffFormatVersion = ydffFormatVersion;
            WriteSampleInfo(rootTables);

            // 5.) Starte Datensektion im YDFF
            ydffWriter.WriteDataSectionStart();

            //6.) Flushe Ströme
            ydffWriter.Flush();

            // 7.) Danach kann wieder Data gespeichert werden
            filePath = path;
            this.ydffFormatVersion = ydffFormatVersion;
        }

        public void StartFile(string path, DataSession dataSession, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
        {
            YdfSampleStructure[] rootTables = new YdfSampleStructure[dataSession.Tables.Length];

            for (int i = 0; i < rootTables.Length; i++)
            {
                rootTables[i] = dataSession.Tables[i].Structure;
            }

            StartFile(path, dataSession.InstrumentInfo, dataSession.structTypeSet, dataSession.SensorConfiguration, rootTables, ydffFormatVersion);
        }

        void WriteSampleInfo(YdfSampleStructure[] rootTables)
        {
            // V6 writes every root table in one encoded item. Older versions write one SampleInfo
            // item per root structure, followed by its sub-structures and then its burst
            // structures.
            if (ydffFormatVersion == YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)
            {
                ByteArrayView encodedData = Ydf6SampleInfoCodec.Encode(rootTables);
                ydffWriter.WriteHeaderItem("SampleInfo", encodedData);
                return;
            }

            BinaryStreamBuffer buffer = new BinaryStreamBuffer();
            foreach (YdfSampleStructure struc in rootTables)
            {
                // The shared buffer is reset before each structure so each item holds only that
                // structure's bytes.
                buffer.Reset();
                struc.WriteToBuffer(buffer, 2);
                ydffWriter.WriteHeaderItem("SampleInfo", buffer.Data);

                if (struc.SubStructures != null)
                    foreach (YdfSampleStructure sub in struc.SubStructures)
                    {
                        buffer.Reset();
                        sub.WriteToBuffer(buffer, 2);
                        ydffWriter.WriteHeaderItem("SampleInfo", buffer.Data);
                    }

                if (struc.BurstStructures != null)
                    foreach (YdfSampleStructure sub in struc.BurstStructures)
                    {
                        buffer.Reset();
                        sub.WriteToBuffer(buffer, 2);
                        ydffWriter.WriteHeaderItem("SampleInfo", buffer.Data);
                    }
            }
        }

        public void Close()
        {
            // Closing a writer that is not open only resets the S-frame counter.
            if (IsOpen)
            {
                ydffWriter.WriteDataSectionEnd();
                ydffWriter.Close();
                ydffWriter = null;
                filePath = "";
            }
            ydf_next_sframe_id = 0;
        }

        internal void WriteYdfFrame(ushort code, ByteArrayView data)
        {
            ydffWriter.WriteYdfDataFrame((YdfFrameCode)code, data);
        }

        public void WriteSample(YdfSample sample)
        {
            // Samples with no bursts, or whose bursts are all empty, fall through to the single
            // frame at the end, whose code is the structure's Sin.
            if (sample.Bursts != null && sample.Bursts.Length > 0)
            {
                // Sample with bursts ( = "ComplexSample")

                // count bursts with data
                int burstCount = 0;
                foreach (YdfBurstData burst in sample.Bursts)
                {
                    if (burst.SampleCount > 0) ++burstCount;
                }

                if (burstCount > 0)
                {
                    // At or above V6, the sample goes into its own S-frame and the id counter
                    // advances.
                    if (ydffFormatVersion >= YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)
                    {
                        YdfSample[] sampleInFrame = { sample };
                        WriteSFrame(ydf_next_sframe_id, sampleInFrame);
                        ydf_next_sframe_id++;
                    }
                    else
                    {
                        // The control bytes hold Sin at offset 0 and the number of non-empty
                        // bursts at offset 1, each stored in one byte.
                        controlBufferSample.Write<byte>(0, (byte)sample.Structure.Sin);
                        controlBufferSample.Write<byte>(1, (byte)burstCount);

                        // write complex sample
                        ydffWriter.WriteYdfDataFrame(YdfFrameCode.ComplexSampleStart, controlBufferSample, sample.RawData);

                        // write bursts
                        uint sampleNo = sample.RawData.Read<uint>(0);

                        // The burst control layout is burst Sin at 0, sample Sin at 2, sample
                        // number at 4 and burst row count at 8; only offsets 0 and 8 change per
                        // burst.
                        controlBufferBurst.Write<ushort>(2, sample.Structure.Sin);
                        controlBufferBurst.Write<uint>(4, sampleNo);

                        for (int j = sample.Bursts.Length, i = 0; i < j; i++)
                        {
                            YdfBurstData burst = sample.Bursts[i];

                            if (burst.SampleCount > 0)
                            {
                                controlBufferBurst.Write<ushort>(0, burst.Structure.Sin);
                                controlBufferBurst.Write<ushort>(8, (ushort)burst.SampleCount);

                                ydffWriter.WriteYdfDataFrame(YdfFrameCode.SpecialCodeStart, controlBufferBurst, burst.RawData);
                            }
                        }

                        // The end frame repeats the start control bytes and carries no data.
                        ydffWriter.WriteYdfDataFrame(YdfFrameCode.ComplexSampleEnd, controlBufferSample, null);
                    }

                    return;
                }
            }

            // write simple sample
            ydffWriter.WriteYdfDataFrame((YdfFrameCode)sample.Structure.Sin, sample.RawData);
        }

        /// <summary>
        /// Takes the samples that share one S-frame id; null entries are skipped and use no frame
        /// index. Each sample's raw data becomes one root frame, and each of its bursts is split
        /// into frames of whole rows.
        /// </summary>
        public void WriteSFrame(uint sframeId, YdfSample[] ydfSamples)
        {
            // pass1: Create list of all frames
            //
            var frames = new System.Collections.Generic.List<YdfSFrame>();

            // Indices start at 1; the leading frame written in pass 2 is also counted in the
            // total.
            ushort frame_index = 1;
            foreach (YdfSample sample in ydfSamples)
            {
                if (sample != null)
                {
                    // The header holds the uint S-frame id at 0, the ushort frame index at 4 and
                    // the byte Sin at 6.
                    YdfSFrame sframe = new YdfSFrame(YdfFrameCode.SRootSample, (int)sample.structure.TotalSampleSize);

                    //sample frame header
                    sframe.Header.Write<uint>(0, sframeId);
                    sframe.Header.Write<ushort>(4, frame_index);
                    frame_index++;

                    // frame header of first frame
                    sframe.Header.Write<byte>(6, (byte)sample.Structure.Sin);

                    sframe.Data.Write(0, sample.RawData);

                    //add new sample frame to framelist
                    frames.Add(sframe);


                    // burst data
                    if (sample.Bursts != null)
                    foreach (YdfBurstData burst in sample.Bursts)
                    {
                        int sampleCount = burst.SampleCount;
                        int index = 0;
                        int sampleSize = burst.Structure.TotalSampleSize;
                        // Gives the number of rows per frame. For example, 100-byte rows give 20,
                        // so 45 rows go out as 20, 20 and 5. A burst with no rows adds no frame.
                        int samplesPerFrame = maxSFrameSize / sampleSize;
                        ByteArrayView burstData = burst.RawData;

                        while (sampleCount > 0)
                        {
                            int sampleCountInFrame = samplesPerFrame;
                            if (sampleCountInFrame > sampleCount) sampleCountInFrame = sampleCount;

                            // Rows larger than maxSFrameSize give 0 rows per frame; forcing 1
                            // sends each such row in its own frame and keeps the loop advancing.
                            if (sampleCountInFrame < 1) sampleCountInFrame = 1;

                            int successingDataSize = sampleCountInFrame * sampleSize;

                            YdfSFrame sframeBurst = new YdfSFrame(YdfFrameCode.SBurstDataRows, successingDataSize);

                            //sample frame header
                            sframeBurst.Header.Write<uint>(0, sframeId);
                            sframeBurst.Header.Write<ushort>(4, frame_index);
                            frame_index++;

                            // frame header of successing frames (no tag/length)
                            sframeBurst.Header.Write<byte>(6, (byte)burst.Structure.Sin);

                            // Copies successingDataSize bytes starting at the current row's byte
                            // offset.
                            sframeBurst.Data.Write(0, burstData[sampleSize * index, successingDataSize]);

                            frames.Add(sframeBurst);

                            index += sampleCountInFrame;
                            sampleCount -= sampleCountInFrame;
                        }
                    }
                }
            }

            // pass 2: Set frame_length and write frames to stream
            //
            ByteArrayView firstFrameData = new ByteArrayView(6);

            firstFrameData.Write<uint>(0, sframeId);
            // The total includes this leading frame. For example, one sample whose burst splits
            // into three frames gives 4 listed frames, so the total is 5.
            firstFrameData.Write<ushort>(4, (ushort)(frames.Count + 1));

            ydffWriter.WriteYdfDataFrame(YdfFrameCode.SFrameFirstCode, firstFrameData);

            foreach (YdfSFrame frame in frames)
            {
                ydffWriter.WriteYdfDataFrame(frame.FrameCode, frame.Header, frame.Data);
            }
        }

        public bool IsOpen
        {
            get { return filePath != ""; }
        }

        public long FileSize
        {
            // Returns 0 when no file is open.
            get { if (!IsOpen) return 0; return ydffWriter.FileSize; }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// Opens the file, writes every sample and closes it. At or above V6 the tables are
        /// interleaved into S-frames; otherwise each table's samples are written in turn.
        /// </summary>
        internal static void SaveFile(DataSession dataSession, string path, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
        {
            YdffDataWriter writer = new YdffDataWriter();
            writer.StartFile(path, dataSession, ydffFormatVersion);

            if (ydffFormatVersion >= YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)
            {
                WriteSamplesYdf10(writer, dataSession, ydffFormatVersion);
            }
            else
            {
                foreach (YdfTable table in dataSession.Tables)
                {
                    foreach (YdfSample sample in table.Samples)
                    {
                        writer.WriteSample(sample);
                    }
                }
            }

            writer.Close();

        }

        /// <summary>
        /// The i-th sample of every table forms S-frame i+1, and tables with fewer samples
        /// contribute null. For example, tables of 3 and 1 samples give 3 S-frames, the last two
        /// holding only the first table's sample.
        /// </summary>
        internal static void WriteSamplesYdf10(YdffDataWriter ydffDataWriter, DataSession dataSession, YdffFormatVersion ydffFormatVersion = YdffFormatVersion.Default)
        {

            // determine maximum sample count
            int maxSampleCount = 0;
            foreach (YdfTable table in dataSession.Tables)
            {
                if (table.SampleCount > maxSampleCount) maxSampleCount = table.SampleCount;
            }

            // create sample arrays for combined output
            int tableCount = dataSession.Tables.Length;
            // One array is reused for every S-frame; WriteSFrame writes its frames before the next
            // iteration overwrites it.
            YdfSample[] sampleData = new YdfSample[tableCount];

            // distribute data
            for (int sampleIndex = 0; sampleIndex < maxSampleCount; sampleIndex++)
            {
                // store all samples with current sampleID in sampleData array
                for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
                {
                    YdfTable table = dataSession.Tables[tableIndex];
                    if (table.SampleCount <= sampleIndex)
                        sampleData[tableIndex] = null;
                    else
                        sampleData[tableIndex] = table.Samples[sampleIndex];
                }

                // write
                ydffDataWriter.WriteSFrame((uint)sampleIndex + 1, sampleData);
            }
        }
    }
}
