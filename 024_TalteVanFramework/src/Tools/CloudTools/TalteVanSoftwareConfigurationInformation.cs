using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Tools.CloudTools
{
    /// <summary>
    /// Software configuration record that is read from JSON or stored in a PropertyBag under fixed
    /// key names.
    /// </summary>
    public class TalteVanSoftwareConfigurationInformation : IPropertyBagSerializable
    {
        /// <summary>
        /// Parameterless constructor, so JsonConvert can build the object and then fill the public
        /// setters.
        /// </summary>
        public TalteVanSoftwareConfigurationInformation()
        {
        }

        public TalteVanSoftwareConfigurationInformation(string mainApplicationName,
            string latestVersion,
            string softwareDownloadUrl,
            string manualUrl,
            string manualCreationDate,
            string configurationFileModifiedDate)
        {
            MainApplicationName = mainApplicationName;
            LatestVersion = latestVersion;
            SoftwareDownloadUrl = softwareDownloadUrl;
            ManualUrl = manualUrl;
            ManualCreationDate = manualCreationDate;
            ConfigurationFileModifiedDate = configurationFileModifiedDate;
        }

        /// <summary>
        /// The keys read here must match the keys written by Serialize, or saved settings come back
        /// with null properties.
        /// </summary>
        public TalteVanSoftwareConfigurationInformation(PropertyBag propertyBag) :
            this(propertyBag.GetString("MainApplicationName"), 
                propertyBag.GetString("LatestVersion"), 
                propertyBag.GetString("SoftwareDownloadUrl"), 
                propertyBag.GetString("ManualUrl"), 
                propertyBag.GetString("ManualCreationDate"), 
                propertyBag.GetString("ConfigurationFileModifiedDate"))
        {
        }

        /// <summary>
        /// Property that contains which main application this configuration data corresponds to, e.g., RiverSurveyor S5/M9 - Firmware or RiverSurveyor - Firmware
        /// </summary>
        public string MainApplicationName { get; set; }

        /// <summary>
        /// Property that contains the latest software version.
        /// </summary>
        public string LatestVersion { get; set; }

        /// <summary>
        /// Property that contains the Url to the software.
        /// </summary>
        public string SoftwareDownloadUrl { get; set; }

        /// <summary>
        /// Property that contains the Url to the manual.
        /// </summary>
        public string ManualUrl { get; set; }

        /// <summary>
        /// Property that contains the very latest creation date of the manual
        /// that was processed to create the thumbnails. The content format must be: YYYYMMDD.
        /// </summary>
        public string ManualCreationDate { get; set; }

        /// <summary>
        /// Kept as a string like ManualCreationDate; nothing here parses or checks its format.
        /// </summary>
        public string ConfigurationFileModifiedDate { get; set; }

        /// <summary>
        /// Every property is written even when null, so the bag always has the same six keys.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetString("MainApplicationName", MainApplicationName);
            propertyBag.SetString("LatestVersion", LatestVersion);
            propertyBag.SetString("SoftwareDownloadUrl", SoftwareDownloadUrl);
            propertyBag.SetString("ManualUrl", ManualUrl);
            propertyBag.SetString("ManualCreationDate", ManualCreationDate);
            propertyBag.SetString("ConfigurationFileModifiedDate", ConfigurationFileModifiedDate);

            return propertyBag;
        }

        public static TalteVanSoftwareConfigurationInformation Deserialize(PropertyBag propertyBag)
        {
            return new TalteVanSoftwareConfigurationInformation(propertyBag);
        }

        private const string SettingsName = "CloudTools";
        /// <summary>
        /// Returns a fixed settings name instead of field content; the name is used as the settings
        /// identifier, so changing it affects persisted settings.
        /// </summary>
        public override string ToString()
        {
            return SettingsName;
        }
    }
}
