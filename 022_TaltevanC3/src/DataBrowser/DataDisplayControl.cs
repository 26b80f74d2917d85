using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Taltevan.C3.DataBrowser
{
    public partial class DataDisplayControl : UserControl
    {
        internal enum ControlType
        {
            Plot,
            Grid,
            CfgGrid
        };

		Components3.StatusDialog statusDialog = new Components3.StatusDialogClass();
		/// <summary>
		/// Rows of cells from top to bottom; each inner list is one row laid out left to right. No
		/// row is left empty: DeleteCell drops a row once its last cell goes.
		/// </summary>
		List<List<Cell>> dataControls = new List<List<Cell>>();

		internal List<List<Cell>> DataControls { get { return dataControls; } }
        internal class Cell
        {
            internal ControlType type;
            internal BaseDisplayControl dataControl;
        };
        
        public DataDisplayControl()
        {
            InitializeComponent();
            // The status strip always accepts drops. Its sender is no display control, so a drop
            // there always creates a new view.
            AttachDragEvents(statusStrip);
            AttachDragEvents(panelControls);
			// Update drag message.
			DragDropText("");
        }
        
		private void panelControls_Resize(object sender, EventArgs e)
        {
            UpdateControlsLayout();
        }
        
		/// <summary>
		/// Adds drag event handlers.
        /// </summary>
		/// <param name="control">The parent control for all controls.</param>
        private void AttachDragEvents(Control control)
        {
            control.AllowDrop = true;
            control.DragDrop += new DragEventHandler(control_DragDrop);
            control.DragEnter += new DragEventHandler(control_DragEnter);
            control.DragLeave += new EventHandler(control_DragLeave);
        }
        
		/// <summary>
		/// Removes drag and drop event handler.
		/// </summary>
		/// <param name="control">The parent control for all controls.</param>
        private void DetachDragEvents(Control control)
        {
			control.AllowDrop = false;
            control.DragDrop -= new DragEventHandler(control_DragDrop);
            control.DragEnter -= new DragEventHandler(control_DragEnter);
            control.DragLeave -= new EventHandler(control_DragLeave);
        }
        
		// Called when drag leaves, for feedback purposes.
        private void control_DragLeave(object sender, EventArgs e)
        {
            // Update drag message.
			DragDropText("");
        }
        
		// Called when a drag object enters.
        private void control_DragEnter(object sender, DragEventArgs e)
        {
            object o = null;

            // Only sets the drag effect and feedback; the drop itself is handled in
            // control_DragDrop.
            if (e.Data.GetDataPresent(typeof(DataFieldInfo))) {
                o = e.Data.GetData(typeof(DataFieldInfo));
            } else if (e.Data.GetDataPresent(typeof(DataFieldInfo[]))) {
                o = e.Data.GetData(typeof(DataFieldInfo[]));
            } else if (e.Data.GetDataPresent(typeof(DataFileInfo))) {
                o = e.Data.GetData(typeof(DataFileInfo));
            } else if (e.Data.GetDataPresent(DataFormats.CommaSeparatedValue)) {
				o = e.Data.GetData(DataFormats.CommaSeparatedValue);
			} else if (e.Data.GetDataPresent(DataFormats.StringFormat)) {
                o = e.Data.GetData(DataFormats.StringFormat);
            }

            if (o == null) {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Copy;

            if (o is DataFieldInfo) {
                DataFieldInfo dfi = (DataFieldInfo)o;
                if (sender is BaseDataControl) {
                    // If sending to a certain control, check the control type.
                    BaseDataControl bdc = sender as BaseDataControl;
                    // Refusing a field that the target already shows keeps the same curve from
                    // being added twice.
                    if (bdc != null && bdc.Fields.IndexOf(dfi) >= 0) {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }
                DragDropText("Plot " + Path.GetFileName(dfi.fileInfo.fullPath) + " : " + dfi.fieldName);
                Cursor.Current = DragDropHelper.CreateCursor(dfi.fullUiName);
            } else if (o is DataFieldInfo[]) {
                DataFieldInfo[] fields = (DataFieldInfo[])o;

                if (fields.Length == 1) {
                    DataFieldInfo dfi = fields[0];
                    BaseDataControl bdc = sender as BaseDataControl;
                    if (bdc != null && bdc.Fields.IndexOf(dfi) >= 0) {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    DragDropText("Plot " + Path.GetFileName(dfi.fileInfo.fullPath) + " : " + dfi.fieldName);
                    Cursor.Current = DragDropHelper.CreateCursor(dfi.fullUiName);
                } else {
                    DragDropText("Display " + fields.Length.ToString() + " fields.");
                    Cursor.Current = DragDropHelper.CreateCursor(fields.Length.ToString() + " fields");
                }
            } else if (o is DataFileInfo) {
                DataFileInfo dfi = (DataFileInfo)o;
                if (sender is FileSummaryControl) {
                    FileSummaryControl fsc = sender as FileSummaryControl;
                    if (fsc != null && fsc.DataFileInfo == dfi) {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }
                DragDropText("Show " + Path.GetFileName(dfi.fullPath));
                Cursor.Current = DragDropHelper.CreateCursor(dfi.fullPath);
            } else {
				DragDropText("Plot string data.");
			}
        }

		/// <summary>
		/// This is called when data is dropped.
		/// </summary>
        private void control_DragDrop(object sender, DragEventArgs e)
        {
			DataFieldInfo[] fields = null;
            if (e.Data.GetDataPresent(typeof(DataFieldInfo[]))) {
                fields = (DataFieldInfo[])e.Data.GetData(typeof(DataFieldInfo[]));
            } else if (e.Data.GetDataPresent(typeof(DataFieldInfo))) {
				DataFieldInfo dfi = (DataFieldInfo)e.Data.GetData(typeof(DataFieldInfo));
				fields = new DataFieldInfo[1];
				fields[0] = dfi;
			} else if (e.Data.GetDataPresent(typeof(DataFileInfo))) {
                DataFileInfo dfi = (DataFileInfo)e.Data.GetData(typeof(DataFileInfo));
                DragDropText("");
                ShowFile(dfi, sender as FileSummaryControl);
                return;
            }
			// Reached when the data holds neither fields nor a file.
			if (fields == null) {
				return;
			}
			
			DragDropText("");
            // sender is the control under the cursor. For the panel or the status strip the cast
            // yields null, and a new view is created.
            ShowFields(fields, sender as BaseDataControl);
        }
        
		/// <summary>
		/// This routine is invoked when the window resizes.
		/// </summary>
        private void UpdateControlsLayout()
        {
            int rows = dataControls.Count;
            // Once cells exist they take drops themselves, so the bare panel accepts drops only
            // while there are no rows.
            panelControls.AllowDrop = rows == 0;

			// If there is no data, nothing to resize.
            if (rows == 0) {
                return;
            }

            // Retrieve dimensions.
            int rowHeight = panelControls.Height / rows;
            Size totalSize = new Size(panelControls.Width, rowHeight);
            
			// Lay out each row.
            for (int r = 0; r < rows; ++r) {
                List<Cell> col = dataControls[r];
                // Each row splits the full width evenly among its own cells, e.g. 660 pixels over
                // 3 cells gives 220 each. Rows may hold different cell counts.
                Size controlSize = new Size(totalSize.Width / col.Count, rowHeight);
                int rowY = r * rowHeight;
                for (int c = 0; c < col.Count; ++c) {
                    Cell cell = col[c];
                    int ax = c * controlSize.Width;
                    cell.dataControl.Location = new Point(ax, rowY);
                    cell.dataControl.Size = controlSize;
                }
            }
        }
        
        private void DataDisplayControl_Load(object sender, EventArgs e)
        {
            UpdateControlsLayout();
        }

        private Cell MakeCell(ControlType type)
        {
            // Add requested controls.
            BaseDisplayControl control = null;
            // Every ControlType value needs a branch here. An unmatched type leaves control null,
            // and the next assignment throws.
            if (type == ControlType.Grid) {
                control = new DataGrid();
            } else if (type == ControlType.Plot) {
                control = new DataPlot();
            } else if (type == ControlType.CfgGrid) {
                control = new FileSummaryControl();
            }
            control.DataDisplayControl = this;

            // Adding to the panel and attaching drag events are undone together in DeleteCell and
            // RemoveAll.
            panelControls.Controls.Add(control);
            AttachDragEvents(control);
            
            Cell cell = new Cell { dataControl = control, type = type };
            return cell;
        }
        
        private Control AddControl(ControlType type)
        {
            // A control added here always gets a new row of its own, below the existing rows.
            Cell cell = MakeCell(type);
            List<Cell> colControls = new List<Cell>();
            colControls.Add(cell);

            dataControls.Add(colControls);

			UpdateControlsLayout();

            return cell.dataControl;
        }

        /// <summary>
        /// Shows the affected item.
        /// </summary>
        public void ShowItem(object item)
        {
            if (item is DataFieldInfo) {
                ShowField((DataFieldInfo)item, null);
            } else if (item is DataFileInfo) {
                ShowFile((DataFileInfo)item, null);
            }
        }
        
		private void ShowField(DataFieldInfo dfi, BaseDataControl view)
        {
            // Create view if necessary.
            if (view == null) {
                view = (BaseDataControl)AddControl(ControlType.Plot);
            }

            // Check if the field is already in the view, as this could
            // unexpectedly generate a new curve.
            if (view.Fields.IndexOf(dfi) >= 0) {
                return;
            }
            
			// Add the field.
            view.AddField(dfi, null);
        }

		/// <summary>
		/// Show some fields in a functional way. Automatically determines the
		/// view to use.
		/// </summary>
		/// <param name="fields">List of data fields to display.</param>
        public void ShowFields(DataFieldInfo[] fields)
        {
            ShowFields(fields, null);
        }
        
		/// <summary>
		/// Shows the requested list of fields on the given display controller.
		/// If the display controller is null, a new one is created.
		/// </summary>
		/// <param name="fields">The fields to display.</param>
		/// <param name="view">The display control or null for new.</param>
		private void ShowFields(DataFieldInfo[] fields, BaseDataControl view)
        {
            // Create view if necessary.
            if (view == null) {
                // More than one field opens a table. One field, or an empty array, opens a plot.
                if (fields.Length > 1) {
                    view = (BaseDataControl)AddControl(ControlType.Grid);
                } else {
                    view = (BaseDataControl)AddControl(ControlType.Plot);
                }
            }

            foreach (DataFieldInfo f in fields) {
                // Fields already in the view are skipped, so repeats within a drop or fields shown
                // earlier add no second curve.
                if (view.Fields.IndexOf(f) >= 0) {
                    continue;
                }
                view.AddField(f, null);
            }
        }

		/// <summary>
		/// Shows a file in a display control intelligently with a FileSummaryControl
		/// if needed.
		/// </summary>
		/// <param name="dfi">The data file to display</param>
        public void ShowFile(DataFileInfo dfi)
        {
            ShowFile(dfi, null);
        }
        
		/// <summary>
		/// Shows a file on a specific view. If view is null, there will be an
		/// intelligent creation of a view.
		/// </summary>
		/// <param name="dfi">The data file to display.</param>
		/// <param name="view">The display file control to use or null to automatically
		/// create.</param>
		private void ShowFile(DataFileInfo dfi, FileSummaryControl view)
        {
            // Create view if necessary.
            if (view == null) {
                view = (FileSummaryControl)AddControl(ControlType.CfgGrid);
            }
            view.DataFileInfo = dfi;
        }
        
		/// <summary>
		/// Changes the status strip drag and drop status display.
		/// </summary>
		private void DragDropText(string text)
		{
            // An empty string restores the default hint in the normal text color. Any other text
            // is drag feedback shown in blue.
            if (text == "") {
                labelStatus.Text = "Drop data here to add new control. Drop data on a plot/grid to add it there.";
                labelStatus.ForeColor = SystemColors.ControlText;
            } else {
                labelStatus.Text = text;
                labelStatus.ForeColor = Color.Blue;
            }
        }

        private void buttonDeleteAll_Click(object sender, EventArgs e)
        {
            RemoveAll();
        }
        
		/// <summary>
		/// Removes all data controls and clears the list.
		/// </summary>
		private void RemoveAll()
        {
            foreach (var colControls in dataControls) {
                foreach (Cell cell in colControls) {
                    // Detaching stops removed controls from handling drops into this panel.
                    // Removal with a new delegate instance works because delegates compare by
                    // target and method.
                    DetachDragEvents(cell.dataControl);
                    panelControls.Controls.Remove(cell.dataControl);
					if (cell.dataControl is BaseDataControl)
						((BaseDataControl)cell.dataControl).RemoveAll();
				}
            }
            dataControls.Clear();
            // With no rows left, this layout pass re-enables drops on the empty panel.
            UpdateControlsLayout();
        }
        
		/// <summary>
		/// Finds the cell associated with the given control in the given
		/// display control.
		/// </summary>
		/// <param name="control">The display control.</param>
		/// <returns>The cell containing the given control or null for not
		/// found.</returns>
		private Cell CellFromControl(BaseDisplayControl control)
        {
            foreach (var colControls in dataControls) {
                foreach (Cell cell in colControls) {
                    if (cell.dataControl == control) {
                        return cell;
                    }
                }
            }
            return null;
        }

        internal void DeleteCell(BaseDisplayControl control)
        {
            DeleteCell(CellFromControl(control));
        }

		internal void SplitCell(BaseDisplayControl control)
		{
			SplitCell(CellFromControl(control));
		}

		internal void DeleteCell(Cell cell)
        {
			// Remove from actual matrix, and deletes row if necessary.
            foreach (var colControls in dataControls) {
                if (colControls.IndexOf(cell) < 0) {
                    continue;
                }
                colControls.Remove(cell);

                // Now remove from panel control.
                DetachDragEvents(cell.dataControl);
                panelControls.Controls.Remove(cell.dataControl);
				if (cell.dataControl is BaseDataControl)
					((BaseDataControl)cell.dataControl).RemoveAll();

				// If there are no more controls in this row, remove the row.
                if (colControls.Count == 0) {
                    dataControls.Remove(colControls);
                }
                break;
            }
            UpdateControlsLayout();
        }

		/// <summary>
		/// Splits the given cell.
		/// </summary>
		/// <param name="cell">The cell to split.</param>
		internal void SplitCell(Cell cell)
		{
			foreach (var colControls in dataControls) {
				int index = colControls.IndexOf(cell);
				if (index < 0) {
					continue;
				}

				// New cell just has the same type.
				Cell newCell = MakeCell(cell.type);
				colControls.Insert(index + 1, newCell);
				break;
			}
			UpdateControlsLayout();
		}

        private void buttonTable_Click(object sender, EventArgs e)
        {
            AddControl(ControlType.Grid);
        }

        private void buttonPlot_Click(object sender, EventArgs e)
        {
            AddControl(ControlType.Plot);
        }
	}
}
