/*
 * Implements a custom-painted virtual grid control for Windows Forms. Rows are requested by index
 * through the RowDataNeeded event, either directly or through a sliding Cache, and each OnPaint
 * draws the header, the vertical grid lines and each visible row through RedrawAll. Layout numbers
 * (row height, whole rows per page, data width, column X positions and header widths) live in one
 * DrawRuntime instance, and OnRowSizeChanged and OnColumnsWidthChanged recompute them whenever a
 * setting, column or size changes. MakeValidTopRow and MakeValidFocusedRow keep topRow and
 * focusedRow in range, sync the scroll bar and queue repaints. Mouse and keyboard handlers go
 * through HitTest and those methods to move focus, update the sorted RowSelection and raise click
 * and drag events.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALDAREX.WinForms
{
    /// <summary>
    /// Derives from Control directly, so every pixel, background included, comes from RedrawAll;
    /// the only child control is the vertical scroll bar docked on the right.
    /// </summary>
    public class SimpleDataGrid : Control
    {
        #region --- shared ---

        //--- fields ---

        // settings / options

        private Size imageSize = new Size(0, 0);                                // width and height of the picture thumbnail in the left column. If this is 0x0, then no images are showed at all.
        private Padding cellPadding = new Padding(1, 1, 1, 1);                  // the padding inside each cell of the table. Text (or image) are not drawn in the cell padding.
        private DrawStyle selectionStyle = new DrawStyle()                      // the style definition of the highlighted selected rows.
        {
            TextColor = Color.FromKnownColor(KnownColor.HighlightText),
            BackColor = Color.FromKnownColor(KnownColor.Highlight)
        };

        /// <summary>
        /// Index of the row that shows the focus rectangle; -1 means none. MakeValidFocusedRow
        /// turns any value at or past RowCount into -1, for example after RowCount shrinks below
        /// it.
        /// </summary>
        private int focusedRow = -1;
        /// <summary>
        /// Drawing code tests this by equality against Both and one single flag, so Both turns on
        /// either kind of line.
        /// </summary>
        private GridLinesOption showGridLines = GridLinesOption.Both;           // bit-set of the grid lines (visibility) of the table.
        /// <summary>
        /// Any value other than None reserves one row height at the top; row-height math, HitTest
        /// and AllRowsHeight all account for it.
        /// </summary>
        private GridHeaderStyle internalHeaderStyle = GridHeaderStyle.Simple;
        /// <summary>
        /// When false, Shift and Ctrl clicks and Shift keys act like plain selection of one row,
        /// and the setter cuts an existing multi-row selection down to its first index.
        /// </summary>
        private bool allowMultipleSelection = true;
        /// <summary>
        /// Its width is added to each row height when horizontal lines are shown and subtracted
        /// from text and focus rectangles, so changing it changes the row layout; its colour also
        /// draws the border.
        /// </summary>
        private Pen gridPen = new Pen(Color.FromKnownColor(KnownColor.HighlightText), 1);      // style of the grid lines.

        // runtime definitions

        private DrawRuntime drawRuntime = new DrawRuntime();                    // layout information that should update when data or size or other settings are changed.

        // management
        private DrawStyle drawStyle;                                            // DrawStyle is optimized and concatenated by Font, ForeColor and BackColor from Control.

        /// <summary>
        /// Sliding window of fetched rows, used by GetRowData only when CacheSize is non-zero; it
        /// calls RowDataNeeded through this grid.
        /// </summary>
        private Cache cache;

        private ColumnList columns;                                             // list of columns of the table / detailview.
        private int rowCount;                                                   // count of rows of the table.
        private RowSelection selection;                                         // selection of the table.
        /// <summary>
        /// Index of the first data row drawn under the header; MakeValidTopRow keeps it within 0 to
        /// RowCount minus whole rows per page and copies it into vScrollBar.Value.
        /// </summary>
        private int topRow;
        /// <summary>
        /// Pixel width of the frame drawn in GridColor around the client area; layout, painting and
        /// hit testing all offset their coordinates by it.
        /// </summary>
        private int borderWidth;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Right-docked scroll bar whose Value equals the top row; UpdateScrollBarMaximum hides it
        /// when all rows fit.
        /// </summary>
        private VScrollBar vScrollBar;

        #region --- initials ---
        /// <summary>
        /// The column list, selection and cache each get this grid so they can report changes back;
        /// they are created before the scroll bar is built.
        /// </summary>
        public SimpleDataGrid()
        {
            columns = new ColumnList(this);
            selection = new RowSelection(this);
            cache = new Cache(this);
         
            InitializeComponent();

            // UserPaint with AllPaintingInWmPaint sends all drawing through OnPaint, and together
            // with the empty OnPaintBackground the background is left to RedrawAll; DoubleBuffer
            // avoids flicker from the full repaint, and Selectable lets the grid take keyboard
            // focus.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer
                , true);
            // The stored rowHeight starts at 1, so unless the computed height is also 1 this first
            // call writes row height and rows per page and updates the scroll bar.
            OnRowSizeChanged();
        }                                   // initializing all components, data structures and controls.

        #endregion --- initials ---

        #region --- properties ---

        public ColumnList Columns { get { return columns; } }                   // list of columns of the table / detailview.

        /// <summary>
        /// An unchanged value does nothing; otherwise MakeValidTopRow clamps it, so reading back
        /// may give another number: with 50 rows and 20 whole rows per page, setting 45 stores 30.
        /// </summary>
        public int TopRow
        {
            get { return this.topRow; }

            set
            {
                if (value == this.topRow)
                {
                    return;
                }
                MakeValidTopRow(value);
            }
        }

        /// <summary>
        /// Values at or past RowCount are stored as -1; values below zero are passed on unchanged.
        /// </summary>
        public int FocusedRow
        {
            get { return this.focusedRow; }

            set
            {
                MakeValidFocusedRow(value);
            }

        }

        /// <summary>
        /// 0 turns caching off so every paint asks RowDataNeeded directly; setting any value
        /// empties the cache and may lower its fetch step to the new size.
        /// </summary>
        public int CacheSize
        {
            get
            {
                return cache.maxCacheWindow;
            }

            set
            {
                cache.SetMaxCacheWindow(value);
            }
        }

        /// <summary>
        /// A new border shifts every column, so column positions are recomputed; row height and
        /// rows per page are recomputed only on the next resize or row-size change.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return this.borderWidth;
            }

            set
            {
                this.borderWidth = value;
                OnColumnsWidthChanged();
                Invalidate();
            }
        }

        public bool AllowMultipleSelection
        {
            get
            {
                return allowMultipleSelection;
            }

            set
            {
                allowMultipleSelection = value;
                // selectedIndices is sorted, so only the lowest selected row survives; Select also
                // raises SelectionChanged.
                if (this.selection.selectedIndices.Count > 1)
                {
                    selection.Select(this.selection.selectedIndices[0], 1);
                }
            }
        }

        public int RowCount
        {
            get { return this.rowCount; }

            set
            {
                if (value == this.rowCount)
                {
                    return;
                }
                int oldRowCount = this.rowCount;
                this.rowCount = value;
                // First row index past the whole rows on screen, e.g. topRow 10 with 20 whole rows
                // gives 30.
                int rowBelowPage = this.topRow + this.drawRuntime.wholeRowsPerPage;
                // On shrink, selected indices at or beyond the new count are dropped and every
                // cached row is discarded, so later fetches start from fresh rows.
                if (rowCount < oldRowCount)
                {
                    selection.Remove(rowCount, oldRowCount - rowCount);
                    ClearCache();
                }
                // Top row, focus and repaint are refreshed only when the old or the new count ends
                // inside the page. Example: topRow 10, 20 rows per page, count going from 100 to
                // 200 skips this block because both counts end below the visible rows.
                if (oldRowCount <= rowBelowPage || this.rowCount <= rowBelowPage)
                {
                    this.MakeValidTopRow(this.topRow);
                    this.MakeValidFocusedRow(this.focusedRow);
                    this.Invalidate();
                }
                // The scroll range follows the count in every case.
                UpdateScrollBarMaximum();
            }
        }

        public Size RowImageSize
        {
            get { return imageSize; }

            set
            {
                // The width shifts every column to the right, so column positions are recomputed;
                // the height can raise the row height. Width 0 removes the image column.
                imageSize = value;
                OnColumnsWidthChanged();
                OnRowSizeChanged();
            }
        }

        public override Font Font
        {
            get { return base.Font; }

            set
            {
                base.Font = value;
                // Font.Height is the text line height used in the row height, so a new font
                // recomputes it.
                OnRowSizeChanged();
            }
        }

        public Padding CellPadding
        {
            get { return cellPadding; }

            set
            {
                cellPadding = value;
                // Vertical padding adds to the row height; horizontal padding narrows each cell's
                // text rectangle.
                OnRowSizeChanged();
            }
        }

        public GridHeaderStyle HeaderStyle
        {
            get { return internalHeaderStyle; }

            set
            {
                // Simple and Clickable are drawn the same way and both report header clicks; only
                // None changes the layout.
                internalHeaderStyle = value;
                OnRowSizeChanged();
            }
        }

        public GridLinesOption ShowGridLines
        {
            get { return showGridLines; }

            set
            {
                // Horizontal lines add GridWidth to the row height, so the layout is recomputed.
                showGridLines = value;
                OnRowSizeChanged();
            }
        }

        public int GridWidth
        {
            get { return (int)gridPen.Width; }

            set
            {
                // Stored as the pen's float width and read back truncated to int.
                gridPen.Width = value;
                OnRowSizeChanged();
            }
        }

        public Color GridColor
        {
            get { return gridPen.Color; }

            // No repaint is requested here, so the new colour shows on the next paint of lines and
            // border.
            set { gridPen.Color = value; }
        }

        public RowSelection Selection
        {
            get { return selection; }
            // Replacing the object changes what the mouse and key handlers update and what
            // IsSelected reads when painting.
            set { selection = value; }
        }

        /// <summary>
        /// Parts left unset (null Font, empty colours) fall back to the grid's own Font, BackColor
        /// and ForeColor in DrawHeader.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public DrawStyle HeaderDrawStyle { get; set; } = new DrawStyle();                                   // defines customized the style of header row (header titles).

        #endregion --- properties ---

        #region --- drawing ---

        /// <summary>
        /// Left empty so the framework does not erase the background before painting; RedrawAll
        /// fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // At design time with no columns three sample columns are added so the designer shows
            // a layout; GetRowData also skips RowDataNeeded in design mode and generates cell
            // text.
            if (this.DesignMode && columns.Count == 0)
            {
                columns.Add("Col1", 200, HorizontalAlignment.Left);
                columns.Add("Col2", 200, HorizontalAlignment.Center);
                columns.Add("Col3", 200, HorizontalAlignment.Right);
            }
            RedrawAll(pe.Graphics);
        }

        /// <summary>
        /// Paints the header row at currentRowTop using each column's HeaderWidth, so a title whose
        /// span covers neighbouring columns is drawn across them and the covered columns are
        /// skipped. Each drawn title is followed by a vertical separator and the row ends with a
        /// bottom line when horizontal lines are on. The shared StringFormat is changed for every
        /// cell.
        /// </summary>
        private void DrawHeader(Graphics g, int currentRowTop, StringFormat format)
        {
            DrawStyle headerStyle = HeaderDrawStyle;
            Brush fillBrush = headerStyle?.FillBrush;
            if (fillBrush != null)
            {
                // The fill covers rowWidth, the image column plus the sum of column widths, not
                // the full client width.
                g.FillRectangle(fillBrush, new Rectangle(borderWidth, currentRowTop, drawRuntime.rowWidth, drawRuntime.rowHeight));
            }

            Brush textBrush = drawStyle.TextBrush;
            Brush customTextBrush = headerStyle?.TextBrush;
            if (customTextBrush != null)
            {
                textBrush = customTextBrush;
            }

            // Titles start after the image column, which has no header title of its own.
            int x = borderWidth;
            if (imageSize.Width > 0)
            {
                x += imageSize.Width;
            }

            int lineWidth = 0;
            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Horizontal)
            {
                lineWidth = (int)gridPen.Width;
            }

            int textTop = currentRowTop + cellPadding.Top;
            // Text height leaves out padding and the bottom grid line: a row of 23 with padding 1
            // and 1 and a line of 1 gives 20.
            int textHeight = drawRuntime.rowHeight - cellPadding.Vertical - lineWidth;
            int colCount = columns.Count;

            Font font = headerStyle?.Font;
            if (font == null)
            {
                font = drawStyle.Font;
            }

            for (int i = 0; i < colCount; i++)
            {
                Column col = columns[i];
                // Columns covered by a span have HeaderWidth 0; x still advances by the spanning
                // column's full HeaderWidth, so the next drawn title starts after the whole span.
                if (col.HeaderWidth == 0)
                {
                    continue;
                }

                int cellWidth = col.HeaderWidth - lineWidth;
                RectangleF textRect = new RectangleF(x + cellPadding.Left, textTop, cellWidth - cellPadding.Horizontal, textHeight);

                StringAlignment alignment = StringAlignment.Near;
                if (col.HeaderAlign == HorizontalAlignment.Center)
                    alignment = StringAlignment.Center;
                else if (col.HeaderAlign == HorizontalAlignment.Right)
                    alignment = StringAlignment.Far;

                format.LineAlignment = StringAlignment.Center;
                format.Alignment = alignment;
                g.DrawString(col.Title, font, textBrush, textRect, format);

                x += col.HeaderWidth;
                // Separator at the right edge of this header cell; drawn whatever ShowGridLines is
                // set to.
                g.DrawLine(gridPen, x, currentRowTop, x, currentRowTop + drawRuntime.rowHeight);
            }

            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Horizontal)
            {
                // Drawn lineWidth pixels above the next row so it stays inside this row's height.
                g.DrawLine(gridPen, 0, currentRowTop + drawRuntime.rowHeight - lineWidth, x, currentRowTop + drawRuntime.rowHeight - lineWidth);
            }
        }

        /// <summary>
        /// Rebuilds the control-wide drawStyle, which DrawHeader and DrawRow use as their fallback,
        /// fills the background, draws the border and clips inside it, then draws the header, the
        /// vertical grid lines down to the last visible row, and each visible row in order.
        /// </summary>
        private void RedrawAll(Graphics g)
        {
            drawStyle = new DrawStyle() { Font = Font, BackColor = BackColor, TextColor = ForeColor };
            g.FillRectangle(drawStyle.FillBrush, ClientRectangle);

            if (borderWidth > 0)
            {
                Rectangle clientRect = ClientRectangle;
                ControlPaint.DrawBorder(g, clientRect,
                    GridColor, borderWidth, ButtonBorderStyle.Solid,
                    GridColor, borderWidth, ButtonBorderStyle.Solid,
                    GridColor, borderWidth, ButtonBorderStyle.Solid,
                    GridColor, borderWidth, ButtonBorderStyle.Solid);
                clientRect.Inflate(-borderWidth, -borderWidth);
                // Clipping keeps rows and lines from painting over the border.
                g.SetClip(clientRect);
            }

            // NoWrap keeps each cell on one line; alignment is set again for every cell.
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Center;

            // One extra row covers the partly visible row at the bottom; near the end the count is
            // cut to the rows left, e.g. RowCount 25, topRow 10 and 20 whole rows give 15.
            int visibleRows = drawRuntime.wholeRowsPerPage + 1;
            if (topRow + visibleRows > rowCount)
            {
                visibleRows = rowCount - topRow;
            }

            int currentRowTop = borderWidth;
            if (internalHeaderStyle != GridHeaderStyle.None)
            {
                DrawHeader(g, currentRowTop, format);
                currentRowTop += drawRuntime.rowHeight;
            }

            // The header is already drawn, so an empty grid still shows its titles.
            if (visibleRows == 0)
            {
                return;
            }

            // One call fetches the whole visible range from the cache or the event.
            Row[] rows = GetRowData(topRow, visibleRows);
            int linesTop = currentRowTop;
            int linesBottom = linesTop + visibleRows * drawRuntime.rowHeight;

            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Vertical)
            {
                // Vertical lines start after the image column and sit at each column's right edge,
                // using Width rather than HeaderWidth, from the header bottom to the last drawn
                // row.
                int x = imageSize.Width + borderWidth;
                int lineWidth = GridWidth;
                for (int i = 0; i < columns.Count; i++)
                {
                    x += columns[i].Width;
                    g.DrawLine(gridPen, x, linesTop, x, linesBottom - lineWidth);
                }
            }

            for (int i = 0; i < visibleRows; i++)
            {
                // Focus and selection are tested with absolute row indices, i + topRow.
                DrawRow(g, rows[i], currentRowTop, format, i + topRow == focusedRow, selection.IsSelected(i + topRow));
                currentRowTop += drawRuntime.rowHeight;
            }
        }

        /// <summary>
        /// Draws one row: background from the selection style or the row's own style, the image,
        /// then one text cell per sub-item with the last sub-item widened over any columns it does
        /// not cover, the focus rectangle and the bottom grid line. A null row draws nothing,
        /// leaving the background from RedrawAll.
        /// </summary>
        private void DrawRow(Graphics g, Row r, int currentRowTop, StringFormat format, bool focused, bool selected)
        {
            if (r == null)
            {
                return;
            }

            DrawStyle rowStyle = r.DrawStyle;
            Brush fillBrush = rowStyle?.FillBrush;
            // Selection colour overrides any per-row background.
            if (selected)
            {
                fillBrush = selectionStyle.FillBrush;
            }

            if (fillBrush != null)
            {
                g.FillRectangle(fillBrush, new Rectangle(borderWidth, currentRowTop, drawRuntime.rowWidth, drawRuntime.rowHeight));
            }
            else
            {
                // With no row or selection fill the grid background is kept, to repaint a widened
                // last cell below.
                fillBrush = drawStyle.FillBrush;
            }

            int x = borderWidth;
            if (imageSize.Width > 0)
            {
                if (r.Image != null)
                {
                    // The image is scaled to RowImageSize and centred vertically by imagePosY.
                    g.DrawImage(r.Image, x, drawRuntime.imagePosY + currentRowTop, imageSize.Width, imageSize.Height);
                }
                x += imageSize.Width;
            }

            int lineWidth = 0;
            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Horizontal)
            {
                lineWidth = (int)gridPen.Width;
            }

            int textTop = currentRowTop + cellPadding.Top;
            int textHeight = drawRuntime.rowHeight - cellPadding.Vertical - lineWidth;
            int colCount = columns.Count;
            int cellCount = r.SubItems.Length;
            // Sub-items beyond the column count are not drawn.
            if (cellCount > colCount)
            {
                cellCount = colCount;
            }

            // the last cell spans all remaining columns.
            int lastCellWidth = 0;
            // Example: five columns of width 60 and three sub-items give the third cell 60 + 60 +
            // 60 = 180 pixels. With no sub-items nothing is drawn.
            if (cellCount > 0)
            {
                for (int i = cellCount - 1; i < colCount; i++)
                {
                    lastCellWidth += columns[i].Width;
                }
            }

            Brush textBrush = drawStyle.TextBrush;
            Brush customTextBrush = rowStyle?.TextBrush;
            // Selection replaces the row's own text colour.
            if (selected)
            {
                customTextBrush = selectionStyle?.TextBrush;
            }
            if (customTextBrush != null)
            {
                textBrush = customTextBrush;
            }

            Font font = rowStyle?.Font;
            if (font == null)
            {
                font = drawStyle.Font;
            }

            for (int i = 0; i < cellCount; i++)
            {
                Column col = columns[i];
                int cellWidth = col.Width;
                // Only a last cell wider than its own column is refilled before its text, clearing
                // the vertical grid lines drawn earlier across it except the one at its far right
                // edge.
                if (i == cellCount - 1 && lastCellWidth != cellWidth)
                {
                    cellWidth = lastCellWidth;
                    g.FillRectangle(fillBrush, new Rectangle(x, currentRowTop, lastCellWidth - lineWidth, drawRuntime.rowHeight - lineWidth));
                }

                // The right grid line and horizontal padding are taken from the cell width to get
                // the text width.
                RectangleF textRect = new RectangleF(x + cellPadding.Left, textTop, cellWidth - (lineWidth + cellPadding.Horizontal), textHeight);

                StringAlignment alignment = StringAlignment.Near;
                if (col.TextAlign == HorizontalAlignment.Center)
                    alignment = StringAlignment.Center;
                else if (col.TextAlign == HorizontalAlignment.Right)
                    alignment = StringAlignment.Far;

                format.LineAlignment = StringAlignment.Center;
                format.Alignment = alignment;

                string text = r.SubItems[i];
                // Null cells are drawn as empty text.
                if (text == null)
                {
                    text = "";
                }
                g.DrawString(text, font, textBrush, textRect, format);
                x += cellWidth;
            }

            if (focused)
            {
                // The focus rectangle starts at x 0 and spans the data width, stopping above the
                // bottom grid line.
                ControlPaint.DrawFocusRectangle(g, new Rectangle(0, currentRowTop, drawRuntime.rowWidth, drawRuntime.rowHeight - lineWidth), ForeColor, BackColor);
            }

            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Horizontal)
            {
                // The line ends at x, the right edge of the last drawn cell, which with a widened
                // last cell is the full data width.
                g.DrawLine(gridPen, 0, currentRowTop + drawRuntime.rowHeight - lineWidth, x, currentRowTop + drawRuntime.rowHeight - lineWidth);
            }
        }

        /// <summary>
        /// Renders the whole grid into an off-screen bitmap kept in drawRuntime, replacing the
        /// bitmap only when the client size differs.
        /// </summary>
        private void RedrawBitmap()
        {
            Bitmap bitmap = drawRuntime.bitmap;
            if (bitmap == null || bitmap.Size != ClientSize)
            {
                bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
                drawRuntime.bitmap = bitmap;
            }

            Graphics g = Graphics.FromImage(bitmap);
            RedrawAll(g);
            g.Dispose();
        }

        #endregion --- drawing ---

        // events

        public event System.EventHandler SelectionChanged;

        #region --- internal methods ---

        /// <summary>
        /// Any column property change recomputes every column position, since widths and header
        /// spans move later columns.
        /// </summary>
        internal void OnColumnChanged(Column col)
        {
            OnColumnsWidthChanged();
            Invalidate();
        }

        /// <summary>
        /// Called by RowSelection after each change; handlers run before the repaint is queued.
        /// </summary>
        internal void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, new EventArgs());
            Invalidate();
        }

        internal void OnColumnsChanged()
        {
            OnColumnsWidthChanged();
            Invalidate();
        }

        /// <summary>
        /// Three passes: place fixed columns and count AutoStretch ones; split the width left after
        /// the image column, fixed columns and both borders among the stretch columns; then give
        /// every column its header width, merging HeaderSpan columns into the first. The first
        /// pass's X values for columns after a stretch column are corrected in the second pass.
        /// </summary>
        private void OnColumnsWidthChanged()
        {
            int x = imageSize.Width;
            int stretchedCount = 0;
            foreach (Column col in columns)
            {
                col.X = x + borderWidth;
                if (col.AutoStretch)
                {
                    stretchedCount++;
                }
                else
                {
                    x += col.Width;
                }
            }

            if (stretchedCount > 0)
            {
                int remainder = ClientSize.Width - (x + borderWidth * 2);
                // Example: client width 501, border 2, no image, one fixed column of 100 and three
                // stretch columns: 501 - 104 = 397, 397 / 3 = 132 with 1 left over, so the first
                // stretch column gets 133 and the others 132.
                int newWidth = remainder / stretchedCount;
                remainder = remainder - stretchedCount * newWidth;

                int locX = imageSize.Width + borderWidth;
                foreach (Column col in columns)
                {
                    col.X = locX;
                    if (col.AutoStretch)
                    {
                        int width = newWidth;
                        if (remainder > 0)
                        {
                            width = width + 1;
                            remainder = remainder - 1;
                        }
                        col.InternalSetStretchedWidth(width);
                        col.HeaderWidth = width;
                        x = x + width;
                    }
                    // locX adds the width just stored, so the next column starts after the
                    // stretched one.
                    locX += col.Width;
                }
            }

            // A column with HeaderSpan n absorbs the widths of the next n - 1 columns and sets
            // their header widths to 0; widths 60, 80 and 40 with the first spanning 2 give header
            // widths 140, 0 and 40. A span running past the last column stops there.
            Column spanningColumn = null;
            int remainingSpan = 0;
            foreach (Column col in columns)
            {
                if (spanningColumn != null)
                {
                    col.HeaderWidth = 0;
                    spanningColumn.HeaderWidth = spanningColumn.HeaderWidth + col.Width;
                    remainingSpan--;
                    if (remainingSpan == 0) spanningColumn = null;
                }
                else
                {
                    col.HeaderWidth = col.Width;
                    if (col.HeaderSpan > 1)
                    {
                        remainingSpan = col.HeaderSpan - 1;
                        spanningColumn = col;
                    }
                }
            }

            // Used as the row background width, the header fill width and the right edge checked
            // in HitTest.
            drawRuntime.rowWidth = x;
        }

        /// <summary>
        /// Row height is the larger of the image height and the font line plus vertical padding,
        /// plus GridWidth when horizontal lines show. Example: font height 15, padding 1 and 1,
        /// grid 1, no image gives 18; client height 200 with border 1 gives 198 / 18 = 11 rows,
        /// minus 1 for the header, so 10.
        /// </summary>
        private void OnRowSizeChanged()
        {
            int fontHeight = this.Font.Height;
            int newHeight = Math.Max(imageSize.Height, fontHeight + cellPadding.Vertical);

            if (showGridLines == GridLinesOption.Both || showGridLines == GridLinesOption.Horizontal)
            {
                newHeight += GridWidth;
            }

            // This division uses the new row height; with a header the header
            // row is not counted as a data row.
            int newWholeRows = (ClientSize.Height - borderWidth * 2) / newHeight - ((internalHeaderStyle != GridHeaderStyle.None) ? 1 : 0);

            // performance optimization : no need to update all calculations and then invalidate if nothing has been changed.
            if (newHeight == drawRuntime.rowHeight & newWholeRows == drawRuntime.wholeRowsPerPage)
            {
                return;
            }

            drawRuntime.rowHeight = newHeight;
            drawRuntime.wholeRowsPerPage = newWholeRows;
            if (drawRuntime.wholeRowsPerPage < 0)
            {
                drawRuntime.wholeRowsPerPage = 0;
            }

            // Centres the image: a row of 24 with an image of 16 gives an offset of 4.
            drawRuntime.imagePosY = (newHeight - imageSize.Height) / 2;

            // A new page size can change the last valid top row.
            this.MakeValidTopRow(topRow);
            Invalidate();
            UpdateScrollBarMaximum();
        }

        /// <summary>
        /// Repaints only when the value changes and never scrolls; callers that need the row on
        /// screen call EnsureVisible after it.
        /// </summary>
        private void MakeValidFocusedRow(int newFocus)
        {
            if (newFocus >= rowCount) newFocus = -1;
            if (newFocus != focusedRow)
            {
                focusedRow = newFocus;
                Invalidate();
            }
        }

        /// <summary>
        /// Counts whole rows only, so the partly shown row under the last full one reports false.
        /// </summary>
        public bool IsRowVisible(int row)
        {
            if (row >= rowCount)
            {
                return false;
            }
            if (row < 0)
            {
                return false;
            }

            if (row >= topRow && row < topRow + drawRuntime.wholeRowsPerPage) return true;
            return false;
        }

        /// <summary>
        /// Rows past the end are clamped to the last row; with no rows nothing happens. A row above
        /// the view becomes the top row; a row below is placed on the last whole line, e.g. row 40
        /// with 20 rows per page sets the top to 21.
        /// </summary>
        public void EnsureVisible(int row)
        {
            if (row >= rowCount) row = rowCount - 1;
            if (row < 0) return;

            if (IsRowVisible(row)) return;
            if (row < topRow)
            {
                MakeValidTopRow(row);
                return;
            }
            MakeValidTopRow(row - drawRuntime.wholeRowsPerPage + 1);
        }

        /// <summary>
        /// Clamps in this order: below RowCount, then so the last page is full, then not below 0,
        /// the last step winning when all rows fit in one page: 15 rows with 20 per page give 15 -
        /// 20 = -5, stored as 0. The scroll bar is written here so it follows wheel, key and
        /// programmatic scrolling.
        /// </summary>
        private void MakeValidTopRow(int newTop)
        {
            if (newTop >= rowCount) newTop = rowCount - 1;
            if (rowCount - newTop < drawRuntime.wholeRowsPerPage) newTop = rowCount - drawRuntime.wholeRowsPerPage;
            if (newTop < 0) newTop = 0;

            if (newTop != topRow)
            {
                topRow = newTop;
                vScrollBar.Value = topRow;
                Invalidate();
            }
        }

        #region --- events ---

        /// <summary>
        /// Handlers get a start index and a count and return that many rows; with caching on, a
        /// null result or a different length counts as a failed fetch.
        /// </summary>
        public delegate Row[] RowDataHandler(int startRow, int count);

        public event RowDataHandler RowDataNeeded;

        public delegate void ColumnClickHandler(int colIndex, Column col, System.Windows.Forms.MouseEventArgs e);
        /// <summary>
        /// Raised for single and double clicks on a header cell with a real column.
        /// </summary>
        public event ColumnClickHandler ColumnHeaderClicked;

        public delegate void CellClickHandler(int rowIndex, int colIndex, System.Windows.Forms.MouseEventArgs e);
        /// <summary>
        /// Raised for single and double clicks on a data cell, with the absolute row index.
        /// </summary>
        public event CellClickHandler CellClick;

        public delegate void DragHandler(HitTestInfo hti);
        /// <summary>
        /// Raised on each mouse move with the left button held once the pointer is 6 pixels from
        /// the press on either axis, carrying the hit info taken at the press.
        /// </summary>
        public event DragHandler CellDrag;
        #endregion --- events ---

        #endregion --- internal methods ---

        #region --- private members ---

        /// <summary>
        /// Hidden when the last row index is below the page size, e.g. 15 rows with 20 per page.
        /// Otherwise Maximum is the last row and LargeChange the page, so the furthest Value the
        /// user can reach is RowCount minus the page, the same bound MakeValidTopRow applies.
        /// </summary>
        private void UpdateScrollBarMaximum()
        {
            int max = rowCount - 1;
            if (max < drawRuntime.wholeRowsPerPage)
            {
                vScrollBar.Visible = false;
                return;
            }
            vScrollBar.Maximum = max;
            vScrollBar.LargeChange = drawRuntime.wholeRowsPerPage;
            vScrollBar.Visible = true;
        }


        /// <summary>
        /// With no subscriber, in design mode, or when the event or the cache gives null, rows are
        /// generated whose cells read the row index and column index joined by an underscore, e.g.
        /// "12_0".
        /// </summary>
        private Row[] GetRowData(int startRow, int count)
        {
            Row[] arr = null;
            if (RowDataNeeded != null && !this.DesignMode)
            {
                // CacheSize 0 goes straight to the event.
                if (cache.maxCacheWindow == 0)
                {
                    arr = RowDataNeeded(startRow, count);
                }
                else
                {
                    arr = cache.InternalGetRows(startRow, count);
                }
            }
            if (arr == null)
            {
                arr = new Row[count];
                for (int i = 0; i < count; i++)
                {
                    string[] sub = new string[this.columns.Count];
                    for (int j = 0; j < this.columns.Count; j++)
                    {
                        sub[j] = string.Format("{0}_{1}", i + startRow, j);
                    }
                    Row row = new Row(null, sub);
                    arr[i] = row;

                }
            }

            return arr;
        }

        #endregion --- private members ---
        #endregion --- shared ---

        #region --- Runtime Layout Properties ---

        public int AllRowsHeight
        {
            // The header counts as one extra row: 100 rows of 18 pixels with a header give 1818.
            get { return drawRuntime.rowHeight * ((internalHeaderStyle != GridHeaderStyle.None) ? rowCount + 1 : rowCount); }
        }

        public int CurrentRowHeight
        {
            get { return drawRuntime.rowHeight; }
        }

        #endregion

        /// <summary>
        /// Recomputes stretch columns and rows per page from the current rowHeight, without the
        /// early-return check in OnRowSizeChanged, then lets top row and scroll bar follow the new
        /// page size.
        /// </summary>
        private void DetailView_Resize(object sender, EventArgs e)
        {
            OnColumnsWidthChanged();
            Invalidate();
            drawRuntime.wholeRowsPerPage = (ClientSize.Height - borderWidth * 2) / drawRuntime.rowHeight;
            if (internalHeaderStyle != GridHeaderStyle.None) drawRuntime.wholeRowsPerPage -= 1;
            if (drawRuntime.wholeRowsPerPage < 0)
            {
                drawRuntime.wholeRowsPerPage = 0;
            }

            MakeValidTopRow(topRow);
            UpdateScrollBarMaximum(); 
        }

        /// <summary>
        /// Arrow and page keys move the focus, scroll it into view and update the selection; any
        /// other key goes to the base ProcessCmdKey. Modifier bits are read before keyCode is
        /// masked down to the plain key.
        /// </summary>
        protected bool ProcessCmdKey2(ref Message msg, System.Windows.Forms.Keys keyCode)
        {
            bool ctrl = (keyCode & System.Windows.Forms.Keys.Control) != 0;
            bool shift = (keyCode & System.Windows.Forms.Keys.Shift) != 0;
            keyCode &= System.Windows.Forms.Keys.KeyCode;

            int nextIndex = focusedRow;

            if (keyCode == System.Windows.Forms.Keys.Down)
                nextIndex = nextIndex + 1;
            else if (keyCode == System.Windows.Forms.Keys.Up)
                nextIndex = nextIndex - 1;
            else if (keyCode == System.Windows.Forms.Keys.Next)
                nextIndex = nextIndex + drawRuntime.wholeRowsPerPage;
            else if (keyCode == System.Windows.Forms.Keys.Prior)
                nextIndex = nextIndex - drawRuntime.wholeRowsPerPage;
            else
                return base.ProcessCmdKey(ref msg, keyCode);

            // Clamped to the valid range; with no rows this ends at -1.
            if (nextIndex < 0) nextIndex = 0;
            if (nextIndex >= rowCount) nextIndex = rowCount - 1;

            int lastIndex = focusedRow;

            MakeValidFocusedRow(nextIndex);
            EnsureVisible(focusedRow);

            nextIndex = focusedRow;
            // Shift with an earlier focus adds the inclusive range between old and new focus, e.g.
            // 5 to 8 adds four rows, keeping other selected rows; Ctrl alone only moves the focus.
            if (allowMultipleSelection & shift & lastIndex >= 0)
            {
                int startRow = Math.Min(lastIndex, nextIndex);
                int lastRow = Math.Max(lastIndex, nextIndex);

                selection.Add(startRow, lastRow - startRow + 1);
            }
            else if (!ctrl && focusedRow >= 0)
            {
                selection.Select(focusedRow, 1);
            }
                    // clear others multiple selection if CTRL is not pressed

            return true;
        }

        /// <summary>
        /// row and column are -1 where no data row or column applies; on the header row is -1.
        /// </summary>
        public struct HitTestInfo { public int row; public int column; public HitTestLocation location; }

        /// <summary>
        /// calculate the row number and column number that the point in.
        /// </summary>
        /// <param name="pt">the point need to check.</param>
        /// <returns>the row information.</returns>
        public HitTestInfo HitTest(System.Drawing.Point pt)
        {
            // Coordinates become relative to the inside of the border; column bounds are then
            // measured from the image width without adding the border again.
            pt.X -= borderWidth;
            pt.Y -= borderWidth;

            HitTestInfo hitTestInfo = new HitTestInfo();
            // Row slot under the point with the header included; integer division truncates toward
            // zero, so a point just inside the top border also gives 0.
            int rowWithHeader = pt.Y / drawRuntime.rowHeight;

            if (internalHeaderStyle != GridHeaderStyle.None)
            {
                if (rowWithHeader == 0)
                {
                    if (pt.X > drawRuntime.rowWidth)
                    {
                        hitTestInfo.location = HitTestLocation.InClientArea;
                        hitTestInfo.row = -1;
                        hitTestInfo.column = -1;
                        return hitTestInfo;
                    }
                    else 
                    {
                        hitTestInfo.row = -1;
                        if (pt.X < imageSize.Width)
                        {
                            hitTestInfo.column = -1;
                            hitTestInfo.location = HitTestLocation.OnHeaderCell;
                            return hitTestInfo;
                        }

                        // Header cells are walked by HeaderWidth, so a point over a column covered
                        // by a span reports the spanning column.
                        int cnt = imageSize.Width;
                        for (int i = 0; i < this.columns.Count; ++i)
                        {
                            var col = columns[i];
                            cnt += col.HeaderWidth;
                            if (pt.X < cnt)
                            {
                                hitTestInfo.location = HitTestLocation.OnHeaderCell;
                                hitTestInfo.column = i;
                                return hitTestInfo;
                            }
                        }
                        hitTestInfo.location = HitTestLocation.InClientArea;
                        hitTestInfo.row = -1;
                        hitTestInfo.column = -1;
                        return hitTestInfo;
                    }
                }
                // Drops the header slot so the count is in data rows from topRow.
                rowWithHeader -= 1;
            }

            // Example: Y 50, border 1, row height 18, header shown: 49 / 18 = 2, minus the header
            // is 1, and with topRow 10 the row is 11.
            int index = rowWithHeader + topRow;
            if (index >= rowCount || pt.X > drawRuntime.rowWidth)
            {
                hitTestInfo.location = HitTestLocation.InClientArea;
                hitTestInfo.row = -1;
                hitTestInfo.column = -1;
                return hitTestInfo;
            }

            hitTestInfo.row = index;
            // Left of the first column is the image area, reported with the row but no column.
            if (pt.X < imageSize.Width)
            {
                hitTestInfo.column = -1;
                hitTestInfo.location = HitTestLocation.OnRowImage;
                return hitTestInfo;
            }

            // is it containing subitems ?
            {
                int cnt = imageSize.Width;
                for (int i = 0; i < this.columns.Count; ++i)
                {
                    var col = columns[i];
                    cnt += col.Width;
                    if (pt.X < cnt)
                    {
                        hitTestInfo.location = HitTestLocation.OnCell;
                        hitTestInfo.column = i;
                        return hitTestInfo;
                    }
                }             
            }
            hitTestInfo.location = HitTestLocation.InClientArea;
            hitTestInfo.row = -1;
            hitTestInfo.column = -1;
            return hitTestInfo;
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            // One notch with Delta 120 and MouseWheelScrollLines 3 scrolls 3 rows; positive Delta
            // moves toward the top.
            int rowsToScroll = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
            MakeValidTopRow(topRow - rowsToScroll);
            base.OnMouseWheel(e);
        }

        public enum HitTestLocation { OnCell, OnRowImage, InClientArea, OnHeaderCell }

        protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var hti = HitTest(e.Location);
            // Clicks left of the first header title give column -1 and raise nothing.
            if (hti.location == HitTestLocation.OnHeaderCell && hti.column >= 0)
            {
                var col = this.columns[hti.column];
                ColumnHeaderClicked?.Invoke(hti.column, col, e);
            }
            if (hti.location == HitTestLocation.OnCell)
            {
                CellClick?.Invoke(hti.row, hti.column, e);
            }
        }

        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hti = HitTest(e.Location);
            // Double clicks raise the same events as single clicks, so a handler sees them after
            // the single click of the same gesture.
            if (hti.location == HitTestLocation.OnHeaderCell && hti.column >= 0)
            {
                var col = this.columns[hti.column];
                ColumnHeaderClicked?.Invoke(hti.column, col, e);
            }
            if (hti.location == HitTestLocation.OnCell)
            {
                CellClick?.Invoke(hti.row, hti.column, e);
            }
        }

        private const int minDragInPixels = 6;
        /// <summary>
        /// Press point of a possible drag; null when no press is pending.
        /// </summary>
        private Point? dragStartPoint = null;
        /// <summary>
        /// Hit info taken at the press, so CellDrag reports where the drag began, not the current
        /// point.
        /// </summary>
        private HitTestInfo dragHitInfo;

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            var hti = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && hti.row >= 0)
            {
                int nextIndex = hti.row;
                int lastIndex = focusedRow;

                MakeValidFocusedRow(nextIndex);

                // MakeValidFocusedRow may store another value, so the focus actually set is read
                // back.
                nextIndex = focusedRow;    // focusrow may change the range.
                // Equality tests mean Shift or Ctrl count only when pressed alone; Ctrl+Shift
                // matches neither and acts as a plain click.
                bool shift = ModifierKeys == System.Windows.Forms.Keys.Shift;
                bool ctrl = ModifierKeys == System.Windows.Forms.Keys.Control;

                // Shift extends from the previous focus as in key handling; Ctrl adds the clicked
                // row while keeping the others.
                if (allowMultipleSelection & shift & lastIndex >= 0)
                {
                    int startRow = Math.Min(lastIndex, nextIndex);
                    int lastRow = Math.Max(lastIndex, nextIndex);
                    
                    selection.Add(startRow, lastRow - startRow + 1);
                }
                else if (allowMultipleSelection & ctrl)
                {
                    // multiple rows selection with ctrl
                    selection.Add(nextIndex, 1);
                }
                else
                {
                    // A plain click, or any click with multiple selection off, selects only the
                    // focused row.
                    selection.Select(focusedRow, 1);
                }
            }

            // drag and drop events
            if (e.Button == MouseButtons.Left)
            {
                // A drag can only start over a cell, header cell or row image, not over empty
                // area.
                if (hti.location == HitTestLocation.OnCell || hti.location == HitTestLocation.OnHeaderCell || hti.location == HitTestLocation.OnRowImage)
                {
                    dragStartPoint = e.Location;
                    dragHitInfo = hti;
                }
            }

            base.OnMouseDown(e);
            // Takes keyboard focus so arrow keys reach the grid after a click.
            Select();
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Releasing the button ends any pending drag.
            dragStartPoint = null;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Past the threshold, CellDrag fires on every further move until the button is
            // released.
            if (e.Button == MouseButtons.Left && dragStartPoint.HasValue)
            {
                var p0 = dragStartPoint.Value;
                var p1 = e.Location;
                var dx = Math.Abs(p1.X - p0.X);
                var dy = Math.Abs(p1.Y - p0.Y);
                if (dx < minDragInPixels && dy < minDragInPixels)
                    return; // still under threshold

                this.CellDrag?.Invoke(this.dragHitInfo);
            }
            base.OnMouseMove(e);
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // The scroll value maps one to one to the top row; MakeValidTopRow writes the clamped
            // value back.
            MakeValidTopRow(e.NewValue);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow and page keys with or without Shift count as input keys, so the form does not
            // use them for focus movement and KeyDown receives them; combinations with Ctrl go to
            // the base.
            Keys key = keyData & ~Keys.Shift;
            if (key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Prior || key == Keys.Next)
                return true; // to make sure keydown event is handled

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Handles Home, End, arrows and page keys the same way as ProcessCmdKey2 handles its keys;
        /// Left and Right are accepted as input keys but ignored here.
        /// </summary>
        private void SimpleDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            Keys keyCode = e.KeyCode;
            bool ctrl = e.Control || (keyCode & Keys.Control) != 0;
            bool shift = e.Shift || (keyCode & Keys.Shift) != 0;
            keyCode = keyCode & Keys.KeyCode;

            int nextIndex = focusedRow;

            if (keyCode == Keys.Home)
                nextIndex = 0;
            else if (keyCode == Keys.End)
                nextIndex = rowCount - 1;
            else if (keyCode == Keys.Down)
                nextIndex = nextIndex + 1;
            else if (keyCode == Keys.Up)
                nextIndex = nextIndex - 1;
            else if (keyCode == Keys.Next)
                nextIndex = nextIndex + drawRuntime.wholeRowsPerPage;
            else if (keyCode == Keys.Prior)
                nextIndex = nextIndex - drawRuntime.wholeRowsPerPage;
            else
                return;

            if (nextIndex < 0) nextIndex = 0;
            if (nextIndex >= rowCount) nextIndex = rowCount - 1;

            int lastIndex = focusedRow;

            MakeValidFocusedRow(nextIndex);
            EnsureVisible(focusedRow);

            nextIndex = focusedRow;
            if (allowMultipleSelection & shift & lastIndex >= 0)
            {
                int startRow = Math.Min(lastIndex, nextIndex);
                int lastRow = Math.Max(lastIndex, nextIndex);

                selection.Add(startRow, lastRow - startRow + 1);
            }
            else if (!ctrl && focusedRow >= 0)
            {
                // Without Shift and Ctrl the selection becomes just the focused row; with Ctrl the
                // selection stays as it is while the focus moves.
                selection.Select(focusedRow, 1);
            }
        }

        public void ClearCache()
        {
            // The next paint asks RowDataNeeded again for the rows it shows.
            cache.Clear();
        }

        #region Component

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the scroll bar hidden with Maximum 0 and wires its Scroll handler and the grid's
        /// Resize and KeyDown handlers; UpdateScrollBarMaximum shows it later.
        /// </summary>
        private void InitializeComponent()
        {
            this.vScrollBar = new VScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = DockStyle.Right;
            this.vScrollBar.LargeChange = 1;
            this.vScrollBar.Location = new Point(-17, 0);
            this.vScrollBar.Maximum = 0;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new Size(17, 0);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.Visible = false;
            this.vScrollBar.Scroll += new ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // SimpleDataGrid
            // 
            this.Controls.Add(this.vScrollBar);
            this.Resize += new EventHandler(this.DetailView_Resize);
            this.KeyDown += new KeyEventHandler(this.SimpleDataGrid_KeyDown);
            this.ResumeLayout(false);
        }

        #endregion

        #region Cache
        /// <summary>
        /// Holds one contiguous run of rows, from cacheStartIndex for listCache.Count rows, fetched
        /// through RowDataNeeded. InternalGetRows grows it in chunks of at least extendStep rows
        /// around each request and trims the far end to at most maxCacheWindow rows; a request too
        /// far from the run rebuilds it at the request.
        /// </summary>
        internal class Cache
        {
            private List<Row> listCache = new List<Row>();
            private int cacheStartIndex = 0;
            /// <summary>
            /// Upper limit on kept rows; 0 makes GetRowData skip the cache.
            /// </summary>
            internal int maxCacheWindow = 1000;
            /// <summary>
            /// Least number of rows fetched when the run grows; lowered to the window size when a
            /// smaller window is set.
            /// </summary>
            private int extendStep = 200;

            private SimpleDataGrid dataGrid;

            /// <summary>
            /// Set when RowDataNeeded gave no rows or another count; InternalGetRows then drops the
            /// cache and returns null, so the grid paints placeholder rows.
            /// </summary>
            private bool fetchFailed;

            internal Cache(SimpleDataGrid dataGrid)
            {
                this.dataGrid = dataGrid;
            }

            /// <summary>
            /// A wrong-sized answer returns an empty array so the list operations that follow still
            /// succeed; the failure is acted on at the end of InternalGetRows.
            /// </summary>
            private Row[] FetchRows(int start, int count)
            {
                Row[] rows = dataGrid.RowDataNeeded(start, count);
                if (rows == null || rows.Length != count)
                {
                    fetchFailed = true;
                    return new Row[0];
                }
                return rows;
            }

            internal void SetMaxCacheWindow(int val)
            {
                // Emptied first, since kept rows may exceed the new limit.
                this.Clear();
                if (this.extendStep > val) this.extendStep = val;
                this.maxCacheWindow = val;
            }

            internal void Clear()
            {
                listCache.Clear();
                cacheStartIndex = 0;
            }

            /// <summary>
            /// Removes one cached row by absolute index; later cached rows then sit one position
            /// lower.
            /// </summary>
            internal void Remove(int index)
            {
                if (index >= cacheStartIndex)
                {
                    index = index - cacheStartIndex;
                    if (index < listCache.Count) listCache.RemoveAt(index);
                }
            }

            internal Row[] InternalGetRows(int startRow, int count)
            {
                // Gathers one bit per branch taken below.
                uint flags = 0;

                if (startRow < cacheStartIndex)
                {
                    flags |= 1;
                    // Request lies more than maxCacheWindow rows ahead of the run, e.g. run at
                    // 5000 with a window of 1000 and a request at 3000, so the run is rebuilt at
                    // startRow with at least extendStep rows.
                    if (startRow + maxCacheWindow < cacheStartIndex)
                    {
                        flags |= 2;
                        int c = extendStep;
                        if (c < count)
                        {
                            flags |= 4;
                            c = count;
                        }
                        SetWindow(startRow, c);
                    }
                    else
                    {
                        // Example: run 1000 to 1999, window 1000, step 200, request 900 for 30:
                        // wantStart 700, rows 700 to 999 are fetched, the list grows to 1300 and
                        // the tail trim leaves 700 to 1699.
                        int wantStart = startRow;
                        if (wantStart >= extendStep)
                        {
                            flags |= 8;
                            wantStart = wantStart - extendStep;
                        }
                        // The tail trim below keeps maxCacheWindow rows from wantStart, so it must
                        // still reach the end of the request.
                        if (wantStart < startRow + count - maxCacheWindow)
                        {
                            wantStart = startRow + count - maxCacheWindow;
                        }
                        int wantEnd = cacheStartIndex;

                        int wantCount = wantEnd - wantStart;
                        listCache.InsertRange(0, FetchRows(wantStart, wantCount));
                        this.cacheStartIndex = wantStart;
                        if (listCache.Count > maxCacheWindow)
                        {
                            flags |= 16;
                            listCache.RemoveRange(maxCacheWindow, listCache.Count - maxCacheWindow);
                        }
                    }
                }
                else if (startRow >= cacheStartIndex + listCache.Count)
                {
                    // If the gap from the run's end to the request is larger than the window, the
                    // run is rebuilt at the request.
                    int prevmax = startRow - maxCacheWindow;
                    if (prevmax < 0) prevmax = 0;
                    if (prevmax > cacheStartIndex + listCache.Count)
                    {
                        flags |= 32;
                        SetWindow(startRow, Math.Max(this.extendStep, count));
                    }
                    else
                    {
                        // Append from the run's end up to the request's end, at least extendStep
                        // rows and not past RowCount. Example: run 0 to 999, request 1000 for 30,
                        // RowCount 5000: 200 rows are fetched and 200 dropped from the front,
                        // leaving 200 to 1199.
                        int wantMax = startRow + count;
                        if (wantMax - (cacheStartIndex + listCache.Count) < extendStep)
                        {
                            flags |= 64;
                            wantMax = cacheStartIndex + listCache.Count + extendStep;
                        }
                        int wantCount = wantMax - (cacheStartIndex + listCache.Count);
                        if (wantCount + cacheStartIndex + listCache.Count > this.dataGrid.RowCount)
                        {
                            flags |= 128;
                            wantCount = dataGrid.RowCount - (cacheStartIndex + listCache.Count);
                        }
                        if (wantCount > 0)
                        {
                            flags |= 256;
                            listCache.AddRange(FetchRows(cacheStartIndex + listCache.Count, wantCount));
                            int extra = listCache.Count - maxCacheWindow;
                            if (extra > 0)
                            {
                                flags |= 512;
                                listCache.RemoveRange(0, extra);
                                cacheStartIndex = cacheStartIndex + extra;
                            }
                        }
                        else
                        {
                            // Nothing is left to append because the run already reaches RowCount,
                            // so the run is rebuilt at the request.
                            SetWindow(startRow, count);
                        }
                    }
                }
                else
                {
                    // Request starts inside the run; only its end may need extending.
                    flags |= 1024;
                    int wantMax = startRow + count;
                    if (wantMax > cacheStartIndex + listCache.Count)
                    {
                        flags |= 2048;
                        int wantState = cacheStartIndex + listCache.Count + this.extendStep;
                        // The front trim below keeps maxCacheWindow rows up to wantState, so it must
                        // still keep startRow.
                        if (wantState > startRow + maxCacheWindow) wantState = startRow + maxCacheWindow;
                        // Example: run 0 to 999, window 1000, step 200, request 990 for 30:
                        // wantState 1200, 200 rows are fetched, then 200 are cut from the front,
                        // leaving 200 to 1199, which holds 990 to 1019.
                        if (wantState < wantMax) wantState = wantMax;
                        int wantCount = wantState - (cacheStartIndex + listCache.Count);
                        if (wantCount + cacheStartIndex + listCache.Count > this.dataGrid.RowCount)
                        {
                            flags |= 4096;
                            wantCount = dataGrid.RowCount - (cacheStartIndex + listCache.Count);
                        }
                        if (wantCount > 0)
                        {
                            flags |= 8192;
                            listCache.AddRange(FetchRows(cacheStartIndex + listCache.Count, wantCount));
                            int extra = listCache.Count - maxCacheWindow;
                            if (extra > 0)
                            {
                                flags |= 16384;
                                listCache.RemoveRange(0, extra);
                                cacheStartIndex = cacheStartIndex + extra;
                            }

                        }
                        else
                        {
                            SetWindow(startRow, count);
                        }
                    }
                }
                if (fetchFailed)
                {
                    // The flag is reset so the next call starts clean.
                    fetchFailed = false;
                    Clear();
                    return null;
                }
                // The requested slice, copied out of the list into a new array.
                return listCache.GetRange(startRow - cacheStartIndex, count).ToArray();
            }

            /// <summary>
            /// Replaces the run with count rows from start, clipped to RowCount; a start at or past
            /// RowCount leaves the run empty with cacheStartIndex at RowCount.
            /// </summary>
            private void SetWindow(int start, int count)
            {
                cacheStartIndex = start;
                int total = dataGrid.RowCount;
                
                if (cacheStartIndex > total)
                {
                    cacheStartIndex = total;
                }

                if (total < cacheStartIndex + count)
                {
                    count = total - cacheStartIndex;
                }

                listCache.Clear();

                if (cacheStartIndex < total)
                {
                    listCache.AddRange(FetchRows(cacheStartIndex, count));
                }
            }
        }
        #endregion


        #region data structures

        /// <summary>
        /// Setters of Title, alignments, Width, HeaderSpan and AutoStretch notify the owning grid
        /// once the column is in a grid; X and HeaderWidth are layout results written only by the
        /// grid.
        /// </summary>
        public class Column
        {
            // settings / options

            public object Tag { get; set; }

            private string title = "";
            private System.Windows.Forms.HorizontalAlignment textAlign = HorizontalAlignment.Left;
            private System.Windows.Forms.HorizontalAlignment headerAlign = HorizontalAlignment.Center;
            /// <summary>
            /// Used as given for fixed columns; for AutoStretch columns layout overwrites it
            /// through InternalSetStretchedWidth.
            /// </summary>
            private int width = 60;
            /// <summary>
            /// Width of the header cell; 0 for a column covered by a neighbour's span.
            /// </summary>
            private int headerWidth = 0;
            private int locationX = 0;
            private bool autoStretch = false;
            /// <summary>
            /// Number of columns this header title covers, itself included.
            /// </summary>
            private int headerSpan = 1;

            public string Title
            {
                get { return title; }

                set
                {
                    title = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            public System.Windows.Forms.HorizontalAlignment TextAlign
            {
                get { return textAlign; }

                set
                {
                    textAlign = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            public System.Windows.Forms.HorizontalAlignment HeaderAlign
            {
                get { return headerAlign; }

                set
                {
                    headerAlign = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            /// <summary>
            /// Skips the Width setter so layout does not call OnColumnChanged and start layout
            /// again from inside itself.
            /// </summary>
            internal void InternalSetStretchedWidth(int w)
            {
                this.width = w;
            }

            public int Width
            {
                get { return width; }

                set
                {
                    width = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            public int HeaderSpan
            {
                get
                {
                    return headerSpan;
                }
                set
                {
                    // 0 is stored as 1; any value of 1 or less gives the column a header cell of
                    // its own.
                    if (value == 0) value = 1;
                    headerSpan = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            // runtime properties

            public int X
            {
                // Left pixel edge, border offset included.
                get { return locationX; }
                internal set { locationX = value; }
            }

            public int HeaderWidth
            {
                get { return headerWidth; }
                internal set { headerWidth = value; }
            }

            public bool AutoStretch
            {
                get { return autoStretch; }

                set
                {
                    autoStretch = value;
                    if (detailView != null) detailView.OnColumnChanged(this);
                }
            }

            // internals

            private SimpleDataGrid detailView;
            /// <summary>
            /// Set when the column is added to a ColumnList; while null, setters notify nobody.
            /// </summary>
            internal SimpleDataGrid DetailView { get { return detailView; } set { detailView = value; } }
        }

        /// <summary>
        /// Wraps a List&lt;Column&gt;; Add and Insert attach the column to the grid, and every
        /// change asks the grid to lay out again and repaint.
        /// </summary>
        public class ColumnList :IEnumerable<Column>, System.Collections.IEnumerable, IList<Column>, ICollection<Column>
        {
            private SimpleDataGrid detailView;
            private List<Column> list = new List<Column>();

            internal ColumnList(SimpleDataGrid view)
            {
                detailView = view;
            }

            public void Add(string title)
            {
                // Default width 100 with right-aligned text; the header stays centred, the Column
                // default.
                Add(title, 100, HorizontalAlignment.Right);
            }

            public void Add(string title, int width)
            {
                Add(title, width, HorizontalAlignment.Right);
            }

            public void Add(string title, int width, HorizontalAlignment alignment)
            {
                // The initializer sets properties before the column belongs to a grid, so they
                // raise nothing; the one layout pass comes from Add(Column).
                Add(new Column()
                {
                    Title = title,
                    Width = width,
                    TextAlign = alignment
                });
            }

            #region IList<T>
            public int IndexOf(Column item)
            {
                return list.IndexOf(item);
            }

            public void Insert(int index, Column item)
            {
                list.Insert(index, item);
                // Attached before the grid recomputes, so later property changes on the column are
                // reported.
                item.DetailView = detailView;
                OnColumnsChanged();
            }

            public void RemoveAt(int index)
            {
                list.RemoveAt(index);
                OnColumnsChanged();
            }

            public Column this[int index]
            {
                get { return list[index]; }
                set { list[index] = value; OnColumnsChanged(); }
            }

            public void Add(Column item)
            {
                list.Add(item);
                item.DetailView = detailView;
                OnColumnsChanged();
            }

            public void Clear()
            {
                list.Clear();
                OnColumnsChanged();
            }

            public bool Contains(Column item)
            {
                return list.Contains(item);
            }

            public void CopyTo(Column[] array, int arrayIndex)
            {
                list.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return list.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public bool Remove(Column item)
            {
                if (!list.Remove(item))
                    return false;

                OnColumnsChanged();
                return true;
            }

            IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
            {
                return list.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return list.GetEnumerator();
            }
            #endregion


            private void OnColumnsChanged()
            {
                detailView.OnColumnsChanged();
            }
        }

        /// <summary>
        /// ExpandableObjectConverter lets the property grid expand HeaderDrawStyle into its
        /// members. Brushes are built lazily from the colours and dropped when a colour changes; an
        /// empty colour gives a null brush, which the drawing code reads as "use the grid default".
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public class DrawStyle
        {
            private Color textColor = Color.Empty;
            private Color backColor = Color.Empty;
            private Brush textBrush = null;
            private Brush fillBrush = null;

            public System.Drawing.Font Font { get; set; } = null;

            public Color TextColor
            {
                get
                {
                    return this.textColor;
                }

                set
                {
                    // The same colour keeps the cached brush.
                    if (textColor == value)
                        return;

                    this.textColor = value;
                    textBrush = null;
                }
            }

            public Color BackColor
            {
                get
                {
                    return this.backColor;
                }

                set
                {
                    if (backColor == value)
                        return;

                    this.backColor = value;
                    fillBrush = null;
                }
            }

            public Brush TextBrush
            {
                get
                {
                    if (textBrush == null && textColor != Color.Empty)
                    {
                        textBrush = new SolidBrush(textColor);
                    }
                    return textBrush;
                }
            }
            public Brush FillBrush
            {
                get
                {
                    if (fillBrush == null && backColor != Color.Empty)
                    {
                        fillBrush = new SolidBrush(backColor);
                    }
                    return fillBrush;
                }
            }
        }

        /// <summary>
        /// Layout numbers shared by painting, hit testing, scrolling and key handling.
        /// </summary>
        private class DrawRuntime
        {
            internal int rowWidth;
            /// <summary>
            /// Rows that fit entirely below the header; both places that compute it clamp it at 0.
            /// </summary>
            internal int wholeRowsPerPage;
            internal int imagePosY;
            internal Bitmap bitmap;
            /// <summary>
            /// Starts at 1 so divisions by rowHeight have a non-zero divisor before the first
            /// layout.
            /// </summary>
            internal int rowHeight = 1;
        }


        /// <summary>
        /// SubItems may be shorter than the column list; the last one is then widened over the
        /// remaining columns.
        /// </summary>
        public class Row
        {
            private Image image;
            private string[] subItems;

            public DrawStyle DrawStyle { get; set; }

            public Row(Image image, string[] subItems)
            {
                this.image = image;
                this.subItems = subItems;
            }

            public Row(string[] subItems)
            {
                this.subItems = subItems;
                this.image = null;
            }

            public Image Image
            {
                get { return image; }

                set { image = value; }
            }

            public string[] SubItems
            {
                get { return subItems; }
            }
        }

        /// <summary>
        /// Keeps selected row indices ascending and without duplicates, which lets IsSelected and
        /// Remove use BinarySearch; each change calls the grid to raise SelectionChanged and
        /// repaint.
        /// </summary>
        public class RowSelection
        {
            private SimpleDataGrid dataGrid;

            internal List<int> selectedIndices = new List<int>();

            internal RowSelection(SimpleDataGrid dataGrid)
            {
                this.dataGrid = dataGrid;
            }

            public int[] Indices
            {
                get { return selectedIndices.ToArray(); }
            }

            public int SelectedIndex
            {
                get
                {
                    if (selectedIndices.Count == 0) return -1;
                    return selectedIndices[0];
                }
            }

            /// <summary>
            /// Negative starts are clipped to 0 with the count shortened: start -3 with count 5
            /// gives 0 and 1. The upper end is not limited to RowCount.
            /// </summary>
            private int[] MakeRange(int startRow, int count)
            {
                if (startRow < 0)
                {
                    count -= (0 - startRow);
                    startRow = 0;
                }

                if (count < 0) count = 0;
                int[] items = new int[count];

                for (int i = 0; i < count; ++i)
                {
                    items[i] = i + startRow;
                }

                return items;
            }

            public void Clear()
            {
                // Count 0 empties the list and still raises SelectionChanged.
                Select(0, 0);
            }

            public void Select(int startRow, int count)
            {
                selectedIndices.Clear();
                if (count > 0)
                {
                    selectedIndices.AddRange(MakeRange(startRow, count));
                }

                dataGrid.OnSelectionChanged();
            }

            public void Add(int startRow, int count)
            {
                // Removing the range first prevents duplicates and leaves a gap where the whole
                // range fits, so the search below misses and ~index is the insertion point.
                // SelectionChanged may fire twice: from Remove when something was removed, and
                // here.
                Remove(startRow, count);

                var index = this.selectedIndices.BinarySearch(startRow);
                if (index < 0)
                {
                    selectedIndices.InsertRange(~index, MakeRange(startRow, count));
                }

                dataGrid.OnSelectionChanged();
            }

            public void Remove(int startRow, int count)
            {
                // Finds the first index not below startRow and removes the run below startRow +
                // count: list 2, 5, 6, 9 with Remove(4, 3) removes 5 and 6. Nothing removed means
                // no event.
                var lastRow = startRow + count;

                int index = selectedIndices.BinarySearch(startRow);
                if (index < 0)
                    index = ~index;

                var index0 = index;

                int remCount = 0;
                for (; index < selectedIndices.Count; ++index)
                {
                    if (selectedIndices[index] < lastRow)
                        remCount += 1;
                    else
                        break;
                }

                if (remCount > 0)
                {
                    selectedIndices.RemoveRange(index0, remCount);
                    dataGrid.OnSelectionChanged();
                }
            }

            public bool IsSelected(int row)
            {
                // A hit means selected; the sorted list makes this a binary search.
                var index = this.selectedIndices.BinarySearch(row);
                return (index >= 0);
            }
        }

        /// <summary>
        /// None hides the header; the other two are drawn alike.
        /// </summary>
        public enum GridHeaderStyle { None, Simple, Clickable }

        /// <summary>
        /// Flag values: Both is Horizontal combined with Vertical.
        /// </summary>
        public enum GridLinesOption { None = 0, Horizontal = 0x01, Vertical = 0x02, Both = 0x03 }
        #endregion

    }
}
