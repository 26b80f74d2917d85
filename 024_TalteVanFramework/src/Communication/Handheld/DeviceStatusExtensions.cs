using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Handheld
{
  /// <summary>
  /// Enumeration extensions to translate enumeration values.
  /// </summary>
  public static class DeviceStatusExtensions
  {
    #region Public Methods

    /// <summary>
    /// Translates the specified enumeration value.
    /// </summary>
    /// <param name="enumValue">
    /// Enumeration value to be translated.
    /// </param>
    /// <returns>
    /// String containing the translation of the enumeration value.
    /// </returns>
    public static string Translate(this DeviceStatus enumValue)
    {
      // Maps each known status to its localized text.
      switch (enumValue)
      {
        case DeviceStatus.NotConnected:
          return Lang.PC_Enums_DeviceStatus_NotConnected;
        case DeviceStatus.NotResponding:
          return Lang.PC_Enums_DeviceStatus_NotResponding;
        case DeviceStatus.Busy:
          return Lang.PC_Enums_DeviceStatus_Busy;
        case DeviceStatus.Ready:
          return Lang.PC_Enums_DeviceStatus_Ready;
        default:
          // Values without their own entry, such as None, fall back to the shared default
          // translation.
          return GlobalUtilities.DefaultTranslate(enumValue);
      }
    }

    #endregion Public Methods
  }
}
