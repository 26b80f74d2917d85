/*
 * Builds a per-trace position list for one seismic line from one of three sources, chosen by
 * use_nav_from: the coordinates in the SEG-Y or JSF trace headers, an edited .edt navigation file,
 * or a raw .raw navigation file. readTracks reads the trace headers with readTracksFromSEGY. For
 * EDT or RAW it interpolates that file's positions at each trace's time of day; otherwise it takes
 * the header lat/lon. It then fills runs of repeated positions with interpolateTracks and can
 * shift positions by a latency, one channel at a time. cacheNavigation writes integer
 * easting/northing to a binary .nav file, which readCachedNavigation later copies back into trace
 * headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace DRAROVIO
{
    /// <summary>
    /// Holds the three file paths and navigation choices for one SEG-Y file; its methods read them
    /// but never change the paths after construction.
    /// </summary>
    class Navigation
    {

        /// <summary>
        /// Members are compared against the int field use_nav_from, so their implicit values
        /// SEGY=0, EDT=1, RAW=2 are what callers store; reordering them changes the meaning of
        /// saved settings.
        /// </summary>
        public enum USE_NAV_FROM { SEGY, EDT, RAW };

        private string segy_fname = "";
        private string edt_fname = "";
        private string raw_fname = "";

        /// <summary>
        /// raw_nav_device below zero means no raw positioning device has been chosen yet;
        /// readRAWFile resolves it on first use and stores the result here.
        /// </summary>
        public int use_nav_from, raw_nav_device;

        /// <summary>
        /// The EDT and RAW paths share the SEG-Y base name; for example project "P" and
        /// "D:\x\line1.sgy" give "P\Edit\line1.edt" and "P\Raw\line1.raw".
        /// </summary>
        public Navigation(string project_path, string filename, int use_nav, int nav_device)
        {
            segy_fname = filename;
            use_nav_from = use_nav;
            raw_nav_device = nav_device;
            edt_fname = project_path + @"\Edit\" + Path.GetFileNameWithoutExtension(segy_fname) + ".edt";
            raw_fname = project_path + @"\Raw\" + Path.GetFileNameWithoutExtension(segy_fname) + ".raw";
        }
        /// <summary>
        /// Takes entry n of the settings lists; a relative SEG-Y name is resolved under
        /// projectPath\Raw, while a rooted one is used as is.
        /// </summary>
        public Navigation(Settings settings, int n)
        {
            if (Path.IsPathRooted(settings.SEGY_files[n]))
                segy_fname = settings.SEGY_files[n];
            else
                segy_fname = settings.projectPath + @"\Raw\" + settings.SEGY_files[n];
            use_nav_from = settings.use_nav_from[n];
            raw_nav_device = settings.raw_nav_device[n];
            edt_fname = settings.projectPath + @"\Edit\" + Path.GetFileNameWithoutExtension(segy_fname) + ".edt";
            raw_fname = settings.projectPath + @"\Raw\" + Path.GetFileNameWithoutExtension(segy_fname) + ".raw";
        }

        /// <summary>
        /// Returns false with all three arrays null when the file is missing or holds zero records;
        /// otherwise each record's time, easting and northing fill arrays of rec_count entries.
        /// </summary>
        private bool readEDTFile(out double[] time, out double[] easting, out double[] northing)
        {

            if (!File.Exists(edt_fname))
            { time = easting = northing = null; return false; }

            All read_all = new All();
            read_all.OpenRead(edt_fname);
            read_all.ReadHeader();
            if (read_all.rec_count == 0)
            {
                read_all.CloseRead();
                time = easting = northing = null;
                return false;
            }

            time = new double[read_all.rec_count];
            easting = new double[read_all.rec_count];
            northing = new double[read_all.rec_count];
            int crossings = 0;
            for (int i = 0; i < read_all.rec_count; i++)
            {
                read_all.ReadRecord(ref time[i], ref easting[i], ref northing[i]);
                if (i > 0)
                {
                    // A time smaller than the previous one, which has already been adjusted,
                    // counts as a midnight crossing. For example, 86390 followed by 5 gives
                    // crossings=1, and 5 becomes 86405; every later record also gets +86400.
                    if (time[i] + crossings * 86400 < time[i - 1])
                        crossings++;
                    time[i] += crossings * 86400;
                }
            }
            read_all.CloseRead();

            return true;
        }
        /// <summary>
        /// Returns false with null arrays when the .raw file is missing; otherwise the arrays come
        /// from Raw.getPositions for the selected device, and time is unwrapped across midnight.
        /// </summary>
        private bool readRAWFile(frmMain main_form, out double[] time, out double[] easting, out double[] northing)
        {
            if (!File.Exists(raw_fname))
            { time = easting = northing = null; return false; }

            if (raw_nav_device < 0)
            {
                // The device is picked from the raw file, falling back to its first POS device.
                // The choice is written into the settings entry whose file name matches, so later
                // loads of this line skip the selection.
                int nav = Raw.selectPOSDevice(main_form, raw_fname, raw_nav_device);
                if (nav < 0)
                    nav = Raw.selectFirstPOSDevice(main_form, raw_fname);
                raw_nav_device = nav;
                for (int i = 0; i < main_form.settings.SEGY_files.Count; i++)
                    if (Path.GetFileName(main_form.settings.SEGY_files[i]).Equals(Path.GetFileName(segy_fname)))
                    { main_form.settings.raw_nav_device[i] = raw_nav_device; break; }
            }
            Raw.getPositions(raw_fname, raw_nav_device, out time, out easting, out northing);
            int crossings = 0;
            // Same midnight unwrapping as the EDT reader, starting from the second sample and
            // comparing with the already adjusted previous time.
            for (int i = 1; i < time.Length; i++)
            {
                if (time[i] + crossings * 86400 < time[i - 1])
                    crossings++;
                time[i] += crossings * 86400;
            }
            return true;
        }

        /// <summary>
        /// Computes positions for active_channel of an already loaded SEGY object and writes them
        /// to the .nav cache. Only the EDT choice trims traces to the navigation time range; every
        /// other value goes through the RAW reader, which keeps all traces.
        /// </summary>
        public void cacheNavigation(frmMain main_form, SEGY segy, string project_path, int active_channel, double latency)
        {
            List<double> x = new List<double>(),
                         y = new List<double>();
            List<int> channel = new List<int>();

            int ntracesc = segy.ntraces[active_channel];

            var minInd = 0;
            var maxInd = segy.ntraces[active_channel];

            if (use_nav_from == (int)USE_NAV_FROM.EDT)
                readTracksFromEDT(main_form.geo, ntracesc, segy.traces, ref x, ref y, ref channel, out minInd, out maxInd);
            else
                readTracksFromRAW(main_form, ntracesc, segy.traces, ref x, ref y, ref channel);
            // The channel list is not needed here; only x and y go on to interpolation.
            channel.Clear();

            // rt is the number of traces kept after trimming; with the RAW reader minInd=0 and
            // maxInd is the full trace count.
            var rt = maxInd - minInd;

            double[] time = new double[rt],
                    Xpos = new double[rt],
                    Ypos = new double[rt];

            // interpolateTracks replaces the arrays allocated above. It returns null when no
            // positions were read, and then no cache file is written.
            interpolateTracks(x, y, out Xpos, out Ypos);
            if (Xpos == null)
                return;

            int[] easting = new int[rt],
                  northing = new int[rt];

            // Each coordinate goes through geo.Pos2Meters, then is scaled by 100 and rounded to an
            // int; for example 1234.567 becomes 123457. readCachedNavigation later marks these
            // values with scalar -100.
            for (int i = 0; i < rt; i++)
            {
                main_form.geo.Pos2Meters(ref Xpos[i]);
                easting[i] = (int)Math.Round(Xpos[i] * 100);

                main_form.geo.Pos2Meters(ref Ypos[i]);
                northing[i] = (int)Math.Round(Ypos[i] * 100);
            }

            writeCachedNavigation(project_path, active_channel, easting, northing, minInd, maxInd);
        }

        /// <summary>
        /// Fills Xpos/Ypos with one position per kept trace and channel with the rp_tr of each
        /// trace. Xpos and Ypos stay null when the headers cannot be read or no position was found.
        /// </summary>
        public void readTracks(frmMain main_form, string project_path, out double[] Xpos, out double[] Ypos, out List<int> channel, double latency)
        {
            Xpos = null;
            Ypos = null;

            List<double> x = new List<double>(),
                         y = new List<double>();
            channel = new List<int>();

            var ntraces1 = 0;

            SEGY.SEGY_header[] tmp_traces;
            // Trace headers are read from disk here, independent of any SEGY object already loaded
            // by the caller.
            if (!readTracksFromSEGY(main_form.geo, project_path, ref ntraces1, out tmp_traces))
                return;
            
                        // remove the trace edges

            if (use_nav_from == (int)USE_NAV_FROM.EDT)
            {
                var minInd = 0;
                var maxInd = ntraces1;
                // Traces outside the EDT time range are cut off. Their headers are copied into a
                // new array, so index i of tmp_traces matches Xpos[i] in the latency step below.
                readTracksFromEDT(main_form.geo, ntraces1, tmp_traces, ref x, ref y, ref channel, out minInd, out maxInd);
                ntraces1 = maxInd - minInd;
                if (ntraces1 > 0)
                {
                    SEGY.SEGY_header[] tmp = new SEGY.SEGY_header[ntraces1];
                    Array.Copy(tmp_traces, minInd, tmp, 0, ntraces1);
                    tmp_traces = new SEGY.SEGY_header[ntraces1];
                    Array.Copy(tmp, 0, tmp_traces, 0, ntraces1);
                }
            }
            else if (use_nav_from == (int)USE_NAV_FROM.RAW)
                readTracksFromRAW(main_form, ntraces1, tmp_traces, ref x, ref y, ref channel);
            else
            {
                // Positions come straight from the trace headers: x collects the value returned in
                // lat and y the one in lon, one entry per trace.
                for (int i = 0; i < ntraces1; i++)
                {
                    double lat, lon;
                    main_form.geo.getLatLon(tmp_traces[i], out lon, out lat);
                    x.Add(lat);
                    y.Add(lon);
                    channel.Add(tmp_traces[i].rp_tr);
                }
            }

            Xpos = new double[ntraces1];
            Ypos = new double[ntraces1];

            // The arrays allocated just above are replaced; they are null when x is empty.
            interpolateTracks(x, y, out Xpos, out Ypos);
                        
            // latency
            if (latency != 0 && Xpos != null)
            {
                // Distinct rp_tr values in first-seen order. With more than one channel, latency
                // is applied per channel, so that each channel's timestamps form their own
                // sequence.
                List<int> unique_channels = new List<int>();
                unique_channels.Add(tmp_traces[0].rp_tr);
                for (int i = 1; i < ntraces1; i++)
                    if (!unique_channels.Contains(tmp_traces[i].rp_tr))
                        unique_channels.Add(tmp_traces[i].rp_tr);
                if (unique_channels.Count > 1)
                {
                    for (int ch = 0; ch < unique_channels.Count; ch++)
                    {
                        int ns = 0;
                        for (int j = 0; j < ntraces1; j++)
                            if (tmp_traces[j].rp_tr == unique_channels[ch])
                                ns++;
                        // Gathers one channel's headers and positions in file order, corrects
                        // them, then scatters them back to the same indices in the same order.
                        SEGY.SEGY_header[] tmp = new SEGY.SEGY_header[ns]; 
                        double[] x1tmp = new double[ns], y1tmp = new double[ns];
                        for (int j = 0, k = 0; j < ntraces1; j++)
                            if (tmp_traces[j].rp_tr == unique_channels[ch])
                            {
                                x1tmp[k] = Xpos[j];
                                y1tmp[k] = Ypos[j];
                                tmp[k++] = tmp_traces[j];
                            }
                        correctLatency(tmp, latency, ref x1tmp, ref y1tmp);
                        for (int j = 0, k = 0; j < ntraces1; j++)
                            if (tmp_traces[j].rp_tr == unique_channels[ch])
                            {
                                Xpos[j] = x1tmp[k];
                                Ypos[j] = y1tmp[k];
                                tmp_traces[j] = tmp[k++];
                            }
                    }
                
                }
                else
                    correctLatency(tmp_traces, latency, ref Xpos, ref Ypos);
            }
        }

        /// <summary>
        /// Chooses a reader by the extension, case-insensitively. A .jsf file goes through
        /// SEGY.LoadJSFFile, and the trace count is that of channel 0. A .seg/.segy/.sgy file is
        /// parsed here in two passes. Any other extension returns false with tmp_traces null.
        /// </summary>
        private bool readTracksFromSEGY(Geodesy geo, string project_path, ref int ntraces1, out SEGY.SEGY_header[] tmp_traces)
        {
            string ext = Path.GetExtension(segy_fname).ToLower();

            if (ext.CompareTo(".jsf") == 0)
            {
                SEGY data = new SEGY(project_path,
                                     segy_fname,
                                     use_nav_from,
                                     raw_nav_device);
                if (!data.LoadJSFFile(null) || data.traces == null || data.ntraces == null)
                {
                    tmp_traces = null;
                    return false;
                }
                tmp_traces = data.traces;
                ntraces1 = data.ntraces[0];
            }
            else if (ext.CompareTo(".seg") == 0 || ext.CompareTo(".segy") == 0 || ext.CompareTo(".sgy") == 0)
            {
                byte[] rbytes = new byte[32768];
                FileStream pingFile = new FileStream(segy_fname,
                                                     FileMode.Open,
                                                     FileAccess.Read);
                BinaryReader read = new BinaryReader(pingFile);
                //read full text (3200 bytes) and full header (400 bytes)
                byte[] header = new byte[3200];
                short[] segy_header = new short[200];
                // A SEG-Y file starts with a 3200-byte textual header followed by a 400-byte
                // binary header; the textual bytes are read only to skip them.
                read.Read(header, 0, 3200);
                var ok = read.Read(rbytes, 0, 400);
                // The data sample format code sits at byte 24 of the binary header. The byte order
                // is guessed from it: if a big-endian read gives 0..255 the header is taken as
                // big-endian, otherwise it is re-read as little-endian. For example, bytes 00 05
                // give 5 big-endian.
                short tmp = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rbytes, 24));
                bool headerBigEndian = tmp >= 0 && tmp <= 255;
                if (!headerBigEndian)
                    tmp = BitConverter.ToInt16(rbytes, 24);
                short dsf = tmp;
                // Only codes 1, 2, 3, 5 and 8 are accepted. The skips below use 2 bytes per sample
                // for code 3, 1 byte for code 8, and 4 bytes otherwise.
                if (dsf != 1 && dsf != 2 && dsf != 3 && dsf != 5 && dsf != 8)
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_SEGYINVALIDTYPE"], Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tmp_traces = null;
                    return false;
                }
                // nBlocks counts 3200-byte textual blocks, starting at 1 for the mandatory one,
                // and later sets where the first trace header begins.
                int nBlocks = 1, i = 0;
                // check if extended header is present
                tmp = headerBigEndian ? IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rbytes, 304)) : BitConverter.ToInt16(rbytes, 304);
                if (tmp != 0)
                {
                    // extended header may be numeric or required to be terminated with ((SEG: EndText))
                    int ss = 0;
                    while (true)
                    {
                        var nn = read.Read(header, 0, 3200);
                        // Hitting end of file before the extended headers end makes the whole read
                        // fail.
                        if (nn == 0) { tmp_traces = null; return false; }
                        nBlocks++;
                        if (tmp > 0)
                        {
                            ss++;
                            if (ss >= tmp) 
                                break;
                            continue;
                        }
                        
                        String sHeader2 = new string(ASCIIEncoding.ASCII.GetString(header).ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
                        if (sHeader2.IndexOf("((SEG:EndText))", StringComparison.OrdinalIgnoreCase) >= 0)
                            break;
                    }
                }
                // The measurement-system code at byte 54 of the binary header is stored on the
                // shared Geodesy object for later coordinate handling.
                geo.meas_system = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rbytes, 54));
                // maximum number of samples
                int max_samps = 0;
                ntraces1 = 0;
                bool needs_conversion = true;
                bool needs_conversion_set = false;

                // The first pass only counts traces so the header array can be sized: it reads
                // each 240-byte trace header and seeks past that trace's samples.
                try
                {
                    for (; ; )
                    {
                        if (read.Read(rbytes, 0, 240) == 0)
                            break;

                        // The trace-header byte order is decided once, from coordinate units at
                        // byte 88. The value is kept big-endian if that read gives 0..255. If it
                        // doesn't, little-endian is used only when that read gives 0..255;
                        // otherwise conversion stays on.
                        if (!needs_conversion_set)
                        {
                            tmp = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rbytes, 88));
                            if (tmp < 0 || tmp > 255)
                            {
                                tmp = BitConverter.ToInt16(rbytes, 88);
                                if (tmp >= 0 && tmp < 256)
                                    needs_conversion = false;
                            }
                            else
                                needs_conversion = true;
                            needs_conversion_set = true;
                        }

                        // The sample count at byte 114 gives the length of the data that follows,
                        // so a wrong byte order here would misplace every later header.
                        short nsamps = BitConverter.ToInt16(rbytes, 114);
                        if (needs_conversion) nsamps = IPAddress.NetworkToHostOrder(nsamps);

                        ntraces1++;

                        if (nsamps > 0)
                        {
                            if (dsf == 3)
                                read.BaseStream.Seek(nsamps * 2, SeekOrigin.Current);
                            else if (dsf == 8)
                                read.BaseStream.Seek(nsamps, SeekOrigin.Current);
                            else
                                read.BaseStream.Seek(nsamps * 4, SeekOrigin.Current);
                        }
                        if (nsamps > max_samps)
                            max_samps = nsamps;
                    }
                }
                catch
                {
                    // possibly a corrupt file
                    if (ntraces1 == 0)
                    {
                        Defines.MessageBox_Top(Defines.msg["IDS_SEGYCORRUPT1"], Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                        tmp_traces = null;
                        return false;
                    }
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_SEGYCORRUPT2"], ntraces1), Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                tmp_traces = new SEGY.SEGY_header[ntraces1];
                // move to first traceheader
                read.BaseStream.Seek(3600 + (nBlocks - 1) * 3200, SeekOrigin.Begin);
                int j1 = 0;
                try
                {
                    // The second pass fills one header per trace in file order, keeping only the
                    // fields used for navigation and timing.
                    for (j1 = 0; ; j1++)
                    {
                        if (read.Read(rbytes, 0, 240) == 0) // read trace header
                            break;
                        tmp_traces[j1].nsamps = BitConverter.ToInt16(rbytes, 114);
                        tmp_traces[j1].coord_scalar = BitConverter.ToInt16(rbytes, 70);
                        tmp_traces[j1].src_long = BitConverter.ToInt32(rbytes, 72);
                        tmp_traces[j1].src_lat = BitConverter.ToInt32(rbytes, 76);
                        tmp_traces[j1].grp_long = BitConverter.ToInt32(rbytes, 80);
                        tmp_traces[j1].grp_lat = BitConverter.ToInt32(rbytes, 84);
                        // When both source coordinates are zero, the group coordinates are used.
                        // This test is made before byte swapping, which is valid because zero
                        // reads the same in either byte order.
                        if (tmp_traces[j1].src_long == 0 && tmp_traces[j1].src_lat ==0)
                        {
                            tmp_traces[j1].src_long = tmp_traces[j1].grp_long;
                            tmp_traces[j1].src_lat = tmp_traces[j1].grp_lat;
                        }
                        tmp_traces[j1].coord_units = BitConverter.ToInt16(rbytes, 88);
                        // rp_tr, from byte 24 of the trace header, is the value the rest of this
                        // class uses as the channel key.
                        tmp_traces[j1].rp_tr = BitConverter.ToInt32(rbytes, 24);
                        tmp_traces[j1].year = BitConverter.ToInt16(rbytes, 156);
                        tmp_traces[j1].day_of_yr = BitConverter.ToInt16(rbytes, 158);
                        tmp_traces[j1].hour = BitConverter.ToInt16(rbytes, 160);
                        tmp_traces[j1].min = BitConverter.ToInt16(rbytes, 162);
                        tmp_traces[j1].sec = BitConverter.ToInt16(rbytes, 164);
                        // Every field kept here is swapped from big-endian when the first trace
                        // header showed that a conversion is needed.
                        if (needs_conversion)
                        {
                            tmp_traces[j1].nsamps = IPAddress.NetworkToHostOrder(tmp_traces[j1].nsamps);
                            tmp_traces[j1].coord_scalar = IPAddress.NetworkToHostOrder(tmp_traces[j1].coord_scalar);
                            tmp_traces[j1].src_long = IPAddress.NetworkToHostOrder(tmp_traces[j1].src_long);
                            tmp_traces[j1].src_lat = IPAddress.NetworkToHostOrder(tmp_traces[j1].src_lat);
                            tmp_traces[j1].coord_units = IPAddress.NetworkToHostOrder(tmp_traces[j1].coord_units);
                            tmp_traces[j1].rp_tr = IPAddress.NetworkToHostOrder(tmp_traces[j1].rp_tr);
                            tmp_traces[j1].year = IPAddress.NetworkToHostOrder(tmp_traces[j1].year);
                            tmp_traces[j1].day_of_yr = IPAddress.NetworkToHostOrder(tmp_traces[j1].day_of_yr);
                            tmp_traces[j1].hour = IPAddress.NetworkToHostOrder(tmp_traces[j1].hour);
                            tmp_traces[j1].min = IPAddress.NetworkToHostOrder(tmp_traces[j1].min);
                            tmp_traces[j1].sec = IPAddress.NetworkToHostOrder(tmp_traces[j1].sec);
                        }

                        if (tmp_traces[j1].nsamps > 0)
                        {
                            if (dsf == 3)
                                read.BaseStream.Seek(tmp_traces[j1].nsamps * 2, SeekOrigin.Current);
                            else if (dsf == 8)
                                read.BaseStream.Seek(tmp_traces[j1].nsamps, SeekOrigin.Current);
                            else
                                read.BaseStream.Seek(tmp_traces[j1].nsamps * 4, SeekOrigin.Current);
                        }
                    }
                }
                catch
                {
                    // possibly a corrupt file
                    if (j1== 0)
                    {
                        Defines.MessageBox_Top(Defines.msg["IDS_SEGYCORRUPT1"], Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_SEGYCORRUPT2"], ntraces1), Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                read.Close();
                pingFile.Close();
            }
            else
            {
                tmp_traces = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Interpolates EDT positions at the trace times and reports the kept window as [minInd,
        /// maxInd). When the EDT file can't be read the window stays the full range and nothing is
        /// added to X, Y or channel.
        /// </summary>
        private void readTracksFromEDT(Geodesy geo, int ntraces1, SEGY.SEGY_header[] tmp_traces, ref List<double> X, ref List<double> Y, ref List<int> channel, out int minInd, out int maxInd)
        {
            minInd = 0;
            maxInd = ntraces1;

            double[] time2, X2, Y2;
            if (!readEDTFile(out time2, out X2, out Y2))
                return;

            // remove the trace edges

            if (time2 == null)
                return;

            // The EDT time span bounds which traces can be interpolated.
            double minT = time2.Min(),
                   maxT = time2.Max();
            double[] time1 = new double[ntraces1];
            double prevT = 0;
            int crossings = 0;
            for (int j = 0; j < time1.Count(); j++)
            {
                // Trace time in seconds of day, including milliseconds, unwrapped across midnight
                // in the same way as the navigation times so that both use one time axis.
                double stime = tmp_traces[j].hour * 3600 + 
                              tmp_traces[j].min * 60 + 
                              tmp_traces[j].sec +
                              tmp_traces[j].mils * 0.001;
                if (j>0)
                {
                    if (stime + crossings * 86400 < prevT)
                        crossings++;
                    stime += crossings * 86400;
                }
                prevT = stime;
                // Traces before the EDT start push minInd past them. The first trace after the EDT
                // end sets maxInd and stops the scan. For example, EDT spanning 100..200 s with
                // trace times 90, 95, 100, ..., 205 gives minInd=2 and maxInd at the index of 205.
                if (stime < minT)
                    minInd = j+1;
                else if (stime > maxT)
                { 
                    maxInd = j; break; 
                }
                else
                    time1[j] = stime;
            }

            int tmpl = maxInd - minInd;
            // An empty or inverted window adds nothing, which later makes interpolateTracks return
            // null.
            if (tmpl <= 0)
                return;
            double[] time1tmp = new double[tmpl];
            Array.Copy(time1, minInd, time1tmp, 0, tmpl);

            double[] X1, Y1;
            // Numerical.linear takes the known times and values, then the query times, and yields
            // one value per trace in the window.
            Numerical.linear(time2, X2, time1tmp, out X1);
            Numerical.linear(time2, Y2, time1tmp, out Y1);

            for (int i = 0; i < tmpl; i++)
            {
                double lat = X1[i];
                geo.Pos2Meters(ref lat);
                double lon = Y1[i];
                geo.Pos2Meters(ref lon);
                X.Add(lat);
                Y.Add(lon);
                // channel is indexed from minInd, so entry i matches trace minInd+i.
                channel.Add(tmp_traces[minInd + i].rp_tr);
            }

        }
        /// <summary>
        /// Interpolates raw navigation at every trace time without trimming, appending one position
        /// and one rp_tr per trace.
        /// </summary>
        private void readTracksFromRAW(frmMain main_form, int ntraces1, SEGY.SEGY_header[] tmp_traces, ref List<double> X, ref List<double> Y, ref List<int> channel)
        {
            // read raw nav
            double[] rawtime, rawX, rawY;
            if (!readRAWFile(main_form, out rawtime, out rawX, out rawY))
                return;
            if (rawtime == null)
                return;

            var stimes = new double[ntraces1];
            int crossings = 0;
            for (int j = 0; j < ntraces1; j++)
            {
                stimes[j] = tmp_traces[j].hour * 3600 +
                          tmp_traces[j].min * 60 +
                          tmp_traces[j].sec +
                          tmp_traces[j].mils * 0.001;
                if (j > 0)
                {
                    // The 2-second allowance means a small backward step is not treated as
                    // midnight. For example, 86399 followed by 86398 stays as is, while 86399
                    // followed by 1 becomes 86401.
                    if (stimes[j] + crossings * 86400 + 2 < stimes[j-1])
                        crossings++;
                    stimes[j] += crossings * 86400;
                }
            }

            double[] tmpX, tmpY;
            Numerical.linear(rawtime, rawX, stimes, out tmpX);
            Numerical.linear(rawtime, rawY, stimes, out tmpY);

            for (int i = 0; i < ntraces1; i++)
            {
                double lat = tmpX[i];
                main_form.geo.Pos2Meters(ref lat);
                double lon = tmpY[i];
                main_form.geo.Pos2Meters(ref lon);
                X.Add(lat);
                Y.Add(lon);
                channel.Add(tmp_traces[i].rp_tr);
            }
        }

        /// <summary>
        /// The cache path is project_path\DRAROVIO\&lt;base name&gt;.processed.&lt;channel&gt;.nav,
        /// and readCachedNavigation and writeCachedNavigation build it the same way.
        /// </summary>
        public bool cachedFileExists(string project_path, int channel)
        {
            return File.Exists(project_path + @"\DRAROVIO\" + Path.GetFileNameWithoutExtension(segy_fname) +
                               ".processed." + channel.ToString() + ".nav");
        }

        /// <summary>
        /// File layout, as written by writeCachedNavigation in BinaryWriter little-endian: int32
        /// count, int32 minInd, int32 maxInd, then count easting ints, then count northing ints.
        /// </summary>
        public void readCachedNavigation(SEGY.SEGY_header[] traces, string project_path, int channel, out int minInd, out int maxInd)
        {
            int[] easting, northing;
            using (FileStream fs = new FileStream(project_path + @"\DRAROVIO\" + Path.GetFileNameWithoutExtension(segy_fname) +
                                                   ".processed." + channel.ToString() + ".nav", FileMode.Open, FileAccess.Read))
            using (BinaryReader read = new BinaryReader(fs))
            {
                int rt = read.ReadInt32();
                easting = new int[rt];
                northing = new int[rt];
                minInd = read.ReadInt32();
                maxInd = read.ReadInt32();

                var arr = new byte[rt * 4];

                Buffer.BlockCopy(read.ReadBytes(rt * 4), 0, easting, 0, rt * 4);
                Buffer.BlockCopy(read.ReadBytes(rt * 4), 0, northing, 0, rt * 4);
            }

            // Values are copied into traces[minInd..minInd+count), so traces must hold at least
            // that many entries. Scalar -100 tells SEG-Y readers to divide the stored values by
            // 100, undoing the ×100 from cacheNavigation.
            for (int i = 0; i < easting.Count(); i++)
            {
                traces[minInd + i].coord_scalar = -100;
                traces[minInd + i].coord_units = 1;
                traces[minInd + i].src_long = easting[i];
                traces[minInd + i].src_lat = northing[i];
            }
        }
        /// <summary>
        /// FileMode.Create replaces any existing cache for this channel; the DRAROVIO folder must
        /// already exist or the FileStream constructor throws.
        /// </summary>
        public void writeCachedNavigation(string project_path, int channel, int[] easting, int[] northing, int minInd, int maxInd)
        {
            using (FileStream fs = new FileStream(project_path + @"\DRAROVIO\" + Path.GetFileNameWithoutExtension(segy_fname) +
                               ".processed." + channel.ToString() + ".nav", FileMode.Create, FileAccess.Write))
            using (BinaryWriter write = new BinaryWriter(fs))
            {
                int rt = easting.Length;
                write.Write(rt);
                write.Write(minInd);
                write.Write(maxInd);
                // One buffer sized from easting is reused for northing, so both arrays must have
                // the same length.
                var arr = new byte[rt * 4];
                Buffer.BlockCopy(easting, 0, arr, 0, rt * 4);
                write.Write(arr);
                Buffer.BlockCopy(northing, 0, arr, 0, rt * 4);
                write.Write(arr);
            }
        }

        /// <summary>
        /// Treats a position equal to the previous one as a repeat to be filled. Only indices where
        /// the position changes become knots, and every index is re-interpolated along the sample
        /// index. For example, x = 10,10,10,16 has knots at 0 and 3 and becomes 10,12,14,16.
        /// Without repeats the input is returned unchanged; empty input gives null.
        /// </summary>
        private void interpolateTracks(List<double> x, List<double> y, out double[] X, out double[] Y)
        {
            if (x.Count == 0)
            { X = null; Y = null; return; }

            var x1 = new List<double>(); x1.Add(0);
            var x2 = new List<double>(); x2.Add(x[0]);
            var y2 = new List<double>(); y2.Add(y[0]);
            var x3 = new List<double>(); x3.Add(0);

            bool hasDouble = false;
            
            for (int i = 1; i < x.Count; i++)
            {
                x3.Add(i);
                if (x[i] == x[i - 1] && y[i] == y[i - 1])
                    hasDouble = true;
                else
                {
                    x1.Add(i);
                    x2.Add(x[i]);
                    y2.Add(y[i]);
                }
            }
            if (hasDouble)
            {
                Numerical.linear(x1.ToArray(), x2.ToArray(), x3.ToArray(), out X);
                Numerical.linear(x1.ToArray(), y2.ToArray(), x3.ToArray(), out Y);
            }
            else
            {
                X = x.ToArray(); 
                Y = y.ToArray(); 
            }
        }

        /// <summary>
        /// Shifts each trace's stored position to where it was latency seconds earlier, writing
        /// rounded ints back into src_lat and src_long. Times use only whole seconds from the
        /// header, as OLE Automation dates in days. A header year outside 1..9999 or an invalid
        /// hour, minute or second makes the DateTime constructor throw.
        /// </summary>
        public static void correctLatency(SEGY.SEGY_header[] traces, double latency)
        {
            int rt = traces.Length;
            double[] utcX = new double[rt], utcY = new double[rt], time = new double[rt], utcT = new double[rt];
            DateTime tst,
                    prevtst = new DateTime();
            int csts = 0;
            for (int i = 0; i < rt; i++)
            {
                utcX[i] = traces[i].src_lat;
                utcY[i] = traces[i].src_long;

                tst = new DateTime(traces[i].year, 1, 1, 
                    traces[i].hour, traces[i].min, traces[i].sec).AddDays(traces[i].day_of_yr - 1);
                // Traces sharing one whole-second stamp are spread evenly over that second. When a
                // run of csts equal stamps ends, its members get offsets 0, 1/csts, ... of a
                // second; for example, three traces at 12:00:05 get +0, +1/3 and +2/3 s.
                if (i == 0)
                    csts = 1;
                else if (tst.Equals(prevtst))
                    csts++;
                else if(csts > 1)
                {
                    for (int j = i-csts; j<i; j++)
                        time[j] += ((j-i+csts) / 86400.0) / csts;
                    csts = 1;
                }
                else
                    csts = 1;
                prevtst = tst;
                time[i] = tst.ToOADate();
            }
            // The loop only spreads a run when a different stamp follows, so a run at the end is
            // spread here.
            if (csts > 1)
            {
                for (int j = rt - csts; j < rt; j++)
                    time[j] += ((j - rt + csts) / 86400.0) / csts;
                csts = 1;
            }

            // latency is in seconds and is turned into days to match ToOADate; a positive value
            // samples earlier times and a negative value later ones.
            for (int i = 0; i < rt; i++)
                utcT[i] = time[i] - latency / 86400.0;

            double[] tmpX = new double[rt];

            Numerical.linear(time, utcX, utcT, out tmpX);
            for (int i = 0; i < rt; i++)
                traces[i].src_lat = (int)Math.Round(tmpX[i]);

            Numerical.linear(time, utcY, utcT, out tmpX);
            for (int i = 0; i < rt; i++)
                traces[i].src_long = (int)Math.Round(tmpX[i]);
        }
        /// <summary>
        /// Same time handling as the overload above, but it resamples the caller's x and y in place
        /// instead of header fields and leaves traces unchanged; x and y must have one entry per
        /// trace.
        /// </summary>
        public static void correctLatency(SEGY.SEGY_header[] traces, double latency, ref double[] x, ref double[] y)
        {
            int rt = traces.Length;
            double[] utcX = new double[rt], utcY = new double[rt], time = new double[rt];
            DateTime tst,
                    prevtst = new DateTime();
            int csts = 0;
            for (int i = 0; i < rt; i++)
            {
                tst = new DateTime(traces[i].year, 1, 1,
                    traces[i].hour, traces[i].min, traces[i].sec).AddDays(traces[i].day_of_yr - 1);
                if (i == 0)
                    csts = 1;
                else if (tst.Equals(prevtst))
                    csts++;
                else if (csts > 1)
                {
                    for (int j = i - csts; j < i; j++)
                        time[j] += ((j - i + csts) / 86400.0) / csts;
                    csts = 1;
                }
                else
                    csts = 1;
                prevtst = tst;
                time[i] = tst.ToOADate();
            }
            if (csts > 1)
            {
                for (int j = rt - csts; j < rt; j++)
                    time[j] += ((j - rt + csts) / 86400.0) / csts;
                csts = 1;
            }

            // utcX is reused here to hold the shifted query times rather than positions.
            for (int i = 0; i < rt; i++)
                utcX[i] = time[i] - latency / 86400.0;

            double[] tmp;
            Numerical.linear(time, y, utcX, out tmp);
            Array.Copy(tmp, y, tmp.Length);
            Numerical.linear(time, x, utcX, out tmp);
            Array.Copy(tmp, x, tmp.Length);
            
        }

    }
}
