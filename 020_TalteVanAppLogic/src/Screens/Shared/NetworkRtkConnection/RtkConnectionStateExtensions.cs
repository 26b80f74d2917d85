/*
 * Maps each named NetworkRtkConnectionState value to its localized display text from Lang. Any
 * value not listed falls back to the shared DefaultTranslate helper, so states added later still
 * produce text.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection
{
  public static class RtkConnectionStateExtensions
  {
    public static string Translate(this NetworkRtkConnectionState enumValue)
    {
      switch (enumValue)
      {
        case NetworkRtkConnectionState.Disconnected:
          return Lang.Enums_NetworkRtkConnectionState_Disconnected;
        case NetworkRtkConnectionState.Connecting:
          return Lang.Enums_NetworkRtkConnectionState_Connecting;
        case NetworkRtkConnectionState.Reconnecting:
          return Lang.Enums_NetworkRtkConnectionState_Reconnecting;
        case NetworkRtkConnectionState.Connected:
          return Lang.Enums_NetworkRtkConnectionState_Connected;
        case NetworkRtkConnectionState.Disconnecting:
          return Lang.Enums_NetworkRtkConnectionState_Disconnecting;
        default:
          return enumValue.DefaultTranslate();
      }
    }
  }
}
