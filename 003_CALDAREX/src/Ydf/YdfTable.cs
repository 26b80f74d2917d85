/*
 * Stores the rows of one sample structure and hands out YdfSample views on them. Master rows live
 * in tableData. For each burst structure a YdfBurstTable holds one YdfTableData per master row,
 * matched by index. NewSample and AddSample append a master row and one entry to every burst table
 * together, which keeps the indexes aligned. The indexer rebuilds a sample from the row buffer and
 * the burst entries at the same index, and RemoveAllData clears the master rows and every burst
 * table.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    /// <summary>
    /// YdfTable stores buffer data for a specific Sample type which is defined by the "Structure".
    /// Individual samples can be accessed by index and stored in a YdfSample class instance. 
    /// </summary>
    public class YdfTable : YdfObject
    {
        internal YdfTableData tableData;
        /// <summary>
        /// Parallel to Structure.BurstStructures: entry i holds the bursts for burst structure i.
        /// </summary>
        YdfBurstTable[] burstTables;

        public YdfSampleStructure Structure
        {
            get
            {
                return tableData.Structure;
            }
        }

        /// <summary>
        /// Wraps existing table data without creating burst tables.
        /// </summary>
        internal YdfTable(YdfTableData tbd)
            : base(tbd.Structure.name, tbd.Structure.sin)
        {
            this.tableData = tbd;
            burstTables = null;
        }

	public YdfTable(YdfSampleStructure structure)
            : base(structure.name,structure.sin)
        {
            tableData = new YdfTableData(structure);
            var burstStructs = structure.BurstStructures;
            if (burstStructs != null)
            {
                // Creates one burst table per burst structure, in the same order the indexer and
                // NewSample use.
                burstTables = new YdfBurstTable[burstStructs.Length];
                for (int i = 0; i < burstStructs.Length; i++)
                {
                    YdfSampleStructure burstStruct = burstStructs[i];
                    burstTables[i] = new YdfBurstTable(burstStruct);
                }
            }
            else
            {
                burstTables = null;
            }
        }

        public override string ToString()
        {
            var info = this.tableData.Structure;
            string str = string.Format("Table({1},sin={0},type={2}", info.sin, info.name, info.Type);

            

            str += " sampleSize=" + this.tableData.Structure.TotalSampleSize;

            if (info.BurstStructures != null)
            {
                str += " bursts=" + info.BurstStructures.Length;
            }

            str += ")=";

            str += this.tableData.SampleCount;

            str += " samples";

            return str;

        }

        public int SampleCount
        {
            get { return tableData.SampleCount;}
        }

        public YdfTableData TableData
        {
            get { return tableData;}
        }

        public YdfSample this[int sampleIndex]
        {
            get
            {
                var sampleBuffer = tableData.GetSampleBuffer(sampleIndex);

                YdfSampleStructure sampleStructure = tableData.Structure;
                YdfTableData[] bursts = null;
                if (sampleStructure.BurstStructures != null)
                {
                    int ct = sampleStructure.BurstStructures.Length;
                    bursts = new YdfTableData[ct];
                    for (int j = 0; j < ct; j++)
                    {
                        // Row sampleIndex of every burst table belongs to master row sampleIndex.
                        bursts[j] = this.burstTables[j].bursts[sampleIndex];
                    }
                }

                YdfSample ydfSample = new YdfSample(sampleBuffer, this, bursts);
                return ydfSample;
            }
        }

        public YdfBurstTable[] BurstTables
        {
            get
            {
                return burstTables;
            }
        }

        public YdfSample NewSample()
        {
            var sampleBuffer = tableData.AddSampleAndReturnBuffer();
            YdfSampleStructure sampleStructure = tableData.Structure;
            YdfTableData[] bursts = null;
            if (sampleStructure.BurstStructures != null)
            {
                int ct = sampleStructure.BurstStructures.Length;
                bursts = new YdfTableData[ct];
                for (int j = 0; j < ct; j++)
                {
                    // Each new master row gets fresh, empty burst data, added to its burst table
                    // at the same index.
                    bursts[j] = new YdfTableData(sampleStructure.BurstStructures[j]);
                    this.burstTables[j].AddBurst(bursts[j]);
                }

            }

            YdfSample ydfSample = new YdfSample(sampleBuffer, this, bursts);

            return ydfSample;
        }

        public YdfSample AddSample(YdfSample sample)
        {
            // The count before appending is the index the new row will get.
            int sampleIndex = tableData.SampleCount;

            YdfSampleStructure sampleStructure = tableData.Structure;
            // The structure must be the same object, not merely an equal layout, or
            // Ydf_InvalidSample is thrown.
            if(sample.Structure != sampleStructure)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidSample);
            }

            var sampleBuffer = tableData.AddSampleAndReturnBuffer();
            // Copies the sample's bytes into the new row at offset 0.
            sampleBuffer.Write(0, sample.DataBuffer);

            YdfTableData[] bursts = sample.Bursts;
            if (sampleStructure.BurstStructures != null)
            {               
                int burstCt = sampleStructure.BurstStructures.Length;
                for (int j = 0; j < burstCt; j++)
                {
                    YdfTableData burst = null;
                    // Bursts the sample lacks are filled with empty data so that every burst table
                    // still gains exactly one entry.
                    if (bursts != null && bursts.Length > j)
                    {
                        burst = bursts[j];
                    }
                    else
                    {
                        burst = new YdfTableData(sampleStructure.BurstStructures[j]);
                    }

                    this.burstTables[j].AddBurst(burst);
                }
            }

            // Returns a view on the stored row, not the sample that was passed in.
            return this[sampleIndex];
        }

        internal void RemoveAllData()
        {
            // Clears the master rows and every burst table so their indexes stay aligned.
            if (tableData != null)
            {
                tableData.RemoveAllData();
            }
            if (this.burstTables != null)
            {
                foreach (YdfBurstTable btd in this.burstTables)
                {
                    btd.RemoveAllData();
                }
            }
        }

        
    }

}
