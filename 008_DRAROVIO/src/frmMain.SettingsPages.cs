/*
 * Part of the main form that reacts to controls on the settings form (frmSet) by pushing new
 * values into the shared segy, seabed, target, tvg and vt objects and then redrawing. Most
 * handlers return at once while startupConfig is set, so settings can be loaded into the controls
 * without side effects. Slow operations disable frmSet.pnlSettings and the form before handing off
 * to SafeRedraw or a background worker. Seabed changes follow one order: change seabed, then swell
 * and bottom on segy, then the view-tracks reflector, then targets and the seabed overlay.
 * UpdateTable and UpdateTableLastPick fill fixed rows of grdInfo, so those row numbers must match
 * the grid layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace DRAROVIO
{
    internal partial class frmMain : Form
    {
        #region Main page

        /// <summary>
        /// Fills rows 0 to 10 of grdInfo for trace n of the active channel and moves the track-view
        /// cursor to that trace's position. Any n at or past the channel's trace count leaves the
        /// grid unchanged.
        /// </summary>
        private void UpdateTable(int n)
        {

            if (n >= segy.ntraces[segy.active_channel_index])
                return;

            grdInfo.Rows[0].Cells[1].Value = String.Format("{0:00}:{1:00}:{2:00}", segy.traces[n].hour, segy.traces[n].min, segy.traces[n].sec);

            double current_lat = 0.0;
            double current_lon = 0.0;
            double calcX = 0.0;
            double calcY = 0.0;

            // Interpolates the trace position along the track. It passes the trace by ref, so it
            // may write back into segy.traces[n]. calcX and calcY are the projected coordinates
            // used by the rows below.
            geo.getLatLonInterp(vt.tracks, segy.active_channel_index, n, Path.GetFileName(segy.fname), ref segy.traces[n], out current_lat, out current_lon, out calcX, out calcY);

            grdInfo.Rows[1].Cells[1].Value = String.Format("{0:F2}", calcY);
            grdInfo.Rows[2].Cells[1].Value = String.Format("{0:F2}", calcX);
            grdInfo.Rows[3].Cells[1].Value = String.Format("{0}", segy.traces[n].seq_num);
            grdInfo.Rows[4].Cells[1].Value = String.Format("{0}", segy.traces[n].shot_tr);
            // Sample rate from the sample interval in microseconds, for example si_micros 50 gives
            // 1.0e6 / 50 = 20000.
            grdInfo.Rows[5].Cells[1].Value = String.Format("{0}", 1.0e6 / segy.traces[n].si_micros);
            grdInfo.Rows[6].Cells[1].Value = String.Format("{0}", segy.traces[n].nsamps);
            grdInfo.Rows[7].Cells[1].Value = String.Format("{0}", segy.traces[n].range);

            // Codes 1, 2, 3, 5 and 8 map to the five type messages in that order. Any other code
            // leaves row 8 showing whatever the previous trace put there.
            if (segy.data_type == 1)
                grdInfo.Rows[8].Cells[1].Value = Defines.msg["IDS_TYPE1"];
            else if (segy.data_type == 2)
                grdInfo.Rows[8].Cells[1].Value = Defines.msg["IDS_TYPE2"];
            else if (segy.data_type == 3)
                grdInfo.Rows[8].Cells[1].Value = Defines.msg["IDS_TYPE3"];
            else if (segy.data_type == 5)
                grdInfo.Rows[8].Cells[1].Value = Defines.msg["IDS_TYPE4"];
            else if (segy.data_type == 8)
                grdInfo.Rows[8].Cells[1].Value = Defines.msg["IDS_TYPE5"];

            double lat = 0;
            double lon = 0;
            // current_x holds the latitude and current_y the longitude, so setCurrentPosition
            // below receives (longitude, latitude).
            double current_x = current_lat;
            double current_y = current_lon;

            // The grid's latitude and longitude come from converting calcY and calcX back through
            // XYtoLL, not from the interpolated current_lat and current_lon.
            geo.XYtoLL(calcY, calcX, ref lat, ref lon, false);

            grdInfo.Rows[9].Cells[1].Value = String.Format("{0:F6}", lat);
            grdInfo.Rows[10].Cells[1].Value = String.Format("{0:F6}", lon);

            vt.setCurrentPosition(current_y, current_x);
        }

        /// <summary>
        /// Fills the last-pick rows (12 to 18) for the sample at trace x, sample y. Depth is given
        /// relative to the seabed when one has been calculated.
        /// </summary>
        private void UpdateTableLastPick(int x, int y)
        {
            double depth;
            double lat, lon, calcX, calcY;
            
            geo.getLatLonInterp(vt.tracks, segy.active_channel_index, x, Path.GetFileName(segy.fname), ref segy.traces[x], out lat, out lon, out calcX, out calcY);
            grdInfo.Rows[12].Cells[1].Value = String.Format("{0:F2}", calcY);
            grdInfo.Rows[13].Cells[1].Value = String.Format("{0:F2}", calcX);

            // Two-way time of the pick, which ms2depth converts to a depth using the
            // sound-velocity profile, tide at the trace date and geo.
            depth = segy.getDepthms(x, y);
            // Without a seabed, 1e10 is passed as the seabed time and row 15 shows the "not
            // calculated" message instead of an isopach.
            if (seabed.depth == null)
            {
                grdInfo.Rows[14].Cells[1].Value = String.Format("{0:F2}", svp.ms2depth(depth, 1e10, tide, segy.getDate(x), geo));
                grdInfo.Rows[15].Cells[1].Value = Defines.msg["IDS_SEABEDNOTCALC"];
            }
            else
            {
                grdInfo.Rows[14].Cells[1].Value = String.Format("{0:F2}", svp.ms2depth(depth, segy.getDepthms(x, seabed.depth[x]), tide, segy.getDate(x), geo));
                grdInfo.Rows[15].Cells[1].Value = String.Format("{0:F2}", svp.ms2isopach(depth, segy.getDepthms(x, seabed.depth[x]), geo));
            }
            
            // Layback correction overwrites calcX and calcY. Without it, rows 17 and 18 repeat the
            // uncorrected values already shown in rows 12 and 13.
            if (frmSet.chkLayback.Checked && layback.isValid())
                layback.doCorrection(vt.tracks, segy, x, out lat, out lon, geo, segy.active_channel_index, out calcX, out calcY);

            grdInfo.Rows[17].Cells[1].Value = String.Format("{0:F2}", calcY);
            grdInfo.Rows[18].Cells[1].Value = String.Format("{0:F2}", calcX);
        }

        #endregion

        #region Display settings

        /// <summary>
        /// Applies the zoom typed into the up-down controls and unchecks the matching zoom-to-fit
        /// box, so a manual zoom turns off fitting on that axis.
        /// </summary>
        public void ChangeZoom(bool changeX = true, bool changeY = true)
        {
            // While ZoomToFit is writing the up-down values, zoomingToFit is true and this returns
            // at once, leaving the fitted zoom and the fit checkboxes as ZoomToFit set them.
            if (zoomingToFit) return;

            if (changeX)
            {
                zoomX = (double)frmSet.nudZoomX.Value;
                frmSet.chkZoomToFitX.Checked = false;
            }
            if (changeY)
            {
                zoomY = (double)frmSet.nudZoomY.Value;
                frmSet.chkZoomToFitY.Checked = false;
            }
            // During startup the zoom values are stored but no image is built.
            if (startupConfig) return;
            UpdateMainImage();
        }

        /// <summary>
        /// Sets the zoom so the whole section fits picMain on each axis whose zoom-to-fit box is
        /// checked, copies the result to the up-down controls, and redraws.
        /// </summary>
        public void ZoomToFit()
        {
            if (startupConfig) return;
            if (!frmSet.chkZoomToFitX.Checked && !frmSet.chkZoomToFitY.Checked) return;

            // Set around the up-down writes below so that a ChangeZoom call made meanwhile returns
            // without clearing the fit boxes.
            zoomingToFit = true;
            if (frmSet.chkZoomToFitX.Checked)
            {
                // Horizontal fit divides the picture width by the number of columns drawn: border
                // points when the border is shown, otherwise traces. For example, 1000 pixels over
                // 2000 traces gives zoomX 0.5.
                if (border != null && frmSet.chkBorderDisplay.Checked)
                {
                    zoomX = (double)picMain.Width / (double)border.num_points;
                }
                else
                {
                    zoomX = (double)picMain.Width / (double)segy.ntraces[segy.active_channel_index];
                }
                // Only the displayed value is rounded to two places and clamped to the control's
                // range; zoomX itself keeps the exact fitted value.
                decimal zx = decimal.Round((decimal)zoomX, 2);
                if (zx < frmSet.nudZoomX.Minimum)
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Minimum;
                else if (zx > frmSet.nudZoomX.Maximum)
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Maximum;
                else
                    frmSet.nudZoomX.Value = zx;

                frmSet.chkZoomX.Checked = false;
            }
            if (frmSet.chkZoomToFitY.Checked)
            {
                // Vertical fit counts the longest trace plus the largest delay of the active
                // channel. For example, 800 pixels over 3000 + 200 samples gives 0.25.
                zoomY = (double)picMain.Height / (double)(segy.maxsamps + segy.maxsamps_delay[segy.active_channel_index]);
                decimal zy = decimal.Round((decimal)zoomY, 2);
                if (zy < frmSet.nudZoomY.Minimum)
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Minimum;
                else if (zy > frmSet.nudZoomY.Maximum)
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Maximum;
                else
                    frmSet.nudZoomY.Value = zy;

                frmSet.chkZoomY.Checked = false;
            }
            zoomingToFit = false;

            UpdateMainImage();
        }

        #endregion

        #region Event markers (targets)

        /// <summary>
        /// Applies the three-state event-marker checkbox. Checked shows markers and targets,
        /// Unchecked hides both, and Indeterminate leaves each target's visibility as it is but
        /// still repaints.
        /// </summary>
        public void UpdateEventMarkers()
        {
            if (startupConfig || flagIgnoreEvents)
                return;

            if (segy == null) return;

            if (frmSet.chkEventMarkers.CheckState == CheckState.Checked)
            {
                target.SetVisibility(0, true, true, geo);
                // Once the user picks a definite state, ThreeState is switched off, so later
                // clicks only toggle between checked and unchecked.
                frmSet.chkEventMarkers.ThreeState = false;
            }
            else if (frmSet.chkEventMarkers.CheckState == CheckState.Unchecked)
            {
                target.SetVisibility(0, false, false, geo);
                frmSet.chkEventMarkers.ThreeState = false;
            }
            picMain.Invalidate();
        }

        /// <summary>
        /// Adds a target at trace x, sample y, records where it sits in this file, and passes the
        /// updated targets to the track view. Returns false, after a message, when no seabed exists
        /// or bottom picking is on.
        /// </summary>
        private bool addTarget(int x, int y)
        {
            bool event_visible, target_visible;

            if (seabed == null || seabed.depth == null)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_TGTNOTALLOWED"], Defines.msg["IDS_TGTNOTALLOWED1"],
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (frmSet.chkPickBottom.Checked)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_TGTMODE"], Defines.msg["IDS_TGTNOTALLOWED1"],
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // Depth and isopach are both measured from the seabed time at trace x, which is why a
            // calculated seabed is required above.
            double depth = segy.getDepthms(x, y);
            double real_depth = svp.ms2depth(depth, segy.getDepthms(x, seabed.depth[x]), tide, segy.getDate(x), geo);
            double isopach = svp.ms2isopach(segy.getDepthms(x, y), segy.getDepthms(x, seabed.depth[x]), geo); 

            event_visible = !(frmSet.chkEventMarkers.CheckState == CheckState.Unchecked);
            target_visible = !(frmSet.chkShowTargets.CheckState == CheckState.Unchecked);
            // The layback object is passed only when layback is switched on, otherwise null.
            if (frmSet.chkLayback.Checked)
                target.AddTarget(vt.tracks, ref segy, geo, isopach, event_visible, target_visible, x, y, Path.GetFileName(segy.fname), layback, settings.active_channel_index, real_depth);
            else
                target.AddTarget(vt.tracks, ref segy, geo, isopach, event_visible, target_visible, x, y, Path.GetFileName(segy.fname), null, settings.active_channel_index, real_depth);

            // Links the pick to the new target: n is the index of the last entry in target.targets
            // after AddTarget, and targetpos is created on first use.
            targetsCurrentSEGY temp2;
            temp2.x = x;
            temp2.y = y;
            temp2.n = target.targets.Count - 1;
            if (targetpos == null)
                targetpos = new List<targetsCurrentSEGY>();
            targetpos.Add(temp2);

            // Marker lines are drawn when markers are shown or in the mixed state, matching the
            // visibility test used for event_visible.
            if (frmSet.chkEventMarkers.CheckState == CheckState.Checked || frmSet.chkEventMarkers.CheckState == CheckState.Indeterminate)
                DrawLines();

            vt.setTargets(ref target);

            return true;
        }

        #endregion

        #region Annotation

        /// <summary>
        /// Switches annotation mode on or off from the checkbox and hides the reflector selector
        /// while annotating. pos_current of -1 means no annotation column is being tracked.
        /// </summary>
        public void AnnotationMode()
        {
            lblMode.Text = Defines.msg["IDS_ANNOTATIONMODE"];
            lblMode.Visible = frmSet.chkAnnotate.Checked;

            if (frmSet.chkAnnotate.Checked)
            {
                annotate_mode = true;
                annotation.pos_current = -1;
                cmbReflector.Visible = false;
            }
            else
            {
                annotate_mode = false;
                // Repaints the strip at the old pos_current before it is reset, so its highlight
                // is erased. Resetting first would invalidate the wrong strip.
                picMain.Invalidate(new Rectangle(annotation.pos_current, 0, annotation.annotation_width, picMain.Height));
                annotation.pos_current = -1;
                cmbReflector.Visible = true;
            }
        }

        #endregion

        #region Polarity/scale

        /// <summary>
        /// Applies the polarity radio buttons to segy and redraws. Rectified (mode 1) and clip
        /// (mode 2) both force the scale minimum to 0.
        /// </summary>
        public void ChangePolarity()
        {
            if (startupConfig) return;
            if (segy == null) return;

            // Input is disabled while SafeRedraw rebuilds the image.
            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;

            if (frmSet.rdoPolarityRectified.Checked)
            {
                frmSet.txtScaleMin.Text = "0";
                segy.setScaleMin(0.0f);
                segy.setPolarity(1);
            }
            else if (frmSet.rdoPolarityClip.Checked)
            {
                frmSet.txtScaleMin.Text = "0";
                segy.setScaleMin(0.0f);
                segy.setPolarity(2);
            }
            else
            {
                int val;

                // Normal polarity gets a symmetric scale, for example a maximum of 500 gives a
                // minimum of -500. If the maximum is not an integer, the channel's data minimum is
                // used instead.
                if (int.TryParse(frmSet.txtScaleMax.Text, out val))
                    frmSet.txtScaleMin.Text = String.Format("{0}", -1 * val);
                else
                    frmSet.txtScaleMin.Text = String.Format("{0}", segy.minval[segy.active_channel_index]);

                // Parses back the text just written, so the box and segy hold the same minimum.
                segy.setScaleMin(float.Parse(frmSet.txtScaleMin.Text));
                segy.setPolarity(0);
            }

            SafeRedraw();
        }

        /// <summary>
        /// Reads both scale limits from the text boxes and redraws. A bad minimum stops before
        /// anything changes. A bad maximum stops after the new minimum has been set on segy but
        /// without a redraw.
        /// </summary>
        public void ChangeScale()
        {
            float temp;

            if (!float.TryParse(frmSet.txtScaleMin.Text, out temp))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_INVALIDENTRY"], Defines.msg["IDS_INVALIDVALUE"],
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            segy.setScaleMin(temp);

            if (!float.TryParse(frmSet.txtScaleMax.Text, out temp))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_INVALIDENTRY"], Defines.msg["IDS_INVALIDVALUE"],
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            segy.setScaleMax(temp);

            SafeRedraw();
        }

        #endregion

        #region TVG

        /// <summary>
        /// Rebuilds the TVG curve for the longest trace length from the current settings, applies
        /// it to segy, and refreshes the trace plot. The TVG checkbox is not consulted here.
        /// </summary>
        public void UpdateTVGplot()
        {
            double[] T;

            tvg.generate(this, segy.maxsamps, out T);
            segy.setTVG1(T);

            UpdateTrace();
        }

        /// <summary>
        /// Passing null removes TVG. Otherwise a fresh curve is generated, so the image is rebuilt
        /// with the current settings.
        /// </summary>
        public void ApplyTVG()
        {
            if (!frmSet.chkTVG.Checked)
            {
                segy.setTVG1(null);
            }
            else
            {
                double[] T;
                tvg.generate(this, segy.maxsamps, out T);
                segy.setTVG1(T);
            }

            SafeRedraw();
            UpdateTrace();
        }

        public void TVGUser()
        {
            // The -1 argument selects the default values, as the existing comment says.
            tvg.initialiseUser(this, -1);  //use default values
        }

        public void exportTVG()
        {
            tvg.exportToFile(this);
        }

        public void importTVG()
        {
            tvg.importFromFile(this);
        }

        #endregion

        #region Bandpas filter

        /// <summary>
        /// Redraws the bandpass preview: the filter response across 0 to Nyquist and, when data is
        /// given, the power spectrum of that trace. Invalid cut-offs show an error label and leave
        /// the old curves in place.
        /// </summary>
        public void UpdateFFTPic(double[] data)
        {
            frmSet.btnBandPass.Enabled = true;

            double low_cut;
            if (!double.TryParse(frmSet.txtLow.Text, out low_cut))
            {
                frmSet.lblLowInvalid.Visible = true;
                frmSet.lblHighInvalid.Visible = false;
                return;
            }
            else
                frmSet.lblLowInvalid.Visible = false;

            double high_cut;
            if (!double.TryParse(frmSet.txtHigh.Text, out high_cut))
            {
                frmSet.lblHighInvalid.Visible = true;
                return;
            }
            else
                frmSet.lblHighInvalid.Visible = false;

            // Frequencies are compared with segy.Nyquist scaled by 0.001, the same scale as the
            // frequency axis below. A negative low cut flags the low box; an inverted pair or a
            // high cut above Nyquist flags the high box.
            if (low_cut >= high_cut || low_cut < 0 || high_cut > segy.Nyquist * 0.001)
            {
                if (low_cut < 0)
                    frmSet.lblLowInvalid.Visible = true;
                else
                    frmSet.lblHighInvalid.Visible = true;
                return;
            }

            int harmonic = (int)frmSet.nudSharpness.Value;

            int w = frmSet.picFFT.Width;
            int h = frmSet.picFFT.Height;

            currentFFTFilter = new Point[w];
            currentFFTData = new Point[w];

            double min_data = 1.0;
            double max_data = 0.0;
            int n = 0;
            if (data != null)       //only shows data when file opened
            {
                FFT fft = new FFT();
                // Pads to the next power of two for the FFT, for example 3000 samples gives m 12
                // and n 4096. The unused tail of xr is zeroed.
                int m = (int)Math.Ceiling(Math.Log(data.Length * 1.0, 2));
                n = 1 << m;
                fft.init(m);

                double[] xr = new double[n];
                double[] xi = new double[n];
                for (int i = 0; i < data.Length; i++)
                    xr[i] = Convert.ToSingle(data[i]);
                Array.Clear(xi, 0, n);
                Array.Clear(xr, data.Length, n - data.Length);

                fft.doTransform(ref xr, ref xi, false);

                // Writes the power |X|² of bins 0 to n/2 over the start of data, so the caller's
                // array is overwritten. Because n is less than twice data.Length, n/2 + 1 never
                // exceeds data.Length.
                for (int i = 0; i < n / 2 + 1; i++)
                    data[i] = xr[i] * xr[i] + xi[i] * xi[i];

                min_data = data.Min();
                max_data = data.Max();
            }

            double[] freq = new double[w];
            // Column i stands for frequency i/(w-1) of Nyquist, so the first column is 0 and the
            // last is Nyquist.
            for (int i = 0; i < w; i++)
                freq[i] = i / (w - 1.0) * segy.Nyquist * 0.001;

            double[] filter;

            // Sharpness comes from the up-down as a percentage, so 150 is passed as 1.5.
            Numerical.make_filter(ref freq, low_cut, high_cut, harmonic / 100.0, out filter);

            for (int i = 0; i < w; i++)
            {
                // Filter gain 1 plots at the top row and 0 at the bottom row.
                currentFFTFilter[i] = new Point(i, (int)Math.Round((h - 1) * (1.0 - filter[i])));

                if (data != null && (min_data != max_data))
                {
                    // Column i reads bin i·(n/2)/(w-1), for example w 401 and n 4096 map column
                    // 200 to bin 1024. Power is scaled between the spectrum minimum and maximum,
                    // and a flat spectrum is skipped to avoid dividing by zero.
                    int val = (int)Math.Round((data[i * (n/2) / (w - 1)] - min_data) / (max_data - min_data) * h);
                    currentFFTData[i] = new Point(i, h-1-val);
                }
            }

            frmSet.picFFT.Invalidate();
        }

        /// <summary>
        /// Turning the filter on only redraws the preview, with no spectrum. Turning it off clears
        /// the error labels and runs bgworker_fft with the form disabled and a filtering status
        /// shown.
        /// </summary>
        public void EnableBandPass()
        {
            if (startupConfig) return;

            if (frmSet.chkBandPass.Checked)
                UpdateFFTPic(null);
            else
            {
                frmSet.lblLowInvalid.Visible = frmSet.lblHighInvalid.Visible = false;

                frmSet.pnlSettings.Enabled = false;
                this.Enabled = false;
                bgworker_fft.RunWorkerAsync();
                staLabel1.Text = Defines.msg["IDS_FILTERING"];
            }
        }

        /// <summary>
        /// Validates both cut-offs against 0 and Nyquist, and that high exceeds low, before running
        /// bgworker_fft. The apply button stays disabled until something enables it again, for
        /// example UpdateFFTPic.
        /// </summary>
        public void BandPassApply()
        {
            double f1;
            double f2;
            double fny = segy.Nyquist*0.001;
            if (!double.TryParse(frmSet.txtLow.Text, out f1) || f1 < 0.0 || f1 > fny)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADFREQ1"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!double.TryParse(frmSet.txtHigh.Text, out f2) || f2 < 0.0 || f2 > fny)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADFREQ2"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (f2 <= f1)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADFREQ3"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;

            bgworker_fft.RunWorkerAsync();
            staLabel1.Text = Defines.msg["IDS_FILTERING"];
            frmSet.btnBandPass.Enabled = false;
        }

        public void FFTPaint(Graphics g)
        {
            // Nothing is drawn until UpdateFFTPic has built both point arrays.
            if (currentFFTFilter == null || currentFFTData == null) return;

            g.Clear(frmSet.picFFT.BackColor);

            Pen p = new Pen(FFTColour);
            // The spectrum is drawn first so the filter curve lies on top. The same pen is
            // recoloured rather than creating a second one.
            g.DrawLines(p, currentFFTData);
            p.Color = FFTFilterColour;
            g.DrawLines(p, currentFFTFilter);
            p.Dispose();
        }
        #endregion

        #region Seabed

        /// <summary>
        /// Handles the bottom-pick checkbox. One path leaves pick mode and throws away the manual
        /// nodes. The other enters pick mode, or leaves it and merges the picked nodes into the
        /// seabed. All seabed controls are disabled while picking.
        /// </summary>
        public void SeabedPickBottom()
        {
            // With manualSeabedIgnore set, the manual seabed is discarded: the flag is reset, the
            // controls re-enabled and the overlay redrawn without it.
            if (manualSeabedIgnore)
            {
                manualSeabedIgnore = false;
                lblMode.Visible = false;
                frmSet.btnSmoothBottom.Enabled = frmSet.chkSwellCorrect.Enabled = frmSet.txtSmoothWidth.Enabled = frmSet.cmbSeabedMethod.Enabled = frmSet.chkMedianSeabed.Enabled =
                    frmSet.chkFilterSeabed.Enabled = frmSet.chkSeabedUseRaw.Enabled = frmSet.btnCalculateSeabed.Enabled = frmSet.txtBangDuration.Enabled =
                    frmSet.txtSeabedThreshold.Enabled = frmSet.btnEstimateThld.Enabled = frmSet.btnSeabedClear.Enabled = frmSet.btnSeabedRevert.Enabled = true;

                if (manualSeaBed == null)
                    return;

                if (manualSeaBed.nodes.Count > 0)
                    manualSeaBed.nodes.Clear();

                manualSeaBed = null;
                setDrawManualSeabed();
            }
            else
            {
                lblMode.Text = Defines.msg["IDS_PICKMODE"];
                lblMode.Visible = frmSet.chkPickBottom.Checked;
                if (startupConfig) return;
                if (frmSet.chkPickBottom.Checked)
                {
                    // Starts pick mode with no manual seabed.
                    manualSeaBed = null;
                    frmSet.btnSmoothBottom.Enabled = frmSet.chkSwellCorrect.Enabled = frmSet.txtSmoothWidth.Enabled = frmSet.cmbSeabedMethod.Enabled = frmSet.chkMedianSeabed.Enabled =
                    frmSet.chkFilterSeabed.Enabled = frmSet.chkSeabedUseRaw.Enabled = frmSet.btnCalculateSeabed.Enabled = frmSet.txtBangDuration.Enabled =
                    frmSet.txtSeabedThreshold.Enabled = frmSet.btnEstimateThld.Enabled = frmSet.btnSeabedClear.Enabled = frmSet.btnSeabedRevert.Enabled = false;
                    setDrawManualSeabed();
                }
                else
                {
                    frmSet.btnSmoothBottom.Enabled = frmSet.chkSwellCorrect.Enabled = frmSet.txtSmoothWidth.Enabled = frmSet.cmbSeabedMethod.Enabled = frmSet.chkMedianSeabed.Enabled =
                    frmSet.chkFilterSeabed.Enabled = frmSet.chkSeabedUseRaw.Enabled = frmSet.btnCalculateSeabed.Enabled = frmSet.txtBangDuration.Enabled =
                    frmSet.txtSeabedThreshold.Enabled = frmSet.btnEstimateThld.Enabled = frmSet.btnSeabedClear.Enabled = frmSet.btnSeabedRevert.Enabled = true;
                    if (manualSeaBed == null)
                        return;
                    if (manualSeaBed.nodes.Count == 0)
                        return;

                    // Picks can be merged before any automatic seabed exists, so an empty seabed
                    // is created from segy first.
                    if (seabed.depth == null)
                        seabed.initSeabed(ref segy);
                    seabed.updateSeabed(ref manualSeaBed);

                    if (frmSet.chkSwellCorrect.Checked)
                    {
                        segy.setSwell(seabed.swellCorrection);
                        SafeRedraw();
                    }
                    else
                        setDrawSeabed();

                    updateTargets();                    //updates the r value

                    // Same view-tracks refresh as the other seabed handlers. A busy worker is
                    // asked to cancel and vtRedrawRequired is set, rather than starting a second
                    // run, because RunWorkerAsync throws on a busy BackgroundWorker.
                    if (frmSet.chkViewTracks.Checked && (frmSet.cmbShowReflector.SelectedIndex >= 0))
                    {
                        if (bgworker_viewtracks.IsBusy)
                        {
                            vtRedrawRequired = true;
                            bgworker_viewtracks.CancelAsync();
                            vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                            UpdateVTLimits();          //v important that this is called, to refresh the depth axis
                        }
                        else
                        {
                            vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                            UpdateVTLimits();
                            bgworker_viewtracks.RunWorkerAsync();
                        }
                    }
                }

                // Runs only on the paths that reach it. The startup and no-nodes early returns
                // leave the history alone.
                seabed_history.Clear();
            }
        }

        /// <summary>
        /// Asks the seabed object for a detection threshold and writes it into the threshold box.
        /// An unreadable bang duration is taken as 0.
        /// </summary>
        public void SeabedEstimateThld()
        {
            double bang_dur = 0.0;
            if (!double.TryParse(frmSet.txtBangDuration.Text, out bang_dur))
                bang_dur = 0;
            frmSet.txtSeabedThreshold.Text = String.Format("{0}", seabed.estimateThreshold(ref segy, bang_dur, frmSet.chkSeabedUseRaw.Checked, 3));
        }

        /// <summary>
        /// Smooths the seabed over the typed window width, then reapplies the bottom blanking and
        /// swell to segy and refreshes the track view, targets and overlay.
        /// </summary>
        public void SeabedSmoothBottom()
        {
            int w;

            if (!int.TryParse(frmSet.txtSmoothWidth.Text, out w))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_SMOOTHWIDTHERR"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            seabed.smoothBottom(w);
            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);
            segy.setSwell(seabed.swellCorrection);

            if (frmSet.chkViewTracks.Checked && (frmSet.cmbShowReflector.SelectedIndex >= 0))
            {
                if (bgworker_viewtracks.IsBusy)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                }
                else
                {
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                    // Unlike SeabedClear and SeabedRevert, the track view is rebuilt here only
                    // when genImage is set.
                    if (genImage)
                        bgworker_viewtracks.RunWorkerAsync();
                }
            }
            if (frmSet.chkSwellCorrect.Checked)
                SafeRedraw();

            updateTargets();
            setDrawSeabed();
        }

        /// <summary>
        /// Runs seabed detection with the chosen method and optional post-filters, then reapplies
        /// swell and bottom blanking and refreshes the dependent views. Parameters are checked
        /// before the form is disabled, so a bad entry leaves the UI usable.
        /// </summary>
        public void SeabedCalculate()
        {
            double len;

            if (!double.TryParse(frmSet.txtBangDuration.Text, out len))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BANGPULSEERR"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            double thld = 0.0;
            // Method 0 uses no threshold. Methods 1 and 2 need one and differ only in the boolean
            // passed to calcSeabed.
            if (frmSet.cmbSeabedMethod.SelectedIndex > 0)
            {
                if (!double.TryParse(frmSet.txtSeabedThreshold.Text, out thld))
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_THLDERR"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;

            int nlines;
            // An unreadable "ignore lines" count is taken as 0.
            if (!int.TryParse(frmSet.txtIgnoreNLines.Text, out nlines))
                nlines = 0;

            if (frmSet.cmbSeabedMethod.SelectedIndex == 2)
                seabed.calcSeabed(ref segy, len, thld, nlines, true, frmSet.chkSeabedUseRaw.Checked);
            else if (frmSet.cmbSeabedMethod.SelectedIndex == 1)
                seabed.calcSeabed(ref segy, len, thld, nlines, false, frmSet.chkSeabedUseRaw.Checked);
            else
                seabed.calcSeabed(ref segy, len, nlines, frmSet.chkSeabedUseRaw.Checked);


            // After median or outlier filtering changes the depths, the swell correction is
            // recomputed and the seabed written out again.
            if (frmSet.chkMedianSeabed.Checked || frmSet.chkFilterSeabed.Checked)
            {
                if (frmSet.chkMedianSeabed.Checked)
                    Numerical.median(ref seabed.depth, 11);
                if (frmSet.chkFilterSeabed.Checked)
                    Numerical.removeOutliers(ref seabed.depth, 0.05);

                seabed.swellCorrect();
                seabed.write2file();
            }

            if (frmSet.chkViewTracks.Checked && (frmSet.cmbShowReflector.SelectedIndex >= 0))
            {
                if (bgworker_viewtracks.IsBusy)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();          //v important that this is called, to refresh the depth axis
                }
                else
                {
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();          //v important that this is called, to refresh the depth axis
                    if (genImage)
                        bgworker_viewtracks.RunWorkerAsync();
                }
            }

            frmSet.chkSwellCorrect.Enabled = true;
            if (frmSet.chkSwellCorrect.Checked)
            {
                segy.setSwell(seabed.swellCorrection);
            }
            else
                segy.setSwell(null);

            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);

            // SafeRedraw handles the redraw when swell is on. Otherwise the UI disabled above is
            // re-enabled here directly.
            if (frmSet.chkSwellCorrect.Checked)
                SafeRedraw();
            else
            {
                this.Enabled = true;
                frmSet.pnlSettings.Enabled = true;
            }
            updateTargets();
            setDrawSeabed();
        }

        /// <summary>
        /// Removes the seabed and everything derived from it: swell, bottom blanking and the swell
        /// checkbox. The track view and targets are then updated to match.
        /// </summary>
        public void SeabedClear()
        {
            seabed.clear();
            segy.setSwell(null);
            segy.setBottom(null);
            frmSet.chkSwellCorrect.Enabled = false;

            if (frmSet.chkViewTracks.Checked && (frmSet.cmbShowReflector.SelectedIndex >= 0))
            {
                if (bgworker_viewtracks.IsBusy)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                }
                else
                {
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                    bgworker_viewtracks.RunWorkerAsync();
                }
            }
            if (frmSet.chkSwellCorrect.Checked)
                SafeRedraw();

            updateTargets();
            setDrawSeabed();
        }

        /// <summary>
        /// Restores the previous seabed through seabed.revert and reapplies swell and bottom
        /// blanking from it. The swell checkbox is re-enabled because a seabed may exist again.
        /// </summary>
        public void SeabedRevert()
        {
            seabed.revert();
            segy.setSwell(seabed.swellCorrection);
            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);

            if (frmSet.chkViewTracks.Checked && (frmSet.cmbShowReflector.SelectedIndex >= 0))
            {
                if (bgworker_viewtracks.IsBusy)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                }
                else
                {
                    vt.updateSeabedReflector(segy.fname, seabed, null, segy.active_channel_index);
                    UpdateVTLimits();           //v important that this is called, to refresh the depth axis
                    bgworker_viewtracks.RunWorkerAsync();
                }
            }

            if (!frmSet.chkSwellCorrect.Enabled)
                frmSet.chkSwellCorrect.Enabled = true;

            if (frmSet.chkSwellCorrect.Checked)
                SafeRedraw();

            updateTargets();
            setDrawSeabed();
        }

        /// <summary>
        /// Turns swell correction on or off from the checkbox. Without swell data the box is
        /// unchecked and nothing is redrawn.
        /// </summary>
        public void SeabedSwellCorrect()
        {
            if (startupConfig) return;

            if (seabed.swellCorrection == null)
            {
                frmSet.chkSwellCorrect.Checked = false;
                return;
            }

            if (frmSet.chkSwellCorrect.Checked)
            {
                segy.setSwell(seabed.swellCorrection);
            }
            else
                segy.setSwell(null);

            // Bottom blanking is reapplied here too, so both seabed-derived settings on segy match
            // the checkboxes before the redraw.
            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);

            SafeRedraw();
        }

        #endregion

        #region Targets

        /// <summary>
        /// Enters or leaves target mode. Entry is refused with a message, and the checkbox
        /// unchecked, when no seabed exists, matching the rule in addTarget. The reflector selector
        /// is hidden only while target mode is on.
        /// </summary>
        public void TargetMode()
        {
            lblMode.Text = Defines.msg["IDS_TGTMODE"];
            lblMode.Visible = frmSet.chkTargetMode.Checked;

            if (frmSet.chkTargetMode.Checked)
            {
                if (seabed == null || seabed.depth == null)
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_TGTNOTALLOWED"], Defines.msg["IDS_TGTNOTALLOWED1"],
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    frmSet.chkTargetMode.Checked = false;
                    cmbReflector.Visible = true;
                    return;
                }

                cmbReflector.Visible = false;
            }
            else
            {
                cmbReflector.Visible = true;
            }
        }

        #endregion
    }
}
