/*
 * Combines a bottom-discard profile part and top and bottom extrapolation fits into one
 * ExtrapolationConfiguration, built only when all three sub-screens validate.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation
{
    public partial class ExtrapolationConfigurationScreenModel : ScreenModelWithResultBase<ExtrapolationConfiguration>
    {
        public ProfilePartScreenModel BottomDiscard { get; }

        public ExtrapolationFitScreenModel TopExtrapolation { get; }

        public ExtrapolationFitScreenModel BottomExtrapolation { get; }

        public BoolSelectionField ApplyToAll { get; }
        
        protected override ValidationResult ValidateInternal()
        {
            SetResult(null);

            var screens = new ScreenModelBase[] { BottomDiscard, TopExtrapolation, BottomExtrapolation };
            // Every sub-screen is validated before any failure is reported, so each one shows its
            // own state.
            foreach (var screen in screens)
            {
                screen.Validate();
            }

            // The first failure in the order bottom discard, top, bottom is returned.
            foreach (var screen in screens)
            {
                if (!screen.LastValidation.IsSuccessful)
                {
                    return screen.LastValidation;
                }
            }
            SetResult(new ExtrapolationConfiguration(BottomDiscard.GetResult(), TopExtrapolation.GetResult(), BottomExtrapolation.GetResult()));
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
