/*
 * Pairs an IValidation with whether a value passed and its error message.
 */
namespace TalteVan.UI.Validation
{
    public interface IValidationResult
    {
        IValidation Validation { get; }
        bool IsValid { get; }
        string ErrorMessage { get; }
    }
}
