/*
 * Names a validated input and its TextBoxKind, and returns an error message for a string value.
 */
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Validation
{
    public interface IValidation
    {
        string Name { get; }
        string NameWithUnit { get; }
        TextBoxKind TextBoxKind { get; }

        string ValidateAndProvideErrorMessage(string value);
    }
}
