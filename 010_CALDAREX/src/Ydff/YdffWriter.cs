using System;
using CALDAREX.Collections;
using CALDAREX.Ydf;

namespace CALDAREX.Ydff
{
	/// <summary>
	/// Implements a minimal YDFF file format writer.
	/// </summary>
	public class YdffWriter
	{
		public YdffWriter(CALDAREX.IO.IFileStream fileStream)
		{
			this.fileStream = fileStream;
			streamBuffer = new CALDAREX.Collections.BinaryStreamBuffer();
			tempBuffer = new CALDAREX.Collections.BinaryStreamBuffer();
		}

		/// <summary>
		/// Writes YDFF version 6 start section.
		/// </summary>
		public void WriteStartSectionV6(
			string instrumentFamily,
            string instrumentType,
			string instrumentSubType,
			string instrumentDisplayName,
			ushort instrumentVersion,
			string serialNumber,
			DateTime startTime) {
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			// Signature and version
			tempBuffer.Reset();
			tempBuffer.WriteFixedString("YDFF", 4);
			tempBuffer.Write((UInt16)6);
			tempBuffer.WriteFixedString(instrumentFamily, 16);
			tempBuffer.WriteFixedString(instrumentType, 24);
			tempBuffer.Write(instrumentVersion);
			tempBuffer.WriteFixedString(instrumentSubType, 16);
			tempBuffer.WriteFixedString(instrumentDisplayName, 32);
			tempBuffer.WriteFixedString(serialNumber, 12);
			tempBuffer.Write(startTime);
			tempBuffer.WriteFixedString("RESERVED", 6);
			// Checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);
			tempBuffer.Write(checksum);

			streamBuffer.Write(tempBuffer.UsedBuffer);
		}

		/// <summary>
		/// Writes YDFF version 3 start section.
		/// </summary>
		public void WriteStartSection(
			string instrumentFamily,
			string instrumentName,
			ushort instrumentVersion,
			string serialNumber,
			DateTime startTime)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			// Signature and version
			tempBuffer.Reset();
			tempBuffer.WriteFixedString("YDFF", 4);
			tempBuffer.Write((UInt16)3);
			tempBuffer.WriteFixedString(instrumentFamily, 16);
			tempBuffer.WriteFixedString(instrumentName, 24);
			tempBuffer.Write(instrumentVersion);
			tempBuffer.WriteFixedString(serialNumber, 12);
			tempBuffer.Write(startTime);
			tempBuffer.WriteFixedString("RESERVED", 6);
			// Checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);
			tempBuffer.Write(checksum);

			streamBuffer.Write(tempBuffer.UsedBuffer);
		}

		/// <summary>
		/// Writes YDFF header-item
		/// </summary>
		public void WriteHeaderItem(string name, CALDAREX.Collections.ByteArrayView data)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			tempBuffer.Reset();
			tempBuffer.Write((UInt16)YdffMarker.HeaderItem);
			tempBuffer.WriteFixedString(name, 26);
			if (data.Length != (ushort)data.Length)
			{
				// OOPS
				throw new CALDAREX.C4Exception(CALDAREX.ErrorCode.Ydff_ItemTooBig);
			}
			tempBuffer.Write((UInt16)data.Length);

			streamBuffer.Write(tempBuffer.UsedBuffer);

			// Calculate checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

			// Write items
			streamBuffer.Write(data);

			// Update checksum
			checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);
			streamBuffer.Write(checksum);
		}

		/// <summary>
		/// Writes YDFF data section start
		/// </summary>
		public void WriteDataSectionStart()
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			streamBuffer.Write((UInt16)YdffMarker.DataSectionBegin);
		}

		/// <summary>
		/// Writes YDFF data-item with YdfFrame in it
		/// </summary>
		public void WriteYdfDataFrame(YdfFrameCode code, ByteArrayView data)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			tempBuffer.Reset();
			tempBuffer.Write((UInt16)YdffMarker.YdfFrame2);
			tempBuffer.Write((UInt16)code);
			tempBuffer.Write((UInt32)data.Length);

			streamBuffer.Write(tempBuffer.UsedBuffer);

			if (data.Length > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();

				fileStream.Write(data);
			}
			else
			{
				streamBuffer.Write(data);
			}

			// Precalculate checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

			// Add data checksum
			checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);

			// Write checksum
			streamBuffer.Write(checksum);
		}

		/// <summary>
		/// Writes YDFF data-item with YdfFrame in it
		/// </summary>
		public void WriteYdfDataFrame(YdfFrameCode code, ByteArrayView controlData, ByteArrayView data)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			tempBuffer.Reset();
			tempBuffer.Write((UInt16)YdffMarker.YdfFrame2);
			tempBuffer.Write((UInt16)code);
			int dataLength = 0;
			if (data != null)
			{
				dataLength = data.Length;
			}
			tempBuffer.Write((UInt32)(controlData.Length + dataLength));

			streamBuffer.Write(tempBuffer.UsedBuffer);
			streamBuffer.Write(controlData);

			if (dataLength > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();

				fileStream.Write(data);
			}
			else if (dataLength > 0)
			{
				streamBuffer.Write(data);
			}

			// Precalculate checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

			// Add control data checksum
			checksum = TalrarelCheckSum.AddCheckSumWord(checksum, controlData);

			// Add data checksum
			if (dataLength > 0)
			{
				checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);
			}

			// Write checksum
			streamBuffer.Write(checksum);
		}

		/// <summary>
		/// Writes YDFF data-item with PELDETRO structure definition in it. A PELDETRO structure
		/// definition is part of the binary transfer protocol and
		/// defines a user data structure of the sonde. PELDETRO structure
		/// definitions are used for communicate user data types of external
		/// sensors to the logger.
		/// This item can only occur in logger files. Default user data structure
		/// definition with typeId=0 is always written as first data item in a logger file.
		/// All subsequent user data structure definitions with typeId values 0x9000 to 0xEFFF
		/// are used to define unique user data structures that can occur in a logger file.
		/// Up to 4096 different structures are supported per logger file.
		/// </summary>
		public void WritePeldetroStructureDef(UInt16 typeId, ByteArrayView data)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			tempBuffer.Reset();
			tempBuffer.Write((UInt16)YdffMarker.PeldetroStructureDef);
			tempBuffer.Write(typeId);
			tempBuffer.Write((UInt16)data.Length);

			streamBuffer.Write(tempBuffer.UsedBuffer);

			if (data.Length > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();

				fileStream.Write(data);
			}
			else
			{
				streamBuffer.Write(data);
			}

			// Precalculate checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

			// Add data checksum
			checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);

			// Write checksum
			streamBuffer.Write(checksum);
		}

        /// <summary>
        /// Writes YDFF data-item containing any custom data type.
        /// </summary>
        public void WriteOtherItem(UInt16 typeId, ByteArrayView data)
        {
            if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
            {
                FlushBuffer();
            }

            tempBuffer.Reset();
            tempBuffer.Write((UInt16)YdffMarker.OtherItem);
            tempBuffer.Write(typeId);
			tempBuffer.Write((UInt16)data.Length);

            streamBuffer.Write(tempBuffer.UsedBuffer);

            if (data.Length > FLUSH_BUFFER_LEVEL)
            {
                FlushBuffer();

                fileStream.Write(data);
            }
            else
            {
                streamBuffer.Write(data);
            }

            // Precalculate checksum
            UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

            // Add data checksum
            checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);

            // Write checksum
            streamBuffer.Write(checksum);
        }

        /// <summary>
        /// Writes YDFF data-item containing any custom data type.
        /// </summary>
        public void WriteOtherItemEx(UInt16 typeId, DateTime time, ushort itemSize, ByteArrayView data)
        {
            if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
            {
                FlushBuffer();
            }

            tempBuffer.Reset();
            tempBuffer.Write((UInt16)YdffMarker.OtherItemEx);
            tempBuffer.Write(typeId);
			tempBuffer.Write(time);
			tempBuffer.Write(itemSize);
			tempBuffer.Write((UInt32)data.Length);

            streamBuffer.Write(tempBuffer.UsedBuffer);

            if (data.Length > FLUSH_BUFFER_LEVEL)
            {
                FlushBuffer();

                fileStream.Write(data);
            }
            else
            {
                streamBuffer.Write(data);
            }

            // Precalculate checksum
            UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

            // Add data checksum
            checksum = TalrarelCheckSum.AddCheckSumWord(checksum, data);

            // Write checksum
            streamBuffer.Write(checksum);
        }

		/// <summary>
		/// Writes YDFF data item with string message in it
		/// </summary>
		public void WriteLogMessage(DateTime time, string message)
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}
			if (message.Length > 65534)
			{
				message = message.Substring(0, 65534);
			}

			tempBuffer.Reset();
			tempBuffer.Write((UInt16)YdffMarker.LogMessage);
			tempBuffer.Write(time);
			tempBuffer.Write((UInt16)(message.Length + 1));
			tempBuffer.WriteFixedString(message, message.Length);
			tempBuffer.Write((byte)(0));

			// Precalculate checksum
			UInt16 checksum = TalrarelCheckSum.CalculateCheckSumWord(tempBuffer.UsedBuffer);

			streamBuffer.Write(tempBuffer.UsedBuffer);

			// Write checksum
			streamBuffer.Write(checksum);
		}

		/// <summary>
		/// Writes YDFF data-section end
		/// </summary>
		public void WriteDataSectionEnd()
		{
			if (streamBuffer.CurrentPosition > FLUSH_BUFFER_LEVEL)
			{
				FlushBuffer();
			}

			streamBuffer.Write((UInt16)YdffMarker.DataSectionEnd);
		}

		/// <summary>
		/// Closes YDFF file writer and the underlying file stream
		/// </summary>
		public void Close()
		{
			Flush();
			fileStream.Close();
			fileStream = null;
		}

		/// <summary>
		/// Returns file size
		/// </summary>
		public long FileSize
		{
			get
			{
				if (fileStream == null)
				{
					return 0;
				}

				return fileStream.Size + (long)streamBuffer.CurrentPosition;
			}
		}
		/// <summary>
		/// Flushes
		/// </summary>
		public void Flush()
		{
			FlushBuffer();
			fileStream.Flush();
		}

		#region Private methods
		void FlushBuffer()
		{
			// Flush buffer
			fileStream.Write(streamBuffer.UsedBuffer);
			streamBuffer.Reset();
		}
		#endregion
		#region Private fields
		private CALDAREX.IO.IFileStream fileStream;
		private CALDAREX.Collections.BinaryStreamBuffer streamBuffer;
		#endregion
		#region Private temp variables
		private CALDAREX.Collections.BinaryStreamBuffer tempBuffer;
		const int FLUSH_BUFFER_LEVEL = 16 * 1024;
		#endregion
	}
}
