/*
 * Partial class for the page styles, with a public constructor whose body is empty.
 */
namespace TalteVan.UI.Themes
{
  public partial class PageStyles
  {
    public PageStyles()
    {
    }
  }
}
