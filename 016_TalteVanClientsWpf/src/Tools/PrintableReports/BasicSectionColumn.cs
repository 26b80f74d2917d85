/*
 * Pairs a table with the relative width it takes as a star-sized column when a column section is
 * laid out.
 */
namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicSectionColumn
    {
        public BasicSectionColumn(BasicTable table, double relativeWidth)
        {
            Table = table;
            RelativeWidth = relativeWidth;
        }

        public BasicTable Table { get; }
        public double RelativeWidth { get; }
    }
}
