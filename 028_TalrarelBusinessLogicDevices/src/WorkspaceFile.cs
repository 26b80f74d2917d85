using Talrarel.Globals;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// A saved setup of channel shape, flow settings and water conditions that can be applied to an
    /// instrument.
    /// </summary>
    public class WorkspaceFile
    {
        /// <summary>
        /// Get the channel shape configuration for this setup file.
        /// </summary>
        public ChannelShapeConfiguration ChannelShapeConfiguration { get; set; }
        /// <summary>
        /// Get the flow config.
        /// </summary>
        public FlowSettingsConfiguration FlowSettingsConfiguration { get; set; }
        /// <summary>
        /// Get a flag indicating whether site memory should be used for the file.
        /// </summary>
        public bool UseSiteMemory { get; set; }
        /// <summary>
        /// Not written by Serialize and not read back from a file, so it holds a value only when
        /// built from a DeviceConfiguration.
        /// </summary>
        public bool UseIceDetection { get; set; }
        /// <summary>
        /// Get the water salinity setting.
        /// </summary>
        public double WaterSalinity { get; set; }
        /// <summary>
        /// Get the water temperature mode.
        /// </summary>
        public IqTemperatureMode WaterTemperatureMode { get; set; }

        /// <summary>
        /// Get the water temperature setting.
        /// </summary>
        public double WaterTemperature { get; set; }

        /// <summary>
        /// Get the water sound speed mode setting.
        /// </summary>
        public IqSoundSpeedMode WaterSoundSpeedMode { get; set; }
        /// <summary>
        /// Get the water sound speed setting.
        /// </summary>
        public int WaterSoundSpeed { get; set; }
        /// <summary>
        /// No value comes from DeviceConfiguration here; it starts at zero and is read back from a
        /// file with zero as the default.
        /// </summary>
        public double SoundSpeedRatio { get; set; }

        #region -- Constructors --

        /// <summary>
        /// Initializes a WorkspaceFile.
        /// </summary>
        public WorkspaceFile(DeviceConfiguration deviceConfiguration, bool useSiteMemory)
        {
            this.UseSiteMemory = useSiteMemory;
            this.ChannelShapeConfiguration = deviceConfiguration.ChannelShapeConfiguration;
            this.FlowSettingsConfiguration = deviceConfiguration.FlowSettingsConfiguration;
            this.WaterSalinity = deviceConfiguration.WaterSalinity;
            this.WaterTemperatureMode = deviceConfiguration.WaterTemperatureMode;
            this.WaterTemperature = deviceConfiguration.WaterTemperature;
            this.WaterSoundSpeedMode = deviceConfiguration.WaterSoundSpeedMode;
            this.WaterSoundSpeed = deviceConfiguration.WaterSoundSpeed;
            // Taken from the flow settings, not from the device configuration directly.
            this.UseIceDetection = deviceConfiguration.FlowSettingsConfiguration.UseIceDetection;
            this.SoundSpeedRatio = 0;
        }

        /// <summary>
        /// Initializes a WorkspaceFile.
        /// </summary>
        public WorkspaceFile(string filePath)
            : this(PropertyBag.OpenExisting(filePath))
        {
        }
        /// <summary>
        /// Initializes a WorkspaceFile.
        /// </summary>
        private WorkspaceFile(PropertyBag serializationInfo)
        {
            // Each missing key falls back to the default given here, so files missing newer keys
            // still load.
            this.UseSiteMemory = serializationInfo.GetBoolean("UseSiteMemory", true);
            // The channel shape and flow settings sections have no default and are always read
            // from the file.
            this.ChannelShapeConfiguration = new ChannelShapeConfiguration(serializationInfo.GetPropertyBag("ChannelShapeConfiguration"));
            this.FlowSettingsConfiguration = new FlowSettingsConfiguration(serializationInfo.GetPropertyBag("FlowSettingsConfiguration"));
            this.WaterSalinity = serializationInfo.GetDouble("WaterSalinity", 0);
            this.WaterTemperatureMode = serializationInfo.GetEnum<IqTemperatureMode>("WaterTemperatureMode", IqTemperatureMode.Measured);
            this.WaterTemperature = serializationInfo.GetDouble("WaterTemperature", 20);
            this.WaterSoundSpeedMode = serializationInfo.GetEnum<IqSoundSpeedMode>("WaterSoundSpeedMode", IqSoundSpeedMode.Computed);
            this.WaterSoundSpeed = serializationInfo.GetInt32("WaterSoundSpeed", 0);
            this.SoundSpeedRatio = serializationInfo.GetDouble("SoundSpeedRatio", 0);
        }

        #endregion

        #region -- Serialization --

        /// <summary>
        /// Save this WorkspaceFile to disk.
        /// </summary>
        /// <param name="filePath">The path of the .YWP file to store the setup in.</param>
        public void SaveToFile(string filePath)
        {
            Serialize().SaveToFile(filePath);
        }
        /// <summary>
        /// Return this WorkspaceFile in its serialized form.
        /// </summary>
        /// <returns>The serialized property bag.</returns>
        private PropertyBag Serialize()
        {
            PropertyBag result = new PropertyBag();
            result.AddValue("UseSiteMemory", this.UseSiteMemory);
            result.AddValue("ChannelShapeConfiguration", this.ChannelShapeConfiguration.Serialize());
            result.AddValue("FlowSettingsConfiguration", this.FlowSettingsConfiguration.Serialize());
            result.AddValue("WaterSalinity", this.WaterSalinity);
            result.AddValue("WaterTemperatureMode", this.WaterTemperatureMode);
            result.AddValue("WaterTemperature", this.WaterTemperature);
            result.AddValue("WaterSoundSpeedMode", this.WaterSoundSpeedMode);
            result.AddValue("WaterSoundSpeed", this.WaterSoundSpeed);
            result.AddValue("SoundSpeedRatio", this.SoundSpeedRatio);
            return result;
        }

        #endregion
    }
}
