/*
 * A virtual-mode grid control that stores no cell text itself: it paints only the rows in view and
 * asks the RowDataNeeded event for them, either directly or through a sliding Cache window. Nested
 * helpers (ColumnList, Column, RowSelection, Cache) each hold a reference to the grid and call its
 * internal notification methods, which recompute layout and invalidate. Layout values live in
 * DrawRuntime. OnRowSizeChanged and the resize handler recompute them, and every change to topRow
 * or focusedRow passes through MakeValidTopRow or MakeValidFocusedRow, which clamp against
 * rowCount and the page size. Painting goes OnPaint, then RedrawAll, then the header, then each
 * row, then the vertical lines. Keyboard, mouse, wheel and scrollbar input all end in those same
 * clamp methods and in the selection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace Taltevan.C3
{

	public class SimpleDataGrid : Control
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Ordered columns. The image width plus the sum of their widths gives
		/// DrawRuntime.rowWidth.
		/// </summary>
		private ColumnList columns;
		/// <summary>
		/// Total number of virtual rows. The text for them comes from RowDataNeeded and is not held
		/// here.
		/// </summary>
		private int rowCount;
		private RowSelection selection;
		/// <summary>
		/// Index of the first data row drawn below the header. MakeValidTopRow keeps it within 0 to
		/// rowCount minus wholeRowsPerPage whenever the rows overfill the page.
		/// </summary>
		private int topRow;

		/// <summary>
		/// A width of 0 means no image column; the height acts as a minimum row height.
		/// </summary>
		private Size imageSize = new Size(0, 0);
		private Padding cellPadding = new Padding( 1, 1, 1, 1);
		private Color selectedBackColor = Color.FromKnownColor(KnownColor.Highlight);
		private Color selectedTextColor = Color.FromKnownColor(KnownColor.HighlightText);
		/// <summary>
		/// -1 means no row has focus.
		/// </summary>
		private int focusedRow = -1;
		private GridLinesOption showGridLines = GridLinesOption.Both;
		private GridHeaderStyle internalHeaderStyle = GridHeaderStyle.Simple;
		/// <summary>
		/// The pen width is used both as line thickness and as the pixels reserved for lines in row
		/// height and cell width.
		/// </summary>
		private Pen gridPen = new Pen(Color.FromKnownColor(KnownColor.HighlightText),1);
		/// <summary>
		/// Layout values derived from font, padding, image size, grid lines and client size; read
		/// by painting, hit testing and scrolling.
		/// </summary>
		private DrawRuntime drawRuntime = new DrawRuntime();

		/// <summary>
		/// The helpers must exist before InitializeComponent, and InitializeComponent must create
		/// the scrollbar before OnRowSizeChanged, which ends in UpdateScrollBarMaximum and may
		/// touch vScrollBar.
		/// </summary>
		public SimpleDataGrid()
		{
			columns = new ColumnList(this);
			selection = new RowSelection(this);
			cache = new Cache(this);
			this.InitializeComponent();
			// Together with the empty OnPaintBackground, this makes RedrawAll paint the whole
			// client area in one double-buffered pass.
			this.SetStyle(ControlStyles.UserPaint |
				ControlStyles.Selectable |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			this.OnRowSizeChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// rowHeight starts at 1 so the divisions in the resize handler and HitTest never divide by
		/// zero, and so the first OnRowSizeChanged sees a change and applies real values. rowWidth
		/// is the image width plus all column widths, and imagePosY is the offset that centres the
		/// image vertically in a row.
		/// </summary>
		private class DrawRuntime
		{
			internal int rowHeight = 1;
			internal int rowWidth;
			internal int wholeRowsPerPage;
			internal int imagePosY;
			internal Bitmap bitmap;
		}

		public ColumnList Columns => this.columns;

		/// <summary>
		/// Goes through MakeValidTopRow, so the stored value may differ from the one set; with 50
		/// rows and 20 whole rows per page, setting 45 gives 30.
		/// </summary>
		public int TopRow {
			get{
				return this.topRow;
			}
			set{
				if( value == this.topRow ) {
					return;
				}
				this.MakeValidTopRow( value );
			}
		}
		/// <summary>
		/// Values at or above RowCount become -1 (no focus); the setter keeps negative values as
		/// given.
		/// </summary>
		public int FocusedRow {
			get{
				return this.focusedRow;
			}
			set
			{
				MakeValidFocusedRow( value );
			}
		}
		/// <summary>
		/// Zero makes GetRowData call RowDataNeeded directly; any set empties the cache and may
		/// lower its extension step.
		/// </summary>
		public int CacheSize
		{
			get
			{
				return this.cache.maxCacheWindow;
			}
			set
			{
				this.cache.SetMaxCacheWindow(value);
			}
		}


		/// <summary>
		/// When the count shrinks, selected indices at or past the new count are dropped and the
		/// cache is emptied because its rows may describe removed data. The view is reclamped and
		/// repainted only if the old or new count does not reach past the last whole visible row.
		/// With topRow 0 and 20 whole rows, 100 to 150 skips that step, but 10 to 15 repaints.
		/// </summary>
		public int RowCount
		{
			get => this.rowCount;
			set {
				if( value == this.rowCount )
				{
					return;
				}

				int rowCountOld = this.rowCount;
				this.rowCount = value;

				int oldLastVisible = this.topRow + this.drawRuntime.wholeRowsPerPage;
				if( this.rowCount < rowCountOld ) {
					this.selection.Remove( this.rowCount, rowCountOld-this.rowCount );
					this.ClearCache();
				}
				if( rowCountOld <= oldLastVisible || this.rowCount <= oldLastVisible) {
					MakeValidTopRow( this.topRow );
					MakeValidFocusedRow( this.focusedRow );
					Invalidate();
				}
				this.UpdateScrollBarMaximum();
			}
		}

		/// <summary>
		/// The width changes rowWidth and cell positions, and the height can raise the row height.
		/// </summary>
		public Size RowImageSize
		{
			get => this.imageSize;
			set
			{
				this.imageSize = value;
				this.OnColumnsWidthChanged();
				this.OnRowSizeChanged();
			}
		}

		/// <summary>
		/// Row height is derived from Font.Height, so a new font redoes the layout.
		/// </summary>
		public override Font Font {
			get => base.Font;
			set {
				base.Font = value;
				this.OnRowSizeChanged();
			}
		}

		public Padding CellPadding {
			get => this.cellPadding;
			set {
				this.cellPadding = value;
				this.OnRowSizeChanged();
			}
		}

		public GridHeaderStyle HeaderStyle {
			get => this.internalHeaderStyle;
			set {
				this.internalHeaderStyle = value;
				this.OnRowSizeChanged();
			}
		}

		public GridLinesOption ShowGridLines {
			get => this.showGridLines;
			set {
				this.showGridLines = value;
				this.OnRowSizeChanged();
			}
		}
		/// <summary>
		/// The pen width is a float and is truncated to an int here.
		/// </summary>
		public int GridWidth
		{
			get => (int) this.gridPen.Width;
			set {
				this.gridPen.Width = value;
				this.OnRowSizeChanged();
			}
		}

		/// <summary>
		/// Only the pen colour changes, so no relayout is done; the new colour shows at the next
		/// paint.
		/// </summary>
		public Color GridColor
		{
			get => this.gridPen.Color;
			set {
				this.gridPen.Color = value;
			}
		}

		public RowSelection Selection {
			get => this.selection;
			set {
				this.selection = value;
			}
		}

		/// <summary>
		/// The scrollbar stays hidden until UpdateScrollBarMaximum finds more rows than fit, and
		/// that method also sets LargeChange to the page size.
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
			this.vScrollBar.Scroll += this.vScrollBar_Scroll;
			// 
			// SimpleDataGrid
			// 
			this.Controls.Add(this.vScrollBar);
			this.Resize += this.DetailView_Resize;
			this.KeyDown += this.SimpleDataGrid_KeyDown;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// RedrawAll fills the background itself, so no separate erase happens before the buffered
		/// paint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
		}

		/// <summary>
		/// In the designer an empty grid gets three sample columns, added to the real collection,
		/// so the layout can be seen.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			//in design mode, we draw some dummy headers if there are none
			if( this.DesignMode )
			{
				if(columns.Count == 0) {
					columns.Add("Col1", 200, HorizontalAlignment.Left);
					columns.Add("Col2", 200, HorizontalAlignment.Center);
					columns.Add("Col3", 200, HorizontalAlignment.Right);
				}
			}
			this.RedrawAll(pe.Graphics);
		}

		/// <summary>
		/// Draws the column titles in one row at currentRowTop, using the same cell geometry as
		/// DrawRow so the titles sit over their cells. With a 16 px image, padding 1 and a line
		/// width of 1, a 100 px first column gets a text box at x 17 and 97 px wide, and the next
		/// column starts at x 116.
		/// </summary>
		private void DrawHeader(Graphics g, int currentRowTop, StringFormat format)
		{
			// calculate template and shared column positions
			int imageSpaceWidth = 0;
			if( this.imageSize.Width > 0 )
			{
				imageSpaceWidth += this.imageSize.Width;
			}

			int gridLineWidth = 0;
			if (this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Horizontal)
			{
				gridLineWidth = (int) this.gridPen.Width;
			}

			int rowTop = currentRowTop+this.cellPadding.Top;
			// The text box height leaves out the top and bottom padding and the horizontal line at
			// the bottom of the row.
			int sequentialColHeight = this.drawRuntime.rowHeight-this.cellPadding.Vertical-gridLineWidth;
			int colCount = this.columns.Count;

			var txtBrush = new SolidBrush(this.ForeColor);

			for(int i = 0; i < colCount; ++i)
			{
				var column = this.columns[i];
				string title = column.Title;

				// The line width is reserved at the right end of each column before padding is
				// taken off.
				int colWidthClient = column.Width-gridLineWidth;

				RectangleF colBoundsF = new RectangleF(imageSpaceWidth+this.cellPadding.Left, rowTop,
					colWidthClient-this.cellPadding.Horizontal, sequentialColHeight);

				var align = column.TextAlign;
				StringAlignment sa = StringAlignment.Near;
				if( align == HorizontalAlignment.Center )
				{
					sa = StringAlignment.Center;
				}
				else if( align == HorizontalAlignment.Right )
				{
					sa = StringAlignment.Far;
				}
				format.Alignment = sa;

				g.DrawString(title, this.Font, txtBrush, colBoundsF, format);

				imageSpaceWidth += column.Width;
			}

			// The underline spans only the image area plus the columns, not the full client width.
			if (this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Horizontal)
			{
				g.DrawLine(this.gridPen, 0, currentRowTop+this.drawRuntime.rowHeight-gridLineWidth,
					imageSpaceWidth, currentRowTop+this.drawRuntime.rowHeight-gridLineWidth);
			}
		}

		/// <summary>
		/// Steps run in this order: background, header, rows, then vertical lines last so they lie
		/// over row fills. One row more than wholeRowsPerPage is requested for a partly visible
		/// last row, clipped to the rows left: with 25 rows, topRow 10 and 20 whole rows, 21
		/// becomes 15.
		/// </summary>
		private void RedrawAll(Graphics g)
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.Alignment = StringAlignment.Center;

			g.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);

			int numVisibleRows = this.drawRuntime.wholeRowsPerPage + 1;  ////+1 to give for partially visible row at end
			if (this.topRow + numVisibleRows > this.rowCount)
			{
				numVisibleRows = this.rowCount - this.topRow;
			}

			// Acts as the running y position; after the row loop it marks the bottom of the last
			// drawn row, which sets the length of the vertical lines.
			int headerHeight = 0;
			if (this.internalHeaderStyle != GridHeaderStyle.None)
			{
				this.DrawHeader(g, headerHeight, format);
				headerHeight += this.drawRuntime.rowHeight;
			}

			// Reached when the grid is empty, so only the background and header are drawn and the
			// vertical lines are skipped too.
			if (numVisibleRows == 0)
			{
				//nothing more to draw, leave background color on whole thing
				return;
			}

			// Always returns exactly numVisibleRows entries, using placeholder rows when real data
			// is unavailable.
			Row[] visibleRows = GetRowData(this.topRow, numVisibleRows);

			for(int i = 0; i < numVisibleRows; ++i)
			{
				Row currentRow = visibleRows[i];
				// Focus and selection are checked by absolute row index, which is the loop index
				// plus topRow.
				this.DrawRow(g, currentRow, headerHeight , format, i + this.topRow == this.focusedRow, this.selection.IsSelected(i+this.topRow) );
				headerHeight += this.drawRuntime.rowHeight;
			}

			// One line at each column's right edge, starting after the image area: with no image
			// and widths 100 and 80, lines fall at x 100 and 180. Each stops one pen width above
			// the bottom of the last row.
			if (this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Vertical)
			{
				int left = this.imageSize.Width;
				int penHalf = this.GridWidth;

				for(int i = 0; i < this.columns.Count; ++i) {

					var col = this.columns[i];
					left += col.Width;

					g.DrawLine(this.gridPen, left, 0, left, headerHeight-penHalf);
				}
			}
		}

		/// <summary>
		/// A selected fill takes priority over the row's own BackgroundColor, and Transparent means
		/// no fill, so the RedrawAll background shows. Fills span rowWidth, not the client width.
		/// </summary>
		private void DrawRow(Graphics g, Row r, int currentRowTop, StringFormat format, bool focused, bool selected)
		{
			if(selected)
			{
				g.FillRectangle(new SolidBrush(this.selectedBackColor), new Rectangle(0,
					currentRowTop, this.drawRuntime.rowWidth, this.drawRuntime.rowHeight));
			}
			else if(r.BackgroundColor != Color.Transparent){
				g.FillRectangle(new SolidBrush(r.BackgroundColor), new Rectangle(0,
					currentRowTop, this.drawRuntime.rowWidth, this.drawRuntime.rowHeight));
			}

			int imageSpaceWidth = 0;
			if(this.imageSize.Width > 0)
			{
				// The image is scaled to RowImageSize and centred with imagePosY. Without an image
				// the space is still reserved, so cells stay aligned.
				if( r.Image != null && this.imageSize.Width > 0 )
				{
					g.DrawImage(r.Image, imageSpaceWidth, this.drawRuntime.imagePosY + currentRowTop, this.imageSize.Width, this.imageSize.Height);
				}
				imageSpaceWidth += this.imageSize.Width;
			}

			int penHalf = 0;
			if( this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Horizontal )
			{
				penHalf = (int) this.gridPen.Width;
			}

			int rowTop = currentRowTop+this.cellPadding.Top;
			int sequentialColHeight = this.drawRuntime.rowHeight-this.cellPadding.Vertical-penHalf;
			int colCount = this.columns.Count;
			// A row with fewer SubItems than columns leaves the remaining cells blank; extra
			// SubItems are not drawn.
			if( colCount > r.SubItems.Length)
			{
				colCount = r.SubItems.Length;
			}

			var txtBrush = selected ? new SolidBrush(this.selectedTextColor) : new SolidBrush(this.ForeColor);

			for(int i = 0; i < colCount; ++i)
			{
				var column = this.columns[i];
				string txt = r.SubItems[i];

				int colWidthClient = column.Width-penHalf;

				RectangleF colBoundsF = new RectangleF(imageSpaceWidth+this.cellPadding.Left, rowTop,
					colWidthClient-this.cellPadding.Horizontal, sequentialColHeight);

				var align = column.TextAlign;
				StringAlignment sa = StringAlignment.Near;
				if( align == HorizontalAlignment.Center )
				{
					sa = StringAlignment.Center;
				}
				else if( align == HorizontalAlignment.Right )
				{
					sa = StringAlignment.Far;
				}
				format.Alignment = sa;

				g.DrawString(txt, this.Font, txtBrush, colBoundsF, format);

				imageSpaceWidth += column.Width;
			}

			// Drawn after the text so it lies on top; its height leaves out the horizontal grid
			// line.
			if(focused)
			{
				ControlPaint.DrawFocusRectangle(g, new Rectangle(0, currentRowTop,
					drawRuntime.rowWidth, drawRuntime.rowHeight-penHalf), this.ForeColor, this.BackColor);
			}

			//disabled means no lines
			if( this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Horizontal )
			{
				g.DrawLine(this.gridPen, 0, currentRowTop+this.drawRuntime.rowHeight-penHalf,
					imageSpaceWidth, currentRowTop+drawRuntime.rowHeight-penHalf);
			}
		}

		private void RedrawBitmap()
		{
			Bitmap bmp = this.drawRuntime.bitmap;
			if( bmp == null || bmp.Size != this.ClientSize )
			{
				Size clientSize = this.ClientSize;
				bmp = new Bitmap(clientSize.Width, this.ClientSize.Height);
				this.drawRuntime.bitmap = bmp;
			}

			Graphics g = Graphics.FromImage(bmp);

			RedrawAll(g);

			g.Dispose();
		}

		/// <summary>
		/// A change to any column property (title, alignment, width) recomputes rowWidth and
		/// repaints.
		/// </summary>
		internal void OnColumnChanged(Column col)
		{
			this.OnColumnsWidthChanged();
			Invalidate();
		}

		/// <summary>
		/// Raised through OnSelectionChanged; one RowSelection.Add can raise it twice, once from
		/// its inner Remove and once itself.
		/// </summary>
		public event System.EventHandler SelectionChanged;

		internal void OnSelectionChanged()
		{
			if(this.SelectionChanged != null)
			{
				this.SelectionChanged(this, new EventArgs());
			}
			Invalidate();
		}
		internal void OnColumnsChanged()
		{
			this.OnColumnsWidthChanged();
			Invalidate();
		}
		/// <summary>
		/// rowWidth is the image width plus all column widths, for example 16 + 100 + 80 = 196. Row
		/// fills, the focus rectangle and HitTest bounds all use it.
		/// </summary>
		private void OnColumnsWidthChanged()
		{
			int width = this.imageSize.Width;
			foreach(var column in this.columns)
			{
				width += column.Width;
			}

			this.drawRuntime.rowWidth = width;
		}
		/// <summary>
		/// rowHeight is the larger of image height and font height plus vertical padding, plus the
		/// pen width when horizontal lines show. With font 13, padding 1 and pen 1 that gives 16. A
		/// 200 px client then holds 12 rows, and one goes to the header, leaving 11 whole data
		/// rows. When neither value changes it returns early, so no repaint or scrollbar update
		/// happens.
		/// </summary>
		private void OnRowSizeChanged()
		{
			int textHeight = this.Font.Height;
			int rowHeight = Math.Max(this.imageSize.Height, textHeight+this.cellPadding.Vertical);
			if( this.showGridLines == GridLinesOption.Both || this.showGridLines == GridLinesOption.Horizontal)
			{
				rowHeight += this.GridWidth;
			}

			int rowsPerPage = this.ClientSize.Height/rowHeight;
			int wholeRowsPerPage = this.internalHeaderStyle == GridHeaderStyle.None ? 0 : 1;
			wholeRowsPerPage = rowsPerPage - wholeRowsPerPage;

			//don't invalidate what you don't have to
			if( rowHeight == this.drawRuntime.rowHeight && wholeRowsPerPage == this.drawRuntime.wholeRowsPerPage )
			{
				return;
			}
			this.drawRuntime.rowHeight = rowHeight;
			this.drawRuntime.wholeRowsPerPage = wholeRowsPerPage;
			if (this.drawRuntime.wholeRowsPerPage < 0)
			{
				this.drawRuntime.wholeRowsPerPage = 0;
			}
			this.drawRuntime.imagePosY = (rowHeight-this.imageSize.Height)/2;

			// A new page size can change the largest allowed topRow.
			MakeValidTopRow( this.topRow );

			Invalidate();
			this.UpdateScrollBarMaximum();
		}

		/// <summary>
		/// An index at or past rowCount clears focus instead of clamping; repaints only when the
		/// value changes.
		/// </summary>
		private void MakeValidFocusedRow(int newFocus)
		{
			if( newFocus >= rowCount )
			{
				newFocus = -1;
			}

			if( newFocus != this.focusedRow )
			{
				this.focusedRow = newFocus;
				Invalidate();
			}
		}

		/// <summary>
		/// Only whole rows count, so the partly visible row at the bottom returns false and
		/// EnsureVisible will scroll it fully into view.
		/// </summary>
		public bool IsRowVisible(int row)
		{
			if( row >= this.rowCount )
			{
				return false;
			}

			if( row < 0 )
			{
				return false;
			}

			if ( row >= this.topRow && row < this.topRow+this.drawRuntime.wholeRowsPerPage ) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Indices past the end snap to the last row; negative ones, including every call on an
		/// empty grid, do nothing. A row above the view becomes the top row, and a row below
		/// becomes the bottom one: with 20 whole rows, row 45 gives topRow 26.
		/// </summary>
		public void EnsureVisible(int row)
		{
			if( row >= rowCount )
			{
				row = rowCount-1;
			}

			if( row < 0 )
			{
				return;
			}

			if( this.IsRowVisible( row ) )
			{
				return;
			}

			if( row < this.topRow )
			{
				this.MakeValidTopRow( row );
				return;
			}

			this.MakeValidTopRow( row - this.drawRuntime.wholeRowsPerPage + 1 );
		}

		/// <summary>
		/// Clamps in order: not past the last row, then back far enough to fill the page, then not
		/// below 0. With 50 rows and 20 whole rows, 45 becomes 30; with 5 rows any value becomes 0.
		/// The scrollbar thumb follows every change.
		/// </summary>
		private void MakeValidTopRow(int newTop) {
			if(newTop >= this.rowCount)
			{
				newTop = this.rowCount-1;
			}
			
			//fill window if possible
			if( this.rowCount - newTop < this.drawRuntime.wholeRowsPerPage )
			{
				newTop = this.rowCount-this.drawRuntime.wholeRowsPerPage;
			}
			
			if( newTop < 0 )
			{
				newTop = 0;
			}
			
			if( newTop != this.topRow )
			{
				this.topRow = newTop;
				this.vScrollBar.Value = this.topRow;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Hidden when all rows fit. Otherwise, with LargeChange equal to the page, the highest
		/// value the thumb can reach is Maximum minus LargeChange plus 1, which matches
		/// MakeValidTopRow's limit: 50 rows and 20 per page give Maximum 49 and top value 30.
		/// </summary>
		private void UpdateScrollBarMaximum() {
			int newMax = this.rowCount-1;
			if( newMax < this.drawRuntime.wholeRowsPerPage )
			{
				this.vScrollBar.Visible = false;
				return;
			}
			this.vScrollBar.Maximum = newMax;
			this.vScrollBar.LargeChange = this.drawRuntime.wholeRowsPerPage;
			this.vScrollBar.Visible = true;
		}

		/// <summary>
		/// A handler must return exactly count rows starting at startRow; a null or wrong-length
		/// array counts as failure.
		/// </summary>
		public delegate Row[] RowDataHandler(int startRow, int count);

		public event RowDataHandler RowDataNeeded;

		/// <summary>
		/// Without a handler, in the designer, or when the fetch fails, it builds placeholder rows
		/// whose cells read "row.column", so row 12, column 2 shows 12.2.
		/// </summary>
		private Row[] GetRowData(int startRow, int count)
		{
			Row[] result = null;
			if (this.RowDataNeeded != null && !this.DesignMode)
			{
				//no cache
				if(this.cache.maxCacheWindow == 0)
				{
					result = this.RowDataNeeded(startRow, count);
				}
				else
				{
					result = this.cache.InternalGetRows(startRow, count);
				}
				
				if( result == null || result.Length != count)
				{
					result = null;
				}
			}

			//just create something, as a placeholder
			if( result == null )
			{
				result = new Row[count];
				for(int i = 0; i < count; ++i)
				{
					var subItems = new string[this.columns.Count];
					for(int j = 0; j < this.columns.Count; ++j)
					{
						subItems[j] = string.Format("{0}.{1}", i + startRow, j);
					}
					var row = new Row(null, subItems);
					result[i] = row;
				}
			}
			return result;
		}

		/// <summary>
		/// Includes one extra row height for the header, for example 16 * (50 + 1) = 816.
		/// </summary>
		public int AllRowsHeight
		{
			get
			{
				int header = this.internalHeaderStyle == GridHeaderStyle.None ? 0 : 1;
				return this.drawRuntime.rowHeight*(this.rowCount+header);
			}
		}

		/// <summary>
		/// Row height does not depend on the control size, so only the page size is recomputed
		/// here, with the same header deduction and floor of 0 as in OnRowSizeChanged.
		/// </summary>
		private void DetailView_Resize(object sender, EventArgs e) {
			this.drawRuntime.wholeRowsPerPage = this.ClientSize.Height/this.drawRuntime.rowHeight - (this.internalHeaderStyle == GridHeaderStyle.None ? 0 : 1);
			if (this.drawRuntime.wholeRowsPerPage < 0)
			{
				this.drawRuntime.wholeRowsPerPage = 0;
			}
			this.MakeValidTopRow( this.topRow );
			this.UpdateScrollBarMaximum();
		}

		protected bool ProcessCmdKey2(ref Message msg, Keys keyCode)
		{
			bool control = (keyCode & Keys.Control) != 0;
			bool shift = (keyCode & Keys.Shift) != 0;
			keyCode &= Keys.KeyCode;

			int newFocusedRow = this.focusedRow;
			if (keyCode == Keys.Down)
			{
				++newFocusedRow;
			}
			else if (keyCode == Keys.Up)
			{
				--newFocusedRow;
			}
			else if (keyCode == Keys.Next)
			{
				newFocusedRow += this.drawRuntime.wholeRowsPerPage;
			}
			else if (keyCode == Keys.Prior)
			{
				newFocusedRow -= this.drawRuntime.wholeRowsPerPage;
			}
			else
			{
				return base.ProcessCmdKey(ref msg, keyCode);
			}

			if (newFocusedRow < 0)
			{
				newFocusedRow = 0;
			}
			if( newFocusedRow >= this.rowCount)
			{
				newFocusedRow = this.rowCount-1;
			}

			int oldFocusedRow = this.focusedRow;
			this.MakeValidFocusedRow(newFocusedRow);
			this.EnsureVisible(this.focusedRow);

			//update the selection
			newFocusedRow = this.focusedRow;
			if(shift && oldFocusedRow >= 0 )
			{
				int selectionStart = Math.Min( oldFocusedRow, newFocusedRow );
				int selectionEnd = Math.Max( oldFocusedRow, newFocusedRow );

				this.selection.Add(selectionStart, selectionEnd-selectionStart+1);
			}
			else if(control || this.focusedRow < 0)
			{
				//nothing happens, it stays the same;
			}
			else
			{
				this.selection.Select(this.focusedRow, 1);
			}
			return true;
		}

		/// <summary>
		/// The band under the point is the Y position divided by rowHeight, and band 0 is the
		/// header when one is shown. With rowHeight 16, a header and topRow 10, y 40 is band 2,
		/// then 1 after the header, so row 11. Points past the last row or right of rowWidth give
		/// InClientArea with row and column -1.
		/// </summary>
		public HitTestInfo HitTest(Point pt)
		{
			HitTestInfo result = new HitTestInfo();
			int rowAdjustedTop = pt.Y / this.drawRuntime.rowHeight;
			//if there is a header
			if( this.internalHeaderStyle != GridHeaderStyle.None)
			{
				if( rowAdjustedTop == 0 )
				{
					// A header point past the last column is treated as empty client area.
					if( pt.X > this.drawRuntime.rowWidth )
					{
						result.location = HitTestLocation.InClientArea;
						result.row = -1;
						result.column = -1;
						return result;
					}
					result.row = -1;

					// A header point over the image column hits the header with no column.
					if(pt.X < this.imageSize.Width)
					{
						result.column = -1;
						result.location = HitTestLocation.OnHeaderCell;
						return result;
					}

					int right = this.imageSize.Width;

					for(int i = 0; i < this.columns.Count; ++i)
					{
						var col = this.columns[i];

						right += col.Width;

						if( pt.X < right)
						{
							result.location = HitTestLocation.OnHeaderCell;
							result.column = i;
							return result;
						}
					}
					result.location = HitTestLocation.InClientArea;
					result.row = -1;
					result.column = -1;
					return result;
				}

				rowAdjustedTop--;
			}
			int rowNum = rowAdjustedTop + this.topRow;
			if ( rowNum >= this.rowCount || pt.X > this.drawRuntime.rowWidth )
			{
				result.location = HitTestLocation.InClientArea;
				result.row = -1;
				result.column = -1;
				return result;
			}

			result.row = rowNum;

			//check the image first
			if(pt.X < this.imageSize.Width)
			{
				result.column = -1;
				result.location = HitTestLocation.OnRowImage;
				return result;
			}

			{
				int right = this.imageSize.Width;

				for(int i = 0; i < this.columns.Count; ++i)
				{
					var col = this.columns[i];

					right += col.Width;

					if( pt.X < right)
					{
						result.location = HitTestLocation.OnCell;
						result.column = i;
						return result;
					}
				}
			}
			result.location = HitTestLocation.InClientArea;
			result.row = -1;
			result.column = -1;
			return result;
		}

		/// <summary>
		/// One notch (Delta 120) moves topRow by the system wheel-line setting, for example 3 rows;
		/// a positive Delta scrolls up and a negative one down, then the result is clamped.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			int numLinesScroll = e.Delta*SystemInformation.MouseWheelScrollLines / 120;
			this.MakeValidTopRow(this.topRow - numLinesScroll);

			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Only a left click on a data row changes focus and selection. Shift extends from the old
		/// focus inclusive, Ctrl adds the row, and anything else selects just that row; the checks
		/// compare all of ModifierKeys, so Shift+Ctrl does a single select. Select then takes
		/// keyboard focus so arrow keys work after a click.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo info = this.HitTest( e.Location );
			if( e.Button == MouseButtons.Left && info.row >= 0)
			{

				int clickedRow = info.row;

				int oldFocus = this.focusedRow;
				this.MakeValidFocusedRow( clickedRow );

				clickedRow = this.focusedRow;

				//range select
				bool shiftPressed = ModifierKeys == Keys.Shift;
				bool controlPressed = ModifierKeys == Keys.Control;

				if(shiftPressed && oldFocus >= 0 )
				{
					int selectionStart = Math.Min( oldFocus, clickedRow );
					int selectionEnd = Math.Max( oldFocus, clickedRow );

					this.selection.Add(selectionStart, selectionEnd-selectionStart+1);
				}
				else if(controlPressed)
				{
					this.selection.Add(clickedRow, 1);
				}
				else
				{
					this.selection.Select(clickedRow, 1);
				}
			}
			base.OnMouseDown(e);
			this.Select();
		}

		/// <summary>
		/// The new thumb value goes through the same clamp as other scrolling.
		/// </summary>
		private void vScrollBar_Scroll(object sender, ScrollEventArgs e) {
			this.MakeValidTopRow(e.NewValue);
		}

		//this function gets called before getting to OnKeyDown, so it is our chance to claim some keys
		protected override bool IsInputKey(Keys keyData)
		{
			// Unless claimed here, the arrow and page keys, with or without Shift, go to dialog
			// navigation instead of KeyDown.
			switch (keyData & ~Keys.Shift)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Next:
				case Keys.Prior:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Home, End, arrows and page keys move focus; Left, Right and other keys return with no
		/// effect. The target is clamped to the rows, and on an empty grid it stays -1, leaving
		/// selection unchanged. With focus 5 and 20 rows per page, Shift+PageDown focuses 25 and
		/// adds rows 5 to 25 to the selection, while Ctrl moves focus only.
		/// </summary>
		private void SimpleDataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			Keys keyCode = e.KeyCode;
			bool control = e.Control || (keyCode & Keys.Control) != 0;
			bool shift = e.Shift || (keyCode & Keys.Shift) != 0;
			keyCode &= Keys.KeyCode;


			int newFocusedRow = this.focusedRow;
			if(keyCode == Keys.Home)
			{
				newFocusedRow = 0;
			}
			else if(keyCode == Keys.End)
			{
				newFocusedRow = this.rowCount-1;
			}
			else if (keyCode == Keys.Down)
			{
				++newFocusedRow;
			}
			else if (keyCode == Keys.Up)
			{
				--newFocusedRow;
			}
			else if (keyCode == Keys.Next)
			{
				newFocusedRow += this.drawRuntime.wholeRowsPerPage;
			}
			else if (keyCode == Keys.Prior)
			{
				newFocusedRow -= this.drawRuntime.wholeRowsPerPage;
			}
			else
				return;

			if (newFocusedRow < 0)
			{
				newFocusedRow = 0;
			}
			if( newFocusedRow >= this.rowCount)
			{
				newFocusedRow = this.rowCount-1;
			}

			int oldFocusedRow = this.focusedRow;
			this.MakeValidFocusedRow(newFocusedRow);
			this.EnsureVisible(this.focusedRow);

			//update the selection
			newFocusedRow = this.focusedRow;
			if(shift && oldFocusedRow >= 0 )
			{
				int selectionStart = Math.Min( oldFocusedRow, newFocusedRow );
				int selectionEnd = Math.Max( oldFocusedRow, newFocusedRow );

				this.selection.Add(selectionStart, selectionEnd-selectionStart+1);
			}
			else if(control || this.focusedRow < 0)
			{
				//nothing happens, it stays the same;
			}
			else
			{
				this.selection.Select(this.focusedRow, 1);
			}
		}

		/// <summary>
		/// Forces the next paint to fetch rows again through RowDataNeeded.
		/// </summary>
		public void ClearCache()
		{
			this.cache.Clear();
		}


		/// <summary>
		/// One row as returned by RowDataNeeded. SubItems are matched to columns by index, and
		/// BackgroundColor Transparent means no fill.
		/// </summary>
		public class Row
		{
			public Color BackgroundColor {
				get => this.backgroundColor;
				set => this.backgroundColor = value;
			}

			private Color backgroundColor = Color.Transparent;

			private Image image;
			public Image Image {
				get => this.image;
				set => this.image = value;
			}

			private string[] subItems;
			public string[] SubItems => this.subItems;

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
		}


		private VScrollBar vScrollBar;

		private Cache cache;

		/// <summary>
		/// Keeps one contiguous run of rows from cacheStartIndex to cacheStartIndex +
		/// listCache.Count, with at most maxCacheWindow rows. It grows in extendStep chunks in the
		/// direction of the request and trims the far end.
		/// </summary>
		internal class Cache
		{
			private int cacheStartIndex;

			private SimpleDataGrid dataGrid;

			private List<Row> listCache = new List<Row>();

			/// <summary>
			/// Zero makes GetRowData bypass the cache entirely.
			/// </summary>
			internal int maxCacheWindow = 1000;

			private int extendStep = 200;

			/// <summary>
			/// Set by FetchRows and checked at the end of InternalGetRows, which then empties the
			/// cache and returns null so GetRowData falls back to placeholders.
			/// </summary>
			private bool fetchFailed;

			internal Cache(SimpleDataGrid dataGrid)
			{
				this.dataGrid = dataGrid;
			}

			/// <summary>
			/// The current window may exceed the new limit, so it is dropped. The step is capped so
			/// one extension is never larger than the window; for example 50 makes the step 50.
			/// </summary>
			internal void SetMaxCacheWindow(int val)
			{
				this.Clear();
				if(this.extendStep > val)
				{
					extendStep = val;
				}
				this.maxCacheWindow = val;
			}

			internal void Clear()
			{
				this.listCache.Clear();
				this.cacheStartIndex = 0;
			}

			/// <summary>
			/// On failure it returns an empty array, so the insert or append that uses it adds
			/// nothing.
			/// </summary>
			private Row[] FetchRows(int start, int length)
			{
				Row[] rows = this.dataGrid.RowDataNeeded(start, length);
				if( rows == null || rows.Length != length )
				{
					this.fetchFailed = true;
					return new Row[0];
				}
				return rows;
			}

			internal void Remove(int index)
			{
				if (index >= this.cacheStartIndex)
				{
					index -= this.cacheStartIndex;

					if (index < this.listCache.Count)
					{
						this.listCache.RemoveAt(index);
					}
				}
			}

			/// <summary>
			/// Handles three cases: the request starts before the window, at or past its end, or
			/// inside it; each ends with the requested rows cached, then returns the matching
			/// slice. The caller must keep startRow + count within RowCount, as RedrawAll does.
			/// </summary>
			internal Row[] InternalGetRows(int startRow, int count)
			{
				uint debugger = 0;

				// If growing back to startRow would exceed maxCacheWindow, the window is replaced
				// at startRow with extendStep or count rows. Otherwise rows are prepended from up
				// to extendStep before startRow. With cache 500 to 999, step 200, max 1000 and a
				// request at 480 for 20, start is 280 and 220 rows are inserted.
				if( startRow < this.cacheStartIndex )
				{
					debugger |= 1;
					//fill if possible
					int windowEnd = startRow+this.maxCacheWindow;
					
					if(windowEnd < this.cacheStartIndex)
					{
						debugger |= 2;
						//don't make it too long if it is not necessary to protect memory
						int extendLength = this.extendStep;
						if( extendLength < count )
						{
							debugger |= 4;
							extendLength = count;
						}
						this.SetWindow(startRow, extendLength);
					}
					else
					{
						int start = startRow;
						if( start >= this.extendStep)
						{
							debugger |= 8;
							start -= this.extendStep;
						}
						
						// Keeps start close enough that trimming the tail to maxCacheWindow still
						// leaves startRow + count inside.
						if( start < startRow + count - this.maxCacheWindow )
						{
							start = startRow + count - this.maxCacheWindow;
						}
						int length = this.cacheStartIndex-start;
						
						this.listCache.InsertRange(0, this.FetchRows(start, length));
						this.cacheStartIndex = start;
						if( this.listCache.Count > this.maxCacheWindow )
						{
							debugger |= 16;
							this.listCache.RemoveRange( maxCacheWindow, this.listCache.Count-this.maxCacheWindow );
						}
					}
				}
				else if( startRow >= this.cacheStartIndex + this.listCache.Count )
				{
					int windowStart = startRow - this.maxCacheWindow;
					if( windowStart < 0 )
						windowStart = 0;

					if( windowStart > cacheStartIndex + this.listCache.Count)
					{
						debugger |= 32;
						this.SetWindow(startRow, Math.Max(this.extendStep, count));
					}
					else
					{
						int end = startRow+count;
						if( end - (this.cacheStartIndex + this.listCache.Count) < this.extendStep)
						{
							debugger |= 64;
							end = this.cacheStartIndex + this.listCache.Count + this.extendStep;
						}

						int length = end - (this.cacheStartIndex + this.listCache.Count);
						if( length + cacheStartIndex+this.listCache.Count > this.dataGrid.RowCount)
						{
							debugger |= 128;
							length = this.dataGrid.RowCount-(cacheStartIndex + this.listCache.Count);
						}

						if( length > 0 )
						{
							debugger |= 256;
							this.listCache.AddRange(
								this.FetchRows(this.cacheStartIndex + this.listCache.Count, length ));

							int toRemove = this.listCache.Count - this.maxCacheWindow;
							if( toRemove > 0)
							{
								debugger |= 512;
								this.listCache.RemoveRange( 0, toRemove );
								this.cacheStartIndex += toRemove;
							}
						}
						else
						{
							// With nothing left to append below RowCount, the window is rebuilt at
							// the requested rows.
							this.SetWindow( startRow, count );
						}
					}
				}
				else
				{
					// Fetches only when the request runs past the window end. With cache 0 to 999
					// and a request at 990 for 20, end2 is 1200, 200 rows are appended, and the
					// trim leaves 200 to 1199, which still holds 990.
					debugger |= 1024;
					int end = startRow+count;

					if( end > this.cacheStartIndex + this.listCache.Count)
					{
						debugger |= 2048;
						int end2 = this.cacheStartIndex + this.listCache.Count + this.extendStep;
						// The front trim below keeps maxCacheWindow rows up to end2, so it must still
						// keep startRow.
						if( end2 > startRow + this.maxCacheWindow )
						{
							end2 = startRow + this.maxCacheWindow;
						}
						if( end2 < end )
						{
							end2 = end;
						}

						int length = end2 - (this.cacheStartIndex + this.listCache.Count);
						if(length + cacheStartIndex + this.listCache.Count > this.dataGrid.RowCount)
						{
							debugger |= 4096;
							length = this.dataGrid.RowCount - (cacheStartIndex + this.listCache.Count);
						}
						if( length > 0 )
						{
							debugger |= 8192;
							this.listCache.AddRange(
								this.FetchRows(this.cacheStartIndex + this.listCache.Count, length ));

							int toRemove = this.listCache.Count - maxCacheWindow;
							if( toRemove > 0)
							{
								debugger |= 16384;
								this.listCache.RemoveRange(0, toRemove);
								this.cacheStartIndex += toRemove;
							}
						}
						else
						{
							this.SetWindow( startRow, count );
						}
					}
				}

				// Any failed fetch in this call discards the whole window, since it may now have
				// gaps.
				if( this.fetchFailed )
				{
					this.fetchFailed = false;
					this.Clear();
					return null;
				}

				// Offsets into the window; with cacheStartIndex 200, a request at 990 reads from
				// list index 790.
				return this.listCache.GetRange(startRow-this.cacheStartIndex, count).ToArray();
			}
			/// <summary>
			/// Start is clamped to RowCount and count to the rows left after it, so the window is
			/// empty when start is at or past the end.
			/// </summary>
			private void SetWindow(int start, int count)
			{
				this.cacheStartIndex = start;

				int rows = this.dataGrid.RowCount;
				if(this.cacheStartIndex > rows)
				{
					this.cacheStartIndex = rows;
				}
				if(rows < this.cacheStartIndex+count)
				{
					count = rows - this.cacheStartIndex;
				}
				this.listCache.Clear();
				if(this.cacheStartIndex < rows)
					this.listCache.AddRange( this.FetchRows(this.cacheStartIndex, count) );
			}
		}

		/// <summary>
		/// InClientArea covers every point that is not on a header cell, row image or cell.
		/// </summary>
		public enum HitTestLocation
		{
			OnCell,
			OnRowImage,
			InClientArea,
			OnHeaderCell
		}
		/// <summary>
		/// row is -1 for header and empty-area hits, and column is -1 over the image column or
		/// empty area.
		/// </summary>
		public struct HitTestInfo
		{
			public int row;
			public int column;
			public HitTestLocation location;
		}

		/// <summary>
		/// Horizontal lines add the pen width to row height; vertical lines do not change layout.
		/// </summary>
		public enum GridLinesOption
		{
			None,
			Horizontal,
			Vertical,
			Both
		}

		/// <summary>
		/// Any value other than None reserves one row-height band at the top; Simple and Clickable
		/// are handled alike in this control.
		/// </summary>
		public enum GridHeaderStyle
		{
			None,
			Simple,
			Clickable
		}

		/// <summary>
		/// Any change notifies the grid, which recomputes rowWidth and repaints.
		/// </summary>
		public class ColumnList : IList<Column>
		{
			public int IndexOf(Column item)
			{
				return list.IndexOf( item );
			}

			/// <summary>
			/// The column is attached to the grid so later changes to its properties also trigger
			/// relayout.
			/// </summary>
			public void Insert(int index, Column item)
			{
				this.list.Insert( index, item );
				item.DetailView = this.detailView;
				this.OnColumnsChanged();
			}

			public void RemoveAt(int index)
			{
				this.list.RemoveAt( index );
				this.OnColumnsChanged();
			}

			public Column this[int index] {
				get => this.list[index];
				set {
					this.list[index] = value;
					this.OnColumnsChanged();
				}
			}

			public void Add(Column item)
			{
				this.list.Add( item );
				item.DetailView = this.detailView;
				this.OnColumnsChanged();
			}

			public void Clear()
			{
				this.list.Clear();
				this.OnColumnsChanged();
			}

			public bool Contains(Column item)
			{
				return this.list.Contains( item );
			}

			public void CopyTo(Column[] array, int arrayIndex)
			{
				this.list.CopyTo( array, arrayIndex );
			}

			public int Count => this.list.Count;

			public bool IsReadOnly => false;

			public bool Remove(Column item)
			{
				if(!this.list.Remove( item ))
				{
					return false;
				}
				this.OnColumnsChanged();
				return true;
			}



			IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
			{
				return this.list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.list.GetEnumerator();
			}

			private SimpleDataGrid detailView;

			private void OnColumnsChanged()
			{
				this.detailView.OnColumnsChanged();
			}

			private List<Column> list = new List<Column>();

			internal ColumnList(SimpleDataGrid view)
			{
				this.detailView = view;
			}

			/// <summary>
			/// These overloads default to width 100 and right alignment, unlike a plain Column,
			/// which starts at 60 and left.
			/// </summary>
			public void Add(string title)
			{
				this.Add(title, 100, HorizontalAlignment.Right);
			}
			public void Add(string title, int width)
			{
				this.Add(title, width, HorizontalAlignment.Right);
			}
			/// <summary>
			/// The initializer runs before the column is attached, so its setters raise nothing;
			/// only the Add call notifies the grid, once.
			/// </summary>
			public void Add(string title, int width, HorizontalAlignment alignment)
			{
				Column col = new Column()
				{
					Title = title,
					Width = width,
					TextAlign = alignment
				};

				this.Add( col );
			}
		}

		/// <summary>
		/// Setters notify the grid only once the column is attached, which ColumnList.Add and
		/// Insert do.
		/// </summary>
		public class Column
		{
			private string title = "";

			public string Title {
				get => this.title;
				set {
					this.title = value;
					//call into detail view for layout calc
					if( this.detailView != null) {
						this.detailView.OnColumnChanged(this);
					}
				}
			}

			private HorizontalAlignment textAlign;

			public HorizontalAlignment TextAlign {
				get => this.textAlign;
				set {
					this.textAlign = value;

					if( this.detailView != null) {
						this.detailView.OnColumnChanged(this);
					}
				}
			}
			private int width = 60;
			public int Width {
				get => this.width;
				set {

					this.width = value;

					if( this.detailView != null) {
						this.detailView.OnColumnChanged(this);
					}
				}
			}
			private SimpleDataGrid detailView;
			internal SimpleDataGrid DetailView {
				get => this.detailView;
				set => this.detailView = value;
			}
		}

		/// <summary>
		/// selectedIndices is kept sorted ascending without duplicates, which the BinarySearch
		/// calls in Add, Remove and IsSelected depend on.
		/// </summary>
		public class RowSelection

		{
			private SimpleDataGrid dataGrid;

			private List<Int32> selectedIndices = new List<int>();

			internal RowSelection(SimpleDataGrid dataGrid)
			{
				this.dataGrid = dataGrid;
			}

			/// <summary>
			/// Returns a copy, so changing it does not affect the selection.
			/// </summary>
			public int[] Indices => this.selectedIndices.ToArray();

			/// <summary>
			/// Builds consecutive indices and trims a negative start: (-3, 5) gives 0 and 1, and a
			/// count of 0 or less gives an empty array. It does not clamp to RowCount.
			/// </summary>
			private int[] MakeRange(int startRow, int count)
			{
				if(startRow < 0)
				{
					count -= -startRow;
					startRow = 0;
				}
				if( count < 0 )
				{
					count = 0;
					//nothing selected
				}

				int[] selection = new int[count];
				for (int i = 0; i < count; ++i)
				{
					selection[i] = i + startRow;
				}

				return selection;
			}

			public void Clear()
			{
				this.Select(0, 0);
			}

			/// <summary>
			/// Replaces the whole selection and raises SelectionChanged even when the result is
			/// empty.
			/// </summary>
			public void Select(int startRow, int count)
			{
				this.selectedIndices.Clear();
				if (count > 0)
				{
					this.selectedIndices.AddRange(this.MakeRange(startRow, count));
				}
				this.dataGrid.OnSelectionChanged();
			}

			//adding this will make sure that the items are not in the selection list
			//already
			public void Add(int startRow, int count)
			{
				// After removal startRow is absent, so BinarySearch returns the complement of its
				// insertion point. With {1,5,9}, Add(4,3) removes 5 and inserts 4, 5, 6 at
				// position 1, giving {1,4,5,6,9}.
				this.Remove(startRow, count);
				int index = this.selectedIndices.BinarySearch(startRow);

				if( index < 0 ) {
					this.selectedIndices.InsertRange(~index, this.MakeRange(startRow, count) );
				}
				
				this.dataGrid.OnSelectionChanged();
			}
			/// <summary>
			/// Removes the half-open range from startRow up to startRow + count by scanning from
			/// the first stored index not below startRow. It raises SelectionChanged only if
			/// something was removed; shrinking RowCount from 100 to 60 calls Remove(60, 40).
			/// </summary>
			public void Remove(int startRow, int count)
			{
				//remove everything between (inclusive) start and end, since the lists are sorted
				int endRow = startRow + count;
				int index = this.selectedIndices.BinarySearch(startRow);
				if (index < 0)
				{
					index = ~index;
				}

				int startIndex = index;
				int itemsToRemove = 0;
				while(index < this.selectedIndices.Count && this.selectedIndices[index] < endRow)
				{
					++index;
					++itemsToRemove;
				}

				if( itemsToRemove > 0 )
				{
					this.selectedIndices.RemoveRange(startIndex, itemsToRemove);
					this.dataGrid.OnSelectionChanged();
				}
			}
			public bool IsSelected(int row)
			{
				int index = this.selectedIndices.BinarySearch(row);
				if ( index < 0 )
				{
					return false;
				}
				return true;
			}
		}
	}
}
