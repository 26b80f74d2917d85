using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;

namespace TalteVan.Globals.Persistence
{
	public partial class PropertyBag
	{
		/// <summary>
		/// Reads a bag written by Save(Stream) or Save(path): JSON text, or a zip holding it.
		/// </summary>
		public PropertyBag(Stream stream)
			: this(LoadJsonFromStream(stream))
		{
		}

		/// <summary>
		/// Writes the bag as Save(path) does: small bags as indented JSON text, larger ones zipped.
		/// </summary>
		public void Save(Stream stream)
		{
			var s = _json.ToString(Newtonsoft.Json.Formatting.None);
			if (s.Length <= 2048)
			{
				var data = Encoding.UTF8.GetBytes(_json.ToString(Newtonsoft.Json.Formatting.Indented));
				stream.Write(data, 0, data.Length);
			}
			else
			{
				var zipStream = new ZipOutputStream(stream) { IsStreamOwner = false };
				var contents = Encoding.UTF8.GetBytes(s);
				zipStream.PutNextEntry(new ZipEntry(CompressedEntryName));
				zipStream.Write(contents, 0, contents.Length);
				zipStream.Finish();
			}
		}

		private static JToken LoadJsonFromStream(Stream stream)
		{
			byte[] data;
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				data = memoryStream.ToArray();
			}
			if (data.Length > 4 && data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4)
			{
				using (var zipStream = new ZipInputStream(new MemoryStream(data)))
				{
					ZipEntry entry;
					while ((entry = zipStream.GetNextEntry()) != null)
					{
						if (!entry.IsFile || !string.Equals(entry.Name, CompressedEntryName, StringComparison.OrdinalIgnoreCase))
							continue;
						using (var contents = new MemoryStream())
						{
							zipStream.CopyTo(contents);
							data = contents.ToArray();
						}
						return LoadJsonFromText(Encoding.UTF8.GetString(data, 0, data.Length));
					}
				}
				throw new IOException("Invalid file format");
			}
			return LoadJsonFromText(Encoding.UTF8.GetString(data, 0, data.Length));
		}

		/// <summary>
		/// The stored array, or the default value when there is none under the name.
		/// </summary>
		public int[] GetIntArray(string name, int[] defaultValue)
		{
			return Contains(name) ? GetIntArray(name) : defaultValue;
		}

		/// <summary>
		/// The stored list, or the items built from the default bags when there is none under the
		/// name.
		/// </summary>
		public IList<T> GetSerializableList<T>(string name, Func<PropertyBag, T> itemConstructor, IList<PropertyBag> defaultValue)
			where T : IPropertyBagSerializable
		{
			return GetPropertyBagList(name, defaultValue).Select(itemConstructor).ToArray();
		}

		public void SetDoubleArray(string name, IEnumerable<double> value)
		{
			SetDoubleArray(name, value?.ToArray());
		}

		public void SetStringArray(string name, IEnumerable<string> value)
		{
			SetStringArray(name, value?.ToArray());
		}
	}
}
