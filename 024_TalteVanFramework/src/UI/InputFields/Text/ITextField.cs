using System.ComponentModel;

namespace TalteVan.Framework.UI.InputFields.Text {
    /// <summary>
    /// Input field interface where the user may enter validated text input.
    /// </summary>
    public interface ITextField : IInputField, INotifyPropertyChanged {

        /// <summary>
        /// Getter for the validation of a text field. Returns possible error or warning from
        /// given text; useful for testing ranges, regex, or input validations.
        /// </summary>
        string GetValidationErrorForText(string text);

        /// <summary>
        /// Used to format the current text using C# formatting based on the label/ units
        /// of the input field.
        /// </summary>
        void FormatCurrentText();

    }

    /// <summary>
    /// Text capitalization behavior for input fields.
    /// </summary>
    public enum TextCapitalization {
        /// <summary>
        /// No capitalization occurs during input.
        /// </summary>
        Never,

        /// <summary>
        /// Capitalize the first letter of each word.
        /// </summary>
        Words,

        /// <summary>
        /// Capitalize the first letter of a sentence.
        /// </summary>
        Sentences,

        /// <summary>
        /// Capitalize every input character.
        /// </summary>
        AllCharacters
    }

}
