/*
 * Lists the three theme kinds: Dark, Light and Grayscale.
 */
namespace TalteVan.UI.Appearance
{
    public enum ThemeKind
    {
        Dark,
        Light,
        Grayscale
    }
}
