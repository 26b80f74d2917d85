namespace TalteVan.UI.Validation
{
    /// <summary>
    /// Outcome of checking an entered text: the value it stands for, whether it was blank, and
    /// the message when it is not valid.
    /// </summary>
    public class ValidationResult<T> : IValidationResult
    {
        public ValidationResult(IValidation validation, bool isValid, bool isEmpty, T value, string errorMessage)
        {
            Validation = validation;
            IsValid = isValid;
            IsEmpty = isEmpty;
            Value = value;
            ErrorMessage = errorMessage;
        }

        public IValidation Validation { get; private set; }
        public bool IsValid { get; private set; }
        public bool IsEmpty { get; private set; }
        public T Value { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
