/*
 * Handles the main form's background workers, the fence-diagram controls and its keyboard input.
 * When a SEG-Y read finishes, worker_readfile_RunWorkerCompleted rebuilds everything tied to the
 * new file: seabed, reflector lines, target positions, scaling, TVG and polarity. It then either
 * moves a batch (export or best fit) to the next entry of settings.SEGY_files, or starts band-pass
 * filtering or a redraw. When image generation finishes, worker_genimage_RunWorkerCompleted fits
 * the zoom, redraws, re-enables the UI and starts the track-view worker. The batch modes share
 * exportAlli, exportAllstart/stop and exportAllFile; the track-view and write workers rerun once
 * when their flag was set while they were busy.
 */
namespace DRAROVIO
{
    using SharpGL;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal partial class frmMain : Form
    {
        /// <summary>
        /// Progress handler for the workers. A percentage outside 0..100 is dropped rather than
        /// given to the status bar, because ProgressBar.Value throws when set outside its
        /// Minimum..Maximum range.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0 || e.ProgressPercentage > 100)
                return;
            staProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the worker thread and hands segy.readSEGY the worker and the form. All UI-side
        /// setup for the loaded file waits for worker_readfile_RunWorkerCompleted on the UI thread.
        /// </summary>
        private void worker_readfile_DoWork(object sender, DoWorkEventArgs e)
        {
            segy.readSEGY(bgworker_readfile, this);
        }

        /// <summary>
        /// tcs is one value reused for every target entry; each Add stores the field values it
        /// holds at that moment.
        /// </summary>
        private void worker_readfile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            targetsCurrentSEGY tcs = default(targetsCurrentSEGY);

            // One-time setup on the first read after start-up. The flag is cleared first, so later
            // reads skip this block.
            if (startupConfig)
            {
                startupConfig = false;
                double val;
                // Limits typed into the settings form go through geo.Depth2meters before
                // vt.setLimits. The first argument picks the limit slot: 0 or 1 for minimum and
                // maximum in depth mode, 2 or 3 otherwise. The third argument is 1,000,000 divided
                // by twice segy.Nyquist, so a Nyquist of 10,000 gives 50.
                if (double.TryParse(frmSet.txtVTScaleMin.Text, out val))
                {
                    geo.Depth2meters(ref val);
                    vt.setLimits(config.rdoShowDepth ? 0 : 2, val, 1000000.0 / segy.Nyquist / 2, svp.WaterColumn, segy.delay_min[segy.active_channel_index], false);
                }
                if (double.TryParse(frmSet.txtVTScaleMax.Text, out val))
                {
                    geo.Depth2meters(ref val);
                    vt.setLimits(config.rdoShowDepth ? 1 : 3, val, 1000000.0 / segy.Nyquist / 2, svp.WaterColumn, segy.delay_min[segy.active_channel_index], false);
                }
                // With reflector entry 0 chosen, the isopach option is disabled. If it was on, the
                // display falls back to depth.
                if (frmSet.cmbShowReflector.SelectedIndex == 0)
                {
                    if (frmSet.rdoIsopach.Checked)
                        frmSet.rdoShowDepth.Checked = true;
                    frmSet.rdoIsopach.Enabled = false;
                }
                vt.setIsopach(frmSet.rdoIsopach.Checked, false);
                cmbReflector.SelectedIndex = config.cmbReflector;
            }

            if (border != null)
                border.calculateLimits(this);

            double tf;
            // Each layback value is applied only when its text parses; text that does not parse
            // makes no set call, so the layback keeps what it had.
            if (double.TryParse(frmSet.txtLaybackDepth.Text, out tf))
                layback.set_towfish_depth(tf, geo);
            if (double.TryParse(frmSet.txtLaybackLength.Text, out tf))
                layback.set_towfish_length(tf, geo);
            if (double.TryParse(frmSet.txtLaybackOffset.Text, out tf))
                layback.set_towfish_offset(tf, geo);

            vt.setCurrent(segy.fname);

            // Seabed picks are loaded afresh for this file and the active channel. The revert
            // button is usable only when depth picks exist.
            seabed = new Seabed(settings.projectPath, segy.fname, segy.active_channel_index);
            frmSet.btnSeabedRevert.Enabled = (seabed != null && seabed.depth != null);
            // Without swell correction data the swell option is disabled and target mode is turned
            // off, with its label hidden.
            if (seabed == null || seabed.swellCorrection == null)
            {
                frmSet.chkSwellCorrect.Enabled = false;
                if (frmSet.chkTargetMode.Checked)
                {
                    lblMode.Visible = false;
                    frmSet.chkTargetMode.Checked = false;
                }
            }
            else
                frmSet.chkSwellCorrect.Enabled = true;

            // segy gets the swell correction only when it exists and is ticked, and the seabed
            // depth for water-column blanking only when blanking is ticked. Passing null clears
            // whatever the previous file set.
            if (seabed != null && seabed.swellCorrection != null && frmSet.chkSwellCorrect.Checked)
                segy.setSwell(seabed.swellCorrection);
            else
                segy.setSwell(null);

            if (seabed != null && frmSet.chkBlankWaterColumn.Checked)
                segy.setBottom(seabed.depth);
            else
                segy.setBottom(null);

            // targetpos gathers, for each target on this file, its index in target.targets (n),
            // its trace (x) and its sample (y). Only file names are compared, so targets match
            // regardless of folder.
            targetpos = new List<targetsCurrentSEGY>();
            bool excluded = false;
            for (int i = 0; i < target.targets.Count; i++)
            {
                // An empty segy_file marks a target this loop cannot place. One such target is
                // enough to run MatchTargets below.
                if (target.targets[i].segy_file.Length == 0)
                    excluded = true;
                else if (Path.GetFileName(target.targets[i].segy_file).Equals(Path.GetFileName(segy.fname)))
                {
                    tcs.n = i;
                    tcs.x = target.targets[i].segy_tracenum;
                    tcs.y = target.targets[i].segy_depth;
                    targetpos.Add(tcs);
                }
            }
            if (excluded && target.targets.Count > 0)
            {
                // MatchTargets fills parallel lists: trcs holds trace numbers in this file and ns
                // the matching target indices. Layback is passed only when the layback option is
                // ticked.
                List<int> trcs, ns;
                if (frmSet.chkLayback.Checked)
                    target.MatchTargets(vt.tracks, ref segy, geo, out trcs, out ns, layback, settings.active_channel_index);
                else
                    target.MatchTargets(vt.tracks, ref segy, geo, out trcs, out ns, null, settings.active_channel_index);
                for (int ti = 0; ti < trcs.Count; ti++)
                {
                    tcs.n = ns[ti];
                    tcs.x = trcs[ti];
                    // The sample row is the one whose value is nearest the target's isopach. That
                    // value is depth from svp.ms2depth when there are no seabed picks, otherwise
                    // thickness below the picked seabed sample from svp.ms2isopach. For example,
                    // 4.9, 5.05 and 5.3 against an isopach of 5.0 pick the second sample. best
                    // starts at 1e99 so the first sample always wins, and a trace with no samples
                    // leaves min_id at 0.
                    double isopach = target.targets[tcs.n].isopach;
                    int min_id = 0;
                    double best = 1e99;
                    for (int tj = 0; tj < segy.traces[tcs.x].nsamps; tj++)
                    {
                        double t;
                        if (seabed == null || seabed.depth == null)
                            t = svp.ms2depth(segy.getDepthms(tcs.x, tj), 1e10, tide, segy.getDate(tcs.x), geo);
                        else
                            t = svp.ms2isopach(segy.getDepthms(tcs.x, tj), segy.getDepthms(tcs.x, seabed.depth[tcs.x]), geo);
                        if (Math.Abs(isopach - t) < best)
                        {
                            best = Math.Abs(isopach - t);
                            min_id = tj;
                        }
                    }
                    tcs.y = min_id;
                    targetpos.Add(tcs);
                    // The matched target is tied to this file by name and the target file is
                    // rewritten, so a later load of this file finds it through the name test
                    // above.
                    target.targets[tcs.n].segy_file = Path.GetFileName(segy.fname);
                }
                target.writeLUfile(geo);
            }
            // A file with no targets is stored as null rather than as an empty list.
            if (targetpos.Count == 0)
                targetpos = null;
            // Every reflector line is reloaded from the project folder for this file and channel;
            // a line with no nodes is kept as null.
            for (int i = 0; i < NREFLECTORS; i++)
            {
                line[i] = new Line(settings.projectPath, segy.fname, i, settings, segy.active_channel_index);
                if (line[i].nodes == null)
                    line[i] = null;
            }
            // A manually picked seabed from the previous file is dropped.
            if (manualSeaBed != null)
                manualSeaBed = null;

            // Export-all mode writes the chosen index range for this file, then loads the next
            // file that has saved picks and returns. When no file is left it writes the logs and
            // reloads exportAllFile. Index -1 in the range means the seabed; 0 and up mean
            // reflector lines.
            if (exportAllXYZ || exportAllEDT)
            {
                //export all reflectors in current file
                staLabel1.Text = Defines.msg["IDS_EXPORTREFL"];
                List<string> edfiles = new List<string>();
                for (int i = exportAllstart; i <= exportAllstop; i++)
                {
                    if (i == -1)
                    {
                        if (seabed != null && seabed.depth != null)
                        {
                            if (exportAllXYZ)
                            {
                                if (frmSet.chkLayback.Checked)
                                    seabed.write2xyz(this, layback);
                                else
                                    seabed.write2xyz(this, null);
                            }
                            else if (exportAllEDT)
                            {
                                if (frmSet.chkLayback.Checked)
                                    seabed.write2edt(this, layback);
                                else
                                    seabed.write2edt(this, null);
                            }
                        }

                    }
                    else if (line[i] != null && line[i].nodes.Count != 0)
                    {
                        if (exportAllXYZ)
                        {
                            if (frmSet.chkLayback.Checked)
                                line[i].write2xyz(this, exportAlltype, layback);
                            else
                                line[i].write2xyz(this, exportAlltype, null);
                        }
                        else if (exportAllEDT)
                        {
                            // Only non-empty names returned by write2edt are collected.
                            string f;

                            if (frmSet.chkLayback.Checked)
                                f = line[i].write2edt(this, layback);
                            else
                                f = line[i].write2edt(this, null);
                            if (f.Length > 0)
                                edfiles.Add(f);
                        }
                    }
                }
                //find the next file to export from
                bool found = false;
                // Files with no .seabed or .reflectorN file in the project DRAROVIO folder for the
                // chosen range are skipped, so that they are never loaded.
                exportAlli++;
                // Scans forward for a file with at least one saved pick file in the range:
                // '<name>*.seabed' for -1 and '<name>*.reflectorN' for line N-1, so line[0] maps
                // to .reflector1. For example, with start -1 and stop 1, a file holding only a
                // .reflector2 file is found at i = 1.
                while (exportAlli < settings.SEGY_files.Count)
                {
                    for (int i = exportAllstart; i <= exportAllstop; i++)
                    {
                        string[] files;
                        if (i == -1)
                            files = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.seabed");
                        else
                            files = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.reflector" + (i + 1));
                        if (files.Length != 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        break;
                    exportAlli++;
                }
                // A file was found, so it is loaded and the handler returns; relative entries live
                // under the project's Raw folder. The export flags stay set, so the batch
                // continues the next time this handler runs.
                if (exportAlli < settings.SEGY_files.Count)
                {
                    if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                        ChangeSEGY(settings.SEGY_files[exportAlli]);
                    else
                        ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
                    return;
                }
                // No file remains. WriteLogFile is called for each index in the range that has
                // seabed depth or reflector nodes in the current file.
                for (int i = exportAllstart; i <= exportAllstop; i++)
                {
                    if (i == -1 && (seabed == null || seabed.depth == null))
                        continue;
                    else if (i >= 0 && (line[i] == null || line[i].nodes.Count == 0))
                        continue;
                    WriteLogFile(i, exportAllXYZ);
                }
                // Flags are cleared before ChangeSEGY, so reloading exportAllFile takes the normal
                // path instead of exporting again.
                exportAllXYZ = exportAllEDT = false;
                if (exportAllFile.Length > 0)
                    ChangeSEGY(exportAllFile);
                return;
            }
            else if (bestFitAll)
            {
                // Best-fit-all mode runs BestFitLoaded on each listed file in turn. After the last
                // file it clears the flag, reloads exportAllFile if one is set, and refreshes the
                // fence data.
                BestFitLoaded();
                exportAlli++;
                if (exportAlli < settings.SEGY_files.Count)
                {
                    if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                        ChangeSEGY(settings.SEGY_files[exportAlli]);
                    else
                        ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
                    return;
                }
                else
                {
                    bestFitAll = false;
                    if (exportAllFile.Length > 0)
                        ChangeSEGY(exportAllFile);
                    FenceLoadData();
                }
                return;
            }

            // With one channel the selector is disabled and shows 1; otherwise it shows the active
            // channel counted from 1.
            if (segy.channel.Count == 1)
            {
                frmSet.btnSelectChannel.Enabled = false;
                frmSet.btnSelectChannel.Text = string.Format(Defines.msg["IDS_SEGYCHANNELNUM"], 1);
            }
            else
            {
                frmSet.btnSelectChannel.Enabled = true;
                frmSet.btnSelectChannel.Text = string.Format(Defines.msg["IDS_SEGYCHANNELNUM"], segy.active_channel_index + 1);
            }
            // Pan offsets are reset so the new file opens with no offset.
            offsetX = offsetY = 0;
            offsetXdelta = offsetYdelta = 0;

            frmSet.lblMinVal.Text = string.Format(Defines.msg["IDS_DATAMIN"], Math.Round(segy.minval[segy.active_channel_index], 4).ToString());
            frmSet.lblMaxVal.Text = string.Format(Defines.msg["IDS_DATAMAX"], Math.Round(segy.maxval[segy.active_channel_index], 4).ToString());
            float scaleVal;
            // A scale box holding exactly "0" is replaced by this channel's data extreme rounded
            // to 4 places, and in that case no scale is sent to segy here. Any other text that
            // parses is sent as is; text that does not parse is ignored.
            if (frmSet.txtScaleMin.Text == "0")
                frmSet.txtScaleMin.Text = Math.Round(segy.minval[segy.active_channel_index], 4).ToString();
            else if (float.TryParse(frmSet.txtScaleMin.Text, out scaleVal))
                segy.setScaleMin(scaleVal);

            if (frmSet.txtScaleMax.Text == "0")
                frmSet.txtScaleMax.Text = Math.Round(segy.maxval[segy.active_channel_index], 4).ToString();
            else if (float.TryParse(frmSet.txtScaleMax.Text, out scaleVal))
                segy.setScaleMax(scaleVal);
            // With TVG unticked the curve is cleared; ticked, one is built for segy.maxsamps
            // samples and passed to segy.
            if (!frmSet.chkTVG.Checked)
                segy.setTVG1(null);
            else
            {
                double[] t;
                tvg.generate(this, segy.maxsamps, out t);
                segy.setTVG1(t);
            }

            // Nyquist is shown in kHz, so 12,500 appears as 12.5.
            frmSet.lblNyquist.Text = string.Format("{0:0.0} " + Defines.msg["IDS_KHZ"], (segy.Nyquist * 0.001));

            // Polarity modes 1 and 2 force the scale minimum to 0, overriding the value set above;
            // mode 0 leaves it.
            if (frmSet.rdoPolarityRectified.Checked)
            {
                frmSet.txtScaleMin.Text = "0";
                segy.setScaleMin(0);
                segy.setPolarity(1);
            }
            else if (frmSet.rdoPolarityClip.Checked)
            {
                frmSet.txtScaleMin.Text = "0";
                segy.setScaleMin(0);
                segy.setPolarity(2);
            }
            else
                segy.setPolarity(0);

            // A running track-view draw is cancelled and a new one flagged.
            // worker_genimage_RunWorkerCompleted or worker_viewtracks_RunWorkerCompleted starts it
            // once the worker is free.
            if (bgworker_viewtracks.IsBusy)
                bgworker_viewtracks.CancelAsync();

            vtRedrawRequired = true;

            vt.setCurrentChannel(segy.active_channel_index);
            vt.setCurrentReflector(frmSet.cmbShowReflector.SelectedIndex);

            UpdateVTLimits();

            // Cached FFT results belong to the previous file.
            currentFFTData = null;
            currentFFTFilter = null;

            // Band-pass corners are in kHz and checked against Nyquist in kHz; the single & makes
            // both TryParse calls run. With Nyquist 12.5, low 1 and high 8 start filtering, while
            // high 15, or high 0.5 with low 1, untick the option. While bgworker_fft runs, the
            // form and settings panel are disabled.
            if (frmSet.chkBandPass.Checked)
            {
                double low, high;
                double nyquist = (segy.Nyquist * 0.001);
                if (double.TryParse(frmSet.txtLow.Text, out low) & double.TryParse(frmSet.txtHigh.Text, out high) && high >= 0 && high <= nyquist && high > low)
                {
                    frmSet.pnlSettings.Enabled = false;
                    this.Enabled = false;
                    bgworker_fft.RunWorkerAsync();
                    staLabel1.Text = Defines.msg["IDS_FILTERING"];
                    frmSet.btnBandPass.Enabled = false;
                }
                else
                    frmSet.chkBandPass.Checked = false;
            }
            else
                SafeRedraw();
        }

        /// <summary>
        /// Worker-thread image generation for the loaded file. Its completion handler does the
        /// zoom, redraw and UI re-enabling.
        /// </summary>
        private void worker_genimage_DoWork(object sender, DoWorkEventArgs e)
        {
            segy.generateImage(bgworker_genimage);
        }

        /// <summary>
        /// In fence-export mode this exports the current file's fence, steps exportAlli and loads
        /// the next listed file, then returns. The normal display path below is skipped until the
        /// batch ends.
        /// </summary>
        private void worker_genimage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (exportAllFence)
            {
                staLabel1.Text = Defines.msg["IDS_EXPORTINGFENCE"];
                Fence f = new Fence(this);
                f.exportToFile();
                this.Enabled = true;
                frmSet.pnlSettings.Enabled = true;

                exportAlli++;
                if (exportAlli < settings.SEGY_files.Count)
                {
                    if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                        ChangeSEGY(settings.SEGY_files[exportAlli]);
                    else
                        ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
                }
                else
                {
                    // After the last file the fence list is refilled with every file selected, the
                    // fence is shown, and exportAllFile is reloaded if one is set.
                    exportAllFence = false;
                    FencePopulateFiles(true);
                    frmSet.chkShowFence.Checked = true;
                    if (exportAllFile.Length > 0)
                        ChangeSEGY(exportAllFile);
                }
                return;
            }

            // Zoom-to-fit X is pixels per trace, using the border's point count when the border is
            // displayed; a width of 1000 over 4000 traces gives 0.25. The value is rounded to 2
            // places and clamped to the up-down's range before being written. zoomingToFit is true
            // only during that write.
            if (frmSet.chkZoomToFitX.Checked)
            {
                zoomingToFit = true;
                if (border != null && frmSet.chkBorderDisplay.Checked)
                    zoomX = (double)picMain.Width / (double)border.num_points;
                else
                    zoomX = (double)picMain.Width / (double)segy.ntraces[segy.active_channel_index];
                decimal znew = decimal.Round((decimal)zoomX, 2);
                if (znew < frmSet.nudZoomX.Minimum)
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Minimum;
                else if (znew > frmSet.nudZoomX.Maximum)
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Maximum;
                else
                    frmSet.nudZoomX.Value = znew;
                zoomingToFit = false;
            }
            if (frmSet.chkZoomToFitY.Checked)
            {
                zoomingToFit = true;
                // Y fits all samples plus the channel's largest delay in samples: a height of 800
                // over 1500 + 500 gives 0.4.
                zoomY = (double)picMain.Height / (double)(segy.maxsamps + segy.maxsamps_delay[segy.active_channel_index]);
                decimal znew = decimal.Round((decimal)zoomY, 2);
                if (znew < frmSet.nudZoomY.Minimum)
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Minimum;
                else if (znew > frmSet.nudZoomY.Maximum)
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Maximum;
                else
                    frmSet.nudZoomY.Value = znew;
                zoomingToFit = false;
            }

            UpdateMainImage();
            DrawLines();

            // An unset reflector choice defaults to the first entry.
            if (frmSet.cmbShowReflector.SelectedIndex == -1)
                frmSet.cmbShowReflector.SelectedIndex = 0;
            // Starts the track-view draw requested during file setup, unless one is still running;
            // that run's completion handler picks up the flag instead.
            if (vtRedrawRequired && !bgworker_viewtracks.IsBusy)
            {
                bgworker_viewtracks.RunWorkerAsync();
                vtRedrawRequired = false;
            }

            frmSet.pnlSettings.Enabled = true;
            this.Enabled = true;
            if (!tableLayoutPanel1.Enabled)
                tableLayoutPanel1.Enabled = true;
            if (!cmbReflector.Enabled)
                cmbReflector.Enabled = true;
            if (!lblReflector.Enabled)
                lblReflector.Enabled = true;
            // Removing a file is allowed only while more than one file is listed.
            if (settings.SEGY_files.Count <= 1)
                btnRemoveFile.Enabled = false;
            else
                btnRemoveFile.Enabled = true;
            staProgressBar.Value = 0;
            staLabel1.Text = "";
        }

        private void worker_fft_DoWork(object sender, DoWorkEventArgs e)
        {
            // Corners are converted from kHz to Hz and sharpness from percent to a fraction. When
            // unticked, filter_data still runs with zeros and the flag false.
            if (frmSet.chkBandPass.Checked)
                segy.filter_data(frmSet.chkBandPass.Checked, 1000 * double.Parse(frmSet.txtLow.Text), 1000 * double.Parse(frmSet.txtHigh.Text), 0.01 * (double)frmSet.nudSharpness.Value, bgworker_fft);
            else
                segy.filter_data(frmSet.chkBandPass.Checked, 0, 0, 0, bgworker_fft);
        }

        /// <summary>
        /// Filtering has finished, so the display is rebuilt through SafeRedraw.
        /// </summary>
        private void worker_fft_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SafeRedraw();
        }

        private void worker_viewtracks_DoWork(object sender, DoWorkEventArgs e)
        {
            // Track drawing runs on the worker thread with the colour bar from the settings form.
            vt.drawTracks(bgworker_viewtracks, null, null, frmSet.colbar1);
        }

        /// <summary>
        /// A redraw requested while the worker ran, or cancelled for one, is restarted once.
        /// Clearing the flag after the restart folds any number of requests during one run into a
        /// single rerun.
        /// </summary>
        private void worker_viewtracks_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (vtRedrawRequired)
            {
                bgworker_viewtracks.RunWorkerAsync();
                vtRedrawRequired = false;
            }
        }

        private void worker_write2file_DoWork(object sender, DoWorkEventArgs e)
        {
            // line2write picks the reflector line the worker saves. The rerun below reads
            // line2write again, so it saves whatever line is selected at that time.
            line[line2write].write2file(bgworker_write2file);
        }

        private void worker_write2file_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A save requested while one was running gives one rerun, in the same way as
            // vtRedrawRequired.
            if (writeRequired)
            {
                bgworker_write2file.RunWorkerAsync();
                writeRequired = false;
            }
        }

        public void VTWindowShowHide()
        {
            // Track-view window visibility follows its checkbox.
            if (frmSet.chkViewTracks.Checked)
                vt.Show();
            else
                vt.Hide();
        }

        /// <summary>
        /// Skipped during start-up. Showing the fence window enables every fence control on the
        /// settings form and loads textures; hiding it disables the same set. The inner blocks only
        /// alias frmSet controls to locals before one chained assignment.
        /// </summary>
        public void FenceDiagramShowHide()
        {
            if (startupConfig)
                return;

            if (frmSet.chkShowFence.Checked)
            {
                frmfence.Show();

                {
                    Button btnFenceScreenshot, btnReloadFence, btnFenceColour;
                    ListBox lstFenceFiles, lstFenceReflectors;
                    NumericUpDown nudFenceThickness;
                    RadioButton rdoFenceAlphaFixed, rdoFenceAlphaVariable;
                    NumericUpDown nudFenceAlpha;
                    CheckBox chkFenceWaterTransparent, chkFenceAxes;
                    btnFenceScreenshot = frmSet.btnFenceScreenshot; btnReloadFence = frmSet.btnReloadFence; lstFenceFiles = frmSet.lstFenceFiles;
                    btnFenceColour = frmSet.btnFenceColour; lstFenceReflectors = frmSet.lstFenceReflectors; nudFenceThickness = frmSet.nudFenceThickness;
                    rdoFenceAlphaFixed = frmSet.rdoFenceAlphaFixed; rdoFenceAlphaVariable = frmSet.rdoFenceAlphaVariable; nudFenceAlpha = frmSet.nudFenceAlpha;
                    chkFenceWaterTransparent = frmSet.chkFenceWaterTransparent; chkFenceAxes = frmSet.chkFenceAxes;
                    frmSet.btnFenceReflectorsAll.Enabled = frmSet.btnFenceReflectorsNone.Enabled = chkFenceAxes.Enabled = chkFenceWaterTransparent.Enabled = nudFenceAlpha.Enabled = rdoFenceAlphaVariable.Enabled = rdoFenceAlphaFixed.Enabled = nudFenceThickness.Enabled = lstFenceReflectors.Enabled = lstFenceFiles.Enabled = btnFenceColour.Enabled = btnReloadFence.Enabled = btnFenceScreenshot.Enabled = true;
                }

                FenceLoadData();
            }
            else
            {
                frmfence.Hide();

                {
                    Button btnFenceScreenshot, btnReloadFence, btnFenceColour;
                    ListBox lstFenceFiles, lstFenceReflectors;
                    NumericUpDown nudFenceThickness;
                    RadioButton rdoFenceAlphaFixed, rdoFenceAlphaVariable;
                    NumericUpDown nudFenceAlpha;
                    CheckBox chkFenceWaterTransparent, chkFenceAxes;
                    btnFenceScreenshot = frmSet.btnFenceScreenshot; btnReloadFence = frmSet.btnReloadFence; lstFenceFiles = frmSet.lstFenceFiles;
                    btnFenceColour = frmSet.btnFenceColour; lstFenceReflectors = frmSet.lstFenceReflectors; nudFenceThickness = frmSet.nudFenceThickness;
                    rdoFenceAlphaFixed = frmSet.rdoFenceAlphaFixed; rdoFenceAlphaVariable = frmSet.rdoFenceAlphaVariable; nudFenceAlpha = frmSet.nudFenceAlpha;
                    chkFenceWaterTransparent = frmSet.chkFenceWaterTransparent; chkFenceAxes = frmSet.chkFenceAxes;
                    frmSet.btnFenceReflectorsAll.Enabled = frmSet.btnFenceReflectorsNone.Enabled = chkFenceAxes.Enabled = chkFenceWaterTransparent.Enabled = nudFenceAlpha.Enabled = rdoFenceAlphaVariable.Enabled = rdoFenceAlphaFixed.Enabled = nudFenceThickness.Enabled = lstFenceReflectors.Enabled = lstFenceFiles.Enabled = btnFenceColour.Enabled = btnReloadFence.Enabled = btnFenceScreenshot.Enabled = false;
                }
            }
        }

        public void FenceDiagramScreenshot()
        {
            //capture and save a rendered image of the 3D screen 
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            // The default name carries the current local time. FilterIndex is 1-based and follows
            // the order of the joined filters: PNG, JPG, BMP. The trailing '|' is trimmed from the
            // joined string, and any other index writes nothing to the opened file.
            saveFileDialog1.FileName = string.Format("Fence Diagram Screenshot {0:yyyyMMdd HHmmss}.png", DateTime.Now);
            saveFileDialog1.Filter = (Defines.msg["IDS_PNGFILEFILTER"] + Defines.msg["IDS_JPGFILEFILTER"] + Defines.msg["IDS_BMPFILEFILTER"]).TrimEnd('|');
            saveFileDialog1.Title = Defines.msg["IDS_SAVEIMG"];
            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                return;
            if (saveFileDialog1.FileName != "")
            {
                // The dialog creates the file. frmfence.Screenshot supplies the image, which is
                // encoded in the chosen format.
                System.IO.FileStream fs = (System.IO.FileStream)saveFileDialog1.OpenFile();
                Bitmap img = frmfence.Screenshot();
                switch (saveFileDialog1.FilterIndex)
                {
                    case 1:
                        img.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    case 2:
                        img.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case 3:
                        img.Save(fs, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Passes the names of the selected fence files and the indexes of the selected reflectors
        /// to frmfence.loadTextures. Does nothing during start-up.
        /// </summary>
        public void FenceLoadData()
        {
            if (startupConfig)
                return;

            List<string> l = new List<string>();
            for (int i = 0; i < frmSet.lstFenceFiles.Items.Count; i++)
                if (frmSet.lstFenceFiles.GetSelected(i))
                    l.Add(frmSet.lstFenceFiles.Items[i].ToString());
            List<int> r = new List<int>();
            for (int i = 0; i < frmSet.lstFenceReflectors.Items.Count; i++)
                if (frmSet.lstFenceReflectors.GetSelected(i))
                    r.Add(i);
            frmfence.loadTextures(this, l, r);
        }

        public void FenceSetBackground(Color col)
        {
            frmfence.SetBackgroundColour(col);
        }

        /// <summary>
        /// Refreshes the fence file list from the project's DRAROVIO folder and reselects the
        /// previous choices by name; files that vanished drop out. With selectall, every listed
        /// file is selected instead.
        /// </summary>
        private void FencePopulateFiles(bool selectall = false)
        {
            //remember the current file selection
            List<string> l = new List<string>();
            if (!selectall)
                for (int i = 0; i < frmSet.lstFenceFiles.Items.Count; i++)
                    if (frmSet.lstFenceFiles.GetSelected(i))
                        l.Add(frmSet.lstFenceFiles.Items[i].ToString());
            //update the file list
            frmSet.UpdateFenceFiles(settings.projectPath + "\\DRAROVIO\\");
            //set the file selection
            for (int i = 0; i < frmSet.lstFenceFiles.Items.Count; i++)
                if (selectall || (l.Contains(frmSet.lstFenceFiles.Items[i].ToString())))
                    frmSet.lstFenceFiles.SetSelected(i, true);
        }

        /// <summary>
        /// Only the first matching case acts: Shift, then Control, then Alt change the cursor over
        /// the picture; Left/Right pan; Insert toggles insert mode; Delete undoes the last pick.
        /// Control shows the cursor of the opposite insert mode.
        /// </summary>
        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Shift && mouseOnPic)
            {
                picMain.Cursor = delPointCursor;
                return;
            }
            if (e.Control && mouseOnPic)
            {
                if (insertMode)
                    picMain.Cursor = normalCursor;
                else
                    picMain.Cursor = addPointCursor;
                return;
            }
            if (e.Alt && mouseOnPic)
            {
                picMain.Cursor = Cursors.Hand;
                return;
            }
            if (e.KeyCode == Keys.Left && mouseOnPic)
            {
                btnShiftLeft_Click(null, null);
                return;
            }
            if (e.KeyCode == Keys.Right && mouseOnPic)
            {
                btnShiftRight_Click(null, null);
                return;
            }
            if (e.KeyCode == Keys.Insert)
            {
                insertMode = !insertMode;
                if (insertMode)
                {
                    picMain.Cursor = addPointCursor;
                    stalblInsert.Text = Defines.msg["IDS_INSERTON"];
                }
                else
                {
                    picMain.Cursor = normalCursor;
                    stalblInsert.Text = Defines.msg["IDS_INSERTOFF"];
                }
                return;
            }
            if (e.KeyCode == Keys.Delete)
            {
                // Seabed undo: the last history entry names the point to delete. Earlier entries
                // at that point are removed and later points shift down one.
                if (frmSet.chkPickBottom.Checked)
                {
                    int count = seabed_history.Count;
                    if (count == 0)
                        return;
                    int ii = seabed_history[count - 1].line;
                    int pp = seabed_history[count - 1].point;

                    // Example: points [3,5,7,5] with pp = 5 become [3,6,5]; 7 moves to 6, the
                    // earlier 5 goes, 3 stays.
                    for (int i = count - 2; i >= 0; i--)
                        if (seabed_history[i].point == pp)
                            seabed_history.RemoveAt(i);
                        else if (seabed_history[i].point > pp)
                            seabed_history[i] = new pickHistory(ii, seabed_history[i].point - 1);

                    count = seabed_history.Count;
                    // The last entry, untouched by the loop, gives the point to delete; a seabed
                    // left with no nodes becomes null.
                    manualSeaBed.DelPoint(seabed_history[count - 1].point);
                    if (manualSeaBed.nodes.Count == 0)
                        manualSeaBed = null;
                    // Track view is updated only when shown with a reflector chosen. A busy worker
                    // is cancelled and flagged for a rerun instead of started.
                    if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex >= 0)
                    {
                        if (bgworker_viewtracks.IsBusy)
                        {
                            vtRedrawRequired = true;
                            bgworker_viewtracks.CancelAsync();
                            vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                            UpdateVTLimits();
                        }
                        else
                        {
                            vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                            bgworker_viewtracks.RunWorkerAsync();
                            UpdateVTLimits();
                        }
                    }
                    DrawLines();
                    // The undone entry is removed last, because the lines above still read it.
                    seabed_history.RemoveAt(count - 1);
                }
                else if (!frmSet.chkTargetMode.Checked)
                {
                    // Reflector undo works like the seabed case, but only entries on the same line
                    // as the last one are adjusted, since each line numbers its own points.
                    int count = history.Count;
                    if (count == 0)
                        return;
                    int ii = history[count - 1].line;
                    int pp = history[count - 1].point;

                    for (int i = count - 2; i >= 0; i--)
                        if (history[i].line == ii)
                        {
                            if (history[i].point == pp)
                                history.RemoveAt(i);
                            else if (history[i].point > pp)
                                history[i] = new pickHistory(ii, history[i].point - 1);
                        }
                    count = history.Count;
                    // Deletes the point from its line; a line left empty becomes null, as after
                    // loading.
                    line[history[count - 1].line].DelPoint(history[count - 1].point);
                    if (line[history[count - 1].line].nodes.Count == 0)
                        line[history[count - 1].line] = null;
                    // Track view stores reflectors numbered from 1, so line index 0 is compared
                    // with display entry 1.
                    if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex == history[count - 1].line + 1)
                    {
                        if (bgworker_viewtracks.IsBusy)
                        {
                            vtRedrawRequired = true;
                            bgworker_viewtracks.CancelAsync();
                            vt.delReflector(history[count - 1].line + 1, segy.fname, history[count - 1].point);
                            UpdateVTLimits();
                        }
                        else
                        {
                            vt.delReflector(history[count - 1].line + 1, segy.fname, history[count - 1].point);
                            bgworker_viewtracks.RunWorkerAsync();
                            UpdateVTLimits();
                        }
                    }
                    // Snap targets are reset because point numbers on the line have changed.
                    snapNode[0] = snapNode[1] = -1;
                    DrawLines();
                    history.RemoveAt(count - 1);
                }
            }
        }

        /// <summary>
        /// Releasing any key restores the cursor for the current insert mode, undoing the modifier
        /// cursors set in frmMain_KeyDown.
        /// </summary>
        private void frmMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (insertMode)
                picMain.Cursor = addPointCursor;
            else
                picMain.Cursor = normalCursor;
        }

        /// <summary>
        /// Moves offsetX forward by one screen width in traces, or 80% of it with rdoAdvance80: a
        /// width of 1000 at zoom 0.5 with 80% adds 1600. Offset is floored at 0.
        /// </summary>
        private void btnShiftLeft_Click(object sender, EventArgs e)
        {
            if (rdoAdvance80.Checked)
                offsetX += (int)Math.Round(picMain.Width * 0.8 / zoomX);
            else
                offsetX += (int)Math.Round((double)picMain.Width / zoomX);
            if (offsetX < 0)
                offsetX = 0;
            UpdateMainImage();
        }

        /// <summary>
        /// Moves offsetX back by the same step, stopping at 0: an offset of 500 less 1600 becomes
        /// 0.
        /// </summary>
        private void btnShiftRight_Click(object sender, EventArgs e)
        {
            if (rdoAdvance80.Checked)
                offsetX -= (int)Math.Round(picMain.Width * 0.8 / zoomX);
            else
                offsetX -= (int)Math.Round((double)picMain.Width / zoomX);
            if (offsetX < 0)
                offsetX = 0;
            UpdateMainImage();
        }
    }
}
