/*
 * The two display themes, Light numbered 0 and Dark numbered 1.
 */
namespace TalteVan.UI.Utilities
{
  public enum DisplayTheme
  {
    Light = 0,
    Dark = 1,
  }
}
