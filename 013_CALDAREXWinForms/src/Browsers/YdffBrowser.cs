/*
 * Loads a YDFF file, lists every header and data item in a virtual grid, and shows details of the
 * selected item. LoadFile reads the header and data section, joins them into allItems, builds an
 * ItemParser from the header, then resets the grid through ReloadItems. The grid asks for row text
 * through RowDataNeeded, which calls ItemParser.GetItemShorts, and SelectionChanged maps the
 * selected row back into allItems for LoadItemDetails. allItems and itemParser are shared by all
 * handlers and used without checks, so they must be set by LoadFile before RowCount becomes
 * nonzero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CALDAREX.Collections;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.IO;


namespace CALDAREX.WinForms.Browsers
{
	public partial class YdffBrowser : UserControl
	{
		public YdffBrowser()
		{
			InitializeComponent();

			// The order of these columns fixes the cell layout in RowDataNeeded: cellValues[0] to
			// [3] go to Item, Offset, Size and Details.
			dataGridItems.Columns.Add(columnItem);
			dataGridItems.Columns.Add(columnOffset);
			dataGridItems.Columns.Add(columnSize);
			dataGridItems.Columns.Add(columnDetails);
		}
		/// <summary>
		/// Field initializers run before the constructor body, so these columns already exist when
		/// they are added to the grid.
		/// </summary>
		SimpleDataGrid.Column columnItem = new SimpleDataGrid.Column { Title = "Item", Width = 85, TextAlign = HorizontalAlignment.Right };
		SimpleDataGrid.Column columnOffset = new SimpleDataGrid.Column { Title = "Offset", Width = 60, TextAlign = HorizontalAlignment.Right };
		SimpleDataGrid.Column columnSize = new SimpleDataGrid.Column { Title = "Size", Width = 50, TextAlign = HorizontalAlignment.Right };
		SimpleDataGrid.Column columnDetails = new SimpleDataGrid.Column { Title = "Details", AutoStretch = true, TextAlign = HorizontalAlignment.Left };

		/// <summary>
		/// The header items come first in allItems, followed by the data items, so a grid row index
		/// is also an index into allItems.
		/// </summary>
		YdffItem[] headerItems;
		YdffItem[] dataItems;
		YdffItem[] allItems;

		/// <summary>
		/// A new parser is made on each LoadFile, so no sample structures carry over from a
		/// previous file.
		/// </summary>
		ItemParser itemParser;

		/// <summary>
		/// The old state is cleared before reading, so a failed read never leaves items from a
		/// previous file on screen.
		/// </summary>
		public void LoadFile(string filePath, IStatusHandler statusHandler)
		{
			headerItems = null;
			dataItems = null;
			allItems = null;

			labelItemTitle.Text = "File not loaded";
			textBoxFullString.Text = "";
			textBoxRawData.Text = "";

			//load file
			var fs = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			var streamWrapper = new StreamWrapper(fs);
			var reader = new YdffReader(streamWrapper, 64 * 1024);
			YdffHeader header = null;
			// If ReadHeader throws, header, headerItems and dataItems all stay null. If
			// ReadDataSection throws, the header items are kept and dataItems stays null. In both
			// cases the exception text goes to the title label.
			try {
				header = reader.ReadHeader();
				headerItems = header.Items;
				dataItems = reader.ReadDataSection();
			} catch (Exception ex) {
				labelItemTitle.Text = "ERROR:" + ex.ToString();
			}
			//file access close
			streamWrapper.Close();
			fs.Close();
			reader.Close();

			//YDF解析器を作る
			int headerItemCount = 0;
			int dataItemCount = 0;
			if (headerItems != null) {
				headerItemCount = headerItems.Length;
			}
			if (dataItems != null) {
				dataItemCount = dataItems.Length;
			}
			allItems = new YdffItem[headerItemCount + dataItemCount];
			for (int i = 0; i < headerItemCount; i++) {
				allItems[i] = headerItems[i];
			}
			int i2 = headerItemCount;
			for (int i = 0; i < dataItemCount; i++) {
				allItems[i2 + i] = dataItems[i];
			}
			// ParseHeader returns at once on a null header, and DecodeDataItems accepts null, so
			// this runs even after a failed read.
			itemParser = new ItemParser();
			itemParser.ParseHeader(header);
			itemParser.DecodeDataItems(dataItems);

			ReloadItems();

		}

		/// <summary>
		/// ClearCache drops row text cached for the previous file. Setting RowCount then makes the
		/// grid request rows again through RowDataNeeded.
		/// </summary>
		void ReloadItems()
		{
			dataGridItems.ClearCache();
			dataGridItems.Selection.Clear();
			dataGridItems.RowCount = allItems.Length;
			dataGridItems.FocusedRow = 0;
		}



		/// <summary>
		/// A null item, which comes from an empty selection, clears all three panes.
		/// </summary>
		void LoadItemDetails(YdffItem item)
		{
			if (item == null) {
				labelItemTitle.Text = "";
				textBoxFullString.Text = "";
				textBoxRawData.Text = "";
				return;
			}

			string type;
			string details;
			itemParser.GetItemShorts(item, out type, out details);
			// The title label shows two lines: the item type, then its short details.
			labelItemTitle.Text = type + "\n" + details;

			string str;
			try {
				str = itemParser.GetItemFullString(item);
			} catch (Exception ex) {
				str = "ERROR:" + ex.Message;
			}
			// The text is split on '\n' because a multiline TextBox shows one entry of Lines per
			// line.
			textBoxFullString.Lines = str.Split('\n');

			var sb = new StringBuilder();
			// Each byte is written as two hex digits and a space, with 16 bytes per line and "| "
			// between the two groups of 8. For example, 20 bytes give bytes 0 to 7, then "| ",
			// then bytes 8 to 15, then a new line, then bytes 16 to 19.
			if (item.RawData != null) {
				for (int i = 0; i < item.RawData.Length; i++) {
					if (i % 16 == 0 && i != 0) {
						sb.AppendLine();
					} else if (i % 8 == 0 && i != 0) {
						sb.Append("| ");
					}
					var b = item.RawData[i];
					sb.Append(b.ToString("X2"));
					sb.Append(" ");
				}
			}
			textBoxRawData.Text = sb.ToString();
		}

		/// <summary>
		/// The grid calls this for rows startRow to startRow+count-1, which must lie inside
		/// allItems because RowCount was set to allItems.Length.
		/// </summary>
		SimpleDataGrid.Row[] dataGridItems_RowDataNeeded(int startRow, int count)
		{
			var list = new SimpleDataGrid.Row[count];
			for (int i = 0; i < count; i++) {
				var cellValues = new string[4];
				YdffItem item = allItems[i + startRow];

				// The out arguments write straight into the array: the type goes into the Item
				// column and the details into the Details column.
				itemParser.GetItemShorts(item, out cellValues[0], out cellValues[3]);
				// The offset is hex with at least 4 digits, so 300 becomes "012C". The size uses
				// "N0" with the current culture's group separator, so 12345 becomes "12,345" under
				// en-US.
				cellValues[1] = item.FileOffset.ToString("X4");
				cellValues[2] = item.TotalSize.ToString("N0");

				Image image1 = null;
				// The check compares against the empty string, so any other ErrorMessage,
				// including null, gets the error icon.
				if (item is YdffErrorItem || item.ErrorMessage != "") {
					image1 = imageListItems.Images["ERROR"];
				}
				var row = new SimpleDataGrid.Row(image1, cellValues);
				list[i] = row;
			}
			return list;
		}

		/// <summary>
		/// A negative SelectedIndex means nothing is selected, and the panes are then cleared.
		/// </summary>
		private void dataGridItems_SelectionChanged(object sender, EventArgs e)
		{
			YdffItem item = null;
			int index = dataGridItems.Selection.SelectedIndex;
			if (index >= 0) {
				item = allItems[index];
			}
			LoadItemDetails(item);
		}

		partial class ItemParser
		{
			/// <summary>
			/// Both arrays start empty, so sin lookups have something to search even when no header
			/// was parsed.
			/// </summary>
			YdfSampleStructure[] ydfRootStructures = new YdfSampleStructure[0];
			YdfSampleStructure[] ydfStructures = new YdfSampleStructure[0];
			PeldetroTypeSet typeSet = new PeldetroTypeSet();

			/// <summary>
			/// The root structures are searched first, and the full list only when the root lookup
			/// finds nothing.
			/// </summary>
			YdfSampleStructure FindTotalYdfStructure(ushort sin)
			{
				YdfSampleStructure structure = ydfRootStructures.GetBySinOrNull(sin);
				if (structure == null) {
					structure = ydfStructures.GetBySinOrNull(sin);
				}
				return structure;
			}

			/// <summary>
			/// rawData must be a whole number of samples. With TotalSampleSize 12, 36 bytes give
			/// samples 1, 2 and 3 at offsets 0, 12 and 24. 37 bytes give the size mismatch error,
			/// and 0 bytes give an empty string.
			/// </summary>
			string GetSampleText(ushort sin, ByteArrayView rawData)
			{
				var structure = FindTotalYdfStructure(sin);
				if (structure == null) {
					return string.Format("ERROR: YDF structure not found (sin={0}).", sin);
				}
				if (rawData.Length % structure.TotalSampleSize != 0) {
					return string.Format("ERROR: YDF size mismatch (expected sample size={0}).", structure.TotalSampleSize);
				}
				int count = rawData.Length / structure.TotalSampleSize;
				string str = "";
				for (int i = 0; i < count; i++) {
					var sample = new YdfDataView(rawData[i * structure.TotalSampleSize, structure.TotalSampleSize], structure, i + 1);
					str += sample.FullString;
				}
				return str;
			}

			/// <summary>
			/// Codes below ChildTable are plain data frames whose code is itself the sin. Complex
			/// start and end frames carry the sin in byte 0 and samples from byte 2; at 2 bytes or
			/// fewer they fall through to the empty result.
			/// </summary>
			string GetDataFrameFullString(YdffYdfFrame2 item)
			{
				var code = item.Code;
				if (item.Code < (ushort)YdfFrameCode.ChildTable) {
					//Data Frame
					return GetSampleText(item.Code, item.RawData);
				}
				if (item.Code == (ushort)YdfFrameCode.ComplexSampleStart || item.Code == (ushort)YdfFrameCode.ComplexSampleEnd) {
					byte sin1 = item.RawData.Read<byte>(0);
					if (item.RawData.Length > 2) {
						return GetSampleText(sin1, item.RawData[2, item.RawData.Length - 2]);
					}
				} else if (code == (ushort)YdfFrameCode.ChildTable) {
					//子テーブル
					var childTable = YdfFrameParser.ReadChildTableRecord(item.RawData);
					// The first 10 bytes hold the child table record, and the samples follow it.
					var childTableData = item.RawData[10, item.RawData.Length - 10];
					return GetSampleText(childTable.sin, childTableData);
				} else if (code == (ushort)YdfFrameCode.SRootSample) {
					// Byte layout: bytes 0 to 3 hold the frame number, bytes 4 and 5 the sample
					// count, byte 6 the sin, and the samples start at byte 7.
					var sampleCount = item.RawData.Read<ushort>(4);
					var sin = item.RawData.Read<byte>(6);
					ByteArrayView streamData = item.RawData[7, item.RawData.Length - 7];
					return GetSampleText(sin, streamData);
				} else if (code == (ushort)YdfFrameCode.SBurstDataRows) {
					var sampleCount = item.RawData.Read<ushort>(4);
					var sin = item.RawData.Read<byte>(6);
					ByteArrayView streamData = item.RawData[7, item.RawData.Length - 7];
					return GetSampleText(sin, streamData);
				}
				return "";
			}

			/// <summary>
			/// type starts as the marker's name, and most branches replace it. Each cast assumes
			/// the marker matches the item's class; a mismatch throws InvalidCastException.
			/// </summary>
			public void GetItemShorts(
				YdffItem rawItem,
				out string type,
				out string details)
			{
				var marker = rawItem.Marker;
				type = marker.ToString();
				if (rawItem is YdffErrorItem errorItem) {
					type = "ERROR";
					details = marker.ToString();
					return;
				}
				if (marker == YdffMarker.HeaderItem) {
					var item = (YdffHeaderItem)rawItem;
					type = "Header";
					details = item.Name;
					if (string.Compare(item.Name, "SampleInfo", true) == 0) {
						if (Ydf6SampleInfoDecoder.IsYdf6SampleInfoSet(item.RawData)) {
							details = $"{item.Name} (multiple)";
						} else {
							var structure = YdfSampleStructure.ReadFromBuffer(item.RawData);
							details = $"{item.Name}({structure.Sin}:{structure.Name})";
						}
					}

				} else if (marker == YdffMarker.DataSectionBegin) {
					type = "DataBegin";
					details = "";
				} else if (marker == YdffMarker.DataSectionEnd) {
					type = "DataEnd";
					details = "";
				} else if (marker == YdffMarker.OtherItem || marker == YdffMarker.OtherItemEx) {
					var item = (YdffOtherItemEx)rawItem;
					type = type + $"({item.Type})";
					// This is integer division, so a DataSize of 100 with an ItemSize of 8 shows
					// "12x8b". An ItemSize of 0 throws DivideByZeroException.
					var count = item.DataSize / item.ItemSize;
					details = $"[{item.Time}] {count}x{item.ItemSize}b";
				} else if (marker == YdffMarker.LogMessage) {
					var item = (YdffLogMessage)rawItem;
					details = $"[{item.Time}] {item.Message}";
				} else if (marker == YdffMarker.YdfFrame2 ||
					  marker == YdffMarker.YdfFrameItem1Obsolete ||
					  marker == YdffMarker.ChildTableStart ||
					  marker == YdffMarker.DataItem ||
					  marker == YdffMarker.ChildTableEnd
					  ) {
					var item = (YdffYdfFrame2)rawItem;
					details = GetDataFrameDetails(item);
				} else if (marker == YdffMarker.PeldetroStructureDef) {
					var item = (YdffPeldetroStructureDef)rawItem;
					details = $"Type={item.Type}";
				} else if (marker == YdffMarker.Virtual_StartSection) {
					//YDFF開始
					var item = (YdffStartSection)rawItem;
					type = "Start";
					// The version is stored in hundredths, so 123 is shown as "1.23".
					details = $"YDFFv{item.YdffVersion} instrument={item.InstrumentType}(v{item.InstrumentVersion/100.0:N2}) SN={item.SerialNumber} ";
				} else if (marker == YdffMarker.Virtual_UnknownData) {
					type = "UNKNOWN";
					details = "";
				} else {
					type = "INVALID";
					details = "";
				}
			}

			//DataFrame Decode
			internal void DecodeDataItems(YdffItem[] dataItems)
			{
				// The dictionary is keyed by sin, so a later ComplexSampleEnd or ChildTable frame
				// with the same sin replaces the earlier one.
				var pending = new Dictionary<ushort, YdffYdfFrame2>();
				int itemCount = 0;
				if (dataItems != null) {
					itemCount = dataItems.Length;
				}
				for (int i = 0; i < itemCount; i++) {

					var frame = dataItems[i] as YdffYdfFrame2;
					if (frame != null) {

						if (frame.Code == (ushort)YdfFrameCode.ComplexSampleEnd) {
							var sin = frame.RawData.Read<byte>(0);
							pending[sin] = frame;
						}
						if (frame.Code == (ushort)YdfFrameCode.ChildTable) {
							var tableRecord = YdfFrameParser.ReadChildTableRecord(frame.RawData);
							pending[tableRecord.sin] = frame;
						}
					}
				}
			}

			/// <summary>
			/// When several resource items match, the last one wins. Without one, a fallback type
			/// set is looked up from the start section, and that result may be null.
			/// </summary>
			internal void ParseHeader(YdffHeader header)
			{
				if (header == null) {
					return;
				}
				var otherItems = new List<YdffHeaderItem>();
				var sampleInfoItems = new List<YdffHeaderItem>();

				YdffHeaderItem trdRes = null;
				foreach (var rawItem in header.Items) {
					var item = rawItem as YdffHeaderItem;
					if (item != null) {
						if (string.Compare(item.Name, "PELDETRO_DEFS_RESOURCE", true) == 0 || string.Compare(item.Name, "PELDETRO_DEFS_RESOURCE_V6", true) == 0) {
							trdRes = item;
						} else if (string.Compare(item.Name, "SampleInfo", true) == 0) {
							sampleInfoItems.Add(item);
						} else {
							otherItems.Add(item);
						}
					}
				}

				if (trdRes != null) {
					typeSet = PeldetroV6ResourceCodec.Decode(trdRes.RawData);
				} else {
					//TRD missing
					typeSet = PeldetroTypeSet.LoadYdffMissingTypeSetOrNull(header.StartSection);
				}

				//書き込みタイプ(YDF v4 or v6)
				ydfStructures = new YdfSampleStructure[sampleInfoItems.Count];
				// A v6 SampleInfo set replaces the whole array and ends the loop, dropping any v4
				// structures read into earlier slots. Without one, slot i holds the structure read
				// from item i; for example, 3 v4 items give 3 structures.
				for (int i = 0; i < sampleInfoItems.Count; i++) {
					var headerItem = sampleInfoItems[i];

					if (Ydf6SampleInfoDecoder.IsYdf6SampleInfoSet(headerItem.RawData)) {
						ydfStructures = Ydf6SampleInfoCodec.Decode(headerItem.RawData);
						break;
					} else {
						var structure = YdfSampleStructure.ReadFromBuffer(headerItem.RawData);
						ydfStructures[i] = structure;
					}
				}
				// The root structures are derived from the full list and are searched first by
				// FindTotalYdfStructure.
				ydfRootStructures = YdfSampleStructure.OrganizeDataStructures(ydfStructures);
			}

			/// <summary>
			/// Leading spaces indent nested frames in the grid: 2 for child tables and root
			/// samples, 4 for burst rows. For example, a data frame with code 3, TotalSampleSize 16
			/// and DataSize 48 shows "Samples(3:name) 3x16b".
			/// </summary>
			string GetDataFrameDetails(YdffYdfFrame2 item)
			{
				var code = item.Code;
				byte sinNumber = 0;
				if (code < (ushort)YdfFrameCode.ChildTable) {
					//Data Frame
					sinNumber = (byte)code;
					var sampleInfo = ydfStructures.GetBySinOrNull((ushort)sinNumber);
					if (sampleInfo != null) {
						int samples = item.DataSize / sampleInfo.TotalSampleSize;
						return $"Samples({sinNumber}:{sampleInfo.Name}) {samples}x{sampleInfo.TotalSampleSize}b";
					} else {
						return $"Samples({sinNumber}?) {item.DataSize}b";
					}
				} else if (code == (ushort)YdfFrameCode.ComplexSampleStart) {
					sinNumber = item.RawData.Read<byte>(0);
					var bursts = item.RawData.Read<byte>(1);
					var sampleInfo = ydfStructures.GetBySinOrNull(sinNumber);
					return $"SampleStart({sinNumber}:{sampleInfo?.Name}) bursts={bursts}";
				} else if (code == (ushort)YdfFrameCode.ComplexSampleEnd) {
					sinNumber = item.RawData.Read<byte>(0);
					var bursts = item.RawData.Read<byte>(1);
					var sampleInfo = ydfStructures.GetBySinOrNull(sinNumber);
					return $"SampleEnd({sinNumber}:{sampleInfo?.Name}) bursts={bursts}";
				} else if (code == (ushort)YdfFrameCode.ChildTable) {
					var childTable = YdfFrameParser.ReadChildTableRecord(item.RawData);
					var sampleInfo = ydfStructures.GetBySinOrNull(childTable.sin);
					return $"  Burst({childTable.parentSampleNumber}:{childTable.sin}:{sampleInfo?.Name}) x{childTable.sampleCount}";
				} else if (code == (ushort)YdfFrameCode.ChildTableStart) {
					var childTable = YdfFrameParser.ReadChildTableRecord(item.RawData);
					var sampleInfo = ydfStructures.GetBySinOrNull(childTable.sin);
					return $"BurstStart({childTable.sin}:{sampleInfo?.Name},sample={childTable.parentSampleNumber}) samples={childTable.sampleCount}";
				} else if (code == (ushort)YdfFrameCode.ChildTableEnd) {
					var childTable = YdfFrameParser.ReadChildTableRecord(item.RawData);
					var sampleInfo = ydfStructures.GetBySinOrNull(childTable.sin);
					return $"BurstEnd({childTable.sin}:{sampleInfo?.Name},sample={childTable.parentSampleNumber}) samples={childTable.sampleCount}";
				} else if (code == (ushort)YdfFrameCode.SFrameStart) {
					var frameNumber = item.RawData.Read<uint>(0);
					var sampleCount = item.RawData.Read<ushort>(4);
					var codeText = ((YdfFrameCode)code).ToString();
					return $"{codeText}: frame={frameNumber}:0 frameCount={sampleCount}";
				} else if (code == (ushort)YdfFrameCode.SRootSample) {
					var frameNumber = item.RawData.Read<uint>(0);
					var sampleCount = item.RawData.Read<ushort>(4);
					sinNumber = item.RawData.Read<byte>(6);
					var codeText = ((YdfFrameCode)code).ToString();

					var info = ydfStructures.GetBySinOrNull(sinNumber);
					// The 7 prefix bytes (frame number, count and sin) are not sample data, so
					// they are subtracted before dividing.
					int dataCount = item.DataSize - 7;
					if (info != null) {
						int sampleCount2 = dataCount / info.TotalSampleSize;
						return $"  {codeText}: frame={frameNumber}:{sampleCount} ({sinNumber}:{info.Name}) {sampleCount2}x{info.TotalSampleSize}b";
					} else {
						return $"  {codeText}: frame={frameNumber}:{sampleCount} ({sinNumber}?) {dataCount}b";
					}
				} else if (code == (ushort)YdfFrameCode.SBurstDataRows) {
					var frameNumber = item.RawData.Read<uint>(0);
					var sampleCount = item.RawData.Read<ushort>(4);
					sinNumber = item.RawData.Read<byte>(6);
					var codeText = ((YdfFrameCode)code).ToString();
					var info = ydfStructures.GetBySinOrNull(sinNumber);
					int dataCount = item.DataSize - 7;
					if (info != null) {
						int sampleCount2 = dataCount / info.TotalSampleSize;
						return $"    {codeText}: frame={frameNumber}:{sampleCount} ({sinNumber}:{info.Name}) {sampleCount2}x{info.TotalSampleSize}b";
					} else {
						return $"    {codeText}: frame={frameNumber}:{sampleCount} ({sinNumber}?) {dataCount}b";
					}
				}
				// Any code not matched above, including ones with no known layout, shows only its
				// number and size.
				return $"UNKNOWN(code={code}) {item.DataSize}b";
			}

		}
	}
}
