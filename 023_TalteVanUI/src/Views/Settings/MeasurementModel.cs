using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Model for a measurement.
    /// </summary>
    public sealed class MeasurementModel : ModelBase
    {
        #region Fields

        private readonly SettingsDialogModel _settingsDialogModel;
        private IUnitOfMeasurement _unit;
        private KeyValuePair<int, string> _displayDecimals;

        #endregion


        #region Static Properties

        /// <summary>
        /// Values in list of displayed decimal places.
        /// </summary>
        public static readonly ReadOnlyCollection<KeyValuePair<int, string>> DisplayDecimalsList =
            new ReadOnlyCollection<KeyValuePair<int, string>>(Enumerable
                .Range(0, 10)
                .Select(dp => new KeyValuePair<int, string>(dp, $"{dp.ToString(NumberFormatInfo.CurrentInfo)} ({0.ToString("F" + dp.ToString(NumberFormatInfo.InvariantInfo), NumberFormatInfo.CurrentInfo)})"))
                .ToArray());

        #endregion


        #region Contructor

        /// <summary>
        /// Contructor.
        /// </summary>
        public MeasurementModel(SettingsDialogModel settingsDialogModel, Measurement measurement)
        {
            _settingsDialogModel = settingsDialogModel;

            Measurement = measurement;
            _unit = Measurement.DisplayUnit;
            // When the stored decimal count is outside 0 to 9, FirstOrDefault yields the default
            // pair (key 0, null label), so the selection shows as empty.
            _displayDecimals = DisplayDecimalsList.FirstOrDefault(p => p.Key == Measurement.DisplayDecimals);

            // The two fraction measurements are limited to one fixed unit each; every other
            // measurement offers all units of its type.
            Units = new ReadOnlyCollection<IUnitOfMeasurement>(
                Measurement == Measurements.FractionDecimal ? new IUnitOfMeasurement[] { FractionMeasurementType.DecimalFractionUnit } :
                Measurement == Measurements.FractionPercent ? new IUnitOfMeasurement[] { FractionMeasurementType.PercentUnit } :
                Measurement.MeasurementType.Units.ToArray());
        }

        #endregion


        #region Properties

        /// <summary>
        /// Get measurement.
        /// </summary>
        public Measurement Measurement { get; private set; }

        /// <summary>
        /// Get/set unit. Indicates also <see cref="SettingsDialogModel.RestartNeeded"/>, when changed.
        /// </summary>
        public IUnitOfMeasurement Unit
        {
            get { return _unit; }
            // SetProperty reports whether the value actually changed, so picking the same unit
            // again does not flag a restart.
            set { if (SetProperty(ref _unit, value)) _settingsDialogModel.SetRestartNeeded(); }
        }

        /// <summary>
        /// Get/set number of displayed decimal places. Indicates also <see cref="SettingsDialogModel.RestartNeeded"/>, when changed.
        /// </summary>
        public KeyValuePair<int, string> DisplayDecimals
        {
            get
            {
                return _displayDecimals;
            }

            set
            {
                // The pair compares by both key and label; any actual change marks that a restart
                // is needed before the new decimals take effect.
                if (SetProperty(ref _displayDecimals, value))
                {
                    _settingsDialogModel.SetRestartNeeded();
                }
            }
        }

        /// <summary>
        /// Get collection of available units of this measurement. Will be empty for a measurement without unit.
        /// </summary>
        public ReadOnlyCollection<IUnitOfMeasurement> Units { get; private set; }

        #endregion
    }
}
