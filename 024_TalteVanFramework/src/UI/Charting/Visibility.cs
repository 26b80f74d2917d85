/*
 * Visibility states for chart elements: visible, hidden or collapsed.
 */
namespace TalteVan.Framework.UI.Charting
{
    public enum Visibility
    { Visible, Hidden, Collapsed }
}
