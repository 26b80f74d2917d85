/*
 * Partial class for the dialog styles, with a public constructor whose body is empty.
 */
namespace TalteVan.UI.Themes
{
  public partial class DialogStyles
  {
    public DialogStyles()
    {
    }
  }
}
