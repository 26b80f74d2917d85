/*
 * One table row: its row type and its cell texts. The cells are copied to an array at
 * construction, so later changes to the caller's list do not reach the row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicTableRow
    {
        public BasicTableRow(IEnumerable<string> cells, BasicTableRowType rowType = BasicTableRowType.Values)
        {
            Cells = new ReadOnlyCollection<string>(cells.ToArray());
            RowType = rowType;
        }

        public ReadOnlyCollection<string> Cells { get; }
        public BasicTableRowType RowType { get; }
    }
}
