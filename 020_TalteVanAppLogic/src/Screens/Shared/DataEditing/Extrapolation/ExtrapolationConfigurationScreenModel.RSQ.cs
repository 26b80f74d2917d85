using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation
{
    public partial class ExtrapolationConfigurationScreenModel
    {
        /// <summary>
        /// The top of the profile can be extrapolated as constant, by the power fit or by the
        /// three-point slope; the bottom by the power fit or with no slip.
        /// </summary>
        public ExtrapolationConfigurationScreenModel(ExtrapolationConfiguration extrapolationConfiguration) : base(Lang.Common_ExtrapolationConfiguration)
        {
            BottomDiscard = new ProfilePartScreenModel(extrapolationConfiguration.BottomDiscard);
            TopExtrapolation = new ExtrapolationFitScreenModel(Lang.Common_TopExtrapolation, extrapolationConfiguration.TopExtrapolation,
                new[] { ExtrapolationMethod.Constant, ExtrapolationMethod.PowerFit, ExtrapolationMethod.ThreePointSlope });
            BottomExtrapolation = new ExtrapolationFitScreenModel(Lang.Common_BottomExtrapolation, extrapolationConfiguration.BottomExtrapolation,
                new[] { ExtrapolationMethod.PowerFit, ExtrapolationMethod.NoSlip });
            ApplyToAll = new BoolSelectionField(Lang.Common_ApplyToAllMeasurements, Lang.Common_Yes, Lang.Common_No, false);
        }
    }
}
