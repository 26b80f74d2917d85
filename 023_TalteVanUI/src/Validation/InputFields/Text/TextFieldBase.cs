/*
 * Shared base for the text fields: each subclass supplies FormatValue and ValidateText. This class
 * keeps the typed text, validates it into a value and writes the formatted value back. Editing the
 * text clears the previous validation, and SetNativeValue fills the box from a value.
 */
namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.UI.Mvvm;

    public abstract class TextFieldBase<T> : InputField<T>, ITextField
    {
        private string _text;

        protected abstract string FormatValue(T value);

        protected abstract void ValidateText(
            string text,
            out T value,
            out string errorMessage);

        protected TextFieldBase(string label)
            : base(label)
        {
        }

        public override string Text
        {
            get { return _text; }
            set
            {
                // Nothing is cleared when SetProperty reports no change.
                if (!SetProperty(ref _text, value, "Text"))
                {
                    return;
                }
                ClearValidation();
            }
        }

        public void SetNativeValue(T value)
        {
            Text = FormatValue(value);
        }

        protected override ValidationResultWithValue<T> ValidateInternal()
        {
            string errorMessage;
            T value;
            ValidateText(Text, out value, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // The failure carries the field itself as the error model, along with the
                // subclass's fallback value.
                return new ValidationResultWithValue<T>(ValidationType.Field, false, value, errorMessage, this);
            }
            
            // push formatted text back
            Text = FormatValue(value);
            // The write above runs the Text setter, so if formatting changes the text, validation
            // is also cleared before the success is returned.
            return ValidationResultWithValue<T>.NewSuccessFieldValidationWithValue(value);
        }


        public string GetValidationErrorForText(string text)
        {
            string errorMessage;
            T value;
            // Checks any text without touching Text or the validation state.
            ValidateText(text, out value, out errorMessage);
            return errorMessage;
        }

        public void FormatCurrentText()
        {
            string errorMessage;
            T value;
            ValidateText(Text, out value, out errorMessage);
            // Invalid text is left as typed; only valid text is rewritten in its formatted form.
            if (string.IsNullOrEmpty(errorMessage))
            {
                SetNativeValue(value);
            }
        }
    }
}
