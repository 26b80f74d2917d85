/*
 * Keeps a seabed pick as a sample index for each trace of the active SEG-Y channel, and saves it
 * to a small binary file under the project. The constructor builds the file name, removes leftover
 * timestamped copies and loads any saved pick; loading also makes a new timestamped backup that
 * revert can restore. The amplitude-peak, threshold and gradient pickers, the init, smooth and
 * multi-node line edits each replace depth, write it with write2file and then rebuild
 * swellCorrection. A single-node line edit changes depth without writing the file or rebuilding
 * the correction. The export methods turn each pick into a time, a depth and a position for XYZ
 * and EDT text files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace DRAROVIO
{
    /// <summary>
    /// Holds one seabed per source file and channel. depth and swellCorrection stay null until a
    /// file is read or a pick is made.
    /// </summary>
    class Seabed
    {
        /// <summary>
        /// Full path of the saved pick: projectPath\DRAROVIO\&lt;source file
        /// name&gt;[.channelN].seabed.
        /// </summary>
        string filename;
        /// <summary>
        /// Path of the timestamped copy made by readfromfile. It stays null when nothing has been
        /// read, and revert then does nothing because File.Exists returns false for null.
        /// </summary>
        string BAKfilename;

        /// <summary>
        /// Seabed pick as a sample index into each trace, one entry per trace of the active
        /// channel. The binary file and both exports are built from it.
        /// </summary>
        public int[] depth;
        /// <summary>
        /// Per trace, the smoothed depth minus the depth, rebuilt by swellCorrect. For example, a
        /// depth of 200 smoothed to 195 gives -5.
        /// </summary>
        public int[] swellCorrection;

        public Seabed(string projectPath, string fname, int channel)
        {
            string sfname = Path.GetFileName(fname);
            // Channel 0 gets no suffix. For example, C:\data\line1.sgy on channel 2 becomes
            // line1.sgy.channel2.seabed.
            if (channel != 0)
                sfname += ".channel" + channel;
            sfname += ".seabed";
            filename = projectPath + "\\DRAROVIO\\" + sfname;
            
            // The pattern sfname.* matches the timestamped backups from earlier loads, such as
            // line1.sgy.seabed.142530, and they are deleted here. The name check below keeps the
            // pick file itself.
            foreach(string file in Directory.GetFiles(projectPath + "\\DRAROVIO\\", sfname + ".*"))  // any cleanup?
            {
                if (!Path.GetFileName(file).Equals(sfname))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException exception)
                    {
                        // A failed delete is only reported, and construction goes on.
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], exception.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // With no saved pick, depth and swellCorrection stay null until a calc or init method
            // fills them.
            if (File.Exists(filename))
            {
                readfromfile();
            }
        }

        /// <summary>
        /// Reads the layout written by write2file: a 32-bit count followed by that many 32-bit
        /// sample indices.
        /// </summary>
        private void readfromfile()
        {
            // The backup name is the pick file name plus the current time as .HHmmss. The
            // constructor deletes such copies the next time it runs.
            BAKfilename = filename + DateTime.Now.ToString(".HHmmss");
            try
            {
                // The copy is made before reading, so revert can restore the pick as it was when
                // loaded, even after later writes overwrite filename.
                File.Copy(filename, BAKfilename);
            }
            catch (IOException exception)
            {
                // If the copy fails, the load still continues.
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLECOPY"], filename, BAKfilename, exception.ToString()), Defines.msg["IDS_ERRORCOPY"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            BinaryReader reader = 
                new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            int len = reader.ReadInt32();
            depth = new int[len];
            for (int i = 0; i < len;i++ )
            {
                depth[i] = reader.ReadInt32();
            }
            reader.Close();
            // Rebuilt from the loaded depth; the file itself is not rewritten.
            swellCorrect();
        }

        /// <summary>
        /// Estimates an amplitude threshold from traces 10 to 109, or fewer when the channel has
        /// fewer traces. It takes absolute values from startSample to the end of each trace, then
        /// returns mean + sigma × population standard deviation, rounded. For example, a mean of
        /// 40, a deviation of 10 and sigma 3 give 70.
        /// </summary>
        public double estimateThreshold(ref SEGY segy, double duration, bool useRAW = true, int sigma = 3)
        {
            int startSample;
            // Converts duration into a sample index past the channel's minimum delay. The divisor
            // 1000000/Nyquist/2 is the sample interval for a sample rate of twice Nyquist. For
            // example, duration 30, delay_min 10 and Nyquist 5000 give 1000 × 20 / 100 = sample
            // 200. A duration before the delay starts at sample 0.
            if (duration < segy.delay_min[segy.active_channel_index])
                startSample = 0;
            else
                startSample = (int)Math.Round(1000.0 * (duration - segy.delay_min[segy.active_channel_index]) / (1000000.0 / (double)segy.Nyquist / 2.0));

            // A start past maxsamps is pulled back to the last sample.
            if (startSample > segy.maxsamps)
            {
                startSample = segy.maxsamps - 1;
            }

            int n = 100;
            // Sized for up to 100 traces of maxsamps - startSample values each. Only the first N
            // entries are filled; the Sum below runs over the whole array, where the unfilled
            // zeros add nothing.
            double[] vals = new Double[n * (segy.maxsamps - startSample)];
            Array.Clear(vals, 0, n * (segy.maxsamps - startSample));

            int N = 0;
            // The first 10 traces are skipped.
            for (int i = 10; i < n + 10 && i < segy.ntraces[segy.active_channel_index];i++ )
            {
                for (int j = startSample; j < segy.traces[i].nsamps; j++)
                {
                    vals[N++] = Math.Abs(segy.getValue(i, j, true, useRAW ? 2 : 1, false));
                }
            }
            double estimate = vals.Sum() / N;
            double deviation = 0.0;
            for (int i = 0; i < N; i++)
                deviation += ((vals[i] - estimate) * (vals[i] - estimate));
            // Population standard deviation: it divides by N, not N - 1.
            deviation = Math.Sqrt(deviation / N);

            return Math.Round(estimate + sigma * deviation);
        }

        /// <summary>
        /// Picks the seabed per trace as the first strong peak. It takes absolute amplitudes after
        /// ignoreBeyond and sets a level at 0.7 of the trace maximum. It then finds the first
        /// sample at or above that level, followed by the first sample where the amplitude falls,
        /// which is one past the peak. Traces from ignoreLines onward are picked; earlier traces
        /// and gaps are filled from neighbouring picks, and the result is saved and swell
        /// corrected.
        /// </summary>
        public void calcSeabed(ref SEGY segy, double duration, int ignoreLines, bool useRAW = true)
        {
            // for this to work well, be sure the !active layer has had muting of water column performed.

            double sfrac = .7;

            depth = new int[segy.ntraces[segy.active_channel_index]];

            int ignoreBeyond;
            // Same duration-to-sample conversion as estimateThreshold; samples before ignoreBeyond
            // are not searched.
            if (duration < segy.delay_min[segy.active_channel_index])
                ignoreBeyond = 0;
            else
                ignoreBeyond = (int)Math.Round(1000.0 * (duration - segy.delay_min[segy.active_channel_index]) / (1000000.0 / (double)segy.Nyquist / 2.0));

            if (ignoreBeyond > segy.maxsamps)
            {
                ignoreBeyond = segy.maxsamps - 1;
            }

            // A minimum of 1 makes traces with one sample or none count as unloaded below.
            if (ignoreBeyond == 0)
                ignoreBeyond = 1;

            // Clamps ignoreLines so the loop below still visits the last two traces.
            if (ignoreLines > (segy.ntraces[segy.active_channel_index] - 2))
                ignoreLines = segy.ntraces[segy.active_channel_index] - 2;

            // j holds the index of the first trace with a real pick, and stays -1 until one is
            // found. It gates both the copying of previous picks and the back-fill after the loop.
            int i, j = -1;
            int k;
            for (i = ignoreLines; i < segy.ntraces[segy.active_channel_index]; i++)
            {
                // Unloaded traces, and traces with no samples past ignoreBeyond, repeat the
                // previous pick, but only once an earlier trace has given a real pick.
                if (segy.traces[i].nsamps <= ignoreBeyond) // possible not all traces have been loaded
                {
                    if (i > 0 && j >= 0)
                        depth[i] = depth[i - 1];
                }
                else
                {
                    // Only traces with samples past ignoreBeyond reach here, so the array is
                    // never empty.
                    double[] vals = new double[segy.traces[i].nsamps - ignoreBeyond];

                    for (k = ignoreBeyond; k < segy.traces[i].nsamps; k++)
                    {
                        vals[k - ignoreBeyond] = Math.Abs(segy.getValue(i, k, true, useRAW ? 2 : 1, false));                    
                    }

                    // The level is 70% of this trace's peak; for example, a peak of 10 gives 7.
                    double max = vals.Max() * sfrac;
                    bool maxfound = false;

                    // Starts at 1 so vals[k - 1] exists; vals[0] itself is never tested against
                    // the level. Trace with vals 0,2,8,10,9 and level 7: at k=2 the level is
                    // reached, at k=3 the amplitude still rises, and at k=4 it falls, so depth = 4
                    // + ignoreBeyond.
                    for (k = 1; k < vals.Length; k++)
                    {
                        if (!maxfound)
                        {
                            if (vals[k] >= max)
                                maxfound = true;
                            else
                                continue;
                        }
                        if (vals[k] < vals[k - 1])
                        {
                            if (j < 0) j = i;
                            depth[i] = k + ignoreBeyond;
                            break;
                        }
                    }
                    // The loop ran out without a falling sample, so the trace repeats the previous
                    // pick, but only once a real pick exists.
                    if (i > 0 && k == vals.Length && j >= 0)
                        depth[i] = depth[i - 1];
                }
            }

            // No trace gave a pick, so every trace is set to the top of the search window.
            if (j == -1)
            {
                for (i = 0; i < segy.ntraces[segy.active_channel_index]; i++)
                {
                    depth[i] = ignoreBeyond;
                }
            }
            else
            {
                // Traces before the first real pick, including the ignored lines, take that pick.
                for (i = 0; i < j; i++)
                {
                    depth[i] = depth[j];
                }
            }

            // The pick is saved before the correction is rebuilt, so on return both the file and
            // swellCorrection reflect the new pick.
            write2file();
            swellCorrect();
        }

        /// <summary>
        /// Picks the seabed per trace at the first sample past ignoreBeyond that crosses thld.
        /// Without gradient, the test is an absolute amplitude above thld. With gradient, it is the
        /// spread (max - min) of the same sample across five neighbouring traces, which reacts to
        /// change between traces rather than to level. Leading traces are back-filled and the
        /// result is saved and swell corrected.
        /// </summary>
        public void calcSeabed(ref SEGY segy, double duration, double thld, int ignoreLines, bool gradient=false, bool useRAW = true)
        {
            // A fresh zero array. In gradient mode the last two traces are never visited, so they
            // keep 0 unless no pick is found at all.
            depth = new int[segy.ntraces[segy.active_channel_index]];

            int ignoreBeyond;
            if (duration < segy.delay_min[segy.active_channel_index])
                ignoreBeyond = 0;
            else
                ignoreBeyond = (int)Math.Round(1000.0 * (duration - segy.delay_min[segy.active_channel_index]) / (1000000.0 / (double)segy.Nyquist / 2.0));

            // Unlike the other overload, ignoreBeyond may stay 0 here, so the search can start at
            // the first sample.
            if (ignoreBeyond > segy.maxsamps)
            {
                ignoreBeyond = segy.maxsamps - 1;
            }

            if (ignoreLines > (segy.ntraces[segy.active_channel_index] - 2))
                ignoreLines = segy.ntraces[segy.active_channel_index] - 2;

            int i;
            int k;
            // Index of the first trace with a pick, -1 until one is found.
            int j = -1;
            
            if (!gradient)
            {
                for (i = ignoreLines; i < segy.ntraces[segy.active_channel_index]; i++)
                {
                    for (k = ignoreBeyond; k < segy.traces[i].nsamps; k++)
                    {
                        // Strictly greater than thld, so a sample equal to it does not count.
                        if (Math.Abs(segy.getValue(i, k, true, useRAW ? 2 : 1, false)) > thld)
                        {
                            if (j < 0) j = i;
                            depth[i] = k;
                            break;
                        }
                    }
                    // No sample crossed the threshold, so the previous trace's value is copied. j
                    // is not checked here, so that value may still be the 0 of an unpicked trace.
                    if (i > 0 && k == segy.traces[i].nsamps)
                        depth[i] = depth[i - 1];
                }
            }
            else
            {
                // The window covers five traces, centred on i, from i - 2 to i + 2.
                int gradw = 5;

                double[] vals = new double[gradw];

                // Starts two traces after ignoreLines and stops two before the end, so the window
                // stays inside the trace array.
                for (i = gradw / 2 + ignoreLines; i < segy.ntraces[segy.active_channel_index] - gradw / 2; i++)
                {
                    for (k = ignoreBeyond; k < segy.traces[i].nsamps; k++)
                    {
                        for (int l = -gradw / 2; l <= gradw / 2; l++)
                        {
                            // Signed values are used here, not absolute ones, so a polarity change
                            // between neighbours counts fully toward the spread.
                            vals[l + gradw / 2] = segy.getValue(i+l, k, true, useRAW ? 2 : 1, false);
                        }
                        // For example, a window of 3, 5, 40, 6, 4 with thld 20 gives 40 - 3 = 37 >
                        // 20, so this sample is picked.
                        if (vals.Max() - vals.Min() > thld)
                        {
                            if (j < 0) j = i;
                            depth[i] = k;
                            break;
                        }
                    }
                    if (i > 0 && k == segy.traces[i].nsamps)
                        depth[i] = depth[i - 1];
                }
            }

            // Same fill rules as the other overload: all traces get ignoreBeyond when nothing was
            // picked, and otherwise the traces before j take the first pick.
            if (j == -1)
            {
                for (i = 0; i < segy.ntraces[segy.active_channel_index]; i++)
                {
                    depth[i] = ignoreBeyond;
                }
            }
            else
            {
                for (i = 0; i < j; i++)
                {
                    depth[i] = depth[j];
                }
            }

            write2file();
            swellCorrect();
        }

        /// <summary>
        /// Resets the pick to sample 0 for every trace of the active channel and saves it,
        /// replacing any earlier pick.
        /// </summary>
        public void initSeabed(ref SEGY segy)
        {
            depth = new int[segy.ntraces[segy.active_channel_index]];
            write2file();
            swellCorrect();
        }

        /// <summary>
        /// Draws a hand-edited line into depth: node X is a trace index and node Y a sample index.
        /// A single node sets one trace and returns without writing the file or rebuilding
        /// swellCorrection. More nodes are joined by straight segments, filled trace by trace and
        /// rounded.
        /// </summary>
        public void updateSeabed(ref Line line)
        {
            if (line.nodes.Count == 1)
            {
                depth[line.nodes[0].X] = line.nodes[0].Y;
                return;
            }

            for (int i = 1; i < line.nodes.Count; i++)
            {
                // For example, nodes (10,100) and (14,120) give slope 20/4 = 5 and yint 120 - 5×14
                // = 50, so trace 12 gets 5×12 + 50 = 110. A segment is filled only when X
                // increases from one node to the next. A shared node is written by both segments
                // with the same value.
                double slope = 1.0 * (line.nodes[i].Y - line.nodes[i - 1].Y) / (line.nodes[i].X - line.nodes[i - 1].X);
                double yint = line.nodes[i].Y - slope * line.nodes[i].X;
                for (int j = line.nodes[i - 1].X; j <= line.nodes[i].X; j++)
                {
                    depth[j] = (int)Math.Round(slope * j + yint);
                }
            }
            write2file();
            swellCorrect();
        }

        /// <summary>
        /// Smooths the pick with the given width through Numerical.smooth, then saves it and
        /// rebuilds the correction.
        /// </summary>
        public void smoothBottom(int width)
        {
            Numerical.smooth(ref depth, width, true);
            write2file();
            swellCorrect();
        }

        /// <summary>
        /// The correction is the pick smoothed with width 101 minus the raw pick, so depth[i] +
        /// swellCorrection[i] gives the smoothed value at each trace.
        /// </summary>
        public void swellCorrect()
        {
            swellCorrection = new int[depth.Length];
            // Smoothing works on a copy, so depth keeps the raw pick.
            Array.Copy(depth, swellCorrection, depth.Length);
            Numerical.smooth(ref swellCorrection, 101, true);
            for (int i = 0; i < depth.Length; i++)
            {
                swellCorrection[i] -= depth[i];
            }
        }

        /// <summary>
        /// Clears the pick in memory and deletes its file. The backup copy, if any, is left in
        /// place, so revert can still restore from it.
        /// </summary>
        public void clear()
        {
            depth = null;
            swellCorrection = null;
            try
            {
                File.Delete(filename);
            }
            catch (IOException exception)
            {
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], exception.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Restores the file from the backup, deletes the backup and reloads. The reload makes a
        /// new timestamped backup, so BAKfilename then names that new copy. Nothing happens when no
        /// backup exists.
        /// </summary>
        public void revert()
        {
            if (File.Exists(BAKfilename))
            {
                try
                {
                    // Overwrite is set so an existing pick file is replaced.
                    File.Copy(BAKfilename, filename, true);
                }
                catch (IOException exception)
                {
                    Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLECOPY"], BAKfilename, filename, exception.ToString()), Defines.msg["IDS_ERRORCOPY"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                try
                {
                    File.Delete(BAKfilename);
                }
                catch (IOException exception)
                {
                    Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], exception.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                readfromfile();
            }
        }

        /// <summary>
        /// Writes the count and each depth as 32-bit integers with BinaryWriter, which is
        /// little-endian; this is the layout readfromfile expects. FileMode.Create replaces any
        /// earlier content.
        /// </summary>
        public void write2file()
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
            int len = depth.Length;
            bw.Write(len);
            for (int i = 0; i < len; i++)
            {
                bw.Write(depth[i]);
            }
            bw.Close();
        }

        /// <summary>
        /// Exports one line per trace, Y,X,depth with two decimals, to
        /// Sort\&lt;base&gt;[.channelN].seabed.xyz. It also writes a .ref file beside it describing
        /// the velocity model, zone, layback and tide used. Depth comes from turning the sample
        /// index into milliseconds with getDepthms and then into depth with svp.ms2depth. Position
        /// comes from track interpolation, or from layback when a valid layback is given.
        /// </summary>
        public void write2xyz(frmMain main_form, Layback layback)
        {
            if (depth == null || depth.Length == 0)
                return;

            // Strips the name back to the source base: line1.sgy.channel2.seabed becomes
            // line1.sgy.channel2, then line1.sgy because the extension .channel2 starts with
            // channel, then line1. Without a channel suffix, only .seabed and the source extension
            // are removed.
            string xyzstring = Path.GetFileNameWithoutExtension(filename);
            if (Path.GetExtension(xyzstring).Length > 7 && Path.GetExtension(xyzstring).Substring(1,7).Equals("channel"))
                xyzstring = Path.GetFileNameWithoutExtension(xyzstring);
            xyzstring = Path.GetFileNameWithoutExtension(xyzstring);
            xyzstring = main_form.settings.projectPath + "\\Sort\\" + xyzstring;
            // The channel suffix comes from the SEG-Y's active channel, not from the channel this
            // Seabed was built with.
            if (main_form.segy.active_channel_index != 0)
                xyzstring += ".channel" + main_form.segy.active_channel_index;
            xyzstring += ".seabed.xyz";

            // Keeps one previous export: an older .BAK is deleted, then the current file becomes
            // .BAK.
            if (File.Exists(xyzstring))
            {
                if (File.Exists(xyzstring + ".BAK"))
                {
                    try
                    {
                        File.Delete(xyzstring + ".BAK");
                    }
                    catch (IOException exception)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], exception.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                try
                {
                    File.Move(xyzstring, xyzstring + ".BAK");
                }
                catch (IOException exception)
                {
                    Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEMOVE"], xyzstring, xyzstring + ".BAK", exception.ToString()), Defines.msg["IDS_ERRORMOVE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            int x_l = 0, x_h = depth.Length;
            // With the border option on, only traces from limits[0] up to, but not including,
            // limits[1] are exported. Both bounds are clamped to 0..depth.Length, and an empty or
            // inverted range writes no lines.
            if (main_form.frmSet.chkBorderXYZ.Checked)
            {
                x_l = main_form.border.limits[0];
                x_h = main_form.border.limits[1];
            }
            if (x_l < 0)
                x_l = 0;
            else if (x_l > depth.Length)
                x_l = depth.Length;
            if (x_h < 0)
                x_h = 0;
            else if (x_h > depth.Length)
                x_h = depth.Length;

            using (FileStream fs = new FileStream(xyzstring, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    for (int i = x_l; i < x_h; i++)
                    {
                        double ms = main_form.segy.getDepthms(i, depth[i]);
                        double current_depth = main_form.svp.ms2depth(ms, 1e+99, main_form.tide,
                            main_form.segy.getDate(i), main_form.geo);
                        double tracklat, tracklon, current_x, current_y;
                        // The layback correction is used only when a layback is given and valid;
                        // otherwise the position comes from the track interpolation.
                        if (layback == null || !layback.isValid())
                            main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, i,
                                                                Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[i], out tracklon, out tracklat, out current_x, out current_y);
                        else
                            layback.doCorrection(main_form.vt.tracks, main_form.segy, i, out tracklon, out tracklat, main_form.geo, main_form.settings.active_channel_index, out current_x, out current_y);

                        // Y is written before X.
                        sw.Write(String.Format("{0:F2},{1:F2},{2:F2}\n", current_y, current_x, current_depth));
                    }
                }
            }

            using (FileStream fs = new FileStream(xyzstring + ".ref", FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // The header strings are format templates from Defines.msg, filled with the
                    // model, zone and layback values.
                    if(main_form.svp.useSVProfile)
                        sw.WriteLine(Defines.msg["IDS_XYZREF3"], main_form.svp.filename);
                    else
                    {
                        sw.WriteLine(Defines.msg["IDS_XYZREF1"], main_form.svp.WaterColumn);
                        sw.WriteLine(Defines.msg["IDS_XYZREF2"], main_form.svp.Sediment);
                    }
                    sw.WriteLine(Defines.msg["IDS_XYZREF4"]);
                    sw.WriteLine(Defines.msg["IDS_XYZREF7"], main_form.geo.getZoneNumber());
                    // Three layback states are recorded: none, present but invalid, and valid with
                    // its correction value.
                    if (layback == null)
                        sw.WriteLine(Defines.msg["IDS_XYZREF11"]);
                    else if (!layback.isValid())
                        sw.WriteLine(Defines.msg["IDS_XYZREF12"]);
                    else
                        sw.WriteLine(Defines.msg["IDS_XYZREF13"], layback.correction);
                    if(main_form.tide.active)
                        sw.WriteLine(Defines.msg["IDS_XYZREF14"]);
                    else
                        sw.WriteLine(Defines.msg["IDS_XYZREF15"]);
                }
            }
        }

        /// <summary>
        /// Exports the pick as an EDT file in Edit\&lt;base&gt;[.channelN].seabed.edt and returns
        /// its path, or an empty string when there is no pick. Header lines are copied from
        /// Raw\&lt;base&gt;.RAW when it exists; otherwise a two-point header is built from the
        /// first and last trace positions. Each header line adds its character codes to a running
        /// sum that starts at 565 and is written on the EOH line. Each data record carries its own
        /// character-code sum as the last field.
        /// </summary>
        public string write2edt(frmMain main_form, Layback layback)
        {
            if (depth == null || depth.Length == 0)
                return "";

            string editstring = Path.GetFileNameWithoutExtension(filename);
            if (Path.GetExtension(editstring).Length > 7 && Path.GetExtension(editstring).Substring(1,7).Equals("channel"))
                editstring = Path.GetFileNameWithoutExtension(editstring);
            editstring = Path.GetFileNameWithoutExtension(editstring);
            string basename = editstring;
            editstring = main_form.settings.projectPath + "\\Edit\\" + editstring;
            if (main_form.segy.active_channel_index != 0)
                editstring += ".channel" + main_form.segy.active_channel_index;
            editstring += ".seabed.edt";

            // The RAW file shares the base name, with the channel suffix removed.
            string rawstring = main_form.settings.projectPath + "\\Raw\\"
                            + basename + ".RAW";
            
            
            // Same clamped trace range as write2xyz, switched by chkBorderEDT.
            int x_l = 0, x_h = depth.Length;
            if (main_form.frmSet.chkBorderEDT.Checked)
            {
                x_l = main_form.border.limits[0];
                x_h = main_form.border.limits[1];
            }
            if (x_l < 0)
                x_l = 0;
            else if (x_l > depth.Length)
                x_l = depth.Length;
            if (x_h < 0)
                x_h = 0;
            else if (x_h > depth.Length)
                x_h = depth.Length;


            using (FileStream fs = new FileStream(editstring, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // Written first and left out of the header sum.
                    sw.Write("FTP ALL 2\n");

                    double[] tracklon = null;
                    double[] tracklat = null;

                    bool metaHeader = false;
                    uint editheader = 565; // starting value defined in specification

                    // from the RAW file provided (as far as the magic values of HPLP and LBID goes
                    int hplpVals = 0;
                    double lastx = 0.0, lasty = 0.0; 


                    if (File.Exists(rawstring))
                    {
                        editheader = 565;
                        int hplp_ctr = 0;
                        
                        // Header lines are read up to the first EOH line. FTP lines are skipped,
                        // so the line written above stays the only FTP line; all other lines are
                        // copied and summed.
                        foreach(string header_string in File.ReadLines(rawstring))
                        {
                            string[] entries = header_string.Split(' ');
                            if (entries[0].Equals("EOH", StringComparison.CurrentCultureIgnoreCase)) // end of header
                            {
                                break;
                            }
                            else if (!entries[0].Equals("FTP", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // LIN n opens a line description of n points and allocates the
                                // point arrays. PTS lines fill them in order, LBP sets the
                                // reference position lastx/lasty, and LNN closes the description.
                                // PTS or LBP lines outside an open description are copied but not
                                // parsed.
                                if (entries[0].Equals("LIN", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    hplpVals = int.Parse(entries[1]);
                                    tracklon = new double[hplpVals];
                                    tracklat = new double[hplpVals];
                                    metaHeader = true;
                                }

                                if (metaHeader) // if metaHeader is true, it means "open" metaheader state was last seen. 
                                {
                                    if (entries[0].Equals("PTS", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        tracklon[hplp_ctr] = double.Parse(entries[1]);
                                        tracklat[hplp_ctr] = double.Parse(entries[2]);
                                        hplp_ctr++;
                                    }
                                    else if (entries[0].Equals("LBP", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        lastx = double.Parse(entries[1]);
                                        lasty = double.Parse(entries[2]);
                                    }
                                    else if (entries[0].Equals("LNN", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        metaHeader = false;
                                    }
                                }

                                sw.Write(header_string+"\n");
                                foreach(char ch in header_string)
                                {
                                    // Sum of the character codes, excluding the newline; for
                                    // example, LIN 2 adds 76+73+78+32+50 = 309.
                                    editheader = editheader + Convert.ToUInt32(ch) ;
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        editheader = 565;
                    }

                    // Fewer than two points cannot form a line, so a two-point line from the first
                    // to the last trace is written instead.
                    if (tracklon == null || hplpVals < 2)
                    {
                        hplpVals = 2;
                        tracklon = new double[2];
                        tracklat = new double[2];
                        double BAlat, BAlon, BAX, BAY;

                        string headerstring;
                                
                        headerstring = "LIN 2";
                        sw.Write(headerstring+"\n");
                        foreach(char ch in headerstring)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }

                        main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, 0,
                                                                Path.GetFileName(main_form.segy.fname),
                            ref main_form.segy.traces[0],
                            out BAlat, out BAlon, out BAX, out BAY);

                        headerstring = String.Format("PTS {0} {1} 0.00", BAY, BAX);
                        // The LBP line reuses the first trace's coordinates, and lastx/lasty are
                        // also set from the first point, so the orientation test below keeps this
                        // order.
                        string headerstring2 = String.Format("LBP {0} {1} 0.00", BAY, BAX);
                        sw.Write(headerstring+"\n");
                        foreach(char ch in headerstring)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }

                        tracklon[0] = BAlon;
                        tracklat[0] = BAlat;
                        lastx = BAlon;
                        lasty = BAlat;
                        

                        // Uses the last element of traces, not the last index of depth.
                        int lasti = main_form.segy.traces.Length - 1;
                        main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, lasti,
                                                                Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[lasti], out BAlat, out BAlon, out BAX, out BAY);

                        headerstring = String.Format("PTS {0} {1} 0.00", BAY, BAX);
                        sw.Write(headerstring+"\n");
                        foreach(char ch in headerstring)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }
                        tracklon[1] = BAlon;
                        tracklat[1] = BAlat;



                        sw.Write(headerstring2+"\n");
                        foreach(char ch in headerstring2)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }

                        // LNN carries the EDT file name in upper case.
                        headerstring = "LNN " + 
                            Path.GetFileName(editstring).ToUpper();
                        sw.Write(headerstring+"\n");
                        foreach(char ch in headerstring)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }
                        
                    }

                    // If the LBP position is farther from the first point than from the second,
                    // the point order is reversed so the line starts at the end nearer LBP. Only
                    // the first two points are compared, but the whole arrays are reversed.
                    if ((lastx - tracklon[0]) * (lastx - tracklon[0]) + (lasty - tracklat[0]) * (lasty - tracklat[0]) >
                        (lastx - tracklon[1]) * (lastx - tracklon[1]) + (lasty - tracklat[1]) * (lasty - tracklat[1]))
                    {
                        Array.Reverse(tracklon);
                        Array.Reverse(tracklat);
                    }

                    // Lengths of the segments between consecutive points, passed with the points
                    // to Line.calcDBL.
                    double[] distances = new double[hplpVals - 1];
                    for (int i = 1; i < hplpVals; i++)
                    {
                        distances[i - 1] = Math.Sqrt((tracklon[i] - tracklon[i - 1]) * (tracklon[i] - tracklon[i - 1]) + (tracklat[i] - tracklat[i - 1]) * (tracklat[i] - tracklat[i - 1]));
                    }

                    // Closes the header with the accumulated sum.
                    sw.Write("EOH " + editheader + "\n");

                    double main_z;
                    for (int i = x_l; i < x_h; i++)
                    {

                        main_z = main_form.segy.getDepthms(i, depth[i]);
                        main_z = main_form.svp.ms2depth(main_z, 1e+99, main_form.tide,
                            main_form.segy.getDate(i), main_form.geo);

                        double current_lat,current_lon,current_x,current_y;

                        if(layback == null || !layback.isValid())
                            main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, i,
                                                                Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[i],
                                out current_lon, out current_lat, out current_x, out current_y);
                        else
                            layback.doCorrection(main_form.vt.tracks, main_form.segy, i, out current_lon, out current_lat, main_form.geo, main_form.settings.active_channel_index, out current_x, out current_y);

                        double main_lat = 0.0, main_lon = 0.0;
                        main_form.geo.XYtoLL(current_y, current_x, ref main_lat, ref main_lon, true);
                        // Decimal degrees become degrees × 100 + minutes: 52.5 gives 5230, and
                        // -3.25 gives -300 - 15 = -315.
                        main_lat = Math.Truncate(main_lat) * 100.0 + (main_lat - Math.Truncate(main_lat)) * 60.0;
                        main_lon = Math.Truncate(main_lon) * 100.0 + (main_lon - Math.Truncate(main_lon)) * 60.0;

                        // The value from Line.calcDBL is then converted to work units by the geo
                        // object.
                        double distance = Line.calcDBL(current_lat, current_lon, tracklon, tracklat, distances);

                        main_form.geo.Pos2WorkUnits(ref distance);

                        // Thirty-eight fields, followed by a trailing comma. Field 0 is 1.0, then
                        // Y, X, the time as h:m:s.ms without zero padding, and the depth to 3
                        // decimals. Fields 16 and 17 hold latitude and longitude as zero-padded
                        // degree-minutes, and field 29 holds the distance to 2 decimals. The rest
                        // stay empty.
                        string strtmp = String.Format("{0},{1},{2},{3},{4:F3},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16:0000.0000},{17:00000.0000},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29:.00},{30},{31},{32},{33},{34},{35},{36},{37},",
                            1.0, current_y,
                            current_x,
                            main_form.segy.traces[i].hour+":"+main_form.segy.traces[i].min+":"+main_form.segy.traces[i].sec+"."+main_form.segy.traces[i].mils,
                            main_z,
                            "", "", "", "", "", "", "", "", "", "", "", main_lat, main_lon, "", "", "", "", "", "", "", "", "", "", "", distance,
                            "", "", "", "", "", "", "", "");

                        // Each record's sum starts from 0, unlike the header sum's 565, and covers
                        // the record text including its trailing comma.
                        editheader = 0;
                        foreach(char ch in strtmp)
                        {
                            editheader = editheader + Convert.ToUInt32(ch) ;
                        }

                        strtmp = strtmp + editheader + "\n";
                        sw.Write(strtmp);
                    }
                }
            }
            return editstring;
        }
    }
}
