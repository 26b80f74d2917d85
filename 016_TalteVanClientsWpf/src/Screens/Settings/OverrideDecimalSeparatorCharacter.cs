/*
 * Period or Comma as the override separator; Period is the default.
 */
namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public enum OverrideDecimalSeparatorCharacter
    {
        Period,
        Comma
    }
}
