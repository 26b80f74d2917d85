/*
 * Stores named settings as a JSON object tree and persists it to disk, either as indented JSON
 * text or as a zip archive holding one entry. Typed Set methods write values into the shared
 * token, and typed Get methods cast them back. Most readers route failures through
 * IsCommonJsonException, so recognised parse and cast errors surface as PersistenceException
 * naming the key. Overloads with a default check Contains first, so only an absent key falls back.
 * Nested bags wrap tokens of the same tree, which is how serializable objects and lists become
 * sub-objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;

namespace TalteVan.Globals.Persistence
{
	public partial class PropertyBag
	{
		// Performance hack: We kept all committed files uncompressed before 1.6.5.0.  Starting with 1.6.5.0
		// we are now compressing any file with a size that exceeds a certain threshold.
		private const string CompressedEntryName = "contents.json";

		/// <summary>
		/// The root token, never null because the constructor rejects null. Bags returned by
		/// GetPropertyBag hold tokens inside this tree, so writes through them change this bag too.
		/// </summary>
		private readonly JToken _json;


		/// <summary>
		/// The text must hold a JSON object; malformed text or a top-level array ends in
		/// PersistenceException from LoadJsonFromText.
		/// </summary>
		public static PropertyBag CreateWithData(string data)
		{
			return new PropertyBag(LoadJsonFromText(data));
		}


		// ReSharper disable once UnusedMember.Global
		public PropertyBag()
			: this(new JObject())
		{
		}

		/// <summary>
		/// Reads a file written by Save, plain or zipped, and parses it as UTF-8 JSON.
		/// </summary>
		public PropertyBag(string path)
			: this(LoadJsonFromFile(path))
		{
		}

		/// <summary>
		/// Used for nested tokens as well as roots, so the token may be of any JSON type. A null
		/// token, as the indexer returns for a missing key, throws ArgumentException.
		/// </summary>
		private PropertyBag(JToken json)
		{
			if (json == null) throw new ArgumentException();
			_json = json;
		}

		public override string ToString()
		{
			// Compact form, the same text Save measures against its 2048-character threshold.
			return _json.ToString(Newtonsoft.Json.Formatting.None);
		}

		// ReSharper disable once UnusedMember.Global
		public string ToStringIndented()
		{
			return _json.ToString(Newtonsoft.Json.Formatting.Indented);
		}

		public void Save(string path)
		{
			// We support two formats:
			// Below 2048, just store as contents.json
			// Above, compress
			// We have decided not to change contents.json to PropertyBag.dat due to legacy "MyMachine" file functionality
			// See TALTEVAN-9892
			var s = _json.ToString(Newtonsoft.Json.Formatting.None);

			// The test counts characters of the compact form, but small bags are written indented,
			// so the file itself can exceed 2048 characters. For example, a 3000-character compact
			// form is zipped, while a 500-character one is written as readable JSON.
			if (s.Length <= 2048)
			{
				var indentedStringData = _json.ToString(Newtonsoft.Json.Formatting.Indented);
				GlobalUtilities.FileWriteAllText(path, indentedStringData);
			}
			else
			{
				var compressedData =  new MemoryStream();
				using (var genericZipStream = new ZipOutputStream(compressedData)) // Using default compression (level=5)
				{
					var contents = Encoding.UTF8.GetBytes(s);
					genericZipStream.PutNextEntry(new ZipEntry(CompressedEntryName));
					genericZipStream.Write(contents, 0, contents.Length);
				}
				// Read after the zip stream is disposed so the archive is complete;
				// MemoryStream.ToArray still works after the stream is closed.
				var compressedDataBytes = compressedData.ToArray();

				GlobalUtilities.FileWriteAllBytes(path, compressedDataBytes);
			}
		}

		public void Remove(string name)
		{
			var token = _json[name];
			// The indexer returns the value, whose parent is the JProperty, so removing that drops
			// both the name and the value. Missing names are ignored.
			if (token != null) ((JToken)token.Parent).Remove();
		}


		public bool Contains(string name)
		{
			JToken token = _json[name];
			// A key holding JSON null still counts as present, because the indexer then returns a
			// Null-typed token rather than a null reference.
			return !ReferenceEquals(token, null);
		}


		public void SetInt(string name, int value)
		{
			_json[name] = value;
		}
		public int GetInt(string name)
		{
			try
			{
				// A missing key or a non-numeric value fails inside this cast;
				// IsCommonJsonException decides whether that becomes a PersistenceException.
				return (int)_json[name];
			}
			catch (Exception e)
			{
				if(!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public int GetInt(string name, int defaultValue)
		{
			// Only an absent key yields the default; a present but unreadable value still throws.
			return Contains(name) ? GetInt(name) : defaultValue;
		}


		public void SetLong(string name, long value)
		{
			_json[name] = value;
		}
		public long GetLong(string name)
		{
			try
			{
				return (long)_json[name];
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public long GetLong(string name, long defaultValue)
		{
			return Contains(name) ? GetLong(name) : defaultValue;
		}


		public void SetDouble(string name, double value)
		{
			_json[name] = DoubleWithNaNOrInfinityToJTokenWithNull(value);
		}
		public double GetDouble(string name)
		{
			try
			{
				// A stored JSON null reads back as NaN, and a missing key throws
				// ArgumentException, which is then wrapped.
				return JTokenWithNullToDoubleWithNaNOrInfinity(_json[name]);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public double GetDouble(string name, double defaultValue)
		{
			return Contains(name) ? GetDouble(name) : defaultValue;
		}


		public void SetDateTime(string name, DateTime value)
		{
			// We will not serialize a DateTime without an explicit timezone
			// This could be Unspecified, but then we probably won't be able to compare it to anything, so let's not bother for now

			if (value.Kind != DateTimeKind.Utc)
			{
				throw new PersistenceException("DateTime kind not UTC");
			}

			// The round-trip format keeps full tick precision and, for a UTC value, ends with a Z
			// marker.
			_json[name] = value.ToString("o", NumberFormatInfo.InvariantInfo);
		}
		// ReSharper disable once UnusedMember.Global
		public DateTime GetDateTime(string name)
		{
			try
			{
				// AssumeUniversal treats text without an offset as UTC, and AdjustToUniversal
				// converts any stated offset to UTC before returning.
				var result = DateTime.ParseExact((string)_json[name], "o", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

				// According to the built-in logic, parsing a string of "2016-09-13T20:12:19.6875060" will result in a
				// valid DateTime with Kind=Unspecified.  In order to garantee that our previously saved values can
				// roundtrip, let's throw an exception here if we encounter such a value.
				// DateTime values without a kind specified are quite nasty, they will change based on TimeZone info

				if (result.Kind != DateTimeKind.Utc)
				{
					// Thrown inside the try, so the catch below decides whether it propagates
					// unchanged or is wrapped with the key name.
					throw new PersistenceException();
				}

				return result;
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		//call this method to verify if the values stored and retrieved are the same, we know they are not when use GetDateTime method
		public DateTime GetDateTimeWithUnspecifiedKind(string name)
		{
			try
			{
				// AssumeLocal treats text without an offset as local time, unlike GetDateTime.
				var result = DateTime.ParseExact((string)_json[name], "o", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal);

				if (result.Kind == DateTimeKind.Utc)
				{
					throw new PersistenceException();
				}

				// SpecifyKind relabels the value without changing its ticks, so text written by
				// SetDateTimeWithUnspecifiedKind reads back with the same clock time.
				return DateTime.SpecifyKind(result, DateTimeKind.Unspecified);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public DateTime GetDateTimeWithUnspecifiedKind(string name, DateTime defaultValue)
		{
			return Contains(name) ? GetDateTimeWithUnspecifiedKind(name) : defaultValue;
		}
		public DateTime GetDateTime(string name, DateTime defaultValue)
		{
			return Contains(name) ? GetDateTime(name) : defaultValue;
		}
		public void SetDateTimeWithUnspecifiedKind(string name, DateTime value)
		{
			// Only Unspecified is accepted, so the stored text carries no offset and no Z suffix.
			if (value.Kind != DateTimeKind.Unspecified)
			{
				throw new PersistenceException("DateTime kind not Unspecified");
			}

			_json[name] = value.ToString("o", NumberFormatInfo.InvariantInfo);
		}


		public void SetTimeSpan(string name, TimeSpan value)
		{
			// TimeSpan.ToString uses the constant format, so 90 minutes is stored as 01:30:00 and
			// one day plus two hours as 1.02:00:00; TimeSpan.Parse reads both back.
			_json[name] = value.ToString();
		}
		public TimeSpan GetTimeSpan(string name)
		{
			try
			{
				return TimeSpan.Parse((string)_json[name]);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public TimeSpan GetTimeSpan(string name, TimeSpan defaultValue)
		{
			return Contains(name) ? GetTimeSpan(name) : defaultValue;
		}


		public void SetGuid(string name, Guid value)
		{
			// Best to use N (hex string without separators).
			_json[name] = value.ToString("N", NumberFormatInfo.InvariantInfo);
		}
		/// <summary>
		/// SetGuid stores the 32 hex digits without hyphens or braces, a form the Guid string
		/// constructor accepts.
		/// </summary>
		public Guid GetGuid(string name)
		{
			try
			{
				return new Guid((string)_json[name]);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		public void SetIntArray(string name, int[] value)
		{
			_json[name] = new JArray(value);
		}
		public int[] GetIntArray(string name)
		{
			try
			{
				// For a missing key the indexer returns null, and Select then throws
				// ArgumentNullException, an ArgumentException, so it is wrapped. Non-integer
				// elements fail in the per-element cast.
				return _json[name].Select(el => (int)el).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		// ReSharper disable once UnusedMember.Global
		public void SetDoubleArray(string name, double[] value)
		{
			_json[name] = new JArray(value.Select(v => DoubleWithNaNOrInfinityToJTokenWithNull(v)));
		}
		// ReSharper disable once UnusedMember.Global
		public double[] GetDoubleArray(string name)
		{
			try
			{
				return _json[name].Select(v => JTokenWithNullToDoubleWithNaNOrInfinity(v)).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		public void SetStringArray(string name, string[] value)
		{
			// Each string becomes a separate array element.
			_json[name] = new JArray(value.Cast<object>().ToArray());
		}
		public string[] GetStringArray(string name)
		{
			try
			{
				return _json[name].Select(el => (string)el).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public string[] GetStringArray(string name, string[] defaultValue)
		{
			return Contains(name) ? GetStringArray(name) : defaultValue;
		}


		public void SetEnumArray(string name, Enum[] value)
		{
			// Enums are stored by member name, not number, so renaming a member stops old data
			// from parsing while reordering members does not.
			_json[name] = new JArray(value.Select(el => el.ToString()));
		}
		// ReSharper disable once MemberCanBePrivate.Global
		public T[] GetEnumArray<T>(string name)
		{
			try
			{
				// Parsing ignores case, and an unknown name throws ArgumentException, which
				// becomes PersistenceException.
				return _json[name].Select(el => (T)Enum.Parse(typeof(T), (string)el, true)).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		// ReSharper disable once UnusedMember.Global
		public void SetDoubleArray2(string name, double[][] value)
		{
			_json[name] = new JArray(value.Select(subArray => new JArray(subArray.Select(v => DoubleWithNaNOrInfinityToJTokenWithNull(v)))));
		}
		// ReSharper disable once UnusedMember.Global
		public double[][] GetDoubleArray2(string name)
		{
			try
			{
				return _json[name].Select(el => el.Select(v => JTokenWithNullToDoubleWithNaNOrInfinity(v)).ToArray()).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		public void SetByteArray2(string name, byte[][] value)
		{
			// Each byte is stored as a JSON integer from 0 to 255, one inner array per row;
			// GetByteArray2 reads ints and narrows them to byte.
			_json[name] = new JArray(value.Select(subArray => new JArray(subArray.Select(b => (int)b))));
		}
		public byte[][] GetByteArray2(string name)
		{
			try
			{
				return _json[name].Select(el => el.Select(el2 => (byte)(int)el2).ToArray()).ToArray();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		public void SetBool(string name, bool value)
		{
			_json[name] = value;
		}
		public bool GetBool(string name)
		{
			try
			{
				return (bool)_json[name];
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public bool GetBool(string name, bool defaultValue)
		{
			return Contains(name) ? GetBool(name) : defaultValue;
		}


		public void SetString(string name, string value)
		{
			_json[name] = value;
		}
		public string GetString(string name)
		{
			try
			{
				return (string)_json[name];
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public string GetString(string name, string defaultValue)
		{
			return Contains(name) ? GetString(name) : defaultValue;
		}


		public void SetEnum(string name, Enum value)
		{
			_json[name] = value.ToString();
		}
		public T GetEnum<T>(string name)
		{
			try
			{
				return (T)Enum.Parse(typeof(T), (string)_json[name], true);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public T GetEnum<T>(string name, T defaultValue)
		{
			// Same result as GetEnum, with the parse repeated inline after the presence check.
			if(!Contains(name)) return defaultValue;
			try
			{
				return (T)Enum.Parse(typeof(T), (string)_json[name], true);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}


		public void SetSerializable(string name, IPropertyBagSerializable value)
		{
			// Stores the token of the bag that Serialize returns. GetSerializable later rebuilds
			// the object by passing that sub-bag to the caller's constructor delegate.
			_json[name] = value.Serialize()._json;
		}
		public T GetSerializable<T>(string name, Func<PropertyBag, T> constructor)
			where T : IPropertyBagSerializable
		{
			// A missing key fails in GetPropertyBag before the constructor delegate runs.
			return constructor(GetPropertyBag(name));
		}
		public T GetSerializable<T>(string name, Func<PropertyBag, T> constructor, T defaultValue)
			where T : IPropertyBagSerializable
		{
			return Contains(name) ? constructor(GetPropertyBag(name)) : defaultValue;
		}


		// ReSharper disable once MemberCanBePrivate.Global
		public void SetSerializableList<T>(string name, IEnumerable<T> value)
			where T : IPropertyBagSerializable
		{
			SetPropertyBagList(name, value.Select(el => el.Serialize()));
		}
		// ReSharper disable once MemberCanBePrivate.Global
		public IList<T> GetSerializableList<T>(string name, Func<PropertyBag, T> itemConstructor)
			where T : IPropertyBagSerializable
		{
			// Returns an array behind IList, so Add or Remove on the result throws
			// NotSupportedException.
			return GetPropertyBagList(name).Select(itemConstructor).ToArray();
		}


		public void SetPropertyBag(string name, PropertyBag value)
		{
			_json[name] = value._json;
		}
		public PropertyBag GetPropertyBag(string name)
		{
			try
			{
				// The new bag wraps the same token, not a copy. A missing key gives null, which
				// the constructor rejects with ArgumentException and the catch wraps.
				return new PropertyBag(_json[name]);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public PropertyBag GetPropertyBag(string name, PropertyBag defaultValue)
		{
			return Contains(name) ? GetPropertyBag(name) : defaultValue;
		}


		// ReSharper disable once MemberCanBePrivate.Global
		public void SetPropertyBagList(string name, IEnumerable<PropertyBag> value)
		{
			// Turned into an object array so the JArray constructor takes each token as a separate
			// element.
			_json[name] = new JArray(value.Select(el => el._json).Cast<object>().ToArray());
		}
		// ReSharper disable once MemberCanBePrivate.Global
		public IList<PropertyBag> GetPropertyBagList(string name)
		{
			try
			{
				// Each element is wrapped without copying, so writes through the returned bags
				// change this tree.
				return _json[name].Select(el => new PropertyBag(el)).ToList();
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		// ReSharper disable once MemberCanBePrivate.Global
		public IList<PropertyBag> GetPropertyBagList(string name, IList<PropertyBag> defaultValue)
		{
			return Contains(name) ? GetPropertyBagList(name) : defaultValue;
		}


		public void SetBitArray(string name, BitArray value)
		{
			// One character per bit, index 0 first; for example, bits true, false, true are stored
			// as 101.
			var chars = new char[value.Count];
			for (var i = 0; i < value.Count; i++)
			{
				chars[i] = value[i] ? '1' : '0';
			}

			_json[name] = new string(chars);
		}
		public BitArray GetBitArray(string name)
		{
			try
			{
				string s = (string)_json[name];
				// Any character other than 1 reads as false, and the string length sets the bit
				// count. A missing key makes Select throw ArgumentNullException, which is wrapped.
				return new BitArray(s.Select(c => c == '1').ToArray());
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not deserialize " + name, e);
			}
		}
		public BitArray GetBitArray(string name, BitArray defaultValue)
		{
			return Contains(name) ? GetBitArray(name) : defaultValue;
		}



		// ReSharper disable once CyclomaticComplexity
		private static bool IsCommonJsonException(Exception exception)
		{
			// Decides which exceptions count as data errors to wrap with the key name; anything
			// else is rethrown unchanged by the callers. The message test accepts other exception
			// types whose text mentions JSON in any case. ArgumentException also covers its
			// subclasses, such as ArgumentNullException.
			if (GlobalUtilities.IsCommonException(exception)) return true;
			if (exception is Newtonsoft.Json.JsonReaderException) return true;
			if (GlobalUtilities.ToUpperInvariant(exception.Message).Contains("JSON")) return true;
			if (exception is ArgumentException) return true;
			if (exception is InvalidCastException) return true;
			return false;
		}

		/// <summary>
		/// JObject.Load requires a top-level object, so text holding an array or a bare value fails
		/// and becomes PersistenceException.
		/// </summary>
		private static JToken LoadJsonFromText(string text)
		{
			try
			{
				// Dates stay strings, as SetDateTime wrote them, so GetDateTime can parse them.
				using (var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(text)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
					return JObject.Load(reader);
			}
			catch (Exception e)
			{
				if (!IsCommonJsonException(e)) throw;
				throw new PersistenceException("Could not parse JSON.", e);
			}
		}

		private static JToken LoadJsonFromFile(string path)
		{
			var textData = ReadUnpackedRawDataFromStorageFile(path);
			return LoadJsonFromText(Encoding.UTF8.GetString(textData, 0, textData.Length));
		}

		/// <summary>
		/// Recognises a zipped file by the zip local file header signature at its start and returns
		/// the bytes of the contents.json entry; any other file is returned whole. A file of 4
		/// bytes or fewer is always read raw, and a zip without that entry throws IOException.
		/// </summary>
		public static byte[] ReadUnpackedRawDataFromStorageFile(string path)
		{
			using (var fileStream = File.OpenRead(path))
			{
				// If a file is longer than 4 bytes...
				if (fileStream.Length > 4 && fileStream.ReadByte() == 'P' && fileStream.ReadByte() == 'K' &&
					fileStream.ReadByte() == 3 && fileStream.ReadByte() == 4)
				{
					// The signature check advanced the stream, so it is rewound before the zip
					// reader takes it.
					fileStream.Seek(0, SeekOrigin.Begin);
					using (var genericZipStream = new ZipInputStream(fileStream))
					{
						ZipEntry e;
						while ((e = genericZipStream.GetNextEntry()) != null)
						{
							if (e.IsFile && !String.IsNullOrEmpty(e.Name))
							{
								// The entry name is matched case-insensitively.
								if (String.Equals(e.Name, CompressedEntryName, StringComparison.OrdinalIgnoreCase))
								{
									// The buffer is sized from the entry header. The loop stops
									// early if the stream ends, leaving any remaining bytes zero.
									var fileData = new byte[e.Size];
									var totalRead = 0;
									while (totalRead < fileData.Length)
									{
										var read = genericZipStream.Read(fileData, totalRead, fileData.Length - totalRead);
										if (read <= 0) break;
										totalRead += read;
									}
									return fileData;
								}
							}
						}
					}
					throw new IOException("Invalid file format");
				}
			}
			// Reached for non-zip files after the stream above is closed, so the file is opened
			// again for the full read.
			return GlobalUtilities.FileReadAllBytes(path);
		}


		private static double JTokenWithNullToDoubleWithNaNOrInfinity(JToken value)
		{
			// According to the Json standard, NaN and infinity values cannot be represented.
			// Some parsers (notably PHP) produce null instead of NaN, so we need to handle
			// that particular special case.

			if (value == null) throw new ArgumentException("Invalid value");
			// A null reference means the key is missing and throws, and a JSON null reads as NaN.
			// Any other token uses the explicit double conversion, which throws for tokens it
			// cannot convert.
			return value.Type == JTokenType.Null ? double.NaN : (double)value;
		}
	}
}
