/*
 * Immutable outcome of a field or screen validation: either success, or failure with a message and
 * the model that failed.
 */
using TalteVan.Framework.UI.Mvvm;
using System;

namespace TalteVan.Framework.UI.InputFields
{
    public class ValidationResult
    {
        /// <summary>
        /// A result must be successful with a null message or failed with a non-null one; any other
        /// combination throws ArgumentException. On success, any error model passed in is dropped.
        /// </summary>
        public ValidationResult(ValidationType validationType, bool isSuccessful, string errorMessage, ModelBase errorModel)
        {
            if (isSuccessful == (errorMessage != null))
                throw new ArgumentException();
            this.ValidationType = validationType;
            IsSuccessful = isSuccessful;
            ErrorMessage = errorMessage;
            ErrorModel = isSuccessful ? null : errorModel;
        }

        public ValidationType ValidationType { get; }

        public bool IsSuccessful { get; }

        public string ErrorMessage { get; }

        public ModelBase ErrorModel { get; }

        /// <summary>
        /// Shared success instances for the default field and screen outcomes.
        /// </summary>
        public static ValidationResult DefaultSuccessFieldValidation = new ValidationResult(ValidationType.Field, true, null, null);
        public static ValidationResult DefaultSuccessContextValidation = new ValidationResult(ValidationType.Context, true, null, null);
    }
}
