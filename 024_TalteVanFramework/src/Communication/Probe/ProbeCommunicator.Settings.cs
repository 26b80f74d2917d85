using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.Communication.Probe
{
    /// <summary>
    /// Probe settings taken from a data file's configuration, for the handheld program.
    /// </summary>
    public sealed partial class ProbeCommunicator
    {
        /// <summary>
        /// Without a data file the settings of a new discharge configuration are used.
        /// </summary>
        public void SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(DataFile dataFile)
        {
            var configuration = dataFile == null ? new DataCollectionConfiguration(DataCollectionMode.Discharge) : dataFile.Configuration;
            Salinity = configuration.Salinity;
            Temperature = configuration.Temperature;
            SoundSpeed = configuration.SoundSpeed;
            SamplingRate = configuration.SamplingRate;
        }

        public void ResetSettingsToDefaults()
        {
            SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(null);
        }
    }
}
