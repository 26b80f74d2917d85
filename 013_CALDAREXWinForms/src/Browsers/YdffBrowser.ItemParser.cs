using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;

namespace CALDAREX.WinForms.Browsers
{
	public partial class YdffBrowser
	{
		partial class ItemParser
		{
			/// <summary>
			/// The text of the detail pane: data frames as decoded samples, SampleInfo items as
			/// their structures with every field, structure items as values of the file's type set.
			/// Any other item shows its one-line description.
			/// </summary>
			public string GetItemFullString(YdffItem rawItem)
			{
				if (rawItem is YdffYdfFrame2 frame) {
					return GetDataFrameFullString(frame);
				}
				var item = rawItem as YdffHeaderItem;
				if (item != null && item.RawData != null) {
					if (string.Compare(item.Name, "SampleInfo", true) == 0) {
						YdfSampleStructure[] structures = Ydf6SampleInfoDecoder.IsYdf6SampleInfoSet(item.RawData)
							? Ydf6SampleInfoCodec.Decode(item.RawData)
							: new[] { YdfSampleStructure.ReadFromBuffer(item.RawData) };
						string str = "";
						foreach (var structure in structures) {
							str += structure.FullString;
						}
						return str;
					}
					PeldetroStructureType type = typeSet?.FindByNameOrNull(item.Name);
					if (type != null) {
						return new PeldetroValue(item.RawData, 0, type).FullString;
					}
				}
				return rawItem.ToString();
			}
		}
	}
}
