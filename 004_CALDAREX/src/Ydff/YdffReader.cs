/*
 * Parses a YDFF file in two passes over one stream. ReadHeader reads the 76-byte start section and
 * then items up to DataSectionBegin, and records where the data section starts. ReadDataSection
 * must be called after ReadHeader, and it reads from that offset until DataSectionEnd or the end
 * of the file. Each item is a little-endian 2-byte marker, a header whose length depends on the
 * marker, an optional payload and a 2-byte additive checksum. Bytes that form no valid item are
 * returned as one Virtual_UnknownData item spanning them.
 */
namespace CALDAREX.Ydff
{
	using System;
	using System.Collections.Generic;

	using CALDAREX.Collections;
	using CALDAREX.Ydf;


	public class YdffReader
	{
		private IFileStream fileStream;
		/// <summary>
		/// Counts unknown spans from both passes together, and nothing resets it.
		/// </summary>
		private int unknownSectionsCount;
		/// <summary>
		/// Zero until ReadHeader sets it. ReadHeader also reads a zero here as meaning no
		/// DataSectionBegin was found.
		/// </summary>
		private long dataSectionOffset;

		public int UnknownSectionsCount
		{
			get { return unknownSectionsCount; }
		}

		////////////////////////////////////////////////////////////////
		#region // implementation

		byte[] bufWord = new byte[2]; // 2 bytes

		////////////////////////////////////////////////////////////////

		public YdffReader(IFileStream fileStream)
		{
			this.fileStream = fileStream;
		}

		public YdffHeader ReadHeader()
		{
			List<YdffItem> items = new List<YdffItem>();

			fileStream.Position = 0;
			YdffItem item = ReadStartSection();
			items.Add(item);

			while (item.marker != YdffMarker.DataSectionBegin && !fileStream.IsEndOfFile)
			{
				item = ReadItem();
				// A marker that belongs only in the data section ends the header early. The data
				// section is then taken to start at that item, so ReadDataSection reads it again.
				if (item == null || item.marker == YdffMarker.DataItem ||
					item.marker == YdffMarker.OtherItem ||
					item.marker == YdffMarker.ChildTableStart ||
					item.marker == YdffMarker.ChildTableEnd ||
					item.marker == YdffMarker.OtherItemEx)
				{
					ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionStart not found.");
					dataSectionOffset = item != null ? item.fileOffset : fileStream.Position;
					break;
				}

				if (item.marker == YdffMarker.Virtual_UnknownData)
				{
					// Only the first unknown span is reported. Later spans are only counted.
					if (++unknownSectionsCount == 1)
					{
						ERROR(item.fileOffset, ErrorCode.Ydff_UnknownSectionsDetected, "Unknown sections detected.");
					}
				}

				items.Add(item);

				if (item.marker == YdffMarker.DataSectionBegin)
				{
					// The +2 skips the 2-byte DataSectionBegin marker, which has no header or
					// checksum.
					dataSectionOffset = item.fileOffset + 2;
					break;
				}
			}

			// Reached when the stream ran out before a begin marker was found. The last item's
			// offset is used, so the data pass reads that item again.
			if (dataSectionOffset == 0)
			{
				ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionStart not found.");
				dataSectionOffset = item.fileOffset;
			}

			return new YdffHeader(items.ToArray());
		}

		public YdffItem[] ReadDataSection()
		{
			List<YdffItem> items = new List<YdffItem>();

			fileStream.Position = dataSectionOffset;

			YdffItem item = null;

			while (!fileStream.IsEndOfFile)
			{
				item = ReadItem();
				if (item == null)
				{
					ERROR(0, ErrorCode.Ydff_DataSectionNotFound, "DataSectionEnd not found.");
					break;
				}

				// A misplaced header item is reported but still kept in the result.
				if (item.marker == YdffMarker.HeaderItem)
				{
					ERROR(item.fileOffset, ErrorCode.Ydff_HeaderItemInDataSection, "Header item found in the YDFF data section.");
				}

				if (item.marker == YdffMarker.Virtual_UnknownData)
				{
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

		private YdffStartSection ReadStartSection()
		{
			fileStream.Position = 0;
			ByteArrayView buf = fileStream.ReadByteArray(76);
			return YdffStartSection.ParseBuffer(0, buf);
		}

		private YdffItem ReadItem()
		{
			// Reads one item at the current position. If the marker is out of range, or its item
			// fails to parse or its checksum fails, the reader scans forward one byte at a time.
			// It stops at the first offset whose item parses, and everything before that offset
			// becomes one unknown item.
			long startItemOffset = fileStream.Position;

			if (2 != fileStream.ReadBuffer(bufWord, 0, 2))
			{
				ERROR(startItemOffset, ErrorCode.Ydff_FileReadFailed);
				return null;
			}

			// Little endian: the bytes 0x34 0x12 give 0x1234.
			ushort tmpWord = (ushort)(bufWord[0] | (bufWord[1]<<8));

			YdffItem item = null;

			// Only values from HeaderItem through YdfFrame2 are tried as markers.
			if (tmpWord >= (ushort)YdffMarker.HeaderItem
				&& tmpWord <= (ushort)YdffMarker.YdfFrame2)
			{
				item = ReadItemOrNull((YdffMarker)tmpWord, startItemOffset);
			}

			if (item != null)
			{
				return item;
			}

			long tmpOffset = startItemOffset + 1;

			while (true)
			{
				fileStream.Position = tmpOffset;
				if (!ReadUshort(ref tmpWord))
				{
					// No valid item was found before the end of the file, so the unknown span runs
					// to the file size.
					tmpOffset = fileStream.Size;
					break;
				}

				if (tmpWord >= (ushort)YdffMarker.HeaderItem
					&& tmpWord <= (ushort)YdffMarker.YdfFrame2)
				{
					// The trial parse moves the stream, and its item is thrown away. Only its
					// success matters, because the position is reset to tmpOffset below, so the
					// next ReadItem call reads the found item again. A trial that runs out of
					// bytes before the checksum throws IOException.
					YdffItem tmpItem = ReadItemOrNull((YdffMarker)tmpWord, startItemOffset);
					if (tmpItem != null)
					{
						break;
					}
				}

				tmpOffset++;
			}

			fileStream.Position = tmpOffset;

			// Example: unreadable bytes from offset 100 with a valid item at 107 give an item at
			// 100 with DataSize 7.
			item = new YdffItem(
				startItemOffset, YdffMarker.Virtual_UnknownData, null, 
				null, tmpOffset - startItemOffset);

			return item;
		}

		// 兩個byte(YdffMarker)後面接著資料.
		private YdffItem ReadItemOrNull(YdffMarker marker, long itemOffset)
		{
			uint tmpDataSize = 0;
			ByteArrayView rawHeader = null;


			// The header length depends on the marker. Its last 2 or 4 bytes hold the payload
			// size.
			if (marker == YdffMarker.HeaderItem)
			{
				rawHeader = fileStream.ReadByteArray(28);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.YdfFrameItem1Obsolete)
			{
				rawHeader = fileStream.ReadByteArray(4);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.YdfFrame2)
			{
				rawHeader = fileStream.ReadByteArray(6);
				tmpDataSize = rawHeader.Read<uint>(rawHeader.Length - 4);
			}
			else if (marker == YdffMarker.DataItem)
			{
				rawHeader = fileStream.ReadByteArray(4);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.ChildTableStart
					|| marker == YdffMarker.ChildTableEnd)
			{
				// Child-table records are 10 bytes with no payload. Below, the header view is also
				// passed as the data view.
				rawHeader = fileStream.ReadByteArray(10);
				tmpDataSize = 0;
			}
			else if (marker == YdffMarker.OtherItem)
			{
				rawHeader = fileStream.ReadByteArray(4);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.OtherItemEx)
			{
				rawHeader = fileStream.ReadByteArray(16);
				tmpDataSize = rawHeader.Read<uint>(rawHeader.Length - 4);
			}
			else if (marker == YdffMarker.LogMessage)
			{
				rawHeader = fileStream.ReadByteArray(10);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.PeldetroStructureDef)
			{
				rawHeader = fileStream.ReadByteArray(4);
				tmpDataSize = rawHeader.Read<ushort>(rawHeader.Length - 2);
			}
			else if (marker == YdffMarker.DataSectionBegin
					|| marker == YdffMarker.DataSectionEnd)
			{
				// Section begin and end markers have no header, payload or checksum.
				return new YdffItem(itemOffset, marker, null, null, 0);
			}

			ByteArrayView rawData = null;

			// The checksum is a 16-bit sum that wraps. It starts from 0xA596, adds the marker's
			// low and high bytes, then the byte sums of the header and payload. For example,
			// marker 0x0102 adds 2 + 1 = 3.
			ushort checkValue = 0xA596;
			ushort mark = (ushort)marker;
			checkValue += (ushort)((mark & 0xFF) + (mark >> 8));
			checkValue += (ushort)rawHeader.CalculateByteSum();

			if (tmpDataSize != 0)
			{
				// A payload larger than the bytes left means this is not a real item. Returning
				// null lets the caller scan forward instead of reading past the end.
				if (tmpDataSize > fileStream.Size - fileStream.Position)
				{
					return null;
				}
				rawData = fileStream.ReadByteArray((int)tmpDataSize);
				checkValue += (ushort)rawData.CalculateByteSum();
			}

			ushort fileCheck = 0; ;
			if (!ReadUshort(ref fileCheck))
			{
				throw new System.IO.IOException();
			}

			if (checkValue != fileCheck)
			{
				return null;
			}

			YdffItem item = null;

			if (marker == YdffMarker.HeaderItem)
			{
				string headerName = rawHeader.ReadFixedStringAt(0, 26);
				item = new YdffHeaderItem(itemOffset, headerName, rawHeader, rawData);
			}
			else if (marker == YdffMarker.YdfFrameItem1Obsolete)
			{
				// Obsolete frames and data items are built as YdfFrame2 items, with the code taken
				// from the header's first word.
				ushort code = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, code, rawHeader, rawData);
			}
			else if (marker == YdffMarker.YdfFrame2)
			{
				ushort code = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, code, rawHeader, rawData);
			}
			else if (marker == YdffMarker.DataItem)
			{
				ushort code = rawHeader.Read<ushort>(0);
				item = new YdffYdfFrame2(itemOffset, code, rawHeader, rawData);
			}
			else if (marker == YdffMarker.ChildTableStart)
			{
				// Child-table markers are mapped to the control frame codes for the start and end
				// of a child table.
				item = new YdffYdfFrame2(itemOffset, (ushort)YdfFrameCode.ControlFrameChildTableStart,
						rawHeader, rawHeader);
			}
			else if (marker == YdffMarker.ChildTableEnd)
			{
				item = new YdffYdfFrame2(itemOffset, (ushort)YdfFrameCode.ControlFrameChildTableEnd,
						rawHeader, rawHeader);
			}
			else if (marker == YdffMarker.OtherItem)
			{
				ushort type = rawHeader.Read<ushort>(0);
				// This item kind stores no time, so it gets the DateTime for time value 0.
				DateTime time = PlatformSharp.ConvertTime64ToDateTime(0);
				ushort size = (ushort)tmpDataSize;
				item = new YdffOtherItemEx(itemOffset, type, time, size, rawHeader, rawData);
			}
			else if (marker == YdffMarker.OtherItemEx)
			{
				ushort type = rawHeader.Read<ushort>(0);
				DateTime time = rawHeader.Read<DateTime>(2);
				ushort size = rawHeader.Read<ushort>(10);
				item = new YdffOtherItemEx(itemOffset, type, time, size, rawHeader, rawData);
			}
			else if (marker == YdffMarker.LogMessage)
			{
				DateTime time = rawHeader.Read<DateTime>(0);
				// The log text is the whole payload, and an empty string when there is no payload.
				string strmsg = rawData == null ? string.Empty : rawData.ReadFixedStringAt(0, rawData.Length);
				item = new YdffLogMessage(itemOffset, time, strmsg, rawHeader, rawData);
			}
			else if (marker == YdffMarker.PeldetroStructureDef)
			{
				ushort type = rawHeader.Read<ushort>(0);
				item = new YdffPeldetroStructureDef(itemOffset, type, rawHeader, rawData);
			}
			return item;
		}


		/// <summary>
		/// Reads a little-endian word. On a short read it returns false and leaves word unchanged.
		/// </summary>
		private bool ReadUshort(ref ushort word)
		{
			if (2 != fileStream.ReadBuffer(bufWord, 0, 2))
			{
				return false;
			}

			word = (ushort)(bufWord[0] | (bufWord[1]<<8));
			return true;
		}

		private void ERROR(long fileOffset, ErrorCode code)
		{
		}

		private void ERROR(long fileOffset, ErrorCode code, string message)
		{
		}
		#endregion
	}
}
