using System;
using System.Collections.Generic;
using System.IO;
using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
	/// <summary>
	/// Implements a YDFF file format reader.
	/// </summary>
	public class YdffReader
	{
		/// <summary>
		/// Callback for reading item callback
		/// </summary>
		public delegate bool ItemCallback(YdffItem item);

		private CALDAREX.IO.BufferedFileReader fileStream;
		private int unknownSectionsCount;
		private long dataSectionOffset;

		#region Public methods

		/// <summary>
		/// Opens the specified input stream
		/// </summary>
		public YdffReader(CALDAREX.IO.IFileStream fileStream, int bufferSize = 65536)
		{
			this.fileStream = new CALDAREX.IO.BufferedFileReader(fileStream, bufferSize);
		}

		/// <summary>
		/// Closes (and disposes) this file reader
		/// </summary>
		public void Close()
		{
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream = null;
			}
		}

		/// <summary>
		/// Reads the YDFF file header section.
		/// </summary>
		/// <returns></returns>
		public YdffHeader ReadHeader()
		{
			List<YdffItem> items = new List<YdffItem>();
			
			// Read start section
			fileStream.Position = 0;
			YdffItem item = ReadStartSection();
			items.Add(item);

			// Read header items until the data section occurs
			while (item.marker != YdffMarker.DataSectionBegin  &&  !fileStream.IsEndOfFile)
			{
				item = ReadItem();

				if (item == null || item.marker == YdffMarker.DataItem
					|| item.marker == YdffMarker.OtherItem
					|| item.marker == YdffMarker.ChildTableStart
					|| item.marker == YdffMarker.ChildTableEnd
					|| item.marker == YdffMarker.OtherItemEx)
				{
					ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionStart not found.");
					dataSectionOffset = item != null ? item.fileOffset : fileStream.Position;
					break;
				}

				if (item.marker == YdffMarker.Virtual_UnknownData)
				{
					// Limit multiple reports
					if (++unknownSectionsCount == 1)
					{
						ERROR(item.fileOffset, ErrorCode.Ydff_UnknownSectionsDetected, "Unknown sections detected.");
					}
				}

				items.Add(item);

				if (item.marker == YdffMarker.DataSectionBegin)
				{
					dataSectionOffset = item.fileOffset + 2;
					break;
				}
			}

			// Check if we encountered a data section start
			if (dataSectionOffset == 0)
			{
				ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionStart not found.");
				dataSectionOffset = item.fileOffset;
			}

			return new YdffHeader(items.ToArray());
		}

		/// <summary>
		/// Reads all items in the data section. Returns array of YdffItem objects.
		/// </summary>
		/// <returns></returns>
		public YdffItem[] ReadDataSection()
		{
			List<YdffItem> items = new List<YdffItem>();

			// Seek position
			fileStream.Position = dataSectionOffset;

			// Read sections until data section end occurs
			YdffItem item = null;
			while (!fileStream.IsEndOfFile)
			{
				item = ReadItem();
				if (item == null)
				{
					ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionEnd not found.");
					break;
				}

				if (item.marker == YdffMarker.HeaderItem)
				{
					ERROR(item.fileOffset, ErrorCode.Ydff_HeaderItemInDataSection, "Header item found in the YDFF data section.");
				}

				if (item.marker == YdffMarker.Virtual_UnknownData)
				{
					// Limit multiple reports
					if (++unknownSectionsCount == 1)
					{
						ERROR(item.fileOffset, ErrorCode.Ydff_UnknownSectionsDetected, "Unknown sections detected.");
					}
				}

				items.Add(item);

				if (item.marker == YdffMarker.DataSectionEnd)
				{
					break;
				}
			}

			return items.ToArray();
		}

		/// <summary>
		/// Reads thru the data section and invokes callback for each item read
		/// </summary>
		/// <param name="itemCallback"></param>
		public void ReadThruDataSectionWithCallback(ItemCallback itemCallback)
		{
			// Seek position
			fileStream.Position = dataSectionOffset;

			// Read sections until data section end occurs
			YdffItem item = null;
			do
			{
				item = ReadItem();
				if (item == null)
				{
					ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionEnd not found.");
					return;
				}

				if (item.marker == YdffMarker.HeaderItem)
				{
					ERROR(item.fileOffset, ErrorCode.Ydff_HeaderItemInDataSection, "Header item found in the YDFF data section.");
				}

				if (item.marker == YdffMarker.Virtual_UnknownData)
				{
					// Limit multiple reports
					if (++unknownSectionsCount == 1)
					{
						ERROR(item.fileOffset, ErrorCode.Ydff_UnknownSectionsDetected, "Unknown sections detected.");
					}
				}
			}
			while (itemCallback(item) && item.marker != YdffMarker.DataSectionEnd);
		}
		#endregion // Public methods

		#region Properties

		/// <summary>
		/// Returns the number of unknown sections detected in the file.
		/// </summary>
		public int UnknownSectionsCount
		{
			get
			{
				return unknownSectionsCount;
			}
		}
		#endregion //Properties

		#region Private methods

		private YdffStartSection ReadStartSection()
		{
			fileStream.Position = 0;

			// Read from the file into the buffer
			ByteArrayView headerBuffer = fileStream.ReadByteArray(YdffConstants.startSectionSizeV3);

			// Check version
			ushort ydffVersion = headerBuffer.Read<ushort>(4);

			// Read the rest
			if (ydffVersion >= 6)
			{
				fileStream.Position = 0;
				headerBuffer = fileStream.ReadByteArray(YdffConstants.startSectionSizeV6);
			}

			// Create object
			return YdffStartSection.ParseBuffer(0, headerBuffer);
		}

		private YdffItem ReadItem()
		{
			long itemOffset = fileStream.Position;

			// Read marker
			ushort markerAsInteger = 0;
			if (!ReadUshort(ref markerAsInteger))
			{
				// End of file?
				if (fileStream.IsEndOfFile)
				{
					return null;
				}

				// Failed to read item marker
				ERROR(itemOffset, ErrorCode.Ydff_FileReadFailed);
				return null;
			}

			// Read item
			YdffItem item = null;
			if (YdffMarkerExtensions.IsValidYdffMarker((YdffMarker)markerAsInteger))
			{
				try
				{
					item = ReadItemOrNull((YdffMarker)markerAsInteger, itemOffset);
				}
				catch(System.IO.IOException x)
				{
					return new YdffErrorItem(itemOffset, (YdffMarker)markerAsInteger, x.Message);
				}
			}

			// Return item?
			if (item != null)
			{
				return item;
			}

			// Item==null -> oops, item invalid -> unknown section, search for next item beginning
			long unknownBegin = itemOffset + 1;

			while (!fileStream.IsEndOfFile)
			{
				// Move one byte ahead
				fileStream.Position = unknownBegin;

				// Read marker
				if (!ReadUshort(ref markerAsInteger))
				{
					fileStream.Position = fileStream.Size;
					unknownBegin = fileStream.Size;
					break;
				}

				// Read item
				if (YdffMarkerExtensions.IsValidYdffMarker((YdffMarker)markerAsInteger))
				{
					YdffItem _item = null;
					try
					{
						_item = ReadItemOrNull((YdffMarker)markerAsInteger, itemOffset);
					}
					catch(System.IO.IOException x)
					{
						return new YdffErrorItem(itemOffset, (YdffMarker)markerAsInteger, x.Message);
					}
					
					if (_item != null)
					{
						// Valid item found. Step back so that next read will take this duplicate.
						break;
					}
				}

				// step one byte further
                unknownBegin++;
			}

			if (unknownBegin < fileStream.Size)
			{
				fileStream.Position = unknownBegin;
			}
			else
			{
				fileStream.Position = fileStream.Size;
			}

			// Mark as unknown
			item = new YdffItem(itemOffset, YdffMarker.Virtual_UnknownData, null, null, (int)(unknownBegin - itemOffset));
			return item;
		}

		private YdffItem ReadItemOrNull(YdffMarker marker, long itemOffset)
		{
			uint dataSize = 0;
			CALDAREX.Collections.ByteArrayView rawHeader = null;

			// Read item buffers and data size
			if (marker == YdffMarker.HeaderItem)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(28);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.YdfFrameItem1Obsolete)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(4);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.YdfFrame2)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(6);

				// Read header
				dataSize = rawHeader.Read<uint>(rawHeader.Length - 4);
			}
			else if (marker == YdffMarker.DataItem)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(4);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.ChildTableStart || marker == YdffMarker.ChildTableEnd)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(10);

				// Read header
				dataSize = 0;
			}
			else if (marker == YdffMarker.OtherItem)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(4);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.OtherItemEx)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(16);

				// Read header
				dataSize = rawHeader.Read<uint>(rawHeader.Length - 4);
			}
			else if (marker == YdffMarker.LogMessage)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(10);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.PeldetroStructureDef)
			{
				// Read the rest of the buffer
				rawHeader = fileStream.ReadByteArray(4);

				// Read header
				dataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else
			{
				// Handle section markers:
				if (marker == YdffMarker.DataSectionBegin || marker == YdffMarker.DataSectionEnd)
				{
					return new YdffItem(itemOffset, marker, null, null, 0);
				}

				return new YdffErrorItem(itemOffset, marker, "Unknown section");
			}

			// Read data buffer
			CALDAREX.Collections.ByteArrayView rawData = null;
			ushort expectedSum = (ushort)(42390 + (ushort)((ushort)marker & 0xff) + (ushort)((ushort)marker >> 8));
			expectedSum += (ushort)rawHeader.CalculateByteSum();
			if (dataSize != 0)
			{
				if (( int)dataSize < 0)
				{
					// Too large value, could not read
					return null;
				}

				// Read the data
				rawData = fileStream.ReadByteArray((int)dataSize);
				expectedSum += (ushort)rawData.CalculateByteSum();
			}

			// Verify checksum
			ushort checksum = 0;
			if (!ReadUshort(ref checksum))
			{
				throw new System.IO.IOException();
			}
			if (expectedSum != checksum)
			{
				return null;
			}

			// Parse item
			YdffItem item = null;
			if (marker == YdffMarker.HeaderItem)
			{
				// Get name (terminates at first null)
				string name = rawHeader.ReadFixedStringAt(0, 26);

				//itemOffset, name, value, rawItemBuffer, rawData
				item = new YdffHeaderItem(itemOffset, name, rawHeader, rawData);
			}
			else if (marker == YdffMarker.YdfFrameItem1Obsolete)
			{
				// Read Ydf code
				ushort ydfCode = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, ydfCode, rawHeader, rawData);
			}
			else if (marker == YdffMarker.YdfFrame2)
			{
				// Read Ydf code
				ushort ydfCode = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, ydfCode, rawHeader, rawData);
			}
			else if (marker == YdffMarker.DataItem)
			{
				// Read Ydf code
				ushort ydfCode = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, ydfCode, rawHeader, rawData);
			}
			else if (marker == YdffMarker.ChildTableStart)
			{
                // Pseudo Ydf code for child table start
                item = new YdffYdfFrame2(itemOffset, 201, rawHeader, rawHeader);
            }
			else if (marker == YdffMarker.ChildTableEnd)
			{
                // Pseudo Ydf code for child table end
                item = new YdffYdfFrame2(itemOffset, 202, rawHeader, rawHeader);
            }
            else if (marker == YdffMarker.OtherItem)
			{
				// Get item type
				ushort type = rawHeader.Read<ushort>(0);
				DateTime time = PlatformSharp.ConvertTime64ToDateTime(0);
				ushort itemSize = (ushort)(rawData != null ? rawData.Length : 0);

				item = new YdffOtherItemEx(itemOffset, type, time, itemSize, rawHeader, rawData);
			}
			else if (marker == YdffMarker.OtherItemEx)
			{
				// Read time and type
				ushort type = rawHeader.Read<ushort>(0);
				DateTime time = rawHeader.Read<DateTime>(2);
				ushort itemSize = rawHeader.Read<ushort>(10);

				item = new YdffOtherItemEx(itemOffset, type, time, itemSize, rawHeader, rawData);
			}
			else if (marker == YdffMarker.LogMessage)
			{
				DateTime time = rawHeader.Read<DateTime>(0);
				string message = rawData != null ? rawData.ReadFixedStringAt(0, rawData.Length) : string.Empty;
				item = new YdffLogMessage(itemOffset, time, message, rawHeader, rawData);
			}
			else if (marker == YdffMarker.PeldetroStructureDef)
			{
				ushort type = rawHeader.Read<ushort>(0);
				item = new YdffPeldetroStructureDef(itemOffset, type, rawHeader, rawData);
			}
			return item;
		}

		private bool ReadUshort(ref ushort word)
		{
			if (2 != fileStream.ReadBuffer(bufWord, 0, 2))
			{
				return false;
			}

			word = (ushort)(bufWord[0] + (bufWord[1] << 8));
			return true;
		}
		private byte[] bufWord = new byte[2];

		private void ERROR(long fileOffset, ErrorCode code)
		{
		}

		private void ERROR(long fileOffset, ErrorCode code, string message)
		{
		}
		#endregion //Private methods
	}
}
