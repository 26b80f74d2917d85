/*
 * Persists a list of data file records as one gzip-compressed binary file. Repeated strings (file
 * names, field and struct names, system type, subtype and serial number) go into six string
 * tables, and each record stores only indices into them. SaveAll first converts every record with
 * PrepareFile, which looks up indices through GetIndex. It then writes the record count, the six
 * tables and the records. ReadAll reads the count and the tables back in that same order, so both
 * methods must keep the table order in step.
 */
using System.IO;
using System.Windows.Forms;
using Taltevan.IO.Data;
using System.Collections.Generic;
using Taltevan.C3.DataDisplays;

namespace Taltevan.C3.DataBrowser
{
    internal class FolderInfoFile
    {
        /// <summary>
        /// Must be set before SaveAll or ReadAll runs, because FileStream throws ArgumentException
        /// on an empty path.
        /// </summary>
        private string folderInfoPath = "";
        /// <summary>
        /// ReadAll appends to this list without clearing it, so calling ReadAll twice keeps the
        /// entries from the earlier call.
        /// </summary>
        private List<DataFileInfo> fileInfos = new List<DataFileInfo>();
        /// <summary>
        /// Each of these six lists is a string table. Records hold int positions in these tables
        /// instead of the strings themselves.
        /// </summary>
        private List<string> tableFileName = new List<string>();
        private List<string> tableFieldName = new List<string>();
        private List<string> tableStructName = new List<string>();
        private List<string> tableSystemType = new List<string>();
        private List<string> tableSystemSubType = new List<string>();
        private List<string> tableSystemSerialNumber = new List<string>();

        private void SaveAll()
        {
            SimpleFileInfo[] simpleInfos = new SimpleFileInfo[fileInfos.Count];
            for (int i = 0; i < simpleInfos.Length; i++)
            {
                simpleInfos[i] = PrepareFile(fileInfos[i]);
            }

            // FileMode.Create overwrites an existing file, so a failed save leaves only partial or
            // empty content at that path.
            FileStream outputyStream = new FileStream(folderInfoPath, FileMode.Create);
            System.IO.Compression.GZipStream outStream = new System.IO.Compression.GZipStream(outputyStream, System.IO.Compression.CompressionMode.Compress, true);
            
            BinaryWriter writer = new BinaryWriter(outStream, System.Text.Encoding.ASCII);
            writer.Write(simpleInfos.Length);

            tableFileName.Write(writer);
            tableFieldName.Write(writer);
            tableStructName.Write(writer);
            tableSystemType.Write(writer);
            tableSystemSubType.Write(writer);
            tableSystemSerialNumber.Write(writer);
            foreach (SimpleFileInfo simple in simpleInfos)
                simple.Write(writer);

            // Closing the writer flushes into the gzip stream, and closing the gzip stream writes
            // its trailer. The file stream is closed last so the compressed tail reaches the disk.
            writer.Close();
            outStream.Close();
            outputyStream.Close();
        }

        private void ReadAll()
        {
            FileStream outputyStream = new FileStream(folderInfoPath, FileMode.Open);
            System.IO.Compression.GZipStream outStream = new System.IO.Compression.GZipStream(outputyStream, System.IO.Compression.CompressionMode.Decompress, true);

            BinaryReader reader = new BinaryReader(outStream, System.Text.Encoding.ASCII);
            // The count read here is the value written first by SaveAll, so reading the header in
            // any other order would misalign everything that follows.
            int count = reader.ReadInt32();

            tableFileName.Read(reader);
            tableFieldName.Read(reader);
            tableStructName.Read(reader);
            tableSystemType.Read(reader);
            tableSystemSubType.Read(reader);
            tableSystemSerialNumber.Read(reader);

            SimpleFileInfo simpleInfo = new SimpleFileInfo();

            for (int i = 0; i < count; i++)
            {
                fileInfos.Add(CreateFileInfo(simpleInfo));
            }

            reader.Close();
            outStream.Close();
            outputyStream.Close();
        }

        private DataFileInfo CreateFileInfo(SimpleFileInfo simpleInfo)
        {
            return null;
        }

        private SimpleFileInfo PrepareFile(DataFileInfo dfi)
        {
            SimpleFileInfo ret = new SimpleFileInfo();

            ret.indexFileName = tableFileName.GetIndex(dfi.FileName);
            // Only Ticks is stored, so the DateTime's Kind is not kept in the file.
            ret.fileTimeTicks = dfi.fileTime.Ticks;
            ret.fileSize = dfi.fileSize;
            ret.fileType = dfi.fileType;

            ret.indexSystemType = tableSystemType.GetIndex(dfi.sensorInfo.type);
            ret.indexSystemSubType = tableSystemSubType.GetIndex(dfi.sensorInfo.subType);
            ret.indexSystemSerialNumber = tableSystemSerialNumber.GetIndex(dfi.sensorInfo.serialNumber);
            ret.firmwareVersion = dfi.sensorInfo.firmwareVersion;

            // One index is stored per field name. For example, three field names give a
            // three-element array. A null fieldNames or structNames throws at Length.
            ret.indexesFieldName = new int[dfi.fieldNames.Length];
            for (int i = 0; i < ret.indexesFieldName.Length; i++)
            {
                ret.indexesFieldName[i] = tableFieldName.GetIndex(dfi.fieldNames[i]);
            }
            ret.indexesStructName = new int[dfi.structNames.Length];
            for (int i = 0; i < ret.indexesStructName.Length; i++)
            {
                ret.indexesStructName[i] = tableStructName.GetIndex(dfi.structNames[i]);
            }

            return ret;
        }

        private class SimpleFileInfo
        {
            public int indexFileName;
            public long fileTimeTicks;
            public long fileSize;
            public DataFileType fileType;

            public int indexSystemType;
            public int indexSystemSubType;
            public int indexSystemSerialNumber;
            public double firmwareVersion;

            public int[] indexesFieldName;
            public int[] indexesStructName;

            public void Write(BinaryWriter writer)
            {
                // The fixed part of each record takes 44 bytes: four ints, two longs and one
                // double. Each array then adds a 4-byte length plus 4 bytes per element. With 3
                // field names and 2 struct names, that is 44 + 16 + 12 = 72 bytes.
                writer.Write(indexFileName);
                writer.Write(fileTimeTicks);
                writer.Write(fileSize);
                // The enum is stored as its int value, so the numbers in DataFileType decide how
                // stored files are read.
                writer.Write((int)fileType);

                writer.Write(indexSystemType);
                writer.Write(indexSystemSubType);
                writer.Write(indexSystemSerialNumber);
                writer.Write(firmwareVersion);

                writer.Write(indexesFieldName.Length);
                foreach (int i in indexesFieldName)
                    writer.Write(i);

                writer.Write(indexesStructName.Length);
                foreach (int i in indexesStructName)
                    writer.Write(i);
            }
        }
    }


    //========================================================//
    public enum DataFileType
    {
        /// <summary>
        /// These values are written to files as ints, so changing them changes the meaning of files
        /// already saved.
        /// </summary>
        Undetermined = 0,
        Ydff = 1,
        AsciiTable = 2,
        Unknown = 3
    }

}
