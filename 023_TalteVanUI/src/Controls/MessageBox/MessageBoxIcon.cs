/*
 * Icon choices for message boxes, numbered 0 to 4, with 0 meaning custom or none.
 */
namespace TalteVan.UI.Controls.MessageBox
{
  #region Enumerations

  public enum MessageBoxIcon
  {
    CustomOrNone = 0,
    Information  = 1,
    Question     = 2,
    Warning      = 3,
    Error        = 4,
  }

  #endregion Enumerations
}
