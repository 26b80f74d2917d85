using System.ComponentModel;

namespace TalteVan.Framework.UI.InputFields {
    /// <summary>
    /// Interface for logic-based types of input fields (Selection vs Text), typically used
    /// for custom user input boundaries (ex. entering in settings and licensing logs).
    /// Object implementing the type this interface will contain validation data.
    /// </summary>
    public interface IInputField : INotifyPropertyChanged {

        /// <summary>
        /// Getter for the label of this input field; this is the descriptor for the
        /// user input (ex. "Magnetic Variation").
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Getter and setter for the data contained in the field. Setting this value will
        /// update the validation state.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Getter and setter for whether the field is shown in the UI.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Getter and setter for whether the field input is allowed (is selectable/ editable).
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Getter for an error message to articulate a certain problem with the input field.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Returns a full result from the last validation performed on this object.
        /// Only Field validation types will use this result.
        /// </summary>
        ValidationResult LastValidation { get; }

        /// <summary>
        /// Validates the input field however it chooses. Example: applying a numerical range check,
        /// showing warning in orange triangle icon.
        /// </summary>
        /// <returns>Whether the field value is valid.</returns>
        bool Validate();

        /// <summary>
        /// Removes the validation result, strips any error/ warning messages in the user input boundary.
        /// </summary>
        void ClearValidation();

    }

    /// <summary>
    /// Enum determines whether a validation is done at the field-level or at the
    /// context-level (all fields).
    /// </summary>
    public enum ValidationType {
        /// <summary>
        /// Field results are the only ones exposed through IInputField.LastValidation; a result for
        /// one input goes here.
        /// </summary>
        Field,
        /// <summary>
        /// Context validation spans all fields together, so its outcome is not carried by a single
        /// field's LastValidation.
        /// </summary>
        Context
    }
}
