using System;

namespace CALDAREX.Ydff
{
	/// <summary>
	/// Represents a generic item.
	/// </summary>
	public class YdffOtherItemEx : YdffItem
	{
		/// <summary>
		/// Creates a generic item
		/// </summary>
		public YdffOtherItemEx(long fileOffset, ushort type, DateTime time, ushort itemSize, 
			CALDAREX.Collections.ByteArrayView rawHeader, CALDAREX.Collections.ByteArrayView rawData)
			: base(fileOffset, YdffMarker.OtherItemEx, rawHeader, rawData)
		{
			this.type = type;
			this.time = time;
			this.itemSize = itemSize;
		}

		private ushort type;
		private DateTime time;
		private ushort itemSize;

		/// <summary>
		/// Returns the type of the item.
		/// </summary>
		public ushort Type
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// Returns the time stamp of this item.
		/// </summary>
		public DateTime Time
		{
			get
			{
				return time;
			}
		}

		/// <summary>
		/// Returns the size of one item.
		/// </summary>
		public ushort ItemSize
		{
			get
			{
				return itemSize;
			}
		}
	}
}
