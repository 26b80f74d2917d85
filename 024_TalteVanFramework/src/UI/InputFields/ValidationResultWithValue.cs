/*
 * Validation result that also carries the value a field produced, whether parsed or a fallback.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.Framework.UI.InputFields
{
    public class ValidationResultWithValue<T> : ValidationResult
    {
        public ValidationResultWithValue(ValidationType validationType, bool isSuccessful, T value, string errorMessage, ModelBase errorModel) : base(validationType, isSuccessful, errorMessage, errorModel)
        {
            this.Value = value;
        }

        public T Value { get; }

        /// <summary>
        /// A successful field result with no error model.
        /// </summary>
        public static ValidationResultWithValue<T> NewSuccessFieldValidationWithValue(T value)
        {
            return new ValidationResultWithValue<T>(ValidationType.Field, true, value, null, null);
        }
    }
}
