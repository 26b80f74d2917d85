/*
 * Builds the view models for settings entries: one pairs a data collection process with an on/off
 * field, the other offers display unit and decimal-place choices for a single measurement. Each
 * MeasurementModel starts its two fields at the measurement's current unit and decimals, then
 * listens to both. When the user's pick differs from the stored value it sets RestartNeeded on the
 * owning SettingsScreenModel, so the screen holds the restart flag while these models only raise
 * it.
 */
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Shared.Settings
{
    public sealed class DataCollectionProcessModel
    {
        public DataCollectionProcessModel(DataCollectionProcess process, BoolSelectionField isEnabled)
        {
            Process = process;
            IsEnabled = isEnabled;
        }

        public DataCollectionProcess Process { get; }

        public BoolSelectionField IsEnabled { get; }
    }

    public sealed class MeasurementModel : ModelBase
    {
        /// <summary>
        /// Kept only so the change handlers can raise RestartNeeded on the screen that owns this
        /// model.
        /// </summary>
        private readonly SettingsScreenModel _settingsScreenModel;

        public MeasurementModel(SettingsScreenModel settingsScreenModel, Measurement measurement)
        {
            _settingsScreenModel = settingsScreenModel;
            Measurement = measurement;
            // Unit choices depend on the measurement: FractionDecimal offers only the decimal
            // fraction unit and FractionPercent only the percent unit, while every other
            // measurement lists all units of its measurement type, sorted by name.
            DisplayUnit = new SelectionField<IUnitOfMeasurement>(
                Localization.Lang.Common_Unit,
                Measurement == Measurements.FractionDecimal
                    ? new[]
                    {
                        new
                            SelectionFieldItem<IUnitOfMeasurement>(
                            Units.MeasurementTypeImplementations.FractionMeasurementType.DecimalFractionUnit,
                            ((IUnitOfMeasurement)Units.MeasurementTypeImplementations.FractionMeasurementType.DecimalFractionUnit).Name)
                    }
                        : Measurement == Measurements.FractionPercent
                            ? new[]
                            {
                                new
                                    SelectionFieldItem<IUnitOfMeasurement>(
                                    Units.MeasurementTypeImplementations.FractionMeasurementType.PercentUnit,
                                    Units.MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.Name)
                            }
                            : Measurement.MeasurementType.Units.OrderBy(u => u.Name)
                                .Select(u => new SelectionFieldItem<IUnitOfMeasurement>(u, u.Name)));

            // For Time the default 0 to 9 list is replaced by a single entry, value 0 shown as
            // "-"; this has to happen before the initial selection below is applied.
            if (Measurement == Measurements.Time)
            {
                DisplayDecimals = new SelectionField<int>(
                    Localization.Lang.Common_DisplayDecimals,
                    new[] {new SelectionFieldItem<int>(0, "-")});
            }

            // The initial selection is applied before the handlers are attached, so loading the
            // stored values never marks a restart as needed.
            DisplayUnit.SelectedNativeValue = Measurement.DisplayUnit;
            DisplayDecimals.SelectedNativeValue = Measurement.DisplayDecimals;
            DisplayUnit.PropertyChanged += (sender, args) =>
            {
                // Only notifications that IsNullOrValue accepts for the Text property name are
                // considered; other property changes are ignored.
                if (!args.PropertyName.IsNullOrValue(nameof(DisplayUnit.Text)))
                {
                    return;
                }

                // Picking a value different from the stored one flags a restart; picking the
                // stored value again afterwards does not clear the flag.
                if (Measurement.DisplayUnit != DisplayUnit.SelectedNativeValue)
                {
                    _settingsScreenModel.RestartNeeded = true;
                }
            };
            DisplayDecimals.PropertyChanged += (sender, args) =>
            {
                if (!args.PropertyName.IsNullOrValue(nameof(DisplayUnit.Text)))
                {
                    return;
                }

                if (Measurement.DisplayDecimals != DisplayDecimals.SelectedNativeValue)
                {
                    _settingsScreenModel.RestartNeeded = true;
                }
            };
        }

        public Measurement Measurement { get; }

        public SelectionField<IUnitOfMeasurement> DisplayUnit { get; }

        /// <summary>
        /// Offers 0 to 9 decimals, each labelled with zero in that format, e.g. 2 becomes "2
        /// (0.00)" using the current culture's decimal separator.
        /// </summary>
        public SelectionField<int> DisplayDecimals { get; } = new SelectionField<int>(
            Localization.Lang.Common_DisplayDecimals,
            Enumerable.Range(0, 10)
                .Select(dp => new SelectionFieldItem<int>(dp, $"{dp} ({0.ToString("F" + dp)})")));
    }
}
