/*
 * Touch mode settings: auto-detect, desktop or tablet, numbered 0 to 2.
 */
namespace TalteVan.UI.Utilities
{
  public enum TouchMode
  {
    AutoDetect = 0,
    Desktop = 1,
    Tablet = 2,
  }
}
