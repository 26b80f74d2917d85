namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    /// <summary>
    /// An element of a basic report (text, table, section with columns), in the order it is
    /// printed.
    /// </summary>
    public interface IBasicElement
    {
    }
}
