/*
 * Holds the side-by-side tables of a report section, each wrapped with its relative width in a
 * BasicSectionColumn and exposed read-only through Columns in insertion order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicSectionWithColumns : IBasicElement
    {
        private readonly Collection<BasicSectionColumn> _columns = new Collection<BasicSectionColumn>();

        public BasicSectionWithColumns()
        {
            Columns = new ReadOnlyCollection<BasicSectionColumn>(_columns);
        }

        public BasicSectionWithColumns(IEnumerable<BasicTable> tables)
            : this()
        {
            // Each table gets the default width of 1, so all columns start equal; a null sequence
            // throws here.
            foreach (var table in tables)
            {
                AddTable(table);
            }
        }

        public ReadOnlyCollection<BasicSectionColumn> Columns { get; }

        public BasicTable AddTable(BasicTable table, double relativeWidth = 1)
        {
            _columns.Add(new BasicSectionColumn(table, relativeWidth));
            return table;
        }
    }
}
