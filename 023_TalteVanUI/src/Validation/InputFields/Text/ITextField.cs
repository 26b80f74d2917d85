/*
 * Text input field that validates any given text and formats its current text.
 */
namespace TalteVan.UI.Validation.InputFields.Text
{
  public interface ITextField : IInputField
  {
    string GetValidationErrorForText(string text);

    void FormatCurrentText();
  }
}
