/*
 * Holds the discharge settings for editing in a view. The constructor copies the enum choices from
 * the configuration's Discharge section as they are and turns the numeric thresholds into display
 * strings through DischargeSettingsValidation. Property setters only store values through
 * SetProperty. ValidateInput parses each threshold string in turn, stops at the first failure, and
 * also requires the caution discharge to be below the warning discharge. The uncertainty choice is
 * mapped both ways: a stored Other is shown as Iso, and Other is written back whenever the
 * equation is Velocity_Area.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DischargeSettings
{
    /// <summary>
    /// View model backing the <see cref="DischargeSettingsView"/>.
    /// </summary>
    public class DischargeSettingsViewModel : ModelBase
    {
        /// <summary>
        /// Configuration whose Discharge section is read in the constructor and written only by
        /// ValidateInput when saving.
        /// </summary>
        private readonly TalteVan.Framework.Configuration.DataCollectionConfiguration _configuration = null;
        private DischargeEquation _dischargeEquation;
        private DischargeUncertainty _dischargeUncertainty;
        private DischargeReference _dischargeReference;
        private string _maxStationDischargeForCaution;
        private string _maxStationDischargeForWarning;
        private string _maxDepthChangeForWarning;
        private string _maxSpacingChangeForWarning;
        private string _sixTenthsMethodDepth;
        private VelocityMethod _preferredUnderIceMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="DischargeSettingsViewModel"/> class.
        /// </summary>
        /// <param name="configuration">Configuration model backing this view.</param>
        public DischargeSettingsViewModel(TalteVan.Framework.Configuration.DataCollectionConfiguration configuration)
        {
            _configuration = configuration;

            _dischargeEquation = _configuration.Discharge.DischargeEquation;
            _dischargeUncertainty = _configuration.Discharge.DischargeUncertainty;
            // A stored uncertainty of Other is never shown; it is loaded as Iso instead. Saving
            // then decides again: with Velocity_Area as the equation Other is written back,
            // otherwise the value held here is. For example, a configuration holding Other with
            // Velocity_Area is shown as Iso, and saving without changes still writes Other.
            if (_dischargeUncertainty == Framework.Configuration.DischargeUncertainty.Other)
            {
                _dischargeUncertainty = Framework.Configuration.DischargeUncertainty.Iso;
            }
            _dischargeReference = _configuration.Discharge.DischargeReference;
            // The five thresholds are kept as display strings and are only parsed again by
            // ValidateInput.
            _maxStationDischargeForCaution = DischargeSettingsValidation.MaxStationDischargeForCaution.ConvertToDisplayUnitAndFormat(_configuration.Discharge.MaxStationDischargeForCaution);
            _maxStationDischargeForWarning = DischargeSettingsValidation.MaxStationDischargeForWarning.ConvertToDisplayUnitAndFormat(_configuration.Discharge.MaxStationDischargeForWarning);
            _maxDepthChangeForWarning = DischargeSettingsValidation.MaxDepthChangeForWarning.ConvertToDisplayUnitAndFormat(_configuration.Discharge.MaxDepthChangeForWarning);
            _maxSpacingChangeForWarning = DischargeSettingsValidation.MaxSpacingChangeForWarning.ConvertToDisplayUnitAndFormat(_configuration.Discharge.MaxSpacingChangeForWarning);
            _sixTenthsMethodDepth = DischargeSettingsValidation.SixTenthsMethodDepth.ConvertToDisplayUnitAndFormat(_configuration.Discharge.SixTenthsMethodDepth);
            // Copied as it stands; like the other enum choices it is not validated and is saved
            // unchanged.
            _preferredUnderIceMethod = _configuration.Discharge.PreferredUnderIceMethod;
        }

        /// <summary>
        /// Gets/sets the discharge method.
        /// </summary>
        public DischargeEquation DischargeEquation
        {
            get
            {
                return _dischargeEquation;
            }

            set
            {
                SetProperty(ref _dischargeEquation, value, "DischargeEquation");
            }
        }

        /// <summary>
        /// Gets/sets the uncertainty method.
        /// </summary>
        public DischargeUncertainty DischargeUncertainty
        {
            get
            {
                return _dischargeUncertainty;
            }

            set
            {
                SetProperty(ref _dischargeUncertainty, value, "DischargeUncertainty");
            }
        }

        /// <summary>
        /// Gets/sets the reference for where to measure the wetted area.
        /// </summary>
        public DischargeReference DischargeReference
        {
            get
            {
                return _dischargeReference;
            }

            set
            {
                SetProperty(ref _dischargeReference, value, "DischargeReference");
            }
        }

        /// <summary>
        /// Gets/sets the max station discharge for the caution threshold.
        /// </summary>
        public string MaxStationDischargeForCaution
        {
            get
            {
                return _maxStationDischargeForCaution;
            }

            set
            {
                SetProperty(ref _maxStationDischargeForCaution, value, "MaxStationDischargeForCaution");
            }
        }

        /// <summary>
        /// Gets/sets the max station discharge for the warning threshold.
        /// </summary>
        public string MaxStationDischargeForWarning
        {
            get
            {
                return _maxStationDischargeForWarning;
            }

            set
            {
                SetProperty(ref _maxStationDischargeForWarning, value, "MaxStationDischargeForWarning");
            }
        }

        /// <summary>
        /// Gets/sets the max change in depth for the warning threshold.
        /// </summary>
        public string MaxDepthChangeForWarning
        {
            get
            {
                return _maxDepthChangeForWarning;
            }

            set
            {
                SetProperty(ref _maxDepthChangeForWarning, value, "MaxDepthChangeForWarning");
            }
        }

        /// <summary>
        /// Gets/sets the max change in spacing for the warning threshold.
        /// </summary>
        public string MaxSpacingChangeForWarning
        {
            get
            {
                return _maxSpacingChangeForWarning;
            }

            set
            {
                SetProperty(ref _maxSpacingChangeForWarning, value, "MaxSpacingChangeForWarning");
            }
        }

        /// <summary>
        /// Gets/sets the depth threshold for switching from 0.2/0.8 to 0.6 method.
        /// </summary>
        public string SixTenthsMethodDepth
        {
            get
            {
                return _sixTenthsMethodDepth;
            }

            set
            {
                SetProperty(ref _sixTenthsMethodDepth, value, "SixTenthsMethodDepth");
            }
        }

        /// <summary>
        /// Gets/sets the under-ice method.
        /// </summary>
        public VelocityMethod PreferredUnderIceMethod
        {
            get
            {
                return _preferredUnderIceMethod;
            }

            set
            {
                SetProperty(ref _preferredUnderIceMethod, value, "PreferredUnderIceMethod");
            }
        }

        /// <summary>
        /// Validates the current state of the view.
        /// </summary>
        /// <param name="saveIfValid">True to save valid state into the configuration.</param>
        /// <returns>Null if validation succeeds - otherwise returns the validation result containing
        /// the label of the control and a message describing the error.</returns>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            // The caution and warning thresholds are checked first, each returning its own failing
            // result.
            var maxStationDischargeForCautionResult = DischargeSettingsValidation.MaxStationDischargeForCaution.Validate(_maxStationDischargeForCaution);
            if (!maxStationDischargeForCautionResult.IsValid)
            {
                return maxStationDischargeForCautionResult;
            }
            var maxStationDischargeForWarningResult = DischargeSettingsValidation.MaxStationDischargeForWarning.Validate(_maxStationDischargeForWarning);
            if (!maxStationDischargeForWarningResult.IsValid)
            {
                return maxStationDischargeForWarningResult;
            }
            // The cross check runs only when both parsed values are numbers; if either result's
            // Value is NaN, the comparison is skipped and both values are saved as they are.
            if (!double.IsNaN(maxStationDischargeForCautionResult.Value) &&
                !double.IsNaN(maxStationDischargeForWarningResult.Value))
            {
                // Caution must be strictly below warning, so equal values fail as well: caution 5
                // with warning 5 gives an error, caution 4 with warning 5 passes.
                if (maxStationDischargeForCautionResult.Value >=
                    maxStationDischargeForWarningResult.Value)
                {
                    // The error is built against the warning entry, so it is reported for the
                    // warning field rather than the caution one, with the general invalid-value
                    // message.
                    return new ValidationResult<double>(
                        DischargeSettingsValidation.MaxStationDischargeForWarning, false, true,
                        double.NaN, Lang.HH_Validation_InvalidValue);
                }
            }

            // The remaining thresholds are checked only after the caution and warning pair is
            // consistent, in the order depth change, spacing change, then six-tenths depth.
            var maxDepthChangeForWarningResult = DischargeSettingsValidation.MaxDepthChangeForWarning.Validate(_maxDepthChangeForWarning);
            if (!maxDepthChangeForWarningResult.IsValid)
            {
                return maxDepthChangeForWarningResult;
            }
            var maxSpacingChangeForWarningResult = DischargeSettingsValidation.MaxSpacingChangeForWarning.Validate(_maxSpacingChangeForWarning);
            if (!maxSpacingChangeForWarningResult.IsValid)
            {
                return maxSpacingChangeForWarningResult;
            }
            var sixTenthsMethodDepthResult = DischargeSettingsValidation.SixTenthsMethodDepth.Validate(_sixTenthsMethodDepth);
            if (!sixTenthsMethodDepthResult.IsValid)
            {
                return sixTenthsMethodDepthResult;
            }

            // Nothing is written unless every check above passed.
            if (saveIfValid)
            {
                _configuration.Discharge.DischargeEquation = _dischargeEquation;
                // With Velocity_Area the uncertainty is always stored as Other, whatever the user
                // chose; for any other equation the held choice is stored.
                _configuration.Discharge.DischargeUncertainty = _dischargeEquation == DischargeEquation.Velocity_Area ? DischargeUncertainty.Other : _dischargeUncertainty;
                _configuration.Discharge.DischargeReference = _dischargeReference;
                // Parsed values are stored, so a NaN that passed validation is saved as NaN.
                _configuration.Discharge.MaxStationDischargeForCaution = maxStationDischargeForCautionResult.Value;
                _configuration.Discharge.MaxStationDischargeForWarning = maxStationDischargeForWarningResult.Value;
                _configuration.Discharge.MaxDepthChangeForWarning = maxDepthChangeForWarningResult.Value;
                _configuration.Discharge.MaxSpacingChangeForWarning = maxSpacingChangeForWarningResult.Value;
                _configuration.Discharge.SixTenthsMethodDepth = sixTenthsMethodDepthResult.Value;
                _configuration.Discharge.PreferredUnderIceMethod = _preferredUnderIceMethod;
            }
            // Null means the input is valid, whether or not anything was saved.
            return null;
        }
    }
}
