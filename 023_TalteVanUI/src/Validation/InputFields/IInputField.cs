/*
 * Input field that raises property changes: label, editable text, visible and enabled flags,
 * validation with its last result and error message, and an optional external check.
 */
using System;
using System.ComponentModel;

namespace TalteVan.UI.Validation.InputFields
{
  public interface IInputField : INotifyPropertyChanged
  {
    string Label { get; }
    string Text { get; set; }
    bool IsVisible { get; set; }
    bool IsEnabled { get; set; }
    string ErrorMessage { get; }
    ValidationResult LastValidation { get; }

    bool Validate();
    void ClearValidation();

    Func<IInputField, string> AdditionalExternalValidation { get; set; }
  }
}
