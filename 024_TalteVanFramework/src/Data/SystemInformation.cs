/*
 * Describes the measuring instrument: family, type, sub-type, full name, an integer version,
 * serial number and whether it has a compass. Serialize writes all seven values under their
 * property names. The PropertyBag constructor reads them back, supplying defaults for the two keys
 * that may be absent. InstrumentVersionText formats the integer version for display, and IsBlank
 * compares every stored value with the all-empty Blank instance.
 */
using System.Globalization;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public partial class SystemInformation : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores the values unchanged. Strings may be null and the version is not range-checked.
        /// </summary>
        public SystemInformation(string instrumentFamily, string instrumentType, string instrumentSubType,
            string instrumentFullName, int instrumentVersion, string serialNumber, bool hasCompass)
        {
            InstrumentFamily = instrumentFamily;
            InstrumentType = instrumentType;
            InstrumentSubType = instrumentSubType;
            InstrumentFullName = instrumentFullName;
            InstrumentVersion = instrumentVersion;
            SerialNumber = serialNumber;
            HasCompass = hasCompass;
        }

        /// <summary>
        /// Reads the keys Serialize writes. Session information from older instruments may lack
        /// the sub-type and the compass flag: they read as empty and false.
        /// </summary>
        public SystemInformation(PropertyBag propertyBag)
            : this(propertyBag.GetString(nameof(InstrumentFamily)),
                propertyBag.GetString(nameof(InstrumentType)),
                propertyBag.GetString(nameof(InstrumentSubType), string.Empty),
                propertyBag.GetString(nameof(InstrumentFullName)),
                propertyBag.GetInt(nameof(InstrumentVersion)),
                propertyBag.GetString(nameof(SerialNumber)),
                propertyBag.GetBool(nameof(HasCompass), false))
        {
        }

        public string InstrumentFamily { get; }
        public string InstrumentType { get; }
        public string InstrumentSubType { get; }
        public string InstrumentFullName { get; }
        public int InstrumentVersion { get; }
        public string SerialNumber { get; }
        public bool HasCompass { get; }

        /// <summary>
        /// The version is kept as hundredths: 312 becomes 3.12 and is formatted as "3.12".
        /// Invariant formatting keeps the decimal point a dot whatever the user's culture.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public string InstrumentVersionText => (InstrumentVersion / 100.0).ToString("F2", NumberFormatInfo.InvariantInfo);

        /// <summary>
        /// All seven stored values must match Blank, so only empty strings, version 0 and no
        /// compass count as blank. A null string does not equal string.Empty and makes this false.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsBlank =>
            (InstrumentFamily == Blank.InstrumentFamily) &&
            (InstrumentType == Blank.InstrumentType) &&
            (InstrumentSubType == Blank.InstrumentSubType) &&
            (InstrumentFullName == Blank.InstrumentFullName) &&
            (InstrumentVersion == Blank.InstrumentVersion) &&
            (SerialNumber == Blank.SerialNumber) &&
            (HasCompass == Blank.HasCompass);

        /// <summary>
        /// Uses empty strings rather than nulls. IsBlank depends on this when it compares other
        /// instances against these values.
        /// </summary>
        public static SystemInformation Blank = new SystemInformation(string.Empty, string.Empty, string.Empty, string.Empty, 0, string.Empty, false);

        #region Serialization

        /// <summary>
        /// Always writes the sub-type and compass flag, so bags produced here never need the
        /// defaults that the reading constructor provides for them.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString(nameof(InstrumentFamily), InstrumentFamily);
            propertyBag.SetString(nameof(InstrumentType), InstrumentType);
            propertyBag.SetString(nameof(InstrumentSubType), InstrumentSubType);
            propertyBag.SetString(nameof(InstrumentFullName), InstrumentFullName);
            propertyBag.SetString(nameof(SerialNumber), SerialNumber);
            propertyBag.SetInt(nameof(InstrumentVersion), InstrumentVersion);
            propertyBag.SetBool(nameof(HasCompass), HasCompass);
            return propertyBag;
        }

        public static SystemInformation Deserialize(PropertyBag propertyBag)
        {
            return new SystemInformation(propertyBag);
        }

        #endregion
    }
}
