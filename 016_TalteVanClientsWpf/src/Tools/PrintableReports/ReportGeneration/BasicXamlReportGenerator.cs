/*
 * Turns a BasicReport into WPF elements for display or printing. ToXamlElements walks the report
 * in order. Text becomes a wrapped TextBlock, and a column section becomes one Grid whose star
 * columns each hold a generated table, with fixed spacer columns between them. A standalone table
 * becomes one separate element per row, placed between two 5-unit spacers. GenerateTable builds
 * each table grid and styles its title and header rows; it either draws per-cell borders for grid
 * lines or wraps the whole grid in one outer border.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration
{
    public static class BasicXamlReportGenerator
    {
        /// <summary>
        /// Font sizes and spacing are in WPF device-independent units, and the shared FontFamily
        /// instance below is reused by every generated TextBlock.
        /// </summary>
        private const double NormalFontSize = 14;
        public const double LargeFontSize = 20;
        public const double TableCellFontSize = 12;
        public const double TableTitleFontSize = 14;
        public const double DefaultElementSpacing = 10;
        private static readonly FontFamily FontFamily = new FontFamily("Arial");
        public const double BorderThickness = 1;

        public static StackPanel ToXaml(this BasicReport report)
        {
            StackPanel stackPanel = new StackPanel { Orientation = Orientation.Vertical };

            // Elements are stacked top to bottom in report order.
            foreach (FrameworkElement element in report.ToXamlElements())
            {
                stackPanel.Children.Add(element);
            }

            return stackPanel;
        }

        public static IList<FrameworkElement> ToXamlElements(this BasicReport report)
        {
            var xamlElements = new List<FrameworkElement>();

            foreach (var element in report.Elements)
            {
                switch (element)
                {
                    case BasicText text:
                        xamlElements.Add(new TextBlock
                        {
                            Text = text.Text,
                            FontWeight = text.IsBold ? FontWeights.Bold : FontWeights.Normal,
                            FontStyle = text.IsItalic ? FontStyles.Italic : FontStyles.Normal,
                            FontSize = text.IsLargeFont ? LargeFontSize : NormalFontSize,
                            FontFamily = FontFamily,
                            TextWrapping = TextWrapping.Wrap,
                            Margin = GetDefaultElementMargin()
                        });
                        break;

                    case BasicSectionWithColumns section:
                        Grid grid = new Grid();
                        grid.Margin = GetDefaultElementMargin();

                        foreach (var column in section.Columns)
                        {
                            // A spacer column DefaultElementSpacing wide goes before every column
                            // but the first. Three tables give five definitions, with the tables
                            // in columns 0, 2 and 4 through Count - 1.
                            if (grid.ColumnDefinitions.Any())
                            {
                                grid.ColumnDefinitions.Add(new ColumnDefinition
                                    { Width = new GridLength(DefaultElementSpacing) });
                            }

                            grid.ColumnDefinitions.Add(new ColumnDefinition
                                { Width = new GridLength(column.RelativeWidth, GridUnitType.Star) });

                            var tableElement = GenerateTable(column.Table);
                            Grid.SetColumn(tableElement, grid.ColumnDefinitions.Count - 1);
                            grid.Children.Add(tableElement);
                        }

                        xamlElements.Add(grid);
                        break;

                    case BasicTable table:
                        // Each row is generated as its own one-row grid, so a table of 4 rows
                        // yields 6 elements, counting the two spacers.
                        xamlElements.Add(new Grid { Height = 5 });

                        for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                        {
                            var tableElement = GenerateTable(table, rowIndex);
                            xamlElements.Add(tableElement);
                        }

                        xamlElements.Add(new Grid { Height = 5 });
                        break;

                    default:
                        // Any element type other than the three handled here throws.
                        throw new System.NotImplementedException();
                }
            }

            return xamlElements;
        }

        /// <summary>
        /// A singleRowIndex of -1 renders every row into one grid; a non-negative index renders
        /// only that row.
        /// </summary>
        private static FrameworkElement GenerateTable(BasicTable table, int singleRowIndex = -1)
        {
            Grid grid = new Grid();

            foreach (BasicTableColumn column in table.Columns)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(column.RelativeWidth, GridUnitType.Star) });
            }

            foreach (BasicTableRow row in table.Rows)
            {
                grid.RowDefinitions.Add(new RowDefinition());

                // In single-row mode only one row definition is made, since the lone row is placed
                // in grid row 0.
                if (singleRowIndex >= 0)
                {
                    break;
                }
            }

            // The rowIndex - startRow below maps table rows to grid rows. For singleRowIndex 3 the
            // loop visits only row 3 and puts it in grid row 0.
            int startRow = singleRowIndex >= 0 ? singleRowIndex : 0;
            int endRow = singleRowIndex >= 0 ? singleRowIndex : table.Rows.Count - 1;

            for (int rowIndex = startRow; rowIndex <= endRow; rowIndex++)
            {
                BasicTableRow row = table.Rows[rowIndex];

                for (int cellIndex = 0; cellIndex < row.Cells.Count; cellIndex++)
                {
                    // Title rows span every column.
                    int columnSpan = row.RowType == BasicTableRowType.Title ? table.Columns.Count : 1;

                    TextBlock element = new TextBlock
                    {
                        Text = row.Cells[cellIndex],
                        Padding = new Thickness(3),
                        FontSize = TableCellFontSize,
                        FontFamily = FontFamily,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Left
                    };

                    if (table.ShowGridLines)
                    {
                        // With grid lines, a cell gets a top edge only on the table's first row by
                        // absolute index and a left edge only as the first cell. Every cell draws
                        // its own right and bottom edges.
                        grid.Children.Add(GetBorder(element, rowIndex - startRow, cellIndex, columnSpan,
                            rowIndex == 0, cellIndex == 0));
                    }
                    else
                    {
                        if (row.RowType == BasicTableRowType.Title)
                        {
                            Border border = GetBorder(element, rowIndex - startRow, cellIndex, columnSpan, rowIndex == 0, cellIndex == 0);
                            // Without grid lines a title keeps only a bottom rule beneath it.
                            border.BorderThickness = new Thickness(0, 0, 0, BorderThickness);
                            grid.Children.Add(border);
                        }
                        else
                        {
                            Grid.SetRow(element, rowIndex - startRow);
                            Grid.SetColumn(element, cellIndex);
                            Grid.SetColumnSpan(grid, columnSpan);
                            grid.Children.Add(element);
                        }
                    }

                    // Styling is applied after the element has been added; it is the same object,
                    // so the change still shows.
                    if (row.RowType == BasicTableRowType.Title)
                    {
                        element.FontSize = TableTitleFontSize;
                        element.FontWeight = FontWeights.Bold;
                        element.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                        // A title row renders only its first cell, which already spans the table.
                        break;
                    }

                    if (row.RowType == BasicTableRowType.Headers)
                    {
                        element.FontWeight = FontWeights.Bold;
                        element.Background = new SolidColorBrush(Color.FromRgb(228, 228, 228));
                    }
                }
            }

            // With grid lines the cell borders already form the outline; otherwise the whole grid
            // gets a full four-sided border.
            if (table.ShowGridLines)
            {
                grid.VerticalAlignment = VerticalAlignment.Top;
                return grid;
            }
            else
            {
                Border border = GetBorder(grid);
                border.VerticalAlignment = VerticalAlignment.Top;
                return border;
            }
        }

        /// <summary>
        /// Passing -1 for row, column and span leaves the grid attached properties unset, and both
        /// flags true give all four sides.
        /// </summary>
        private static Border GetBorder(FrameworkElement child) { return GetBorder(child, -1, -1, -1, true, true); }

        private static Border GetBorder(FrameworkElement child, int row, int column, int columnSpan, bool addTopBorder,
            bool addLeftBorder)
        {
            Border border = new Border
            {
                Child = child,
                BorderThickness = new Thickness(addLeftBorder ? BorderThickness : 0, addTopBorder ? BorderThickness : 0, BorderThickness, BorderThickness),
                BorderBrush = new SolidColorBrush(Colors.Black)
            };
            if (row >= 0) { Grid.SetRow(border, row); }
            if (column >= 0) { Grid.SetColumn(border, column); }
            if (columnSpan > 1) { Grid.SetColumnSpan(border, columnSpan); }
            return border;
        }

        private static Thickness GetDefaultElementMargin()
        {
            // Half the spacing goes above and half below, so consecutive elements end up
            // DefaultElementSpacing (10) apart.
            return new Thickness(0, DefaultElementSpacing / 2, 0, DefaultElementSpacing / 2);
        }
    }
}
