using System;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals.Persistence;


namespace TalteVan.Framework.Handheld
{
    /// <summary>
    /// <see cref="HandheldInfo"/> is the main wrapper class to hold <see cref="IHandheldInfo"/>.
    /// We cannot directly serialize an interface so instead, we wrap the interface with the actual class to hold the data
    /// </summary>
    public class HandheldInfo : IHandheldInfo, IPropertyBagSerializable
    {
        /// <summary>
        /// A "default" instance of HandheldInfo with all empty/default data.
        /// </summary>
        public static readonly HandheldInfo Undefined = new HandheldInfo(
            "n/a",  // serialNumber
            "n/a",  // cpuSerialNumber
            "n/a",  // boardsInfo
            "n/a",  // softwareVersion
            "n/a",  // operatingSystem
            null    // settings
            );

        /// <summary>
        /// Create a new instance of <see cref="HandheldInfo"/> with the given data
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="cpuSerialNumber"></param>
        /// <param name="boardsInfo"></param>
        /// <param name="softwareVersion"></param>
        /// <param name="operatingSystem"></param>
        /// <param name="settings"></param>
        public HandheldInfo(string serialNumber, string cpuSerialNumber, string boardsInfo, string softwareVersion, string operatingSystem, PropertyBag settings)
        {
            // Values are stored as given, with no null checks.
            SerialNumber = serialNumber;
            CpuSerialNumber = cpuSerialNumber;
            BoardsInfo = boardsInfo;
            SoftwareVersion = softwareVersion;
            OperatingSystem = operatingSystem;
            Settings = settings;
        }

        /// <summary>
        /// Initialize a new instance of <see cref="HandheldInfo"/> from deserialized <see cref="PropertyBag"/> data.
        /// </summary>
        /// <param name="propertyBag"></param>
        public HandheldInfo(PropertyBag propertyBag)
        {
            // Each fallback is the property's own current value, which is still null at this
            // point. A missing key therefore leaves the property null, not "n/a".
            SerialNumber = propertyBag.GetString("SerialNumber", SerialNumber);
            CpuSerialNumber = propertyBag.GetString("CpuSerialNumber", CpuSerialNumber);
            BoardsInfo = propertyBag.GetString("BoardsInfo", BoardsInfo);
            SoftwareVersion = propertyBag.GetString("SoftwareVersion", SoftwareVersion);
            OperatingSystem = propertyBag.GetString("OperatingSystem", OperatingSystem);
            // A missing Settings key yields null, matching what Serialize omits.
            Settings = propertyBag.GetPropertyBag("Settings", null);
        }

        /// <summary>
        /// Returns the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }
        
        /// <summary>
        /// Returns the CPU's serial number.
        /// </summary>
        public string CpuSerialNumber { get; private set; }

        /// <summary>
        /// Returns a string for information on the boards.
        /// </summary>
        public string BoardsInfo { get; private set; }

        /// <summary>
        /// Returns a string for the software version.
        /// </summary>
        public string SoftwareVersion { get; private set; }

        /// <summary>
        /// Returns a string for the operating system.
        /// </summary>
        public string OperatingSystem { get; private set; }

        /// <summary>
        /// Returns a <see cref="PropertyBag"/> of settings
        /// </summary>
        [PropertyBagOptionalSerialization]
        public PropertyBag Settings { get; private set; }

        /// <summary>
        /// Creates a serialized <see cref="PropertyBag"/> of the data.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag props = new PropertyBag();

            // These key names must match the ones read by the PropertyBag constructor, or the
            // values will not survive a round trip.
            props.SetString("SerialNumber", SerialNumber);
            props.SetString("BoardsInfo", BoardsInfo);
            props.SetString("CpuSerialNumber", CpuSerialNumber);
            props.SetString("SoftwareVersion", SoftwareVersion);
            props.SetString("OperatingSystem", OperatingSystem);
            // A null Settings is left out entirely, in line with its optional-serialization
            // attribute. Reading it back gives null again.
            if (Settings != null)
            {
                props.SetPropertyBag("Settings", Settings);
            }

            return props;
        }

        /// <summary>
        /// Initializes an instance of <see cref="HandheldInfo"/> with deserialized <see cref="PropertyBag"/> data.
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static HandheldInfo Deserialize(PropertyBag propertyBag)
        {
            // Deserialization delegates to the PropertyBag constructor, so both paths treat
            // missing keys the same way.
            return new HandheldInfo(propertyBag);
        }
    }
}
