/*
 * Holds the validator for the probe offset application setting.
 */
namespace TalteVan.UI.Views.DeviceConfiguration.ApplicationSettings
{
    using TalteVan.Localization;
    using TalteVan.UI.Validation;
    using TalteVan.Units;

    /// <summary>
    /// Defines validations objects for the ApplicationSettings.
    /// </summary>
    public static class ApplicationSettingsValidation
    {
        /// <summary>
        /// Accepts offsets from 0 to 1 in the depth measurement, the same measurement the station
        /// depth validators use.
        /// </summary>
        public static DoubleValidation ProbeOffsetFromWadingRodBottom = new DoubleValidation(
            Lang.HH_ApplicationSettings_ProbeOffsetFromWadingRodBottom,
            Measurements.Depth,
            0,
            1,
            false);
    }
}
