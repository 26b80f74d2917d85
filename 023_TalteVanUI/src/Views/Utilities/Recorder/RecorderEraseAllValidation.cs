/*
 * Holds the shared string validation rule for the confirmation code entered before erasing all
 * recorder data.
 */
using TalteVan.Localization;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.Recorder
{
    public static class RecorderEraseAllValidation
    {
        #region -Data Members-
        public static StringValidation ConfirmationCodeValidation =
            new StringValidation(Lang.HH_Utilities_Recorder_EraseAll_ConfirmationCode, false, 3);
        #endregion -Data Members-
    }
}
