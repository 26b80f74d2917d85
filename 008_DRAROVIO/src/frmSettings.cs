/*
 * Passes each control event of the settings window on to frmMain, which reads the control values
 * itself; several handlers skip their frmMain call while main_form.segy is null. Polygon rows
 * after the first are built at run time, each copying the items, size, colour and transparency of
 * the first row's designer controls, and are kept in isopach_controls in the order they appear. A
 * colour with transparency is stored in a label's BackColor, whose alpha is derived from a 0 to
 * 100 percentage. The constructor also fills the reflector list and a 256 by 1 colour bar bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// The settings window of the main form. Its controls are read by frmMain and the
    /// Configuration; its handlers hand each change on to frmMain.
    /// </summary>
    partial class frmSettings : Form
    {
        /// <summary>
        /// The controls of one isopach polygon after the first (which uses cmbIsopachPolygonFrom,
        /// cmbIsopachPolygonTo, lblIsopachPolygonCol and nudIsopachPolygonAlpha).
        /// </summary>
        public class IsopachControl
        {
            public ComboBox from;
            public ComboBox to;
            public Label colour;
            public NumericUpDown transparency_value;
            public Button delete;
            /// <summary>
            /// The row that holds all of this polygon's controls; it is what is added to and
            /// removed from pnlIsopachPolygons, and disposing it also disposes the controls inside
            /// it.
            /// </summary>
            public FlowLayoutPanel panel;
        }

        /// <summary>
        /// Rows in the order they were added to pnlIsopachPolygons; DeleteIsopachControls takes
        /// them from the end, the delete button from anywhere.
        /// </summary>
        public List<IsopachControl> isopach_controls = new List<IsopachControl>();

        /// <summary>
        /// The track view's colour bar: the rainbow table, lowest value on the left.
        /// </summary>
        public Bitmap colbar1;

        private frmMain main_form;

        public frmSettings(frmMain main_form)
        {
            this.main_form = main_form;
            InitializeComponent();
            // Entry 0 is the seabed; reflectors follow, numbered from 1.
            for (int i = 0; i < main_form.NREFLECTORS; i++)
                cmbShowReflector.Items.Add(string.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1));
            // Pixel i takes entry i of the rainbow table, so 256 entries (0 to 255) fill the
            // one-pixel-high bar from left to right.
            cmap c = new cmap();
            colbar1 = new Bitmap(256, 1);
            for (int i = 0; i < 256; i++)
                colbar1.SetPixel(i, 0, Color.FromArgb(c.rainbow_r[i], c.rainbow_g[i], c.rainbow_b[i]));
        }

        public void UpdateFenceFiles(string path)
        {
            // Cleared first, so a missing folder leaves an empty list rather than stale names.
            lstFenceFiles.Items.Clear();
            if (!Directory.Exists(path))
                return;
            // Only the folder itself is searched; names are listed without extension, e.g.
            // "north.fence" shows as "north".
            foreach (string file in Directory.GetFiles(path, "*.fence", SearchOption.TopDirectoryOnly))
                lstFenceFiles.Items.Add(Path.GetFileNameWithoutExtension(file));
        }

        /// <summary>
        /// Each new row copies the current items, widths, colour and transparency of the first
        /// polygon's controls, so it starts like that row; adding does not call
        /// changeIsopachPolygon, leaving that to the caller.
        /// </summary>
        public void AddIsopachControls(int n)
        {
            for (int k = 0; k < n; k++)
            {
                IsopachControl c = new IsopachControl();
                c.from = new ComboBox();
                c.from.DropDownStyle = ComboBoxStyle.DropDownList;
                c.from.Width = cmbIsopachPolygonFrom.Width;
                c.from.Items.AddRange(cmbIsopachPolygonFrom.Items.Cast<object>().ToArray());
                // Selects the first entry, or -1 (no selection) when the list is empty: Min(0, 3 -
                // 1) = 0, Min(0, 0 - 1) = -1.
                c.from.SelectedIndex = Math.Min(0, c.from.Items.Count - 1);
                c.to = new ComboBox();
                c.to.DropDownStyle = ComboBoxStyle.DropDownList;
                c.to.Width = cmbIsopachPolygonTo.Width;
                c.to.Items.AddRange(cmbIsopachPolygonTo.Items.Cast<object>().ToArray());
                // Selects the second entry when there are at least two, so from and to differ:
                // with five items Min(1, 4) = 1, with one item Min(1, 0) = 0, with none -1.
                c.to.SelectedIndex = Math.Min(1, c.to.Items.Count - 1);
                c.colour = new Label();
                c.colour.BorderStyle = BorderStyle.FixedSingle;
                c.colour.Size = lblIsopachPolygonCol.Size;
                c.colour.BackColor = lblIsopachPolygonCol.BackColor;
                c.transparency_value = new NumericUpDown();
                c.transparency_value.Increment = 5;
                c.transparency_value.Width = nudIsopachPolygonAlpha.Width;
                // Copied before ValueChanged is hooked below, so neither this nor the
                // SelectedIndex settings above trigger changeIsopachPolygon while the row is
                // built.
                c.transparency_value.Value = nudIsopachPolygonAlpha.Value;
                c.delete = new Button();
                c.delete.AutoSize = true;
                c.delete.Text = Defines.msg["IDS_UI_ISOPACHPOLYGONDEL"];
                Label alpha = new Label();
                alpha.AutoSize = true;
                alpha.Text = lblIsopachPolygonAlpha.Text;
                c.from.SelectedIndexChanged += new EventHandler(this.isopach_Changed);
                c.to.SelectedIndexChanged += new EventHandler(this.isopach_Changed);
                // The anonymous handlers capture this row's c, so each row's colour, transparency
                // and delete act only on its own controls.
                c.colour.Click += delegate { pickColour(c.colour, c.transparency_value); };
                c.transparency_value.ValueChanged += delegate { setTransparency(c.colour, c.transparency_value); };
                c.delete.Click += delegate
                {
                    // Removed from the list before the panel is disposed and before
                    // changeIsopachPolygon runs, so frmMain no longer sees this row.
                    isopach_controls.Remove(c);
                    pnlIsopachPolygons.Controls.Remove(c.panel);
                    c.panel.Dispose();
                    main_form.changeIsopachPolygon();
                };
                c.panel = row(c.from, c.to, c.colour, alpha, c.transparency_value, c.delete);
                pnlIsopachPolygons.Controls.Add(c.panel);
                isopach_controls.Add(c);
            }
        }

        /// <summary>
        /// Removes the last n polygons' controls.
        /// </summary>
        public void DeleteIsopachControls(int n)
        {
            // Stops when the list is empty, so asking for more rows than exist removes all of them
            // without error; unlike the delete button, it does not notify frmMain.
            for (int k = 0; k < n && isopach_controls.Count > 0; k++)
            {
                IsopachControl c = isopach_controls[isopach_controls.Count - 1];
                isopach_controls.RemoveAt(isopach_controls.Count - 1);
                pnlIsopachPolygons.Controls.Remove(c.panel);
                c.panel.Dispose();
            }
        }

        /// <summary>
        /// The colour keeps the alpha of the transparency percentage: 0 % is opaque.
        /// </summary>
        private void pickColour(Label colour, NumericUpDown transparency)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                // The dialog starts from the label's colour made opaque; the alpha is set again
                // from the percentage after picking.
                dlg.Color = Color.FromArgb(255, colour.BackColor);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Alpha = round((100 - percent) × 2.55): 0 % gives 255 (opaque), 40 % gives 153,
                // 100 % gives 0; Color.FromArgb needs 0 to 255, which the added rows' default 0 to
                // 100 range keeps.
                colour.BackColor = Color.FromArgb((int)Math.Round((100 - (double)transparency.Value) * 2.55), dlg.Color);
            }
            // Reached only after OK; a cancelled dialog returns above without changing anything.
            main_form.changeIsopachPolygon();
        }

        private void setTransparency(Label colour, NumericUpDown transparency)
        {
            // Keeps the red, green and blue of the label and only replaces the alpha, e.g. 25 %
            // gives round(75 × 2.55) = 191.
            colour.BackColor = Color.FromArgb((int)Math.Round((100 - (double)transparency.Value) * 2.55), colour.BackColor);
            main_form.changeIsopachPolygon();
        }

        public void txtLatency_TextChanged(object sender, EventArgs e)
        {
            double latency;
            // The button is enabled only while the text parses as a number in the current culture;
            // empty text disables it.
            btnLatencyCorrect.Enabled = double.TryParse(txtLatency.Text, out latency);
        }

        private void frmSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the window; the main form reads its controls.
            if (e.CloseReason != CloseReason.UserClosing)
                return;
            // Other close reasons reach the return above and close the form normally; only a user
            // close is cancelled.
            e.Cancel = true;
            Hide();
        }

        #region Display
        private void btnSelectChannel_Click(object sender, EventArgs e) { main_form.SetChannel(); }
        private void btnAutoSettings_Click(object sender, EventArgs e) { main_form.BestFit(); }
        /// <summary>
        /// The two flags tell ChangeZoom which axis changed: X for nudZoomX, Y for nudZoomY.
        /// </summary>
        private void nudZoomX_ValueChanged(object sender, EventArgs e) { main_form.ChangeZoom(true, false); }
        private void nudZoomY_ValueChanged(object sender, EventArgs e) { main_form.ChangeZoom(false, true); }
        private void chkZoomToFit_CheckedChanged(object sender, EventArgs e) { main_form.ZoomToFit(); }
        /// <summary>
        /// Shared by several controls: reload_Changed makes frmMain reload the SEG-Y, while
        /// redraw_Changed only repaints picMain.
        /// </summary>
        private void reload_Changed(object sender, EventArgs e) { main_form.ReloadSEGY(); }
        private void redraw_Changed(object sender, EventArgs e) { main_form.picMain.Invalidate(); }
        private void chkTargetMode_CheckedChanged(object sender, EventArgs e) { main_form.TargetMode(); }
        private void chkEventMarkers_CheckStateChanged(object sender, EventArgs e) { main_form.UpdateEventMarkers(); }
        private void chkAnnotate_CheckedChanged(object sender, EventArgs e) { main_form.AnnotationMode(); }
        private void rangeMarkers_Changed(object sender, EventArgs e) { main_form.UpdateRangeMarkers(); }
        /// <summary>
        /// Shared by the first row's combos and by every added row's combos.
        /// </summary>
        private void isopach_Changed(object sender, EventArgs e) { main_form.changeIsopachPolygon(); }
        /// <summary>
        /// The first polygon row uses the same colour and transparency helpers as the added rows.
        /// </summary>
        private void lblIsopachPolygonCol_Click(object sender, EventArgs e) { pickColour(lblIsopachPolygonCol, nudIsopachPolygonAlpha); }
        private void nudIsopachPolygonAlpha_ValueChanged(object sender, EventArgs e) { setTransparency(lblIsopachPolygonCol, nudIsopachPolygonAlpha); }

        private void btnNewIsopachPolygon_Click(object sender, EventArgs e)
        {
            // Adds one row, then notifies frmMain once, since AddIsopachControls does not.
            AddIsopachControls(1);
            main_form.changeIsopachPolygon();
        }
        #endregion

        #region Dynamic range
        private void rdoPolarity_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the radio being cleared as well as the one being set; only
            // the newly checked one passes, so ChangePolarity runs once per switch.
            if (((RadioButton)sender).Checked)
                main_form.ChangePolarity();
        }

        private void scale_Validated(object sender, EventArgs e)
        {
            // Validated fires when focus leaves the control after validation, not on each
            // keystroke; nothing happens until a SEG-Y is loaded.
            if (main_form.segy != null)
                main_form.ChangeScale();
        }

        private void cmbCTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Needs both the SEG-Y and its off-screen bitmap; the combo's index is passed as the
            // table number, so item order must match setCTable's numbering.
            if (main_form.segy == null || main_form.segy.offScreenBMP == null)
                return;
            main_form.segy.setCTable(cmbCTable.SelectedIndex);
            main_form.UpdateMainImage();
        }

        private void chkBlankWaterColumn_CheckedChanged(object sender, EventArgs e) { main_form.blankWaterColumn(); }
        private void txtDataOffset_Validated(object sender, EventArgs e) { main_form.UpdateDataOffset(); }
        #endregion

        #region TVG
        private void applyTVG_Changed(object sender, EventArgs e)
        {
            if (main_form.segy != null)
                main_form.ApplyTVG();
        }

        private void tvgPlot_Changed(object sender, EventArgs e)
        {
            if (main_form.segy != null)
                main_form.UpdateTVGplot();
        }

        private void rdoTVGMode_CheckedChanged(object sender, EventArgs e)
        {
            // Same filter as the polarity radios: only the newly checked mode runs the rest.
            if (!((RadioButton)sender).Checked)
                return;
            // The exponent is editable only in exponential mode; TVGUser runs even without a
            // SEG-Y, the plot update only with one.
            nudTVGExp.Enabled = rdoTVGExponential.Checked;
            main_form.TVGUser();
            if (main_form.segy != null)
                main_form.UpdateTVGplot();
        }

        private void btnTVGImport_Click(object sender, EventArgs e) { main_form.importTVG(); }
        private void btnTVGExport_Click(object sender, EventArgs e) { main_form.exportTVG(); }
        #endregion

        #region Band-pass filter
        private void chkBandPass_CheckedChanged(object sender, EventArgs e) { main_form.EnableBandPass(); }
        private void btnBandPass_Click(object sender, EventArgs e) { main_form.BandPassApply(); }
        private void picFFT_Paint(object sender, PaintEventArgs e) { main_form.FFTPaint(e.Graphics); }
        #endregion

        #region Seabed
        private void chkPickBottom_CheckedChanged(object sender, EventArgs e) { main_form.SeabedPickBottom(); }
        private void btnEstimateThld_Click(object sender, EventArgs e) { main_form.SeabedEstimateThld(); }
        private void btnCalculateSeabed_Click(object sender, EventArgs e) { main_form.SeabedCalculate(); }
        private void btnSmoothBottom_Click(object sender, EventArgs e) { main_form.SeabedSmoothBottom(); }
        private void chkSwellCorrect_CheckedChanged(object sender, EventArgs e) { main_form.SeabedSwellCorrect(); }
        private void btnSeabedClear_Click(object sender, EventArgs e) { main_form.SeabedClear(); }
        private void btnSeabedRevert_Click(object sender, EventArgs e) { main_form.SeabedRevert(); }
        #endregion

        #region Sound velocity and tide
        private void txtSVWater_Validated(object sender, EventArgs e) { main_form.SVWater(); }
        private void txtSVSediment_Validated(object sender, EventArgs e) { main_form.SVSediment(); }
        private void btnSVPFile_Click(object sender, EventArgs e) { main_form.SVPFile(); }
        /// <summary>
        /// These two write their flags straight onto frmMain's objects without asking for a redraw.
        /// </summary>
        private void chkSVPFile_CheckedChanged(object sender, EventArgs e) { main_form.svp.useSVProfile = chkSVPFile.Checked; }
        private void btnTideFile_Click(object sender, EventArgs e) { main_form.TideFile(); }
        private void chkTideFile_CheckedChanged(object sender, EventArgs e) { main_form.tide.active = chkTideFile.Checked; }
        #endregion

        #region Track view
        private void chkViewTracks_CheckedChanged(object sender, EventArgs e) { main_form.VTWindowShowHide(); }
        private void cmbShowReflector_SelectedIndexChanged(object sender, EventArgs e) { main_form.VTShowReflector(); }

        private void rdoShowDepthIsopach_CheckedChanged(object sender, EventArgs e)
        {
            // Only the newly checked radio calls VTShowDepthIsopach.
            if (((RadioButton)sender).Checked)
                main_form.VTShowDepthIsopach();
        }

        private void chkShowTargets_CheckStateChanged(object sender, EventArgs e) { main_form.VTShowTargets(); }
        private void nudVTTargetSize_ValueChanged(object sender, EventArgs e) { main_form.VTTargetSize(); }
        private void nudVTReflectorSize_ValueChanged(object sender, EventArgs e) { main_form.VTReflectorSize(); }

        private void txtVTScaleMin_Validated(object sender, EventArgs e)
        {
            if (main_form.segy != null)
                main_form.VTScaleMin();
        }

        private void txtVTScaleMax_Validated(object sender, EventArgs e)
        {
            if (main_form.segy != null)
                main_form.VTScaleMax();
        }

        private void chkVTLock_CheckedChanged(object sender, EventArgs e) { main_form.VTLock(); }

        private void chkVTForceZero_CheckedChanged(object sender, EventArgs e)
        {
            if (main_form.segy != null)
                main_form.VTForceZero();
        }

        private void btnRecalculate_Click(object sender, EventArgs e) { main_form.VTRecalculate(); }
        private void btnResetPos_Click(object sender, EventArgs e) { main_form.VTResetPos(); }
        #endregion

        #region Layback and latency
        /// <summary>
        /// Unlike the Validated text boxes, this reports every keystroke to frmMain.
        /// </summary>
        private void txtLayback_TextChanged(object sender, EventArgs e) { main_form.LaybackText(); }
        private void btnLaybackTargets_Click(object sender, EventArgs e) { main_form.LaybackTargets(); }
        private void btnLatencyCorrect_Click(object sender, EventArgs e) { main_form.LatencyCorrect(); }
        #endregion

        #region Fence diagram and border
        private void chkShowFence_CheckedChanged(object sender, EventArgs e) { main_form.FenceDiagramShowHide(); }
        private void btnReloadFence_Click(object sender, EventArgs e) { main_form.FenceLoadData(); }
        private void btnFenceScreenshot_Click(object sender, EventArgs e) { main_form.FenceDiagramScreenshot(); }

        private void btnFenceColour_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                // The button's BackColor holds the current fence background; a cancelled dialog
                // leaves it and the fence unchanged.
                dlg.Color = btnFenceColour.BackColor;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                btnFenceColour.BackColor = dlg.Color;
                main_form.FenceSetBackground(dlg.Color);
            }
        }

        private void btnFenceReflectorsAll_Click(object sender, EventArgs e)
        {
            // Selects every item one by one; this keeps them all selected only if the list allows
            // multiple selection.
            for (int i = 0; i < lstFenceReflectors.Items.Count; i++)
                lstFenceReflectors.SetSelected(i, true);
        }

        private void btnFenceReflectorsNone_Click(object sender, EventArgs e)
        {
            lstFenceReflectors.ClearSelected();
        }

        private void btnBorderFile_Click(object sender, EventArgs e) { main_form.borderFile(); }
        #endregion
    }
}
