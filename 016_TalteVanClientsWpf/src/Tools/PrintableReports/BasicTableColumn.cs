/*
 * Holds a table column's relative width, used as a star width in the generated grid, and a
 * right-alignment flag.
 */
namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicTableColumn
    {
        public BasicTableColumn(double relativeWidth, bool isRightAligned = false)
        {
            RelativeWidth = relativeWidth;
            IsRightAligned = isRightAligned;
        }

        public double RelativeWidth { get; }
        public bool IsRightAligned { get; }
    }
}
