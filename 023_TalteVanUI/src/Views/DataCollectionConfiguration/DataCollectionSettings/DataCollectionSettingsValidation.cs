using System;
using TalteVan.Localization;
using TalteVan.Units.Measurements;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings
{
    public static class DataCollectionSettingsValidation
    {
        /// <summary>
        /// The field is optional, with a range of 10 to 1000 in TimeSpan measurement units.
        /// </summary>
        public static DoubleValidation AveragingTime = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_AveragingTime,
            Measurements.TimeSpan,
            10, 1000,
            isRequired: false
        );

        public static DoubleValidation Salinity = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_Salinity,
            Measurements.Salinity,
            0, 42,
            isRequired: false
        );

        /// <summary>
        /// Temperature and sound speed are required, and their out-of-range limit values are set to
        /// NaN.
        /// </summary>
        public static DoubleValidation Temperature = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_Temperature,
            Measurements.Temperature,
            -5, 50,
            isRequired: true,
            outOfRangeMinLimitValue: double.NaN,
            outOfRangeMaxLimitValue: double.NaN
        );

        public static DoubleValidation SoundSpeed = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_SoundSpeed,
            Measurements.SoundSpeed,
            1400, 1580,
            isRequired: true,
            outOfRangeMinLimitValue: double.NaN,
            outOfRangeMaxLimitValue: double.NaN
        );

        /// <summary>
        /// This is a fraction, so ±0.05 corresponds to ±5 percent.
        /// </summary>
        public static DoubleValidation MountingCorrection = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_MountingCorrection,
            Measurements.FractionPercent,
            -0.05, 0.05,
            isRequired: false
        );
    }
}
