/*
 * Validation scope values: Field numbered 0 and Context numbered 1.
 */
namespace TalteVan.UI.Validation.InputFields
{
  public enum ValidationType
  {
    Field   = 0,
    Context = 1,
  }
}
