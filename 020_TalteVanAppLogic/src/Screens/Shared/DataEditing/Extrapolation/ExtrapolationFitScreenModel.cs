/*
 * Edits one extrapolation fit: a method chosen from the allowed set, a coefficient and a nested
 * profile-part screen. The method drives the profile part type and whether the coefficient is
 * shown, through UpdateFieldVisibility, which runs once in the constructor and again whenever the
 * method text changes. Validation checks the profile part before the screen's own fields and
 * builds an ExtrapolationFit only when both pass.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using System.Collections.Generic;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation
{
    public class ExtrapolationFitScreenModel : ScreenModelWithResultBase<ExtrapolationFit>
    {
        public ExtrapolationFitScreenModel(string title, ExtrapolationFit extrapolationFit, IEnumerable<ExtrapolationMethod> allowedMethods) : base(title)
        {
            Method = new EnumSelectionField<ExtrapolationMethod>(Lang.Common_ExtrapolationMethod, allowedMethods) { SelectedNativeValue = extrapolationFit.Method };
            ProfilePart = new ProfilePartScreenModel(extrapolationFit.ProfilePart);
            // The user cannot change the profile part type, because UpdateFieldVisibility derives
            // it from the method.
            ProfilePart.ProfilePartType.IsEnabled = false;
            // The stored coefficient is set before the visibility update, so the default below
            // fills in only an empty field.
            Coefficient.SetNativeValue(extrapolationFit.Coefficient);

            UpdateFieldVisibility();
            Method.PropertyChanged += (sender, args) =>
            {
                // A null property name counts as a change of every property, so it also triggers
                // the update.
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(Method.Text)))
                {
                    UpdateFieldVisibility();
                }
            };
        }

        public EnumSelectionField<ExtrapolationMethod> Method { get; }

        /// <summary>
        /// Accepts values from 0 to 100.
        /// </summary>
        public MeasurementValueTextField Coefficient { get; } = new MeasurementValueTextField(
                Lang.Common_Coefficient,
                Measurements.FractionDecimal,
                true,
                0,
                100);

        public ProfilePartScreenModel ProfilePart { get; }

        /// <summary>
        /// Maps the method to its profile part type as the Framework computes with it: Constant
        /// uses cells, PowerFit and ThreePointSlope the full profile, NoSlip a fraction.
        /// </summary>
        private void UpdateFieldVisibility()
        {
            switch (Method.SelectedNativeValue)
            {
                case ExtrapolationMethod.Constant:
                    // Setting the nested type raises its own change event, which updates which of
                    // the profile part's fields are visible.
                    ProfilePart.ProfilePartType.SelectedNativeValue = ProfilePartType.NumberOfCells;
                    break;
                case ExtrapolationMethod.ThreePointSlope:
                case ExtrapolationMethod.PowerFit:
                    ProfilePart.ProfilePartType.SelectedNativeValue = ProfilePartType.Full;
                    break;
                case ExtrapolationMethod.NoSlip:
                    ProfilePart.ProfilePartType.SelectedNativeValue = ProfilePartType.Fraction;
                    break;
            }

            // Only PowerFit and NoSlip (computed as a power fit) take a coefficient, the exponent;
            // for other methods the field is hidden and skipped.
            Coefficient.IsVisible = Method.SelectedNativeValue == ExtrapolationMethod.PowerFit || Method.SelectedNativeValue == ExtrapolationMethod.NoSlip;
            // A default is filled in only when the field is empty, so switching methods keeps any
            // value already entered.
            if (Coefficient.IsVisible && string.IsNullOrEmpty(Coefficient.Text))
            {
                Coefficient.SetNativeValue(0.1667);
            }
        }

        protected override ValidationResult ValidateInternal()
        {
            SetResult(null);
            // A profile part error is returned before the screen's own fields are checked.
            if (!ProfilePart.Validate())
            {
                return ProfilePart.LastValidation;
            }
            var ret = ValidateInputFields();
            if (!ret.IsSuccessful)
            {
                return ret;
            }

            // A hidden coefficient is stored as NaN.
            SetResult(new ExtrapolationFit(Method.LastValidation.Value, ProfilePart.GetResult(), Coefficient.IsVisible ? Coefficient.LastValidation.Value : double.NaN));
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
