/*
 * Capitalization modes for text fields, from never up to all characters.
 */
namespace TalteVan.UI.Validation.InputFields.Text
{
  public enum TextCapitalization
  {
    Never       = 0,
    Words       = 1,
    Sentences   = 2,
    AllCharacters = 3,
  }
}
