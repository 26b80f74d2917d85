/*
 * Item records produced while a YDFF file is parsed. The base type stores the file offset, marker,
 * raw header and data views, and payload size. Subclasses add a header name, a log time and
 * message, or a type, time and size. Values are exposed through getters, and each ToString gives a
 * one-line summary for listings.
 */
namespace CALDAREX.Ydff
{
	using System;

	using CALDAREX.Collections;

	////////////////////////////////////////////////////////////////

	public class YdffItem
	{
		internal long fileOffset;
		internal YdffMarker marker;
		internal ByteArrayView rawHeader;
		internal ByteArrayView rawData;
		/// <summary>
		/// Payload length in bytes. For the reader's unknown-data items, whose rawData is null, it
		/// is the length of the skipped span.
		/// </summary>
		internal long dataSize;

		public YdffItem(long fileOffset, YdffMarker marker, ByteArrayView rawHeader, ByteArrayView rawData)
			: this(fileOffset, marker, rawHeader, rawData, 0) {}

		public YdffItem(long fileOffset, YdffMarker marker, ByteArrayView rawHeader, ByteArrayView rawData, long dataSize)
		{
			this.fileOffset = fileOffset;
			this.marker = marker;
			this.rawHeader = rawHeader;
			this.rawData = rawData;
			
			// A size of 0 together with a non-null rawData is replaced by rawData.Size. With null
			// rawData the size stays 0.
			if (dataSize == 0 && rawData != null)
			{
				dataSize = rawData.Size;
			}
			this.dataSize = dataSize;
		}

		public long FileOffset
		{
			get { return this.fileOffset; }
		}

		public YdffMarker Marker
		{
			get { return this.marker; }
		}

		public ByteArrayView RawHeader
		{
			get { return this.rawHeader; }
		}

		public ByteArrayView RawData
		{
			get { return this.rawData; }
		}

		public long DataSize
		{
			get { return this.dataSize; }
		}

		public override string ToString()
		{
			// Example in an en-US culture: offset 76 with a 28-byte header and 1024-byte data
			// gives "0x0000004C:HeaderItem header=28b data=1,024b". A null view counts as 0 bytes.
			return String.Format("0x{0:X8}:{1} header={2:N0}b data={3:N0}b",
				this.fileOffset, this.marker.ToString(),
				(this.rawHeader == null) ? 0 : this.rawHeader.Length,
				(this.rawData == null) ? 0 : this.rawData.Length);
		}
	}

	////////////////////////////////////////////////////////////////

	public class YdffHeaderItem : YdffItem
	{
		internal string name;

		public YdffHeaderItem(long fileOffset, string name, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
		{
			this.name = name;
		}

		public string Name
		{
			get { return this.name; }
		}

		public override string ToString()
		{
			// Header items show their name and data size but not the header size.
			return String.Format("0x{0:X8}:Header({1}) data={2:N0}b",
				this.fileOffset, this.name,
				(this.rawData == null) ? 0 : this.rawData.Length);
		}
	}

	////////////////////////////////////////////////////////////////

	public class YdffLogMessage : YdffItem
	{
		private DateTime time;
		private string message;

		public YdffLogMessage(long fileOffset, DateTime time, string message, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
		{
			this.time = time;
			this.message = message;
		}

		public DateTime Time
		{
			get { return this.time; }
		}

		public string Message
		{
			get { return this.message; }
		}

		public override string ToString()
		{
			return String.Format("0x{0:X8}:{1} Time={2} msg={3}",
				this.fileOffset, this.marker.ToString(),
				this.time, this.message);
		}
	}
	////////////////////////////////////////////////////////////////

	#region // 10.0 support

	internal class YdffOtherItemEx : YdffItem
	{
		private ushort type;
		private DateTime time;
		private ushort itemSize;

		public YdffOtherItemEx(long fileOffset, ushort type, DateTime time, ushort itemSize, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
		{
			this.type = type;
			this.time = time;
			this.itemSize = itemSize;
		}

		public ushort Type
		{
			get { return this.type; }
		}

		public DateTime Time
		{
			get { return this.time; }
		}

		public ushort ItemSize
		{
			get{ return this.itemSize; }
		}
	}

	#endregion
}
