/*
 * Carries the parameters used when sampling the instrument as read-only values fixed at
 * construction, with Clone producing a copy that can differ only in whether recording is enabled.
 */
using TalteVan.Framework.Data;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    /// <summary>
	/// This is a container class that is used to pass the various
	/// parameters used when sampling the data from the instrument.
	/// </summary>
	public class AdcpSamplingConfiguration 
    {
        #region Properties

        public bool EnableRecording { get; }
        public double Salinity { get; }
        public double TemperatureOverride { get; }
        public double SoundSpeedOverride { get; }
        public AdvancedDataCollectionSettings AdvancedDataCollectionSettings { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Stores each argument as given; no value is checked or range-limited here.
        /// </summary>
        public AdcpSamplingConfiguration(bool enableRecording, double salinity, double temperatureOverride, double soundSpeedOverride, AdvancedDataCollectionSettings advancedDataCollectionSettings)
        {
            EnableRecording = enableRecording;
            Salinity = salinity;
            TemperatureOverride = temperatureOverride;
            SoundSpeedOverride = soundSpeedOverride;
            AdvancedDataCollectionSettings = advancedDataCollectionSettings;
        }


        #endregion

        #region Methods

        /// <summary>
        /// A null enableRecordingOverride keeps the current EnableRecording; e.g. Clone(false) on a
        /// recording configuration yields one with recording off, and the other four values are
        /// passed through unchanged.
        /// </summary>
        public AdcpSamplingConfiguration Clone(bool? enableRecordingOverride = null)
        {
            return new AdcpSamplingConfiguration(enableRecordingOverride ?? EnableRecording, Salinity, TemperatureOverride, SoundSpeedOverride, AdvancedDataCollectionSettings);
        }

        #endregion
    }
}
