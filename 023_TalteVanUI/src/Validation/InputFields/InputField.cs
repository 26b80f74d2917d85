/*
 * Carries the outcome of validating a field or a context: a success flag, an error message and the
 * model at fault, with a generic subclass that also returns the parsed value. The constructor ties
 * the flag to the message, so a failure must have a message and a success must have none.
 */
using System;

namespace TalteVan.UI.Validation.InputFields
{
    using TalteVan.UI.Mvvm;

    public class ValidationResult
    {
        public static ValidationResult DefaultSuccessFieldValidation = new ValidationResult(ValidationType.Field, true, null, null);

        public static ValidationResult DefaultSuccessContextValidation = new ValidationResult(ValidationType.Context, true, null, null);

        public ValidationResult(ValidationType validationType, bool isSuccessful, string errorMessage, ModelBase errorModel)
        {
            // True when the flag and the message disagree: a success with a message and a failure
            // without one both throw.
            if (isSuccessful ^ errorMessage == null)
            {
                throw new ArgumentException();
            }

            ValidationType = validationType;
            IsSuccessful = isSuccessful;
            ErrorMessage = errorMessage;
            // A success never keeps an error model, even if one was passed in.
            ErrorModel = isSuccessful ? null : errorModel;
        }

        public ValidationType ValidationType { get; private set; }

        public bool IsSuccessful { get; private set; }

        public string ErrorMessage { get; private set; }

        public ModelBase ErrorModel { get; private set; }
    }

    public class ValidationResultWithValue<T> : ValidationResult
    {
        public ValidationResultWithValue(ValidationType validationType, bool isSuccessful, T value, string errorMessage, ModelBase errorModel)
            : base(validationType, isSuccessful, errorMessage, errorModel)
        {
            Value = value;
        }

        public T Value { get; private set; }

        public static ValidationResultWithValue<T> NewSuccessFieldValidationWithValue(T value)
        {
            return new ValidationResultWithValue<T>(ValidationType.Field, true, value, null, null);
        }
    }
}
