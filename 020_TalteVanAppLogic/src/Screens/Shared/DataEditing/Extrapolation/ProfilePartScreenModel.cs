/*
 * Edits a profile part: a type plus either a fraction or a cell count, with only the field that
 * matches the type shown. Visibility is set once in the constructor and again whenever the type
 * text changes. Validation then builds a ProfilePart in which the hidden field takes a fixed
 * placeholder value.
 */
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using System.Collections.Generic;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation
{
    public class ProfilePartScreenModel : ScreenModelWithResultBase<ProfilePart>
    {
        /// <summary>
        /// Passes null for the allowed types, and the selection field receives it as given.
        /// </summary>
        public ProfilePartScreenModel(ProfilePart profilePart) : this(profilePart, null)
        {
        }

        public ProfilePartScreenModel(ProfilePart profilePart, IEnumerable<ProfilePartType> allowedProfilePartTypes) : base(Lang.Common_ProfilePart)
        {
            ProfilePartType = new EnumSelectionField<ProfilePartType>(Lang.Common_ProfilePartType, allowedProfilePartTypes){ SelectedNativeValue = profilePart.ProfilePartType };

            // A NaN fraction is replaced by 0.2, so the field always starts with a number.
            Fraction.SetNativeValue(double.IsNaN(profilePart.ProfileFraction) ? 0.2 : profilePart.ProfileFraction);
            Cells.SetNativeValue(profilePart.NumberOfCells);

            UpdateFieldVisibility();
            ProfilePartType.PropertyChanged += (sender, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(ProfilePartType.Text)))
                {
                    UpdateFieldVisibility();
                }
            };
        }

        public EnumSelectionField<ProfilePartType> ProfilePartType { get; }

        public MeasurementValueTextField Fraction { get; } = new MeasurementValueTextField(Framework.Data.ProfilePartType.Fraction.Translate(),
                                                                                           Measurements.FractionPercent,
                                                                                           true,
                                                                                           0,
                                                                                           1);

        /// <summary>
        /// Accepts 0 to 1000 cells.
        /// </summary>
        public IntTextField Cells { get; } = new IntTextField(Framework.Data.ProfilePartType.NumberOfCells.Translate(), 0, 1000, null);

        private void UpdateFieldVisibility()
        {
            // A Full type shows neither field.
            Fraction.IsVisible = ProfilePartType.SelectedNativeValue == Framework.Data.ProfilePartType.Fraction; 
            Cells.IsVisible = ProfilePartType.SelectedNativeValue == Framework.Data.ProfilePartType.NumberOfCells;
        }

        protected override ValidationResult ValidateInternal()
        {
            SetResult(null);
            var ret = ValidateInputFields();
            if (!ret.IsSuccessful)
            {
                return ret;
            }

            // Hidden fields give NaN for the fraction and 1 for the cells, so a Full type yields
            // ProfilePart(Full, NaN, 1).
            SetResult(new ProfilePart(ProfilePartType.LastValidation.Value, 
                                      Fraction.IsVisible ? Fraction.LastValidation.Value : double.NaN, 
                                      Cells.IsVisible ? Cells.LastValidation.Value: 1));
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
