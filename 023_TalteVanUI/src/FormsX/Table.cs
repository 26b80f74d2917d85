/*
 * Draws a grid of strings with an optional fixed header row and an optional fixed first column,
 * and lets keypad keys scroll it, move a selected row, report the chosen row and filter rows by
 * typed digits. The constructor measures every cell to size the columns and precomputes, for each
 * possible first visible column, how many columns fit across the frame. HandleKeypadKey and
 * RenderToGraphics then share those tables with the scroll and selection indices. Filtering swaps
 * _cells for a subset of _unfilteredCells, so a reported row is mapped back to its place in the
 * unfiltered data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    public class Table : Control, IFocusableControl
    {
		/// <summary>
		/// Same as the main constructor with no header row.
		/// </summary>
		public Table(string[][] data, bool isFirstColumnFixed) : this(data, isFirstColumnFixed, null) {}
        /// <summary>
        /// A given header becomes row 0 of _cells, so every row index in this class counts the
        /// header.
        /// </summary>
        public Table(string[][] data, bool isFirstColumnFixed, string[] header) : base(UIConstants.DefaultScrollArea)
        {
			_cells = header == null ? data : Enumerable.ToArray(Enumerable.Concat(new[] { header }, data));
			_isFirstRowFixed = header != null;
            _isFirstColumnFixed = isFirstColumnFixed;
	        // The fixed row and column sit at index 0 and are drawn separately, so scrolling
	        // starts one past them.
	        _firstVisibleColumn = _isFirstColumnFixed ? 1 : 0;
            _firstVisibleRow = _isFirstRowFixed ? 1 : 0;

            // Start by calculating the width of each column, based on its contents
            _columnWidths = new int[_cells.Any() ? _cells.Max(r => r == null ? 0 : r.Length) : 1];
	        // The column count is the length of the longest row; shorter rows simply have empty
	        // trailing cells, and with no rows at all a single zero-width column is used.
	        int numColumns = _columnWidths.Length;
            // Text measuring needs a Graphics, so one is made over a bitmap the size of the frame.
            using (Graphics g = Graphics.FromImage(new Bitmap(Frame.Width, Frame.Height)))
            {
                for (int i = 0; i < _cells.Length; i++)
                {
                    string[] row = _cells[i];
                    if (row != null)
                    {
                        for (int j = 0; j < row.Length; j++)
                        {
                            // Width is the measured text plus ARROW_PADDING; row 0 is measured in
                            // bold whether or not it is a header, as is column 0 when it is fixed.
                            int width = ARROW_PADDING + (int)Math.Round(g.MeasureString(row[j], i == 0 || (isFirstColumnFixed && j == 0) ? _fontBold : _font).Width);
                            // Capped at the frame width so one long cell cannot make its column
                            // wider than the table.
                            if (width > Frame.Width) width = Frame.Width;
                            // Each column keeps the widest cell seen in it.
                            if (_columnWidths[j] < width) _columnWidths[j] = width;
                        }
                    }
                }

                // A fixed column should never be wider than half the width of the table
                if (_isFirstColumnFixed)
                {
                    if (_columnWidths[0] > Frame.Width / 2) _columnWidths[0] = Frame.Width / 2;
                }
            }

            // Next, calculate how many columns will fit on the screen for each column as being the first column
            _numberOfColumnsThatFitOnScreen = new int[numColumns];
            // For a start column, remainingWidth is the frame minus that column, the fixed column
            // and the scroll strip, and following columns are added while each fits strictly.
            // Example: frame 240, widths 60, 50, 70, 80, fixed first column: from start 1,
            // 240-50-60-12=118, column 2 (70) fits leaving 48, column 3 (80) does not, so 2
            // columns fit.
            for (int currentFirstColumn = 0; currentFirstColumn < numColumns; currentFirstColumn++)
            {
                int remainingWidth = Frame.Width - _columnWidths[currentFirstColumn] -
                    (_isFirstColumnFixed ? _columnWidths[0] : 0) - SCROLL_CONTROL_WIDTH;
                // At least one column always counts, even if it alone overflows the width.
                _numberOfColumnsThatFitOnScreen[currentFirstColumn] = 1;

                while (currentFirstColumn + _numberOfColumnsThatFitOnScreen[currentFirstColumn] < numColumns && remainingWidth > _columnWidths[currentFirstColumn + _numberOfColumnsThatFitOnScreen[currentFirstColumn]])
                {
                    remainingWidth -= _columnWidths[currentFirstColumn + _numberOfColumnsThatFitOnScreen[currentFirstColumn]];
                    _numberOfColumnsThatFitOnScreen[currentFirstColumn]++;
                }

                if (currentFirstColumn + _numberOfColumnsThatFitOnScreen[currentFirstColumn] >= numColumns)
                {
                    // The first start from which the last column fits becomes the furthest the
                    // view can scroll right; the loop stops there, so later entries stay zero. In
                    // the example above, start 2 gives 98, column 3 fits, and _maxFirstColumn is
                    // 2.
                    _maxFirstColumn = currentFirstColumn;
                    break;
                }
            }

            // With a fixed first column, the first scrollable column must still be able to become the first visible one
            if (_isFirstColumnFixed && _maxFirstColumn == 0 && numColumns > 1)
            {
                _maxFirstColumn = 1;
                // Everything fit from start 0, so start 1 shows the same columns minus the fixed
                // one; e.g. 3 columns from start 0 gives 2 from start 1.
                _numberOfColumnsThatFitOnScreen[1] = _numberOfColumnsThatFitOnScreen[0] - 1;
            }
            
            // The first visible column should never be greater than the max first column
            if (_firstVisibleColumn > _maxFirstColumn) _firstVisibleColumn = _maxFirstColumn;

            // Snapshot of the unfiltered view; clearing or changing a filter restores scroll
            // position and selection from these.
            _unfilteredCells = _cells;
            _unfilteredFirstVisibleRow = _firstVisibleRow;
            _unfilteredFirstVisibleColumn = _firstVisibleColumn;
            // _selectedRow is still -1 here; the TableRowKeyPressed setter replaces this saved
            // value.
            _unfilteredInitialSelectedRow = _selectedRow;
        }
		#region -Data Members-
        /// <summary>
        /// Rows that fit in the default scroll area after a 20-pixel margin; under a header this
        /// count includes the header line.
        /// </summary>
        public static readonly int MaxNumberOfVisibleRows = (UIConstants.DefaultScrollArea.Height - 20) / ROW_HEIGHT;
	    private const int HORIZONTAL_CELL_PADDING = 3;
		private const int ROW_HEIGHT = 19;
	    /// <summary>
	    /// Left inset of every cell, also added to each measured width, keeping cells clear of the
	    /// left arrow drawn at the frame edge.
	    /// </summary>
	    private const int ARROW_PADDING = 6;
	    /// <summary>
	    /// Top inset of the first drawn row.
	    /// </summary>
	    private const int VERTICAL_ARROW_PADDING = 10;
	    /// <summary>
	    /// Right-hand strip left out of the width shared by the columns.
	    /// </summary>
	    private const int SCROLL_CONTROL_WIDTH = 12;

	    private readonly Font _font = Fonts.GetFont();
		private readonly Font _fontBold = Fonts.GetFont(FontStyle.Bold);

        /// <summary>
        /// Rows currently shown: either _unfilteredCells or a filtered copy whose row 0 is still
        /// the header when there is one.
        /// </summary>
        private string[][] _cells;
		private readonly bool _isFirstRowFixed;
		private readonly bool _isFirstColumnFixed;
        private int _firstVisibleRow;
        private int _firstVisibleColumn;
        /// <summary>
        /// -1 means no selection, the state while no TableRowKeyPressed handler is set.
        /// </summary>
        private int _selectedRow = -1;
        /// <summary>
        /// One less while a filter is active, freeing the bottom slot for the clear-filter message.
        /// </summary>
        private int _numberOfVisibleRows = MaxNumberOfVisibleRows;
        /// <summary>
        /// Largest value _firstVisibleColumn may take; from it the last column is on screen.
        /// </summary>
        private readonly int _maxFirstColumn;
		private readonly int[] _columnWidths;
	    /// <summary>
	    /// Indexed by first visible column: how many scrolling columns fit from there beside the
	    /// fixed one.
	    /// </summary>
	    private readonly int[] _numberOfColumnsThatFitOnScreen;
        private EventHandler<TableRowKeyPressedEventArgs> _tableRowClicked;

		// filtering
	    private bool _allowFiltering;
        /// <summary>
        /// One entry per digit typed, each the set of characters that key matches; null when no
        /// filter is active.
        /// </summary>
        private List<string> _filter;
        private readonly string[][] _unfilteredCells;
        private readonly int _unfilteredFirstVisibleRow;
        private readonly int _unfilteredFirstVisibleColumn;
        private int _unfilteredInitialSelectedRow;
        
        /// <summary>
        /// Indexed by digit 0 to 9; each string lists the characters that key matches when
        /// filtering.
        /// </summary>
        private static readonly string[] KeyMappingsForFiltering = TextBox.GetMultiKeyMappingsForString();
        #endregion -Data Members

        #region -Accessors-
        public bool IsFocused { get; set; }

	    /// <summary>
	    /// Always true, so focus can always move off the table.
	    /// </summary>
	    public bool CanReleaseFocus
	    {
		    get { return true; }
	    }

        public EventHandler<TableRowKeyPressedEventArgs> TableRowKeyPressed
        {
            get { return _tableRowClicked; }
            set
            {
                _tableRowClicked = value;
                // Setting a handler selects the first data row (row 1 under a header); removing it
                // clears the selection. Filtering is allowed once a handler is set or a filter
                // already exists.
                _selectedRow = _tableRowClicked == null ? -1 : _isFirstRowFixed ? 1 : 0;
                // This selection is also the one restored whenever a filter is cleared or changed.
                _unfilteredInitialSelectedRow = _selectedRow;
                _allowFiltering = _tableRowClicked != null || _filter != null;
                NotifyChanged();
            }
        }

	    public void SetSelectedRow(int selectedRow)
	    {
            // Selecting only makes sense with a handler set.
            if (TableRowKeyPressed == null) throw new ArgumentException();
            // An active filter is cleared first, because the given index refers to the unfiltered
            // data.
            if (_filter != null) HandleKeypadKey(KeypadKey.Decimal, KeypadKeyState.Down);
            
            // The caller's index excludes the header, so it shifts by one when a header is
            // present.
            _selectedRow = selectedRow + (_isFirstRowFixed ? 1 : 0);

		    // When the row lies below the visible rows, the first visible row moves so the
		    // selection lands on the bottom line. Example: header, 8 visible rows, selectedRow 10:
		    // 10+1+1-(8-1)=5, so rows 5 to 11 show under the header, ending at internal row 11.
		    if (_firstVisibleRow > _selectedRow)  // if selected is off the display, move first visible row to it
			    _firstVisibleRow = _selectedRow;
            else if (_firstVisibleRow < selectedRow + 1 + (_isFirstRowFixed ? 1 : 0) - (_numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0))) // if below....
                _firstVisibleRow = selectedRow + 1 + (_isFirstRowFixed ? 1 : 0) - (_numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0));
	    }
        #endregion -Accessors

        #region -Methods-
        /// <summary>
        /// Only key-down events act: Select and Backspace report the selected row, arrows scroll or
        /// move the selection, digits build a filter and Decimal clears it.
        /// </summary>
        public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            if (state != KeypadKeyState.Down) return;

            // A filter can leave fewer rows than the restored selection index; such a press then
            // matches no later branch and does nothing.
            if ((key == KeypadKey.Select || key == KeypadKey.Backspace) && _selectedRow < _cells.Length)
            {
                if (TableRowKeyPressed == null) return;
                // The row array is looked up by reference in the unfiltered data, so the reported
                // index is its original position, minus the header.
                int index = Array.IndexOf(_unfilteredCells, _cells[_selectedRow]);
                TableRowKeyPressed(this, new TableRowKeyPressedEventArgs(index - (_isFirstRowFixed ? 1 : 0), key));
                return;
            }
 
            // Both arrows just affect the horizontal scroll position and don't change the selected row
            if (key == KeypadKey.ArrowLeft)
            {
                // Cannot scroll left past the first scrolling column.
                if (_firstVisibleColumn > (_isFirstColumnFixed ? 1 : 0))
                {
                    _firstVisibleColumn--;
                    NotifyChanged();
                }
            }
            else if (key == KeypadKey.ArrowRight)
            {
                if (_firstVisibleColumn < _maxFirstColumn)
                {
                    _firstVisibleColumn++;

                    // Skip empty columns as well since they'll have the same index as a non-empty column and put the
                    // empty column as the first non-fixed column, cutting off the last normal column unnecessarily
                    while (_firstVisibleColumn < _maxFirstColumn && _firstVisibleColumn - 1 +
                        _numberOfColumnsThatFitOnScreen[_firstVisibleColumn - 1] ==
                        _firstVisibleColumn + _numberOfColumnsThatFitOnScreen[_firstVisibleColumn]) _firstVisibleColumn++;
                    NotifyChanged();
                }
            }
            else if (key == KeypadKey.ArrowUp)
            {
                // Move the selection up and only scroll when it leaves the visible rows
                if (TableRowKeyPressed != null && _selectedRow > (_isFirstRowFixed ? 1 : 0))
                {
                    _selectedRow--;
                    NotifyChanged();
                    // While the new selection stays on screen nothing scrolls; once it moves above
                    // the first visible row the view scrolls up as well. Without a handler the key
                    // only scrolls.
                    if (_selectedRow >= _firstVisibleRow) return;
                }

                // Stops at the first data row, which sits under a fixed header.
                if (_firstVisibleRow > (_isFirstRowFixed ? 1 : 0))
                {
                    _firstVisibleRow--;
                    NotifyChanged();
                }
            }
            else if (key == KeypadKey.ArrowDown)
            {
                // Move the selection down and only scroll when it leaves the visible rows
                if (TableRowKeyPressed != null && _selectedRow < _cells.Length - 1)
                {
                    _selectedRow++;
                    NotifyChanged();
                    // The last visible data row is _firstVisibleRow + _numberOfVisibleRows - 1,
                    // one less under a header; moving past it falls through to scroll down.
                    if (_selectedRow < _firstVisibleRow + _numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0)) return;
                }

                // Scrolls only while rows remain below the visible ones.
                if (_firstVisibleRow + _numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0) < _cells.Length)
                {
                    _firstVisibleRow++;
                    NotifyChanged();
                }
            }
            else if (_allowFiltering) // filtering functions
            {
                // Any filter change resets scroll and selection to the unfiltered start below.
                bool changed = false;
                if (key == KeypadKey.Decimal) // clear
                {
                    if (_filter != null)
                    {
                        // Clearing restores the full rows and the row slot given up for the filter
                        // message.
                        _cells = _unfilteredCells;
                        _filter = null;
                        _numberOfVisibleRows = MaxNumberOfVisibleRows;
                        changed = true;
                    }
                }
                else if (key >= KeypadKey.Numeric0 && key <= KeypadKey.Numeric9) // a value key
                {
                    if (_filter == null) _filter = new List<string>();
                    // Each digit appends that key's character set; the filter is the ordered list
                    // of these sets.
                    _filter.Add(KeyMappingsForFiltering[(int)key - (int)KeypadKey.Numeric0]);
                    // The whole filter is reapplied to the unfiltered rows each time. The header
                    // row is kept, and a data row stays if any cell has a run of consecutive
                    // characters each in the matching set, compared exactly. Example: sets {a,b}
                    // then {e}: cell "xbe" matches at start 1.
                    _cells = Enumerable.ToArray(Enumerable.Concat(Enumerable.Take(_unfilteredCells, _isFirstRowFixed ? 1 : 0),
                        Enumerable.Where(Enumerable.Skip(_unfilteredCells, _isFirstRowFixed ? 1 : 0), row =>
                    {
                        if (row == null) return false;
                        foreach (string rowString in row)
                        {
                            if (rowString == null) continue;

                            // Go over each possible combination of starting indices for an N length string and see
                            // whether it matches the filter that has been entered so far. If it does match, the first
                            // index of the filter string with a mismatch is the number of characters in that string
                            // that matched it. Thus, c will be equal to _filter.Count if all the characters in the
                            // filter are matched, denoting a complete match.
                            for (int i = 0; i <= rowString.Length - _filter.Count; i++)
                            {
                                for (int c = 0; c < _filter.Count; c++)
                                {
                                    if (!_filter[c].Contains(rowString[i + c])) break;
                                    if (c == _filter.Count - 1) return true;
                                }
                            }
                        }
                        return false;
                    })));
                    // Frees the bottom row slot for the clear-filter message.
                    _numberOfVisibleRows = MaxNumberOfVisibleRows - 1;
                    changed = true;
                }

                if (changed)
                {
                    _firstVisibleRow = _unfilteredFirstVisibleRow;
                    _firstVisibleColumn = _unfilteredFirstVisibleColumn;
                    _selectedRow = _unfilteredInitialSelectedRow;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Draws a no-data message when nothing scrollable is visible, otherwise the visible block
        /// of cells, then the scroll arrows, and under a filter the clear-filter hint.
        /// </summary>
        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible) return;

            Point point = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);

            // _firstVisibleRow reaches _cells.Length when there are no rows or a filter leaves
            // only the header; the column test catches a fixed first column with no scrolling
            // column after it.
            if (_firstVisibleRow >= _cells.Length || _firstVisibleColumn < (_isFirstColumnFixed ? 1 : 0))
            {
                graphics.GdiGraphics.DrawString(Lang.SS_Common_NoData, _font, new SolidBrush(Theme.TextColor), point.X +
                    Frame.Width / 2, point.Y + Frame.Height / 2, new StringFormat
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    });
            }
            else
            {
                int totalWidth = Frame.Width - SCROLL_CONTROL_WIDTH;
                int extraWidthPerColumn = 0; // Increase each column by equal sizes to fill the width of the table

                // If more than one column will fit and we're not on the last column, figure out the width per column
                if (_numberOfColumnsThatFitOnScreen[_firstVisibleColumn] > 1)
                {
                    // Starting one early under a fixed column makes the first pass subtract column
                    // 0's width.
                    for (int i = _firstVisibleColumn - (_isFirstColumnFixed ? 1 : 0); i < _firstVisibleColumn +
                        _numberOfColumnsThatFitOnScreen[_firstVisibleColumn]; i++)
                        totalWidth -= _columnWidths[i < _firstVisibleColumn ? 0 : i];
                    // Leftover width is shared equally among the scrolling columns. Example:
                    // 240-12=228, fixed 60, scrolling 70 and 50: 48 left, so each scrolling column
                    // gets 24 more.
                    extraWidthPerColumn = totalWidth / _numberOfColumnsThatFitOnScreen[_firstVisibleColumn];
                }

                // Under a header r starts one above _firstVisibleRow, and that step draws row 0
                // instead, keeping the header at the top while the rest scroll; y counts drawn
                // lines.
                for (int r = _firstVisibleRow - (_isFirstRowFixed ? 1 : 0), y = 0; r < _firstVisibleRow + 
                    _numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0); r++, y++)
                {
                    if (r >= _cells.Length) break;
                    int rowIndex = r < _firstVisibleRow ? 0 : r;
                    string[] row = _cells[rowIndex];
                    bool selected = _selectedRow == rowIndex;

                    // Draw a table cell, highlighted if it's the selected one. Note that the cell is one pixel short on
                    // the right because that pixel will be overwritten with the vertical divider line
                    for (int c = _firstVisibleColumn - (_isFirstColumnFixed ? 1 : 0), x = 0; c < _firstVisibleColumn +
                        _numberOfColumnsThatFitOnScreen[_firstVisibleColumn]; c++)
                    {
                        int columnIndex = c < _firstVisibleColumn ? 0 : c;
                        // The last visible column takes all width left up to the scroll strip,
                        // absorbing the integer-division remainder; other columns get their
                        // measured width plus the share, the fixed column none.
                        int cellWidth = c == _firstVisibleColumn + _numberOfColumnsThatFitOnScreen[_firstVisibleColumn] - 1 ?
                            Frame.Width - SCROLL_CONTROL_WIDTH - x - 1 : _columnWidths[columnIndex] +
                            (c < _firstVisibleColumn ? 0 : extraWidthPerColumn);

                        Rectangle cellRectangle = new Rectangle(point.X + ARROW_PADDING + x, point.Y + VERTICAL_ARROW_PADDING +
                            y * ROW_HEIGHT, cellWidth, ROW_HEIGHT);

                        // Null or short rows draw as empty cells.
                        string cell = row == null || columnIndex >= row.Length ? null : row[columnIndex];

                        // The header row and the fixed column use bold text on the main colour.
                        bool isTableHeader = r < _firstVisibleRow || c < _firstVisibleColumn;

                        if (selected) graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.FocusColor), cellRectangle);
                        else if (isTableHeader) graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.MainColor), cellRectangle);

                        // Column 1 text turns red when the row's first cell starts with the
                        // localized warning text, unless the row is selected.
                        if (!string.IsNullOrEmpty(cell)) graphics.GdiGraphics.DrawString(cell, isTableHeader ? _fontBold : _font,
                            new SolidBrush(selected ? Theme.FocusTextColor : c == 1 && !string.IsNullOrEmpty(row[0]) && row[0].StartsWith(
                                Lang.SS_Common_Warning) ? Color.Red : Theme.TextColor), cellRectangle, new StringFormat
                            {
                                Alignment = StringAlignment.Center,
                                LineAlignment = StringAlignment.Center
                            });

                        // Draw the cell outline
                        graphics.GdiGraphics.DrawRectangle(new Pen(Theme.WindowHeaderFooterSeparatorColor), cellRectangle);
                        // x is the left edge of the next cell.
                        x += cellWidth;
                    }
                }

                // Also display the "next column exists" arrows depending on whether they're scrolled to the beginning or the end
                int arrowCenterX = point.X + Frame.Width / 2, arrowCenterY = point.Y + Frame.Height / 2;
                // Each arrow appears only when scrolling that way is possible, using the same
                // limits the arrow keys check.
                if (_firstVisibleColumn > (_isFirstColumnFixed ? 1 : 0))
                    UIUtilities.DrawLeftArrow(graphics, Theme.FocusColor, point.X, arrowCenterY, 2);
                if (_firstVisibleColumn < _maxFirstColumn)
                    UIUtilities.DrawRightArrow(graphics, Theme.FocusColor, point.X + Frame.Width - 1, arrowCenterY, 2);
                if (_firstVisibleRow > (_isFirstRowFixed ? 1 : 0))
                    UIUtilities.DrawTopArrow(graphics, Theme.FocusColor, arrowCenterX, point.Y + 4, 2);
                if (_firstVisibleRow + _numberOfVisibleRows - (_isFirstRowFixed ? 1 : 0) < _cells.Length)
                    UIUtilities.DrawBottomArrow(graphics, Theme.FocusColor, arrowCenterX, point.Y + Frame.Height - 4, 2);
            }

            // The hint is centred on the last row slot, the one given up while a filter is active.
            if (_filter != null) // do filtering message if there is one
                UIUtilities.DrawCenteredString(graphics.GdiGraphics, Lang.HH_Other_PressDecimalToClearFilter, _font,
                    new SolidBrush(Color.Red), new Point(point.X + Frame.Width / 2, (int)(point.Y + 1 + VERTICAL_ARROW_PADDING +
                        (MaxNumberOfVisibleRows - 1 + 0.5f) * ROW_HEIGHT)));

        }
        #endregion -Methods-
    }
}
