using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using Talrarel.Globals.Structures;

namespace Talrarel.Globals.Persistence
{
    /// <summary>
    /// Represents a property bag, analogous to a Windows Registry key, that contains
    /// a list of named heterogenous untyped values.
    ///
    /// New values can only be added to a newly created Property Bag. Property values
    /// are not changeable. Once new values are added, the PropertyBag enters read-only
    /// mode and no new values can be added and only uneditable values can be retrieved.
    /// An exception may be thrown if a value does not exist or is of a different type.
    /// </summary>
    /// <devdoc>Any changes made to this class should be propagated to any equivalent code in C++ and Java.</devdoc>
    [Serializable]
    public class PropertyBag
    {
        /// <summary>
        /// Constructs a new empty PropertyBag.
        /// </summary>
        public PropertyBag() { }

        /// <summary>
        /// Returns an empty PropertyBag.
        /// </summary>
        public static readonly PropertyBag Empty = DeserializeFromString(String.Empty);

        /// <summary>
        /// Named values held by the property bag.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Current access mode of the property bag.
        /// </summary>
        private AccessMode _mode = AccessMode.Write;

        /// <summary>
        /// Indicates if the property bag is blank, i.e. does not contain any data.
        /// </summary>
        public bool IsBlank
        {
            // A bag that was loaded is never blank, even when it holds no values, because loading
            // always leaves it in read mode; only a fresh bag with nothing added counts as blank.
            get { return _mode == AccessMode.Write && !_values.Any(); }
        }

        /// <summary>
        /// Opens an existing PropertyBag for reading.
        /// </summary>
        public static PropertyBag OpenExisting(string path)
        {
            // The whole file is read into memory and split into lines, so its size is bounded by
            // available memory.
            return DeserializeFromString(File.ReadAllText(path, Encoding.UTF8));
        }

        /// <summary>
        /// Deserialized a PropertyBag that was serialized using the SerializeToString method.
        /// <exception cref="PersistenceException">if the format is invalid or cannot be parsed.</exception></summary>
        public static PropertyBag DeserializeFromString(string serializedPropertyBag)
        {
            // Splitting on both CR and LF with empty entries removed accepts either line ending
            // and drops blank lines; an empty string gives no lines and so a bag that stays in
            // write mode, which is how Empty is built.
            return DeserializeFromLines(serializedPropertyBag.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList(), false);
        }

        /// <summary>
        /// Internal message of the exception thrown when a property bag is not open for reading.
        /// </summary>
        private const string PropertyBagNotOpenForReadingMessage = "Property bag not open for reading.";

        /// <summary>
        /// Internal message of the exception thrown when a property bag is not open for writing.
        /// </summary>
        private const string PropertyBagNotOpenForWritingMessage = "Property bag not open for writing.";

        /// <summary>
        /// Internal message of the exception thrown when an invalid property name is encountered.
        /// </summary>
        private const string InvalidPropertyNameMessage = "Invalid property name.";

        /// <summary>
        /// Internal message of the exception thrown when a property is defined multiple times.
        /// </summary>
        private const string PropertyAlreadyDefinedMessage = "Property already defined.";

        /// <summary>
        /// Internal message of the exception thrown when a property is not found.
        /// </summary>
        private const string PropertyNotFoundMessage = "Property not found.";

        /// <summary>
        /// Internal message of the exception thrown when a property type is invalid.
        /// </summary>
        private const string InvalidPropertyTypeMessage = "Invalid property type.";

        /// <summary>
        /// Internal message of the exception thrown when a property bag cannot be deserialized.
        /// </summary>
        private const string CannotDeserializeMessage = "Cannot deserialize PropertyBag.";

        /// <summary>
        /// Gets the name for a specific element of a list of elements.
        /// </summary>
        private static string ListItemName(int itemIndex)
        {
            // Lists are stored as nested bags whose items are named Item_0, Item_1 and so on;
            // readers stop at the first missing index, so the numbering must stay contiguous from
            // zero.
            return "Item_" + itemIndex.ToString(NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Checks if a property name is valid.
        /// </summary>
        private static void VerifyPropertyName(string propertyName)
        {
            // Null or empty names are rejected before any lookup, so the dictionary never sees a
            // null key from this path.
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new PersistenceException(InvalidPropertyNameMessage);
            }

            // Leading or trailing whitespace is rejected because the reader trims names, so such a
            // name would not read back as written.
            if (propertyName != propertyName.Trim())
            {
                throw new PersistenceException(InvalidPropertyNameMessage);
            }

            // Every character outside letters and digits reaches the switch, and every branch of
            // the switch breaks, so this loop currently rejects nothing.
            foreach (var c in propertyName.ToUpperInvariant())
            {
                if (((c < 'A' || c > 'Z') &&
                     (c < '0' || c > '9')))
                {
                    switch (c)
                    {
                        case ' ': break;
                        case '_': break;
                        case '-': break;
                        case '{': break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// Ensures a property is valid and can be added to the property bag.
        /// </summary>
        private void VerifyPropertyOnWrite(string propertyName)
        {
            // Adding is only allowed before the bag becomes read-only; loaded bags are switched to
            // read mode at the end of DeserializeFromLines.
            if (_mode != AccessMode.Write)
            {
                throw new PersistenceException(PropertyBagNotOpenForWritingMessage);
            }

            VerifyPropertyName(propertyName);

            // Names compare case-insensitively, so "Name" and "NAME" count as the same property
            // here.
            if (_values.ContainsKey(propertyName))
            {
                throw new PersistenceException(PropertyAlreadyDefinedMessage);
            }
        }

        /// <summary>
        /// Ensures a property is valid and can be fetched from the property bag and returns its value.
        /// </summary>
        private object VerifyPropertyOnReadAndReturnValue(string propertyName)
        {
            // Reads are refused on a bag still in write mode, so a bag built in memory must be
            // serialized and loaded again before its values can be fetched.
            if (_mode != AccessMode.Read)
            {
                throw new PersistenceException(PropertyBagNotOpenForReadingMessage);
            }

            VerifyPropertyName(propertyName);

            object value;
            if (!_values.TryGetValue(propertyName, out value))
            {
                throw new PersistenceException(PropertyNotFoundMessage);
            }

            return value;
        }

        /// <summary>
        /// Converts special characters in a string to escape sequences.
        /// </summary>
        private static string EscapeString(string originalString)
        {
            // Backslashes are doubled first so that the backslashes added for CR and LF are not
            // doubled again; without this order "\n" in the text could not be told apart from a
            // literal backslash followed by n.
            return originalString.Replace(@"\", @"\\").Replace("\r", @"\r").Replace("\n", @"\n");
        }

        /// <summary>
        /// Converts espace sequences back to special characters.
        /// </summary>
        private static string UnescapeString(string escapedString)
        {
            // A doubled backslash is parked as a NUL character before the other sequences are
            // replaced, so "\\n" in the file comes back as a backslash and an n rather than a
            // backslash and a newline; text that already contains NUL characters would have them
            // turned into backslashes.
            return escapedString.Replace(@"\\", "\0").Replace(@"\n", "\n").Replace(@"\r", "\r").Replace("\0", @"\");
        }

        /// <summary>
        /// Internal access mode for the property bag.
        /// </summary>
        private enum AccessMode
        {
            Read,   // read access, can only retrieve existing values
            Write   // write access, can only add new values
        }

        /// <summary>
        /// Adds a string value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, string propertyValue)
        {
            VerifyPropertyOnWrite(propertyName);

            // A null string is stored as empty text, so reading it back returns "" rather than
            // null.
            _values[propertyName] = propertyValue ?? String.Empty;
        }

        /// <summary>
        /// Adds a binary value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, byte[] propertyValue)
        {
            VerifyPropertyOnWrite(propertyName);

            // Each byte becomes two uppercase hex digits, e.g. { 0x0A, 0xFF } is stored as "0AFF";
            // the builder starts at one char per byte and grows as needed.
            var sb = new StringBuilder(propertyValue.Length);
            foreach (var b in propertyValue)
            {
                sb.Append(b.ToString("X2", NumberFormatInfo.InvariantInfo));
            }

            _values[propertyName] = sb.ToString();
        }

        /// <summary>
        /// Adds a signed int value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, int propertyValue)
        {
            AddValue(propertyName, propertyValue.ToString(NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Adds a double value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, double propertyValue)
        {
            // The round-trip format keeps enough digits for the text to parse back to the same
            // double.
            AddValue(propertyName, propertyValue.ToString("R", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Adds a bool value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, bool propertyValue)
        {
            AddValue(propertyName, propertyValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Adds a nullable bool value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, bool? propertyValue)
        {
            // A missing value is stored as empty text, which GetNullableBoolean turns back into
            // null.
            AddValue(propertyName, !propertyValue.HasValue ? String.Empty : propertyValue.Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Adds a point value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, Point propertyValue)
        {
            // A point is stored as the double array "X,Y", for example "1.5,2".
            AddValue(propertyName, new[] { propertyValue.X, propertyValue.Y });
        }

        /// <summary>
        /// Adds an array of ints to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, int[] propertyValue)
        {
            AddValue(propertyName, string.Join(",", propertyValue.Select(i => i.ToString(NumberFormatInfo.InvariantInfo))));
        }

        /// <summary>
        /// Adds an array of doubles to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, double[] propertyValue)
        {
            AddValue(propertyName, string.Join(",", propertyValue.Select(d => d.ToString("R", NumberFormatInfo.InvariantInfo))));
        }

        /// <summary>
        /// Adds a Position3D value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, Position3D propertyValue)
        {
            AddValue(propertyName, new double[] { propertyValue.X, propertyValue.Y, propertyValue.Z });
        }

        /// <summary>
        /// Adds a PositionYzz2 value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, PositionYzz2 propertyValue)
        {
            // The order Y, Z, Z2 is the order GetPositionYzz2 expects when rebuilding the value.
            AddValue(propertyName, new double[] { propertyValue.Y, propertyValue.Z, propertyValue.Z2 });
        }

        /// <summary>
        /// Adds a Size3D value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, Size3D propertyValue)
        {
            AddValue(propertyName, new double[] { propertyValue.X, propertyValue.Y, propertyValue.Z });
        }

        /// <summary>
        /// Adds a Orientation3D value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, Orientation3D propertyValue)
        {
            // Stored as "Roll,Pitch,Yaw"; GetOrientation3D relies on this order.
            AddValue(propertyName, new[] { propertyValue.Roll, propertyValue.Pitch, propertyValue.Yaw });
        }

        /// <summary>
        /// Adds a PropertyBag value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, PropertyBag propertyValue)
        {
            VerifyPropertyOnWrite(propertyName);

            // The nested bag is stored by reference, so values added to it afterwards are still
            // written out with this bag.
            _values[propertyName] = propertyValue;
        }

        /// <summary>
        /// Adds a list of strings to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<string> propertyValue)
        {
            // The list is copied into a child bag with one entry per item, named by ListItemName.
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of property bags to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<PropertyBag> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of doubles to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<double> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of bools to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<bool> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of points to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<Point> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of Position3Ds to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<Position3D> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds a list of PositionYzz2s to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, IList<PositionYzz2> propertyValue)
        {
            var bag = new PropertyBag();
            for (var i = 0; i < propertyValue.Count; i++)
            {
                bag.AddValue(ListItemName(i), propertyValue[i]);
            }

            AddValue(propertyName, bag);
        }

        /// <summary>
        /// Adds an enum value to the PropertyBag.
        /// <exception cref="PersistenceException">if property bag is not open for writing, if property name is in an invalid format, or if a property by this name already exists.</exception>
        /// </summary>
        public void AddValue(string propertyName, Enum propertyValue)
        {
            // Enums are stored by name, so renaming an enum member makes previously saved files
            // unreadable for that value.
            AddValue(propertyName, propertyValue.ToString());
        }

        /// <summary>
        /// Returns true if a value of any type exists under the given property name.
        /// </summary>
        public bool Exists(string propertyName)
        {
            // Unlike the Get methods, this works in either mode and does not validate the name.
            return _values.ContainsKey(propertyName);
        }

        /// <summary>
        /// Returns true if a list item exists at the given index, meaning that the item itself exists, regardless of its type. Useful to check for existance without deserializing the item.
        /// </summary>
        public bool ExistsItem(int itemIndex)
        {
            return Exists(ListItemName(itemIndex));
        }

        /// <summary>
        /// Returns a string value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type string.</exception>
        /// </summary>
        public string GetString(string propertyName)
        {
            // A nested bag is not a string, so asking for text where a group is stored fails with
            // the type error.
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return value;
        }

        /// <summary>
        /// Returns a binary value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type string.</exception>
        /// </summary>
        public byte[] GetBinary(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            // An odd number of hex digits cannot form whole bytes and is treated as a corrupt
            // value.
            if ((value.Length % 2) != 0)
            {
                throw new PersistenceException(CannotDeserializeMessage);
            }

            var bytes = new byte[value.Length / 2];

            for (var i = 0; i < value.Length / 2; i++)
            {
                // HexNumber allows surrounding whitespace, so a pair such as " A" also parses as
                // one byte.
                if (!Byte.TryParse(value.Substring(i * 2, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out bytes[i]))
                {
                    throw new PersistenceException(CannotDeserializeMessage);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Returns an int value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type int.</exception>
        /// </summary>
        public int GetInt32(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            int result;
            if (!int.TryParse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out result))
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a double value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type double.</exception>
        /// </summary>
        public double GetDouble(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            double result;
            if (!double.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result))
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a bool value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        public bool GetBoolean(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            bool result;
            // bool.TryParse accepts "True" and "False" in any case, matching the text written by
            // bool.ToString.
            if (!bool.TryParse(value, out result))
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a bool value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        public bool? GetNullableBoolean(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            // An empty value means null, as written by the nullable bool overload of AddValue.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            bool result;
            if (!bool.TryParse(value, out result))
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a bool value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        public int[] GetIntArray(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            // Empty entries are dropped, so an empty array round-trips to an empty array and
            // "1,,2" reads as { 1, 2 }.
            var entries = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return entries.Select(s =>
                                     {
                                         int result;
                                         if (!int.TryParse(s, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out result))
                                             throw new PersistenceException(InvalidPropertyTypeMessage);

                                         return result;
                                     }).ToArray();
        }

        /// <summary>
        /// Returns a bool value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        private int[] GetIntArrayOfSize(string propertyName, int size)
        {
            var result = GetIntArray(propertyName);
            // Fixed-size values such as points must have exactly this many entries; a wrong count
            // is reported as a type error.
            if (result.Length != size)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a double value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        public double[] GetDoubleArray(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as string;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            var entries = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return entries.Select(s =>
                {
                    double result;
                    if (!double.TryParse(s, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result))
                        throw new PersistenceException(InvalidPropertyTypeMessage);
                    
                    return result;
                }).ToArray();
        }

        /// <summary>
        /// Returns a bool value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.</exception>
        /// </summary>
        private double[] GetDoubleArrayOfSize(string propertyName, int size)
        {
            var result = GetDoubleArray(propertyName);
            if (result.Length != size)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns a Point value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type Point.</exception>
        /// </summary>
        public Point GetPoint(string propertyName)
        {
            var value = GetDoubleArrayOfSize(propertyName, 2);
            return new Point(value[0], value[1]);
        }

        /// <summary>
        /// Returns a Position3D value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type Position3D.</exception>
        /// </summary>
        public Position3D GetPosition3D(string propertyName)
        {
            var value = GetDoubleArrayOfSize(propertyName, 3);
            return new Position3D(value[0], value[1], value[2]);
        }

        /// <summary>
        /// Returns a PositionYzz2 value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type PositionYzz2.</exception>
        /// </summary>
        public PositionYzz2 GetPositionYzz2(string propertyName)
        {
            var value = GetDoubleArrayOfSize(propertyName, 3);
            return new PositionYzz2(value[0], value[1], value[2]);
        }

        /// <summary>
        /// Returns a Size3D value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type Size3D.</exception>
        /// </summary>
        public Size3D GetSize3D(string propertyName)
        {
            var value = GetDoubleArrayOfSize(propertyName, 3);
            return new Size3D(value[0], value[1], value[2]);
        }

        /// <summary>
        /// Returns a Orientation3D value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type string.</exception>
        /// </summary>
        public Orientation3D GetOrientation3D(string propertyName)
        {
            var value = GetDoubleArrayOfSize(propertyName, 3);
            return new Orientation3D(value[0], value[1], value[2]);
        }

        /// <summary>
        /// Returns a PropertyBag value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type PropertyBag.</exception>
        /// </summary>
        public PropertyBag GetPropertyBag(string propertyName)
        {
            var value = VerifyPropertyOnReadAndReturnValue(propertyName) as PropertyBag;
            if (value == null)
            {
                throw new PersistenceException(InvalidPropertyTypeMessage);
            }

            return value;
        }

        /// <summary>
        /// Returns a list of strings.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of strings.</exception>
        /// </summary>
        public IList<string> GetStringList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<string>();
            // Reading stops at the first missing index, so items after a gap are ignored.
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetString(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of property bags.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of property bags.</exception>
        /// </summary>
        public IList<PropertyBag> GetPropertyBagList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<PropertyBag>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetPropertyBag(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of doubles.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of doubles.</exception>
        /// </summary>
        public IList<double> GetDoubleList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<double>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetDouble(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of bools.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of bools.</exception>
        /// </summary>
        public IList<bool> GetBooleanList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<bool>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetBoolean(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of points.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of points.</exception>
        /// </summary>
        public IList<Point> GetPointList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<Point>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetPoint(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of Position3Ds.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of Position3D.</exception>
        /// </summary>
        public IList<Position3D> GetPosition3DList(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<Position3D>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetPosition3D(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns a list of PositionYzz2s.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of PositionYzz2.</exception>
        /// </summary>
        public IList<PositionYzz2> GetPositionYzz2List(string propertyName)
        {
            var value = GetPropertyBag(propertyName);
            var result = new List<PositionYzz2>();
            for (var i = 0; value.ExistsItem(i); i++)
            {
                result.Add(value.GetPositionYzz2(ListItemName(i)));
            }

            return result;
        }

        /// <summary>
        /// Returns an enum value.
        /// <exception cref="PersistenceException">if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not an enum of the specified type.</exception>
        /// </summary>
        public TEnum GetEnum<TEnum>(string propertyName) where TEnum : struct
        {
            // Unlike the overload with a default, an unknown name here throws ArgumentException
            // from Enum.Parse rather than PersistenceException.
            return (TEnum)Enum.Parse(typeof(TEnum), GetString(propertyName));
        }

        /// <summary>
        /// Returns a bool value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.
        /// </summary>
        public bool GetBoolean(string propertyName, bool defaultValue)
        {
            try
            {
                return GetBoolean(propertyName);
            }
            catch(PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a bool value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type bool.
        /// </summary>
        public bool? GetNullableBoolean(string propertyName, bool? defaultValue)
        {
            try
            {
                return GetNullableBoolean(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Returns a string value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type string.
        /// </summary>
        public string GetString(string propertyName, string defaultValue)
        {
            try
            {
                return GetString(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a double value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type double.
        /// </summary>
        public double GetDouble(string propertyName, double defaultValue)
        {
            try
            {
                return GetDouble(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns an int value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type int.
        /// </summary>
        public int GetInt32(string propertyName, int defaultValue)
        {
            try
            {
                return GetInt32(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a list of strings.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of strings.
        /// </summary>
        public IList<string> GetStringList(string propertyName, IList<string> defaultValue)
        {
            try
            {
                return GetStringList(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a array of int values.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type int.
        /// </summary>
        public int[] GetIntArray(string propertyName, int[] defaultValue)
        {
            try
            {
                return GetIntArray(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a list of bools.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type list of bools.
        /// </summary>
        public IList<bool> GetBooleanList(string propertyName, IList<bool> defaultValue)
        {
            try
            {
                return GetBooleanList(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a PropertyBag value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not of type PropertyBag.
        /// </summary>
        public PropertyBag GetPropertyBag(string propertyName, PropertyBag defaultValue)
        {
            try
            {
                return GetPropertyBag(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns an enum value.
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not an enum of the specified type.
        /// </summary>
        public TEnum GetEnum<TEnum>(string propertyName, TEnum defaultValue) where TEnum : struct
        {
            try
            {
                TEnum enumVal;
                // An unknown enum name falls back to the default instead of throwing.
                return (Enum.TryParse(GetString(propertyName), out enumVal) ? enumVal : defaultValue);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the default value if property bag is not open for reading, if property name is in an invalid format, or if the requested property does not exist or is not an enum of the specified type.
        /// </summary>
        public byte[] GetBinary(string propertyName, byte[] defaultValue)
        {
            try
            {
                return GetBinary(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a list of PropertyBag values
        /// Returns the default value if property bag is not open for reading, 
        /// if property name is in an invalid format, 
        /// or if the requested property does not exist or is not of type PropertyBag.
        /// </summary>
        public IList<PropertyBag> GetPropertyBagList(string propertyName, IList<PropertyBag> defaultValue)
        {
            try
            {
                return GetPropertyBagList(propertyName);
            }
            catch (PersistenceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Serializes all the contents of the PropertyBag to a string.
        /// </summary>
        public string SerializeToString()
        {
            var sb = new StringBuilder();
            SerializeToStringBuilder(sb, 0);

            return sb.ToString();
        }

        /// <summary>
        /// Serializes all the contents of the PropertyBag to a StringBuilder.
        /// </summary>
        private void SerializeToStringBuilder(StringBuilder stringBuilder, int indent)
        {
            // Each nesting level is indented by one tab; the reader trims names and braces, so
            // indentation is cosmetic.
            var indentString = string.Empty.PadLeft(indent, '\t');

            foreach (var kvp in _values)
            {
                var subBag = kvp.Value as PropertyBag;
                var s = kvp.Value as string;
                if (subBag == null && s == null)
                {
                    // Only strings and bags are ever stored by the Add methods, so any other value
                    // type is unexpected here.
                    throw new PersistenceException("Internal error (1)"); // This cannot happen.
                }

                stringBuilder.Append(indentString + kvp.Key);
                if (subBag != null)
                {
                    // The "[]" suffix tells the reader that a braced block follows instead of an
                    // inline value, e.g. "Child[]=" then "{", the child's lines and "}".
                    stringBuilder.Append(ElementIsPropertyBagNameSuffix);
                }
                stringBuilder.Append("=");
                if (s != null)
                {
                    stringBuilder.AppendLine(EscapeString(s));
                }
                else
                {
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine(indentString + '{');
                    // The nested bag is written recursively with one more tab of indentation.
                    subBag.SerializeToStringBuilder(stringBuilder, indent + 1);
                    stringBuilder.AppendLine(indentString + '}');
                }
            }
        }

        /// <summary>
        /// Suffix added to an element name to indicate that the element is itself a proeprty bag.
        /// </summary>
        private const string ElementIsPropertyBagNameSuffix = "[]";

        /// <summary>
        /// Reads a property bag from a set of lines from a stream
        /// The entire stream is read if isSubset is false.
        /// Only the initial subset is read if isSubset is true.
        /// <exception cref="PersistenceException">if the format is invalid or cannot be parsed.</exception></summary>
        private static PropertyBag DeserializeFromLines(IList<string> lines, bool isSubset)
        {
            var bag = new PropertyBag();

            if (!lines.Any())
            {
                return bag;
            }

            if (isSubset)
            {
                // A nested block must open with a line containing only "{" right after its
                // "name[]=" line.
                if (lines[0].Trim() != "{")
                {
                    throw new PersistenceException(CannotDeserializeMessage);
                }

                // Lines are consumed from the shared list, so the caller continues after whatever
                // the nested call read.
                lines.RemoveAt(0);
            }

            bool found = false;
            while(lines.Any())
            {
                var s = lines[0];
                lines.RemoveAt(0);

                // A closing brace only ends a nested block; at top level a stray "}" has no "="
                // and is rejected below.
                if (isSubset && s.Trim() == "}")
                {
                    found = true;
                    break;
                }

                if (!s.Contains('='))
                {
                    throw new PersistenceException(CannotDeserializeMessage);
                }

                // Only the first "=" splits name from value, so values may themselves contain "=".
                var nameAndValue = s.Split(new[] {'='}, 2);

                var propertyName = nameAndValue[0].Trim();

                if (propertyName.EndsWith(ElementIsPropertyBagNameSuffix, StringComparison.Ordinal))
                {
                    // The two-character "[]" suffix is stripped to get the stored name.
                    propertyName = propertyName.Substring(0, propertyName.Length - 2);
                    var subBag = DeserializeFromLines(lines, true);
                    bag.AddValue(propertyName, subBag);
                }
                else
                {
                    // Values are not trimmed, so leading or trailing spaces after "=" are kept.
                    var propertyValue = UnescapeString(nameAndValue[1]);
                    bag.AddValue(propertyName, propertyValue);
                }
            }

            // A nested block that runs out of lines before its "}" means the file is truncated.
            if (isSubset && !found)
            {
                throw new PersistenceException(CannotDeserializeMessage);
            }

            // Read mode is set only after all values are added, since AddValue refuses once the
            // bag is read-only.
            bag._mode = AccessMode.Read;

            return bag;
        }

        /// <summary>
        /// Saves all the contents of the PropertyBag to file.
        /// <exception cref="PersistenceException">if the property bag is not open for writing.</exception>
        /// </summary>
        public void SaveToFile(string path)
        {
            // Only bags built in memory can be saved; a loaded bag is read-only and is refused
            // here.
            if (_mode != AccessMode.Write)
            {
                throw new PersistenceException(PropertyBagNotOpenForWritingMessage);
            }

            var text = SerializeToString();
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        /// <summary>
        /// Returns whether the contents of this property bag equals the contents of another property bag.
        /// </summary>
        public bool ContentsEqual(PropertyBag anotherPropertyBag)
        {
            // if the size is not equal, then the contents cannot be equal
            if (_values.Count != anotherPropertyBag._values.Count)
            {
                // Equal counts together with every key found in the other bag mean the key sets
                // match, given the case-insensitive comparer.
                return false;
            }

            // go over every element in this property bag and make sure it exists in the other
            // and it is equal
            foreach (var item in _values)
            {
                object valueAsigned;
                if (!anotherPropertyBag._values.TryGetValue(item.Key, out valueAsigned))
                {
                    return false;
                }

                // check if an element is a nested property bag
                var valueHad = item.Value as PropertyBag;
                var valueAssigned = valueAsigned as PropertyBag;
                
                if (valueHad != null && valueAssigned != null)
                {
                    if (valueHad.ContentsEqual(valueAssigned))
                    {
                        continue;
                    }
                    return false;
                }

                // check if an element is a simple type
                if (valueHad == null && valueAssigned == null)
                {
                    // Identical text is equal even when it is not numeric.
                    if (((string) item.Value) == ((string) valueAsigned))
                    {
                        continue;
                    }

                    var badProperties = new List<string>(new string[]{"BeamOffsetX", "BeamOffsetY", "BeamOffsetZ",
                                               "BeamAzimuth", "BeamElevation"
                                               , "SnrScale", "SnrOffset"
                                               , "DeployStartDateTime", "IndexStartTime"
                                               , "IqOrientation"
                                               , "SurveyOrigin"
                                               , "IqType"
                                               , "IsPipeOptionEnabled", "IsTemperatureEnabled", "IsSoundSpeedEnabled", "IsIndexingEnabled", "ShowFlowResetSample"
                                               , "ShowMaxFileSize", "ShowSdiOutputFormatOptions"
                                               , "ChannelInstrumentPosition", "ChannelCustomShape"
                                               , "OriginalSampleDuration", "OriginalSampleInterval", "OriginalRealTimeOutputType"
                                               , "OriginalAlignSampleToHour" });
                    // Values under these names are treated as equal whatever they contain; the
                    // name match is ordinal, so it is case-sensitive even though keys are not.
                    if (badProperties.Any(badProperty => String.CompareOrdinal(item.Key, badProperty) == 0))
                    {
                        continue; // if properties are in the bad properties list, the comparison is true
                    }

                    // doubles only need to be within a small epsilon
                    string str1 = (string)item.Value;
                    string str2 = (string)valueAsigned;

                    double epsilon = 0.0001;
                    double value1, value2;
                    // Parsing here uses the current culture, unlike the invariant reads elsewhere,
                    // and tolerates differences of up to 0.0001, e.g. "1.00005" and "1.0001"
                    // compare equal; array values such as "1,2" generally do not parse as one
                    // number and must match exactly.
                    if (Double.TryParse(str1, out value1) && Double.TryParse(str2, out value2) &&
                        System.Math.Abs(value1 - value2) <= epsilon)
                    {
                        continue;
                    }
                    
                    return false;
                }

                // default case with differing types
                return false;
            }

            // if we have not failed yet, let's call it success
            return true;
        }
    }
}
