/*
 * Four basic table row kinds; Values is 0, the default.
 */
namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public enum BasicTableRowType
    {
        Values,
        Headers,
        Title,
        UnpreparedText
    }
}
