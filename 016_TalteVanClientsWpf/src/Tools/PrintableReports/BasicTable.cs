/*
 * Describes a table for a printable report: a fixed set of columns chosen at construction and a
 * growing list of rows of cell text. Every constructor ends in the one that takes BasicTableColumn
 * objects, so bare widths become default left-aligned columns. AddRow is the single place where
 * rows are checked and stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports
{
    public class BasicTable : IBasicElement
    {
        private readonly Collection<BasicTableRow> _rows = new Collection<BasicTableRow>();

        /// <summary>
        /// Without arguments a table has two equal-width columns, the shape that name/value rows
        /// need.
        /// </summary>
        public BasicTable(bool showGridLines = false) : this(2, showGridLines) { }

        public BasicTable(int numberOfColumns, bool showGridLines = false)
            : this(Enumerable.Range(0, numberOfColumns).Select(c => 1.0), showGridLines) { }

        public BasicTable(IEnumerable<double> columnsRelativeWidths, bool showGridLines = false)
            : this((columnsRelativeWidths.Select(crw => new BasicTableColumn(crw))), showGridLines) { }

        public BasicTable(IEnumerable<BasicTableColumn> columns, bool showGridLines = false)
        {
            ShowGridLines = showGridLines;
            // Columns are copied to an array, so the column set cannot change after construction.
            Columns = new ReadOnlyCollection<BasicTableColumn>(columns.ToArray());
            Rows = new ReadOnlyCollection<BasicTableRow>(_rows);
        }

        public ReadOnlyCollection<BasicTableColumn> Columns { get; }

        public ReadOnlyCollection<BasicTableRow> Rows { get; }

        public bool ShowGridLines { get; }

        public void AddRow(IList<string> cells, BasicTableRowType rowType = BasicTableRowType.Values)
        {
            // A row must either fill every column or be a single cell. In a 3-column table, 1 or 3
            // cells are accepted and 2 throws.
            if (cells.Count != 1 && cells.Count != Columns.Count)
            {
                throw new ArgumentException();
            }

            _rows.Add(new BasicTableRow(cells, rowType));
        }

        public void AddTitle(string title) { AddRow(new[] { title }, BasicTableRowType.Title); }
        public void AddUnpreparedText(string unpreparedText) { AddRow(new[] { unpreparedText }, BasicTableRowType.UnpreparedText); }
        public void AddTextRow(string text) { AddRow(new[] { text }); }

        /// <summary>
        /// Two cells pass the check only in a two-column table.
        /// </summary>
        public void AddNameValueRow(string name, string value) { AddRow(new[] { name, value }); }

        public void AddNameValueRow(string name, Measurement measurement, double value, bool includeUnits)
        {
            // A NaN value leaves the value cell null. Otherwise the measurement converts the value
            // to the display unit and formats it, using the unit-name variant when includeUnits is
            // set.
            AddRow(new[]
            {
                name,
                double.IsNaN(value) ? null : includeUnits
                    ? measurement.ConvertToDisplayUnitAndFormatWithUnitName(value)
                    : measurement.ConvertToDisplayUnitAndFormat(value)
            });
        }
    }
}
