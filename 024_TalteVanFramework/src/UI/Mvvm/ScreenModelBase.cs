/*
 * Base for a screen model with a title and a screen-level validation result. Validate and
 * ValidateAndSave both run the overridable ValidateAndSaveInternal and differ only in the save
 * flag they pass. Both store the outcome in LastValidation, and a change there also notifies
 * LastContextValidationErrorMessage. ValidateInputFields is a helper that subclasses can call to
 * validate every field property at once.
 */
using TalteVan.Framework.UI.InputFields;
using System;
using System.Linq;

namespace TalteVan.Framework.UI.Mvvm
{
    public abstract class ScreenModelBase : ModelBase
    {
        private string _title;
        private ValidationResult _lastValidation = ValidationResult.DefaultSuccessContextValidation;

        /// <summary>
        /// For screens whose dialog supplies its own title.
        /// </summary>
        protected ScreenModelBase() : this(null)
        {
        }

        protected ScreenModelBase(string title)
        {
            this.Title = title;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ValidationResult LastValidation
        {
            get => _lastValidation;
            private set
            {
                if (!SetProperty(ref _lastValidation, value))
                    return;
                NotifyPropertyChanged(nameof(this.LastContextValidationErrorMessage));
            }
        }

        public string LastContextValidationErrorMessage
        {
            // Shows a message only for failures attributed to this screen. Field failures carry
            // the field as their error model, so they show on the field itself.
            get => this._lastValidation.IsSuccessful || this._lastValidation.ErrorModel != this ? null : this._lastValidation.ErrorMessage;
        }

        public bool Validate()
        {
            this.LastValidation = this.ValidateAndSaveInternal(false);
            return this.LastValidation.IsSuccessful;
        }

        protected bool ValidateAndSave()
        {
            this.LastValidation = this.ValidateAndSaveInternal(true);
            return this.LastValidation.IsSuccessful;
        }

        protected virtual ValidationResult ValidateAndSaveInternal(bool save)
        {
            // A screen that overrides nothing always validates successfully.
            return ValidationResult.DefaultSuccessContextValidation;
        }

        protected ValidationResult ValidateInputFields(params IInputField[] excludedFields)
        {
            ValidationResult validationResult = null;
            foreach (var inputField in this.GetInputFields())
            {
                // Hidden fields lose any earlier error and cannot fail the screen.
                if (!inputField.IsVisible)
                {
                    inputField.ClearValidation();
                    continue;
                }

                // Every visible field is validated, excluded or not, so each one shows its own
                // error; excluded fields just cannot fail the screen. The returned result is the
                // first failure, in the order reflection returns the properties.
                if (!inputField.Validate() && !excludedFields.Contains(inputField))
                    validationResult = validationResult ?? inputField.LastValidation;
            }
            return validationResult ?? ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
