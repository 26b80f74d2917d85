/*
 * Base for input fields edited as text. Each subclass supplies ValidateText to parse and check a
 * string, and FormatValue to render a value. Text is the only source the field validates: changing
 * it clears the last validation, and a successful validation rewrites it in canonical form. Two
 * helper methods validate or reformat text without storing a result.
 */
using TalteVan.Framework.UI.InputFields;

namespace TalteVan.Framework.UI.InputFields
{
    public abstract class TextFieldBase<T> : InputField<T>, ITextField
    {
        private string _text;

        protected abstract string FormatValue(T value);

        protected abstract void ValidateText(string text, out T value, out string errorMessage);

        protected TextFieldBase(string label) : base(label)
        {
        }

        public override string Text
        {
            get => this._text;
            set
            {
                // Only a real change clears validation, so an error stays visible until the text
                // is edited.
                if (!this.SetProperty(ref this._text, value))
                    return;
                this.ClearValidation();
            }
        }

        public void SetNativeValue(T value)
        {
            // A value that formats to the current text leaves both the text and the stored
            // validation as they are.
            this.Text = this.FormatValue(value); // This will clear validation
        }

        protected override ValidationResultWithValue<T> ValidateInternal()
        {
            ValidateText(this.Text, out var value, out var errorMessage);
            // Failures keep the user's text untouched so it can be corrected.
            if(!string.IsNullOrEmpty(errorMessage))
                return new ValidationResultWithValue<T>(ValidationType.Field, false, value, errorMessage, this);
            // Reformat the text so that it's consistent with validation messages (including future validations)
            this.Text = this.FormatValue(value);
            // The rewrite above already cleared validation, and InputField.Validate stores this
            // result afterwards, so the success remains in place.
            return ValidationResultWithValue<T>.NewSuccessFieldValidationWithValue(value);
        }

        public string GetValidationErrorForText(string text)
        {
            // Checks any given text without changing Text or LastValidation, and runs
            // AdditionalValidation only if the field's own checks pass.
            ValidateText(text, out var value, out var errorMessage);
            // Do additional validation if we passed previous checks
            if (string.IsNullOrEmpty(errorMessage) && this.AdditionalValidation != null)
                errorMessage = this.AdditionalValidation(this, value);
            return errorMessage;
        }

        public void FormatCurrentText()
        {
            // Reformats only valid text and stores no validation result; invalid text is left as
            // typed.
            ValidateText(this.Text, out var value, out var errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
                this.SetNativeValue(value);
        }
    }
}
