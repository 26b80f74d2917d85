/*
 * Generic base for an input field that turns its state into a typed value. Validate runs the
 * subclass's ValidateInternal, then runs the optional AdditionalValidation hook if that passed. It
 * stores the outcome in LastValidation, and a change there also raises a change notice for
 * ErrorMessage. The explicit IInputField members wrap these, so screens see only success or
 * failure.
 */
using TalteVan.Framework.UI.Mvvm;
using System;

namespace TalteVan.Framework.UI.InputFields
{
    public abstract class InputField<T> : ModelBase, IInputField
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;
        /// <summary>
        /// Starts as a successful result holding default(T), so ErrorMessage is null before the
        /// first validation.
        /// </summary>
        private ValidationResultWithValue<T> _lastValidation = ValidationResultWithValue<T>.NewSuccessFieldValidationWithValue(default(T));

        protected InputField(string label)
        {
            this.Label = label;
        }

        public abstract string Text { get; set; }

        public string Label { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Runs only after the field's own parsing and checks succeed. It receives the field and
        /// the parsed value, and a non-empty return string fails the field with that message.
        /// </summary>
        public Func<InputField<T>, T, string> AdditionalValidation { get; set; }

        public string ErrorMessage
        {
            get => this._lastValidation.IsSuccessful ? null : this._lastValidation.ErrorMessage;
        }

        ValidationResult IInputField.LastValidation => this.LastValidation;

        public ValidationResultWithValue<T> LastValidation
        {
            get => this._lastValidation;
            private set
            {
                // Notices go out only when SetProperty reports a change, so storing the same
                // result object again raises nothing.
                if (!SetProperty(ref _lastValidation, value))
                    return;
                NotifyPropertyChanged(nameof(this.ErrorMessage));
            }
        }

        bool IInputField.Validate()
        {
            return this.Validate().IsSuccessful;
        }

        public ValidationResultWithValue<T> Validate()
        {
            var validation = this.ValidateInternal();
            if (validation.IsSuccessful && this.AdditionalValidation != null)
            {
                var additionalValidationError = this.AdditionalValidation(this, validation.Value);
                // A failed result keeps default(T) rather than the parsed value, and names this
                // field as the error model.
                if (!string.IsNullOrEmpty(additionalValidationError))
                    validation = new ValidationResultWithValue<T>(ValidationType.Field, false, default(T), additionalValidationError, this);
            }
            this.LastValidation = validation;
            // Returns the stored result, the same object LastValidation now exposes.
            return this.LastValidation;
        }

        public void ClearValidation()
        {
            // Resets to the same state as construction; TextFieldBase calls this whenever Text
            // changes.
            this.LastValidation = ValidationResultWithValue<T>.NewSuccessFieldValidationWithValue(default(T));
        }

        protected abstract ValidationResultWithValue<T> ValidateInternal();
    }
}
