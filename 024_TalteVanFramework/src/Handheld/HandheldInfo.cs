using TalteVan.Framework.Data.SerializationAttributes;

namespace TalteVan.Framework.Handheld
{
  using System;
  using TalteVan.Framework.Data;
  using TalteVan.Globals.Persistence;

  /// <summary>
  /// A summary class object which contains the handheld information needed
  /// to make runtime decisions
  /// </summary>
  public class HandheldInfoSummary : IPropertyBagSerializable
  {
    #region //  Constructor(s)

    public HandheldInfoSummary( string softwareVersion, WadingRod wadingRod, UnitType units )
    {
      SoftwareVersion = softwareVersion;
      WadingRod = wadingRod;
      Units = units;
    }

    /// <summary>
    /// The fallback values are the properties' current values. These are still null and the enum
    /// defaults, because nothing has been assigned yet.
    /// </summary>
    public HandheldInfoSummary( PropertyBag propertyBag )
    {
      SoftwareVersion = propertyBag.GetString( "SoftwareVersion", SoftwareVersion );
      WadingRod = propertyBag.GetEnum( "WadingRod", WadingRod );
      Units = propertyBag.GetEnum( "Units", Units );
    }

    #endregion //  Constructor(s)

    #region //  Public Properties

    /// <summary>
    /// The software versions running on this handheld device
    /// </summary>
    public string SoftwareVersion { get; private set; }

    /// <summary>
    /// The wading rod being used
    /// </summary>
    public WadingRod WadingRod { get; private set; }

    /// <summary>
    /// The units displayed on the HH
    /// </summary>
    public UnitType Units { get; private set; }

    #endregion //  Public Properties

    #region //  Serialization/Deserialization methods

    /// <summary>
    /// Serialize this object into a property bag
    /// </summary>
    /// <returns>PropertyBag with Handheld Device properties</returns>
    public PropertyBag Serialize()
    {
      // The keys must match the ones read in the PropertyBag constructor.
      PropertyBag properties = new PropertyBag();
      properties.SetString( "SoftwareVersion", SoftwareVersion );
      properties.SetEnum( "WadingRod", WadingRod );
      properties.SetEnum( "Units", Units );
      return properties;
    }

    /// <summary>
    /// Deserialize a property bag into a HandheldDevice Object
    /// </summary>
    /// <param name="propertyBag">Property bag <see cref="PropertyBag"/> object containing all the serialized properties
    /// associated with a HandheldDevice object></param>
    /// <returns></returns>
    public static HandheldInfoSummary Deserialize( PropertyBag propertyBag )
    {
      return new HandheldInfoSummary( propertyBag );
    }

    #endregion //  Serialization/Deserialization methods
  }

  /// <summary>
  /// Implementation of the HandheldInfo class interface which stores
  /// properties relating to a handheld device
  /// Includes the following properties:
  /// - Serial Number
  /// - Board Information
  /// - Software Version
  /// - Operating System
  /// The class implements <see cref="IPropertyBagSerializable"/> so that it's
  /// properties can easily be stored in a <see cref="PropertyBag"/>.
  /// </summary>
  public class HandheldInfo : IHandheldInfo, IPropertyBagSerializable
  {
    /// <summary>
    /// Constructor for HandheldDevice Object
    /// </summary>
    /// <param name="serialNumber">Handheld serial number</param>
    /// <param name="cpuSerialNumber">CPU serial number</param>
    /// <param name="boardsInfo">Attached board information</param>
    /// <param name="softwareVersion">Software version</param>
    /// <param name="operatingSystem">Operating system</param>
    /// <param name="settings">Handeld settings</param>
    public HandheldInfo( string serialNumber, string cpuSerialNumber, string boardsInfo, string softwareVersion, string operatingSystem, PropertyBag settings )
    {
      SerialNumber = serialNumber;
      CpuSerialNumber = cpuSerialNumber;
      BoardsInfo = boardsInfo;
      SoftwareVersion = softwareVersion;
      OperatingSystem = operatingSystem;
      Settings = settings;
    }

    /// <summary>
    /// Placeholder used when no device details are known. It has no settings.
    /// </summary>
    public static readonly HandheldInfo Undefined = new HandheldInfo( "n/a", "n/a", "n/a", "n/a", "n/a", null );

    /// <summary>
    /// Constructor for HandheldDevice Object
    /// </summary>
    /// <param name="propertyBag">PropertyBag with the serialized equivelent
    /// of a <see cref="HandheldInfo"/> object.  Used for deserialization</param>
    public HandheldInfo( PropertyBag propertyBag )
    {
      SerialNumber = propertyBag.GetString( "SerialNumber", SerialNumber );
      CpuSerialNumber = propertyBag.GetString( "CpuSerialNumber", CpuSerialNumber );
      BoardsInfo = propertyBag.GetString( "BoardsInfo", BoardsInfo );
      SoftwareVersion = propertyBag.GetString( "SoftwareVersion", SoftwareVersion );
      OperatingSystem = propertyBag.GetString( "OperatingSystem", OperatingSystem );
      // Settings is optional. A bag without it gives null here.
      Settings = propertyBag.GetPropertyBag( "Settings", null );
    }

    /// <summary>
    /// HandheldDevice serial number
    /// </summary>
    public string SerialNumber { get; private set; }

    /// <summary>
    /// Processor serial number
    /// </summary>
    public string CpuSerialNumber { get; private set; }

    /// <summary>
    /// All attached boards (wading rod, firewire etc)
    /// </summary>
    public string BoardsInfo { get; private set; }

    /// <summary>
    /// Software version
    /// </summary>
    public string SoftwareVersion { get; private set; }

    /// <summary>
    /// Name of operating system
    /// </summary>
    public string OperatingSystem { get; private set; }

    /// <summary>
    /// The HandHeld's reported settings
    /// </summary>
    [PropertyBagOptionalSerialization]
    public PropertyBag Settings { get; private set; }

    /// <summary>
    /// Converts this object into a <see cref="PropertyBag"/> object.
    /// </summary>
    /// <returns>Serialized <see cref="PropertyBag"/> object equivelent of
    /// this <see cref="HandheldInfo"/> object</returns>
    public PropertyBag Serialize()
    {
      PropertyBag propertyBag = new PropertyBag();
      propertyBag.SetString( "SerialNumber", SerialNumber );
      propertyBag.SetString( "BoardsInfo", BoardsInfo );
      propertyBag.SetString( "CpuSerialNumber", CpuSerialNumber );
      propertyBag.SetString( "SoftwareVersion", SoftwareVersion );
      propertyBag.SetString( "OperatingSystem", OperatingSystem );
      // Settings is written only when present, matching the null default when reading.
      if (Settings != null)
        propertyBag.SetPropertyBag( "Settings", this.Settings );
      return propertyBag;
    }

    /// <summary>
    /// Deserializes a property bag into a <see cref="HandheldInfo"/> object.
    /// </summary>
    /// <param name="propertyBag">Property bag <see cref="PropertyBag"/> object containing all the serialized properties
    /// associated with a HandheldDevice object></param>
    /// <returns>A <see cref="HandheldInfo"/> object</returns>
    public static HandheldInfo Deserialize( PropertyBag propertyBag )
    {
      return new HandheldInfo( propertyBag );
    }
  }
}
