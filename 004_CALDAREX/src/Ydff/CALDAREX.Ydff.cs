using System;
using System.IO;

using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
	// Data File Format
	// This module does not include the actual instrument-specific data objects /
	// items / chunks.
	public class YdffConstants
	{
		/// <summary>
		/// 64 &lt;&lt; 20 is 67108864 bytes.
		/// </summary>
		public const int MaxItemSize = 64 << 20; // 64 megabytes per item

		// standard headers
		public const string YDFF_HEADER_PELDETRO_DEFS_RESOURCE = "PELDETRO_DEFS_RESOURCE";
		public const string YDFF_HEADER_SAMPLE_INFO = "SampleInfo";

		public const YdffMarker Ydff_MarkerBegin = YdffMarker.HeaderItem;
		public const YdffMarker Ydff_MarkerEnd = YdffMarker.YdfFrame2;

		// signature 'YDFF'
		public const string YDFF_SIGNATURE_STRING = "YDFF";
		public const int YDFF_CURRENT_VERSION = 3;

		/// <summary>
		/// Size in bytes of the start section in format version 3.
		/// </summary>
		public const int startSectionSizeV3 = 76;
	};

	public class YdffHeader
	{
		// header Item list
		internal YdffItem[] items;

		public YdffHeader(YdffItem[] items)
		{
			// The first item must be the start section, both by marker and by type; StartSection
			// depends on this and casts items[0] without a check.
			if (items == null || items.Length < 1 ||
			    items[0].marker != YdffMarker.Virtual_StartSection ||
			    items[0] is YdffStartSection == false) {
				throw new ArgumentException();
			}
			this.items = items;
		}

		public YdffStartSection StartSection { get { return (YdffStartSection)items[0]; } }
		public YdffItem[] Items { get { return items; } }
	}
}
