/*
 * Holds the confirmation code entered before erasing all recorder data and validates it. The code
 * must pass the general rules of its validator and then equal a fixed code exactly; a null result
 * from ValidateInput means confirmed.
 */
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.Recorder
{
    public class RecorderEraseAllViewModel : ModelBase
    {
        private string _confirmationCode;

        public string ConfirmationCode
        {
            get { return _confirmationCode; }
            set { SetProperty(ref _confirmationCode, value); }
        }

        public IValidationResult ValidateInput(bool saveIfValid)
        {
            var validationResult = RecorderEraseAllValidation.ConfirmationCodeValidation.Validate(_confirmationCode);
            if (!validationResult.IsValid)
            {
                return validationResult;
            }
            // The comparison is exact on the raw field, so surrounding spaces or any other text
            // fail with the invalid-value message.
            if (_confirmationCode != "123")
            {
                return new ValidationResult<string>(RecorderEraseAllValidation.ConfirmationCodeValidation, false, false, _confirmationCode, Lang.HH_Validation_InvalidValue);
            }
            return null;
        }
    }
}
