/*
 * Partial-class helpers for the main form that turn settings-panel input (layback, sound velocity,
 * tide, latency, data offset, units) into stored settings and calls on the processing objects, and
 * then trigger a reload or redraw. Several handlers return early while startupConfig is set, so
 * nothing is pushed to the model or saved during initial configuration. Long operations disable
 * both frmSet.pnlSettings and this form before work starts, and SafeRedraw only starts the
 * background image worker while genImage is true. Other members manage the SEG-Y file list and
 * channel, apply an automatic best-fit preset, build an export summary, write reflector log files,
 * clear the project folder and tile the windows.
 */
using SharpGL;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Reflection;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        /// <summary>
        /// Parses the three layback boxes independently, so one bad entry does not block the other
        /// two. A box that fails double.TryParse (current culture) turns red and leaves its layback
        /// value unchanged; a box that parses has its colour restored and its value passed to
        /// layback together with geo.
        /// </summary>
        public void LaybackText()
        {
            // Ignored during startup configuration, so filling the boxes from saved settings does
            // not push values back into layback.
            if (startupConfig)
                return;

            double dOut = 0;
            if (double.TryParse(frmSet.txtLaybackDepth.Text, out dOut))
            {
                // The colour is only reset when it differs, which avoids assigning the property on
                // every keystroke.
                if (frmSet.txtLaybackDepth.BackColor != SystemColors.Window)
                    frmSet.txtLaybackDepth.BackColor = SystemColors.Window;
                
                layback.set_towfish_depth(dOut, geo); 
            }
            else
            {
                frmSet.txtLaybackDepth.BackColor = Color.Red;
            }

            if (double.TryParse(frmSet.txtLaybackLength.Text, out dOut))
            {
                if (frmSet.txtLaybackLength.BackColor != SystemColors.Window)
                    frmSet.txtLaybackLength.BackColor = SystemColors.Window;
                
                layback.set_towfish_length(dOut, geo);
            }
            else
            {
                frmSet.txtLaybackLength.BackColor = Color.Red;
            }

            if (double.TryParse(frmSet.txtLaybackOffset.Text, out dOut))
            {
                if (frmSet.txtLaybackOffset.BackColor != SystemColors.Window)
                    frmSet.txtLaybackOffset.BackColor = SystemColors.Window;
                
                layback.set_towfish_offset(dOut, geo);
            }
            else
            {
                frmSet.txtLaybackOffset.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Recomputes target positions for the active channel, passing the layback object only when
        /// the layback checkbox is ticked and null otherwise.
        /// </summary>
        public void LaybackTargets()
        {
            if (frmSet.chkLayback.Checked)
            {
                target.TargetLayback(vt.tracks, geo, layback, settings.active_channel_index);
            }
            else
            {
                target.TargetLayback(vt.tracks, geo, null, settings.active_channel_index);
            }
        }

        public void SVPFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".vel"; // Default file extension
            // The two filter strings are concatenated and any trailing '|' is trimmed, because
            // OpenFileDialog throws ArgumentException when the filter does not split into
            // description/pattern pairs.
            dlg.Filter = (Defines.msg["IDS_SVPFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); // Filter files by extension

            if (dlg.ShowDialog() == DialogResult.Cancel)
                return;

            // if files exists, aka OK button clicked instead of Cancel
            if (File.Exists(dlg.FileName))
            {
                // The path is shown, loaded into svp with geo, then saved, so settings only
                // records a file once the dialog returned an existing path.
                frmSet.txtSVPFile.Text = dlg.FileName;
                svp.readFile(dlg.FileName, geo);
                settings.SVP_file = dlg.FileName;
                settings.WriteSettings();
            }
            else
            {
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_ERRORFINDFILE1"], dlg.FileName),
                    Defines.msg["IDS_ERRORFINDFILE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stores the entered water sound velocity in settings before Depth2meters converts dOut in
        /// place, so settings keeps the value in the user's units while svp receives the converted
        /// one. An unparsable entry shows an error and changes nothing.
        /// </summary>
        public void SVWater()
        {
            if (startupConfig)
                return;

            double dOut = 0;
            if (double.TryParse(frmSet.txtSVWater.Text, out dOut))
            {
                settings.sv_water = dOut;
                settings.WriteSettings();

                // here we are setting the m/s velocities which are in meters for the least significant bit
                // therefore we needed to divide the depth by 1000 which is done from inside.
                geo.Depth2meters(ref dOut);
                svp.updateWaterColumn(dOut);
                // Redraws only after svp has the new velocity.
                DrawLines();
            }
            else
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADSVP"],
                    Defines.msg["IDS_INVALIDENTRY"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same sequence as SVWater, applied to the sediment velocity: save the entered value,
        /// convert dOut by ref, update svp, redraw.
        /// </summary>
        public void SVSediment()
        {
            if (startupConfig)
                return;

            double dOut = 0;
            if (double.TryParse(frmSet.txtSVSediment.Text, out dOut))
            {
                settings.sv_sediment = dOut;
                settings.WriteSettings();

                // here we are setting the m/s velocities which are in meters for the least significant bit
                // therefore we needed to divide the depth by 1000 which is done from inside.
                geo.Depth2meters(ref dOut);
                svp.updateSediment(dOut);
                DrawLines();
            }
            else
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADSVP1"],
                    Defines.msg["IDS_INVALIDENTRY"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Mirrors SVPFile for tide files: the chosen existing file is shown, read by tide with
        /// geo, and saved as settings.tide_file.
        /// </summary>
        public void TideFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".tid"; // Default file extension
            dlg.Filter = (Defines.msg["IDS_TIDEFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); // Filter files by extension

            if (dlg.ShowDialog() == DialogResult.Cancel)
                return;

            // if files exists, aka OK button clicked instead of Cancel
            if (File.Exists(dlg.FileName))
            {
                frmSet.txtTideFile.Text = dlg.FileName;
                tide.readFile(dlg.FileName, geo);
                settings.tide_file = dlg.FileName;
                settings.WriteSettings();
            }
            else
            {
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_ERRORFINDFILE1"], dlg.FileName), 
                    Defines.msg["IDS_ERRORFINDFILE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Decides units from geo's work-unit name: only a case-insensitive "meters" counts as
        /// metric, and every other name is treated as feet. The unit labels and the second entry of
        /// cmbUnits are relabelled to match.
        /// </summary>
        private void btnUnits_Click(object sender, EventArgs e)
        {
            settings.metric = geo.GetWorkUnitsName().Equals("meters", StringComparison.OrdinalIgnoreCase);

            if (!settings.metric)
            {
                frmSet.lblSVWaterUnits.Text = Defines.msg["IDS_FEETPERSECOND"];
                frmSet.lblSVSedimentUnits.Text = Defines.msg["IDS_FEETPERSECOND"];
                // Replaces the item at index 1, so cmbUnits must already hold at least two items.
                frmSet.cmbUnits.Items[1] = Defines.msg["IDS_FEET"];
                frmSet.lblVTScaleMin.Text = Defines.msg["IDS_FEET"];
                frmSet.lblVTScaleMax.Text = Defines.msg["IDS_FEET"];
                frmSet.lblLaybackDepthUnits.Text = frmSet.lblLaybackLengthUnits.Text = frmSet.lblLaybackOffsetUnits.Text = Defines.msg["IDS_FEET"];
            }
            else
            {
                frmSet.lblSVWaterUnits.Text = Defines.msg["IDS_METRESPERSECOND"];
                frmSet.lblSVSedimentUnits.Text = Defines.msg["IDS_METRESPERSECOND"];
                frmSet.cmbUnits.Items[1] = Defines.msg["IDS_METRES"];
                frmSet.lblVTScaleMin.Text = Defines.msg["IDS_METRES"];
                frmSet.lblVTScaleMax.Text = Defines.msg["IDS_METRES"];
                frmSet.lblLaybackDepthUnits.Text = frmSet.lblLaybackLengthUnits.Text = frmSet.lblLaybackOffsetUnits.Text = Defines.msg["IDS_METRES"];
            }
            settings.WriteSettings();

            // need to redo the range markers if they're on
            if (frmSet.chkRangeMarkers.Checked && frmSet.cmbUnits.SelectedIndex == 1)
            {
                UpdateRangeMarkers();
            }
        }

        /// <summary>
        /// Shows product and version details read from the running assembly's file version info.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var fileVer = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The year is built by prefixing "20" to the product major part, so a two-digit major
            // part is needed for a four-digit year.
            var myString = "DRAROVIO" + "\n" +
                            "Version: " + fileVer.ProductVersion + "\n" +
                            "PRIVOTIX 20" + fileVer.ProductMajorPart.ToString() + "\n" +
                            "Copyright © 20" + fileVer.ProductMajorPart.ToString() + " Example Instruments, Inc.";

            MessageBox.Show(myString, "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Toggles vt between hidden and shown.
        /// </summary>
        private void trackLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (vt.Visible)
                vt.Hide();
            else
                vt.Show();
        }

        private void rRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Rebuilds the main image first, then invalidates picMain so the next paint shows it.
            UpdateMainImage();
            picMain.Invalidate();
        }

        /// <summary>
        /// Lets the user pick a channel of the current file. OK takes the chosen index, and any
        /// other dialog result sets channel 0. Reflectors are reloaded only when the index actually
        /// changed.
        /// </summary>
        public void SetChannel()
        {
            int oldChannelIndex = settings.active_channel_index;
            frmChooseChannel dlg = new frmChooseChannel();
            dlg.setChannels(segy.channel);
            dlg.setFilename(segy.fname);
            DialogResult res = dlg.ShowDialog();
            if (res.Equals(DialogResult.OK))
            {
                settings.active_channel_index = dlg.getChannelIndex();
            }
            else
            {
                settings.active_channel_index = 0;
            }
            // Disposed explicitly because a dialog shown with ShowDialog is not disposed on close.
            dlg.Dispose();

            if (settings.active_channel_index != oldChannelIndex)
            {
                settings.WriteSettings();

                // Both forms are disabled while reflectors for every SEG-Y file are reloaded for
                // the new channel, so no input arrives mid-load.
                frmSet.pnlSettings.Enabled = false;
                this.Enabled = false;
                vt.setCurrentChannel(settings.active_channel_index);
                vt.loadAllReflectors(settings.SEGY_files, settings.projectPath, settings.active_channel_index, stalblSEGYfilename);
                // The status label is handed to loadAllReflectors and cleared once loading is
                // finished.
                stalblSEGYfilename.Text = "";
                vt.setCurrentReflector(frmSet.cmbShowReflector.SelectedIndex);
                UpdateVTLimits();
                this.Enabled = true;
                frmSet.pnlSettings.Enabled = true;

                // Reloads the current file so the display switches to the new channel.
                ChangeSEGY(segy.fname);
            }
        }

        /// <summary>
        /// Paints rows 11 and 16 of grdInfo as bold, grid-coloured header bands carrying the
        /// last-pick and layback-corrected captions. It runs after each row paint and redraws both
        /// bands every time.
        /// </summary>
        private void grdInfo_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Font oFont = new Font(grdInfo.Font, grdInfo.Font.Style | FontStyle.Bold);
            Rectangle oRect = grdInfo.GetRowDisplayRectangle(11, false);
            // GetRowDisplayRectangle returns an empty rectangle when the row is scrolled out of
            // view, so the band is skipped then.
            if (oRect.Width > 0 && oRect.Height > 0)
            {
                e.Graphics.FillRectangle(new SolidBrush(grdInfo.GridColor), oRect);

                SizeF oSize = e.Graphics.MeasureString(Defines.msg["IDS_LASTPICK"], oFont);
                // Centres the caption. For a 300-pixel-wide row and 120-pixel text, x = (300 -
                // 120) / 2 = 90, measured from the grid's left edge, while y is offset from the
                // row's top.
                int x = (int)Math.Round((oRect.Width - oSize.Width) / 2.0f);
                int y = (int)Math.Round(oRect.Top + (oRect.Height - oSize.Height) / 2.0f);
                e.Graphics.DrawString(Defines.msg["IDS_LASTPICK"], oFont, Brushes.Black, x, y);
            }

            oRect = grdInfo.GetRowDisplayRectangle(16, false);
            if (oRect.Width > 0 && oRect.Height > 0)
            {
                e.Graphics.FillRectangle(new SolidBrush(grdInfo.GridColor), oRect);
                SizeF oSize = e.Graphics.MeasureString(Defines.msg["IDS_LAYBACKCORRECTED"], oFont);
                int x = (int)Math.Round((oRect.Width - oSize.Width) / 2.0f);
                int y = (int)Math.Round(oRect.Top + (oRect.Height - oSize.Height) / 2.0f);
                e.Graphics.DrawString(Defines.msg["IDS_LAYBACKCORRECTED"], oFont, Brushes.Black, x, y);
            }
        }

        private void btnRemoveFile_Click(object sender, EventArgs e)
        {
            int selected = cmbSEGYFile.SelectedIndex;
            // No change when nothing is selected, the index is out of range, or only one file
            // remains, so at least one file is always kept.
            if (settings == null || settings.SEGY_files == null || selected < 0 || selected >= settings.SEGY_files.Count || settings.SEGY_files.Count <= 1)
                return;

            // The three lists are parallel per file, so the same index is removed from each to
            // keep them aligned.
            settings.SEGY_files.RemoveAt(selected);
            settings.use_nav_from.RemoveAt(selected);
            settings.raw_nav_device.RemoveAt(selected);
            settings.WriteSettings();

            FileRemoved();
        }

        /// <summary>
        /// Rebuilds the file combo from settings.SEGY_files, re-initialises tracks and reflectors,
        /// and loads the first file, or disables the data-dependent menus when no file is left.
        /// </summary>
        private void FileRemoved()
        {
            // The flag is cleared while items are rebuilt and set again afterwards, so code that
            // checks it can ignore the changes made here.
            cmbSEGYFilecanTrigger = false;
            cmbSEGYFile.Items.Clear();
            for (int i = 0; i < settings.SEGY_files.Count; i++) 
            {
                cmbSEGYFile.Items.Add(this.abbreviatePath(settings.SEGY_files[i], cmbSEGYFile.Font, cmbSEGYFile.Size));
            }
            cmbSEGYFile.Enabled = true;
            cmbSEGYFilecanTrigger = true;

            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;
            vt.initTracks(settings, stalblSEGYfilename);
            this.Enabled = true;
            frmSet.pnlSettings.Enabled = true;

            vt.loadAllReflectors(settings.SEGY_files, settings.projectPath, settings.active_channel_index, stalblSEGYfilename);

            if (settings.SEGY_files.Count > 0)
            {
                // Relative paths are resolved under the project's Raw folder, as in BestFit.
                if (Path.IsPathRooted(settings.SEGY_files[0]))
                    ChangeSEGY(settings.SEGY_files[0]);
                else
                    ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[0]);
            }
            else
            {
                segy = null;

                exportxyzToolStripMenuItem.Enabled = false;
                exportAllReflectorsxyzToolStripMenuItem.Enabled = false;

                exportEDTToolStripMenuItem.Enabled = false;
                exportEDTForAlLinesToolStripMenuItem.Enabled = false;

                seabedToolStripMenuItem.Enabled = false;
                reflectorsToolStripMenuItem.Enabled = false;

                seabedToolStripMenuItem1.Enabled = false;
                reflectorsToolStripMenuItem1.Enabled = false;

                exportFence.Enabled = false;
                saveScreenshotToolStripMenuItem.Enabled = false;
                fullLineScreenshotToolStripMenuItem.Enabled = false;
                refreshToolStripMenuItem.Enabled = false;

                //info
                reflectorsAndTargetsToolStripMenuItem.Enabled = false;
                picMain.Invalidate();
            }

            // The remove button is enabled only while more than one file is listed, matching the
            // guard in btnRemoveFile_Click.
            if (settings.SEGY_files.Count <= 1)
            {
                btnRemoveFile.Enabled = false;
            }
            else
            {
                btnRemoveFile.Enabled = true;
            }
        }

        /// <summary>
        /// Saves a new latency, deletes every .tracks file at the top level of the project's
        /// DRAROVIO folder, then reloads the project with the current file. A non-numeric entry
        /// only shows a warning.
        /// </summary>
        public void LatencyCorrect()
        {
            double dOut = 0;
            if (double.TryParse(frmSet.txtLatency.Text, out dOut))
            {
                settings.latency = dOut;
                settings.WriteSettings();
                string[] files = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", "*.tracks", SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    // Each delete is attempted on its own, so an IOException on one file is
                    // reported and the remaining files are still processed; other exception types
                    // are not caught here.
                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException ex)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], ex.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // Uses segy.fname, so a SEG-Y file must be loaded when this runs.
                LoadProject(settings.XMLFileName, segy.fname);
            }
            else
            {
                Defines.MessageBox_Top(Defines.msg["IDS_LATENCYERR"], Defines.msg["IDS_LATENCYERR1"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Builds the multi-line, tab-indented summary of layback, latency, sound velocity, tide
        /// and border settings shown before an export, reading the current text of the settings
        /// controls rather than stored settings.
        /// </summary>
        private string generateExportConfirmationString()
        {
            string output;
            if (frmSet.chkLayback.Checked)
            {
                output = Defines.msg["IDS_CONFIRMONEXPORTLAYBACK"] + "\n\t" +
                    frmSet.lblLaybackDepth.Text + " " + frmSet.txtLaybackDepth.Text + frmSet.lblLaybackDepthUnits.Text + "\n\t" +
                    frmSet.lblLaybackLength.Text + " " + frmSet.txtLaybackLength.Text + frmSet.lblLaybackLengthUnits.Text + "\n\t" +
                    frmSet.lblLaybackOffset.Text + " " + frmSet.txtLaybackOffset.Text + frmSet.lblLaybackOffsetUnits.Text + "\n\n";
            }
            else
            {
                output = Defines.msg["IDS_CONFIRMONEXPORTNOLAYBACK"] + "\n\n";
            }
            output += Defines.msg["IDS_CONFIRMONEXPORTLATENCY"] + "\n" + "\t" + frmSet.txtLatency.Text + Defines.msg["IDS_SECONDS"] + "\n\n";
            output += Defines.msg["IDS_CONFIRMONEXPORTSV"] + "\n" + "\t";
            // With an SVP file ticked, only the file path is listed; otherwise the water and
            // sediment velocities with their unit labels are listed.
            if (frmSet.chkSVPFile.Checked)
            {
                output += frmSet.chkSVPFile.Text + " - " + frmSet.txtSVPFile.Text;
            }
            else
            {
                output += frmSet.lblSVWater.Text + " " + frmSet.txtSVWater.Text + frmSet.lblSVWaterUnits.Text + "\n\t" +
                    frmSet.lblSVSediment.Text + " " + frmSet.txtSVSediment.Text + frmSet.lblSVSedimentUnits.Text + "\n\t";
            }

            if (frmSet.chkTideFile.Checked)
            {
                output += Defines.msg["IDS_CONFIRMONEXPORTTIDE"] + "\n\t" + frmSet.chkTideFile.Text + " - " + frmSet.txtTideFile.Text + "\n\t";
            }
            else
            {
                output += Defines.msg["IDS_CONFIRMONEXPORTNOTIDE"] + "\n\t";
            }

            string yesEDTOrNo = Defines.msg["IDS_NO"];
            if (frmSet.chkBorderEDT.Checked) yesEDTOrNo = Defines.msg["IDS_YES"];
            string yesXYZOrNo = Defines.msg["IDS_NO"];
            if (frmSet.chkBorderXYZ.Checked) yesXYZOrNo = Defines.msg["IDS_YES"];

            // The message is a format string: {0} receives the EDT border yes/no and {1} the XYZ
            // one.
            output += string.Format(Defines.msg["IDS_CONFIRMONEXPORTBORDER"], yesEDTOrNo, yesXYZOrNo) + "\n" + "\t";

            return output;
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            coRTL.dll.pIProject.HelpIdx(this.Handle, "PrivotixHelp.chm", 13u);
        }

        /// <summary>
        /// Shortens a path to fit a control width. For dropdowns 16 pixels fewer are available.
        /// Text after the first "raw" plus one separator is kept; for example
        /// "C:\Proj\Raw\line1.sgy" has "raw" at index 8 and becomes "line1.sgy".
        /// </summary>
        private string abbreviatePath(string file, Font font, System.Drawing.Size size, bool isDropdown = true)
        {
            if (isDropdown) size.Width -= 16;

            int rawIndex = file.ToLower().IndexOf("raw");
            // A match at index 0 is not stripped, because the test is > 0.
            if (rawIndex > 0)
                file = file.Substring(rawIndex + 4);

            // TextRenderer.MeasureText with ModifyString writes the ellipsised text into the
            // string's own buffer, so a copy is passed in to keep the caller's string intact.
            string path = string.Copy(file);
            TextRenderer.MeasureText(path, font, size, TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

            // The modified text ends at a '\0', so only the part before the first null is
            // returned.
            return path.Split(new char[1] { '\0' })[0];
        }

        /// <summary>
        /// Starts a best-fit pass over all files: zoom-to-fit is set on both axes, bestFitAll and
        /// the export range 0..Count are set, the current file name is remembered, and the first
        /// file is loaded. SEGY_files must be non-empty because index 0 is read.
        /// </summary>
        public void BestFit()
        {
            // genImage is cleared so SafeRedraw does not start the image worker while settings
            // change.
            genImage = false;
            staLabel1.Text = Defines.msg["IDS_GENIMAGE"];
            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;
            // Zoom to Fit
            frmSet.chkZoomToFitX.Checked = true;
            frmSet.chkZoomToFitY.Checked = true;
            bestFitAll = true;
            if (segy == null) exportAllFile = "";
            else exportAllFile = segy.fname;
            exportAllstart = 0;
            exportAllstop = settings.SEGY_files.Count;
            if (Path.IsPathRooted(settings.SEGY_files[0]))
                ChangeSEGY(settings.SEGY_files[0]);
            else
                ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[0]);
        }

        /// <summary>
        /// Applies a fixed preset to the loaded file: TVG gain 3, seabed detection with an
        /// estimated threshold and smoothing, swell correction, rectified polarity, blanked water
        /// column, and a display scale derived from a 256-bin amplitude histogram. genImage stays
        /// false until ChangeScale has run.
        /// </summary>
        private void BestFitLoaded()
        {
            genImage = false;
            // Zoom to Fit --> handled by the above
            // TVG
            frmSet.chkTVG.Checked = true;
            frmSet.nudTVGGain.Value = 3;
            ApplyTVG();
            // Seabed Detection
            frmSet.cmbSeabedMethod.SelectedIndex = 1;
            frmSet.txtBangDuration.Text = "5";
            frmSet.chkFilterSeabed.Checked = true;
            frmSet.chkSeabedUseRaw.Checked = false;
            frmSet.txtSeabedThreshold.Text = string.Format("{0}", seabed.estimateThreshold(ref segy, 5.0, true, 3));
            SeabedCalculate();
            SeabedSmoothBottom();
            // Swell Correction
            frmSet.chkSwellCorrect.Checked = true;
            // Scaling
            int[] hist = new int[256];
            double min = segy.minval[segy.active_channel_index];
            // Bin width covers the channel range in 256 steps; with min 0 and max 2560 each bin is
            // 10 wide, so a value of 25 lands in bin 2.
            double step = (segy.maxval[segy.active_channel_index] - min) / 256;
            int count = 0;
            int offset = 0;
            // Finds the first sample of trace 0 whose depth reaches 5.0, and uses that sample
            // index as the start for every trace.
            while (segy.getDepthms(0, offset) < 5.0) { offset++; }
            for (int t = 0; t < segy.ntraces.Count(); t++)
            {
                // Samples about one value in a thousand per trace; 4000 gives a stride of 4, and
                // anything under 1000 is clamped to a stride of 1.
                int step2 = (int)(segy.ntraces[t] * 0.001);
                if (step2 < 1) step2 = 1;
                for (int s = offset; s < segy.ntraces[t]; s += step2)
                {
                    count++;
                    for (int i = 0; i < 256; i++)
                    {
                        // A value below min, or equal to the maximum, matches no bin but is still
                        // included in count.
                        if (segy.getValue(t, s, false, 1, false) >= min + (i * step) && segy.getValue(t, s, false, 1, false) < min + ((i + 1) * step))
                        {
                            hist[i] += 1;
                            break;
                        }
                    }
                }
            }
            // The 10% share of sampled values is used for both ends of the histogram.
            double first10perc = count * 0.1;
            int sum = 0;
            int low_thresh_ind;
            for (low_thresh_ind = 0; low_thresh_ind < 256; ++low_thresh_ind)
            {
                sum += hist[low_thresh_ind];
                if (sum > first10perc)
                    break;
            }
            sum = 0;
            int high_thresh_ind;
            // Scans bins from the top down until more than 10% of the samples lie above the index.
            // If no bin reaches that, the loop runs out and the index ends at -1.
            for (high_thresh_ind = 255; high_thresh_ind >= 0; --high_thresh_ind)
            {
                sum += hist[high_thresh_ind];
                if (sum > first10perc)
                    break;
            }
            // Maps the bin index back to an amplitude as a fraction of the channel maximum. Bin
            // 200 with maximum 1000 gives 781.25, which the format string "0." writes as a whole
            // number, 781.
            double high_thresh_val = ((high_thresh_ind / 256.0) * segy.maxval[segy.active_channel_index]);
            frmSet.txtScaleMin.Text = "0";
            frmSet.txtScaleMax.Text = high_thresh_val.ToString("0.");
            // Reversed Polarity
            frmSet.rdoPolarityNormal.Checked = false;
            frmSet.rdoPolarityRectified.Checked = true;
            frmSet.rdoPolarityClip.Checked = false;
            // Invalid Trace
            frmSet.chkBlankWaterColumn.Checked = true;
            ChangeScale();
            genImage = true;
        }

        /// <summary>
        /// Owner-draws each reflector entry as a colour swatch from settings.reflector_colour
        /// followed by its name; e.Index is -1 when there is no item, and then only the background
        /// and focus are drawn.
        /// </summary>
        private void cmbReflector_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index >= 0)
            {
                ComboBox cmb = (ComboBox)sender; 
                Color clr = this.settings.reflector_colour[e.Index];
                using (SolidBrush br = new SolidBrush(cmb.ForeColor))
                {
                    // The swatch is twice the item height wide; with a 16-pixel item it is 32 by
                    // 12 at x = 2, and the text starts at x = 34.
                    Rectangle rc = new Rectangle(2, e.Bounds.Top + 2, (e.Bounds.Height * 2), e.Bounds.Height - 4);
                    e.Graphics.FillRectangle(new SolidBrush(clr), rc);
                    
                    // Selected items are drawn with white text on the highlighted background.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        br.Color = Color.White;

                    e.Graphics.DrawString(cmb.Items[e.Index].ToString(), e.Font, br, new Point((e.Bounds.Height * 2) + 2, e.Bounds.Y));
                }
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Creates a Border, discards it when init fails so border becomes null, and reloads the
        /// SEG-Y data in either case.
        /// </summary>
        public void borderFile()
        {
            border = new Border();
            if (!border.init("", this))
            {
                border = null;
            }
            ReloadSEGY();
        }

        /// <summary>
        /// Sets segy's bottom to the seabed depths when blanking is ticked and seabed exists,
        /// otherwise clears it with null, then redraws. It does nothing during startup or with no
        /// file loaded.
        /// </summary>
        public void blankWaterColumn()
        {
            if (startupConfig) return;
            if (segy == null) return;
            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;
            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);

            
            SafeRedraw();
        }

        /// <summary>
        /// Applies the data offset box to segy and redraws. An unparsable entry or an unchanged
        /// value causes no work.
        /// </summary>
        public void UpdateDataOffset()
        {
            if (segy == null || settings == null) return;

            int newOffset = 0;
            if (!int.TryParse(frmSet.txtDataOffset.Text, out newOffset)) 
                return;

            if (newOffset == segy.dataOffset)
                return;

            segy.setDataOffset(newOffset);
            SafeRedraw();
        }

        /// <summary>
        /// Starts the background image worker only while genImage is true, disabling both forms
        /// first. RunWorkerAsync throws InvalidOperationException if the worker is already busy.
        /// </summary>
        private void SafeRedraw()
        {
            if (genImage)
            {
                staLabel1.Text = Defines.msg["IDS_GENIMAGE"];
                frmSet.pnlSettings.Enabled = false;
                this.Enabled = false;
                bgworker_genimage.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Writes a .log file listing the names of the exported files for one reflector, or for the
        /// seabed when reflectorInd is -1. XYZ exports are read from the Sort folder and EDT
        /// exports from the Edit folder.
        /// </summary>
        private void WriteLogFile(int reflectorInd, bool isXYZ)
        {
            string path, filesuffix;
            if (isXYZ)
            {
                path = "\\Sort\\";
                filesuffix = ".xyz";
            }
            else
            {
                path = "\\Edit\\";
                filesuffix = ".edt";
            }

            string outputFile;
            string[] files;
            if (reflectorInd == -1)
            {
                outputFile = settings.projectPath + path + "seabed.log";
                files = Directory.GetFiles(settings.projectPath + path, "*.seabed" + filesuffix);
            }
            else
            {
                // find the reflector name as the file will end as .reflector#.(xyz/edt), or as .(reflector name*).(xyz/edt)
                string reflectorstr = "reflector" + (reflectorInd + 1).ToString();
                if (this.settings.reflector_name[reflectorInd] != null && this.settings.reflector_name[reflectorInd].Length > 0)
                    reflectorstr = this.settings.reflector_name[reflectorInd];

                outputFile = settings.projectPath + path + reflectorstr + ".log";
                files = Directory.GetFiles(settings.projectPath + path, "*." + reflectorstr + filesuffix);
            }

            // delete the output file is it exists.
            File.Delete(outputFile);

            // write all the data
            using (FileStream fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                // Only file names are written, one per line, without their folder.
                foreach (string file in files)
                    sw.WriteLine(Path.GetFileName(file));
            }
        }

        /// <summary>
        /// Deletes a directory tree depth-first: subfolders and files are removed before the folder
        /// itself, because Directory.Delete without the recursive flag requires an empty folder.
        /// path must exist, or the enumeration throws DirectoryNotFoundException.
        /// </summary>
        private void DeleteFolderOrFile(string path)
        {
            foreach (string directory in Directory.EnumerateDirectories(path))
            {
                DeleteFolderOrFile(directory);
            }

            foreach (string file in Directory.EnumerateFiles(path))
            {
                File.Delete(file);
            }

            if (Directory.Exists(path))
                Directory.Delete(path);
        }

        private void DeleteDRAROVIOFolder()
        {
            // The directory pointer from GetProjDir is converted with MarshalA and "\DRAROVIO\" is
            // appended before the whole tree is removed.
            IntPtr projDir = coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true);
            string path = coRTL.dll.MarshalA(projDir) + "\\DRAROVIO\\";
            DeleteFolderOrFile(path);
        }

        /// <summary>
        /// Tiles the windows on one screen: the parent menu item uses screen 0, and each sub-item
        /// uses the screen whose index matches its position in the dropdown.
        /// </summary>
        private void tileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int ind = 0;
            if (sender != tileWindowsToolStripMenuItem)
            {
                ind = tileWindowsToolStripMenuItem.DropDownItems.IndexOf((ToolStripMenuItem)sender);
            }

            Rectangle scr = Screen.AllScreens[ind].WorkingArea;
            int width = scr.Width;
            int height = scr.Height;

            WindowState = FormWindowState.Normal;
            Left = scr.Left;
            Top = scr.Top;
            // On a 1920x1040 working area the main form becomes 1440x686, frmSet fills the 354
            // pixels below it at the same width, and vt takes the remaining 480 pixels to the
            // right at full height.
            Width = (int)(width * 0.75);
            Height = (int)(height * .66);

            frmSet.WindowState = FormWindowState.Normal;
            frmSet.Left = Left;
            frmSet.Top = Bottom;
            frmSet.Width = Width;
            frmSet.Height = height - Height;

            vt.WindowState = FormWindowState.Normal;
            vt.Top = Top;
            vt.Left = Left + Width;
            vt.Width = width - Width;
            vt.Height = height;

            // frmfence is placed 40 pixels right of and below the main form's corner, with the
            // same size.
            frmfence.WindowState = FormWindowState.Normal;
            frmfence.Top = Top + 40;
            frmfence.Left = Left + 40;
            frmfence.Width = Width;
            frmfence.Height = Height;
        }
    }
}
