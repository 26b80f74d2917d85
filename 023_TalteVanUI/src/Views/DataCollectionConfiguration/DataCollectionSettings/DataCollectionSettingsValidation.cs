/*
 * Holds the shared DoubleValidation rules for the data collection settings inputs; each gives a
 * localized label, a measurement kind, an allowed range and whether a blank entry passes.
 */
using System;
using TalteVan.Localization;
using TalteVan.Units;
using static TalteVan.Units.Measurements;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings
{
    public static class DataCollectionSettingsValidation
    {
        /// <summary>
        /// Averaging time ranges from 10 to 1000 and may be blank; no blank or invalid value is
        /// passed, so DoubleValidation's own defaults apply.
        /// </summary>
        public static DoubleValidation AveragingTime = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_AveragingTime,
            Measurements.TimeSpan,
            10, 1000,
            isBlankAllowed: true
        );

        /// <summary>
        /// Salinity ranges from 0 to 42, with blank allowed and default blank handling.
        /// </summary>
        public static DoubleValidation Salinity = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_Salinity,
            Measurements.Salinity,
            0, 42,
            isBlankAllowed: true
        );

        /// <summary>
        /// A blank temperature or sound speed is NaN: the probe measures the temperature and the
        /// sound speed is calculated (the boxes show "Measured" and "Calculated").
        /// </summary>
        public static DoubleValidation Temperature = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_Temperature,
            Measurements.Temperature,
            -5, 50,
            isBlankAllowed: true,
            blankValue: double.NaN,
            invalidValue: double.NaN
        );

        /// <summary>
        /// Uses the same NaN blank and invalid handling as Temperature, with a range of 1400 to
        /// 1580.
        /// </summary>
        public static DoubleValidation SoundSpeed = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_SoundSpeed,
            Measurements.SoundSpeed,
            1400, 1580,
            isBlankAllowed: true,
            blankValue: double.NaN,
            invalidValue: double.NaN
        );

        /// <summary>
        /// The range -0.05 to 0.05 is given as a fraction for a FractionPercent measurement; blank
        /// allowed.
        /// </summary>
        public static DoubleValidation MountingCorrection = new DoubleValidation
        (
            Lang.HH_Configuration_DataCollection_MountingCorrection,
            Measurements.FractionPercent,
            -0.05, 0.05,
            isBlankAllowed: true
        );
    }
}
