/*
 * Loads sub-bottom survey traces from SEG-Y files (.seg, .segy, .sgy) and JSF files into an array
 * of per-trace headers with sample arrays, and renders the active channel as an 8-bit indexed
 * bitmap. For SEG-Y, the first readSEGY call runs processSEGY, which splits the input into
 * per-channel cache files (headers, original samples, a 200 Hz high-passed copy, raw spectra) plus
 * a .header summary. Later calls read that summary and one channel's cache file instead. JSF input
 * is parsed straight into memory as a single channel with no cache. After loading, filter_data,
 * the display setters and generateImage all work on the shared traces array, and getValue and
 * getDepthms map display rows back to samples and times with the same per-trace delay shift.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Holds the state of one opened survey file. Most methods index traces, ntraces, channel and
    /// the per-channel arrays by active_channel_index without checks, so they must run after
    /// readSEGY or LoadJSFFile has filled them.
    /// </summary>
    internal class SEGY
    {
        /// <summary>
        /// One trace: the SEG-Y trace header fields in host byte order, followed by sample arrays.
        /// Each sample format has three arrays: *_orig holds the samples as read, the unsuffixed
        /// array is the working copy that filter_data rewrites and generateImage draws, and
        /// *_seabed holds the 200 Hz high-passed copy. Only the three arrays matching data_type are
        /// allocated; the others stay null. Being a struct, a copy shares the arrays but not the
        /// scalar fields, so changes must go through traces[t].
        /// </summary>
        public struct SEGY_header
        {
            public int seq_num; //trace sequence within line
            public int seq_reel; //trace sequence within reel
            public int shot_num; //original field number
            public int shot_tr; //trace number within the original field
            public int espn; //energy source point number
            public int rp_num; //common ensemble number (Shot Point Number) 
            public int rp_tr; //trace number within the ensemble (same as channel number)
            public short trc_id; //trace identification code
            public short num_vstk; //number of vertically summed traces
            public short cdp_fold; //number of horizontally summed traces
            public short use; //trace use
            public int range; //source to receiver range
            public int grp_elev; //group Elevation
            public int src_elev; //source elevation
            public int src_depth; //source (sea) depth
            public int grp_datum; //datum elevation at receiver group
            public int src_datum; //datum elevation at source
            public int src_wbd; //water (sea) depth at source
            public int grp_wbd; //water (sea) depth at group
            public short elev_scalar; //scale factor for elevations, if >0 multiply, if <0 divide
            public short coord_scalar; //scale factor for coordinates, if >0 multiply, if <0 divide
            public int src_long; //source longitude 
            public int src_lat; //source latitude
            public int grp_long; //group longitude
            public int grp_lat; //group latitude
            public short coord_units; //coordinate units: 1=Length,2=Seconds of Arc,3=Decimal Degrees,4=DMS
            public short wvel; //weathering velocity
            public short sbvel; //subweathering velocity
            public short src_up_vel; //uphole time at source in ms
            public short grp_up_vel; //uphole time at group in ms
            public short src_static; //source static correction in ms
            public short grp_static; //group static correction in ms
            public short tot_static; //total static applied in ms
            public short laga; //lag time A, in ms
            public short lagb; //lag time B, in ms
            public short delay_mils; //delay recording time, in ms
            public short smute_mils; //mute time - start
            public short emute_mils; //mute time - end
            public short nsamps; //number of samples
            public short si_micros; //sample interval, in microseconds
            /// <summary>
            /// Nineteen shorts from trace-header bytes 118 to 155, kept so the header survives the
            /// round trip through the channel cache file.
            /// </summary>
            public short[] other_1; //field recording information 
            public short year; //Year data recorded
            public short day_of_yr; //Day of year
            public short hour; //Hour
            public short min; //Min
            public short sec; //Sec
            public short mils; //mils
            public short tr_weight; //Trace weighting factor
            /// <summary>
            /// Five shorts from bytes 170 to 179; the rest of the 240-byte trace header is not
            /// kept.
            /// </summary>
            public short[] other_2; //Other information
            //float values for the following:
            public float _delay; //delay in seconds
            public float _smute_sec; //start mute in seconds
            public float _emute_sec; //end mute in seconds
            public float _si_secs; //sample interval in seconds
            public float _wbt_secs; //water break time in seconds
            public int _end_of_rp; //End of RP flag: 0=No, 1=Yes

            /// <summary>
            /// These floats, and the fields from _delay to _end_of_rp, are never filled from SEG-Y
            /// input in processSEGY. They keep default values but are still written to and read
            /// back from each channel cache record, so they define its layout.
            /// </summary>
            public float dummy1; //unknown usage
            public float dummy2; //unknown usage
            public float dummy3; //unknown usage
            public float dummy4; //unknown usage
            public float dummy5; //unknown usage
            public float dummy6; //unknown usage
            public float dummy7; //unknown usage
            public float dummy8; //unknown usage
            public float dummy9; //unknown usage

            public float[] fdata; //processed float data
            public float[] fdata_orig; //original float data
            public float[] fdata_seabed; //float data with seabed correction
            public int[] idata; //processed int data
            public int[] idata_orig; //original int data
            public int[] idata_seabed; //int data with seabed correction
            public short[] sdata; //processed short data
            public short[] sdata_orig; //original short data
            public short[] sdata_seabed; //short data with seabed correction
            public SByte[] bdata; //processed byte data
            public SByte[] bdata_orig; //original byte data
            public SByte[] bdata_seabed; //byte data with seabed correction
        };

        private struct tvg
        {
            public int type; //0=none, 1=dB/m
            public int slope; //slope in dB/m
        };

        private const bool CACHE_FFT = true;
        /// <summary>
        /// Path prefix for every cache file: the .header summary, the per-channel .&lt;channel&gt;
        /// trace files and the .&lt;channel&gt;.fft spectrum files are all formed by appending to
        /// it.
        /// </summary>
        private string fname_processed;
        /// <summary>
        /// Display window that generateImage uses to map sample values onto palette indices 0..255.
        /// readSEGY seeds it from the active channel's minval and maxval, and setScaleMin and
        /// setScaleMax override it.
        /// </summary>
        private double scalemin, scalemax;
        /// <summary>
        /// Value mapping mode for generateImage: 1 scales the magnitude, 2 blanks values below
        /// scalemin, and any other value scales signed values linearly.
        /// </summary>
        private int polarity;
        private tvg TVG;
        /// <summary>
        /// Per-sample gain factors, applied as (1 + TVG1[sample]); null means no gain. The array is
        /// indexed by sample number, so it must be at least as long as the longest trace that is
        /// drawn or read.
        /// </summary>
        private double[] TVG1;
        /// <summary>
        /// Byte order of trace headers and samples. processSEGY decides it from the first trace
        /// header, and the .header summary stores it.
        /// </summary>
        private bool isBigEndian = true;
        /// <summary>
        /// SEG-Y revision from the binary header. A nonzero value makes getDelaymils apply
        /// elev_scalar to the recording delay.
        /// </summary>
        private short SEGY_revision;
        /// <summary>
        /// Per-channel extremes of the scaled delay in ms over the non-corrupt traces. When the two
        /// are equal, no per-trace vertical shift is applied anywhere.
        /// </summary>
        public double[] delay_min;
        public double[] delay_max;
        /// <summary>
        /// Per-channel largest delay shift in samples. It is added to maxsamps to get the image
        /// height, so the most delayed trace still fits.
        /// </summary>
        public int[] maxsamps_delay;
        private Navigation nav;
        /// <summary>
        /// Index, within the full list of the channel's traces, of the first trace kept after the
        /// navigation subset. A nonzero value keeps filter_data from opening the spectrum cache.
        /// </summary>
        private int nav_start;
        public string fname { get; private set; }
        public int[] swell { get; private set; }
        public int[] bottom { get; private set; }
        /// <summary>
        /// ntraces and channel are parallel lists. channel[k] is a channel number taken from
        /// trace-header bytes 24-27 (rp_tr), ntraces[k] is its trace count, and k is the channel
        /// index used by every per-channel array.
        /// </summary>
        public List<int> ntraces { get; private set; }
        public List<int> channel { get; private set; }
        public int active_channel_index { get; private set; }
        /// <summary>
        /// Largest sample count over all traces of all channels, or over the JSF traces. It sizes
        /// the read buffers and the first FFT in filter_data.
        /// </summary>
        public int maxsamps { get; private set; }
        public int ctable_num { get; private set; }
        /// <summary>
        /// Per-channel smallest and largest original sample values. They start at minus and plus
        /// infinity, so the first sample replaces both.
        /// </summary>
        public double[] minval { get; private set; }
        public double[] maxval { get; private set; }
        /// <summary>
        /// SEG-Y sample format code: 1 (IBM float), 2 (int32), 3 (int16), 5 (IEEE float) or 8
        /// (int8). It selects which sample arrays exist and how bytes are read.
        /// </summary>
        public short data_type { get; private set; }
        public Bitmap offScreenBMP { get; private set; }
        public int dataOffset { get; private set; }
        /// <summary>
        /// Half the sampling rate in Hz, 1e6 / si_micros / 2, taken from the last trace that was
        /// transformed. For si_micros 100 it is 5000.
        /// </summary>
        public double Nyquist { get; private set; }
        /// <summary>
        /// Copied from the settings form in readSEGY. When set, generateImage draws traces without
        /// the delay shift, while getValue and getDepthms still apply it.
        /// </summary>
        public bool ignore_delay { get; private set; }
        /// <summary>
        /// Traces of the active channel only, in file order, trimmed to the navigation subset when
        /// one applies.
        /// </summary>
        public SEGY_header[] traces { get; private set; }

        /// <summary>
        /// Only sets paths and defaults; nothing is read until readSEGY. With project C:\proj and
        /// file line1.sgy, the cache prefix becomes C:\proj\DRAROVIO\line1.processed. The
        /// one-element minval and maxval arrays are replaced when a file is loaded.
        /// </summary>
        public SEGY(string project_path, string filename, int use_nav_from, int nav_device)
        {
            fname = filename;
            fname_processed = project_path + "\\DRAROVIO\\" + Path.GetFileNameWithoutExtension(fname) + ".processed";
            minval = new double[1];
            maxval = new double[1];
            polarity = 0;
            TVG.type = 0;
            TVG.slope = 2;
            maxsamps = 0;
            ctable_num = 0;
            swell = null;
            active_channel_index = 0;
            isBigEndian = true;
            Nyquist = 0;
            dataOffset = 0;
            // readSEGY checks nav.use_nav_from on this object to decide whether track positions
            // trim the traces.
            nav = new Navigation(project_path, filename, use_nav_from, nav_device);
        }

        /// <summary>
        /// Converts, in place, each element whose four bytes still hold a raw IBM single-precision
        /// value in file byte order. The top bit of the first byte is the sign, its low 7 bits are
        /// a base-16 exponent biased by 64, and the next three bytes are a 24-bit fraction. For
        /// bytes 41 10 00 00, the exponent is 1 and the fraction is 0x100000 / 0x1000000 = 1/16,
        /// giving 16 * 1/16 = 1.0.
        /// </summary>
        private void IBMFloat2IEEE(ref float[] f)
        {
            // The float array is reinterpreted as raw bytes first, because its contents are not
            // yet valid IEEE floats; only the byte layout matters.
            byte[] ba = new byte[f.Length * 4];
            Buffer.BlockCopy(f, 0, ba, 0, f.Length * 4);
            for (int i = 0; i < f.Length; i++)
            {
                int sign = 1;
                if (ba[i * 4] > 127)
                    sign = -1;
                int exponent = ba[i * 4] & 0x7F;
                int mantissa = (ba[i * 4 + 1] << 16) | (ba[i * 4 + 2] << 8) | ba[i * 4 + 3];
                f[i] = (float)(sign * Math.Pow(16, exponent - 64) * mantissa * 1.0 / 0x1000000);
            }
        }

        /// <summary>
        /// Returns one sample of trace tracenum as a double, addressed by display row. The trace's
        /// delay shift is subtracted first, so row 50 of a trace whose delay is 2 ms above the
        /// channel minimum, at 100 µs per sample, reads sample 30. orig selects the array: 0 the
        /// original, 2 the high-passed copy, any other value the working copy. dataOffset is added,
        /// then TVG1 is applied unless noTVG is set.
        /// </summary>
        public double getValue(int tracenum, int samplenum, bool noTVG = false, int orig = 1, bool noDelay = false)
        {
            double val = 0;

            // The shift is skipped when every trace of the channel has the same delay, which keeps
            // rows and sample indices identical.
            if (delay_max[active_channel_index] != delay_min[active_channel_index] && !noDelay)
            {
                double delayms = 1000 * (getDelaymils(tracenum) - delay_min[active_channel_index]) / traces[tracenum].si_micros;
                samplenum -= (int)Math.Round(delayms);
            }
            // The bounds check runs after the shift, so rows above a delayed trace's first sample,
            // or past its end, read as 0.
            if (samplenum < 0)
                return 0;
            if (samplenum >= traces[tracenum].nsamps)
                return 0;
            if (orig == 0)
            {
                if (data_type == 1 || data_type == 5) //if true, use original SEGY data
                    val = Convert.ToDouble(traces[tracenum].fdata_orig[samplenum] + dataOffset);
                if (data_type == 2)
                    val = Convert.ToDouble(traces[tracenum].idata_orig[samplenum] + dataOffset);
                // For int16 and int8 data, the sum with dataOffset is cast back to the sample type
                // before conversion, so it wraps at that type's range: sbyte 120 with offset 10
                // gives -126.
                if (data_type == 3)
                    val = Convert.ToDouble((short)(traces[tracenum].sdata_orig[samplenum] + dataOffset));
                if (data_type == 8)
                    val = Convert.ToDouble((sbyte)(traces[tracenum].bdata_orig[samplenum] + dataOffset));
            }
            else if (orig == 2)
            {
                if (data_type == 1 || data_type == 5) //if true, use data with seabed surface defined as zero
                    val = Convert.ToDouble(traces[tracenum].fdata_seabed[samplenum] + dataOffset);
                if (data_type == 2)
                    val = Convert.ToDouble(traces[tracenum].idata_seabed[samplenum] + dataOffset);
                if (data_type == 3)
                    val = Convert.ToDouble((short)(traces[tracenum].sdata_seabed[samplenum] + dataOffset));
                if (data_type == 8)
                    val = Convert.ToDouble((sbyte)(traces[tracenum].bdata_seabed[samplenum] + dataOffset));
            }
            else
            {
                if (data_type == 1 || data_type == 5)
                    val = Convert.ToDouble(traces[tracenum].fdata[samplenum] + dataOffset);
                if (data_type == 2)
                    val = Convert.ToDouble(traces[tracenum].idata[samplenum] + dataOffset);
                if (data_type == 3)
                    val = Convert.ToDouble((short)(traces[tracenum].sdata[samplenum] + dataOffset));
                if (data_type == 8)
                    val = Convert.ToDouble((sbyte)(traces[tracenum].bdata[samplenum] + dataOffset));
            }
            // TVG1 is applied as (1 + TVG1), the same gain that generateImage uses.
            if (TVG1 != null && !noTVG)
                return val * (1 + TVG1[samplenum]);
            else
                return val;
        }

        /// <summary>
        /// Stores the palette number and, when load is true, rebuilds the palette of offScreenBMP
        /// through cmap: 1 to 7 select the named palettes and every other value selects greyscale.
        /// With load false only the number is recorded; generateImage uses it when there is no
        /// earlier palette to keep. With load true, offScreenBMP must already exist.
        /// </summary>
        public void setCTable(int num, bool load = true)
        {
            ctable_num = num;
            if (!load)
                return;
            
            ColorPalette cp;

            cmap c = new cmap();

            // Bitmap.Palette returns a copy, so the edited palette takes effect only through the
            // assignment at the end.
            cp = offScreenBMP.Palette;

            if (num == 7)
                c.getRainbowBi(ref cp);
            else if (num == 6)
                c.getRainbowA2(ref cp);
            else if (num == 5)
                c.getRainbowA1(ref cp);
            else if (num == 4)
                c.getBlueRed(ref cp);
            else if (num == 3)
                c.getHeat(ref cp);
            else if (num == 2)
                c.getCopper(ref cp);
            else if (num == 1)
                c.getRainbow(ref cp);
            else
                c.getGreyscale(ref cp);
            offScreenBMP.Palette = cp;
        }

        /// <summary>
        /// Draws the active channel into a new 8-bit indexed offScreenBMP. Each column is one
        /// trace, with trace 0 in the rightmost column, and each row is one sample; the height is
        /// maxsamps plus the channel's largest delay shift. Each pixel gets the working value plus
        /// dataOffset, then gain, delay shift, bottom blanking, polarity mapping and swell shift,
        /// and is then clipped to a palette index. Pixels are built in a managed buffer and copied
        /// into the bitmap in one step.
        /// </summary>
        public void generateImage(BackgroundWorker worker)
        {
            worker.ReportProgress(0);
            int w = ntraces[active_channel_index];
            int h = maxsamps + maxsamps_delay[active_channel_index];
            // h1 is the row stride in bytes. 8bpp bitmap rows are padded to a multiple of 4 bytes,
            // so 10 columns give a stride of 12, and the buffer must use the same stride for the
            // single copy to line up.
            int h1 = w;
            if ((w % 4) != 0)
                h1 += (4 - (w % 4));
            // The previous palette is carried over to the new bitmap, so a palette chosen with
            // setCTable survives redrawing.
            ColorPalette cp = null;
            if (offScreenBMP != null)
                cp = offScreenBMP.Palette;
            try
            {
                offScreenBMP = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            }
            catch
            {
                // If the full-height bitmap cannot be created, the height is capped at 8192 rows
                // and creation is retried. Lower rows are then not drawn, because the row loop
                // uses the capped h.
                if (h > 8192)
                    h = 8192;
                offScreenBMP = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            }
            if (offScreenBMP == null)
            {
                if (w > 16384)
                {
                    w = 16384;
                    h1 = 16384;
                }
                offScreenBMP = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            }
            
            // On the first draw the palette comes from ctable_num, using the same numbering as
            // setCTable.
            if (cp == null)
            {
                cp = offScreenBMP.Palette;

                cmap c = new cmap();
                if (ctable_num == 7)
                    c.getRainbowBi(ref cp);
                else if (ctable_num == 6)
                    c.getRainbowA2(ref cp);
                else if (ctable_num == 5)
                    c.getRainbowA1(ref cp);
                else if (ctable_num == 4)
                    c.getBlueRed(ref cp);
                else if (ctable_num == 3)
                    c.getHeat(ref cp);
                else if (ctable_num == 2)
                    c.getCopper(ref cp);
                else if (ctable_num == 1)
                    c.getRainbow(ref cp);
                else
                    c.getGreyscale(ref cp);
            }
            offScreenBMP.Palette = cp;
            // Padding bytes past column w in each row stay 0.
            byte[] imgBytes = new byte[h1 * h];
            Array.Clear(imgBytes, 0, imgBytes.Length);
            byte samp = 0;

            // Palette steps per unit of value. With scalemin -100 and scalemax 100 this is 1.275,
            // so a value of 0 maps to 127.5 and rounds to 128.
            double color1 = 255 / (scalemax - scalemin);
            double val = 0;
            int delayms = 0;
            for (int i = 0; i < w; i++)
            {
                worker.ReportProgress((i + 1) * 100 / w);
                // Column i shows trace w-1-i, so the last trace appears at the left edge.
                int ii = w - 1 - i;
                // delayms holds a shift in samples, not ms. With ignore_delay set, or with equal
                // delays, it stays 0 for every column.
                if (delay_max[active_channel_index] != delay_min[active_channel_index] && !ignore_delay)
                    delayms = (int)Math.Round(1000 * (getDelaymils(ii) - delay_min[active_channel_index]) / traces[ii].si_micros);
                for (int j = 0; j < h; j++)
                {
                    // jj is the sample index shown at row j. Rows before the delayed start or past
                    // the trace end are painted with index 0.
                    int jj = j - delayms;
                    if (jj < 0 || jj >= traces[ii].nsamps)
                    {
                        samp = 0x00;
                    }
                    else if (bottom != null && jj < bottom[ii])
                    {
                        samp = 0x00;
                    }
                    else
                    {
                        if (data_type == 1 || data_type == 5)
                            val = Convert.ToDouble(traces[ii].fdata[jj] + dataOffset);
                        else if (data_type == 2)
                            val = Convert.ToDouble(traces[ii].idata[jj] + dataOffset);
                        else if (data_type == 3)
                            val = Convert.ToDouble((short)(traces[ii].sdata[jj] + dataOffset));
                        else if (data_type == 8)
                            val = Convert.ToDouble((SByte)(traces[ii].bdata[jj] + dataOffset));

                        if (TVG1 != null)
                            val *= (1 + TVG1[jj]);

                        // Polarity 1 scales the magnitude, so -50 and 50 get the same index. In
                        // every mode, values below scalemin end at index 0.
                        if (polarity == 1)
                        {
                            if (Math.Abs(val) < scalemin)
                                val = 0;
                            else
                                val = (Math.Abs(val) - scalemin) * color1;
                        }
                        else if (polarity == 2)
                        {
                            if (val < scalemin)
                                val = 0;
                            else
                                val = (val - scalemin) * color1;
                        }
                        else
                            val = (val - scalemin) * color1;

                        // The value is clamped to 0..255 before rounding, so the byte cast never
                        // wraps.
                        if (val > 255)
                            samp = 255;
                        else if (val < 0)
                            samp = 0;
                        else
                            samp = (byte)Math.Round(val);
                    }
                    // Without swell data the pixel goes to row j. Otherwise it moves down by
                    // swell[ii] rows (up when negative); pixels pushed outside the image are
                    // dropped, and the rows they leave stay at 0 from the cleared buffer.
                    if (swell == null || i >= swell.Length)
                        imgBytes[j * h1 + i] = samp;
                    else
                    {
                        int j1 = j + swell[ii];
                        if (j1 >= 0 && j1 < h)
                            imgBytes[j1 * h1 + i] = samp;
                    }
                }
            }
            // The buffer is copied as one block of h1 * h bytes, which relies on h1 matching
            // bmpData.Stride.
            BitmapData bmpData = offScreenBMP.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, offScreenBMP.PixelFormat);
            IntPtr pNative = bmpData.Scan0;
            Marshal.Copy(imgBytes, 0, pNative, h1 * h);
            offScreenBMP.UnlockBits(bmpData);
        }

        /// <summary>
        /// Loads the file by its extension, narrows traces to the navigation subset, applies
        /// latency correction, and seeds the display range from the active channel. JSF files go to
        /// LoadJSFFile. SEG-Y files use the cache if its .header exists and build it otherwise,
        /// then load one channel's traces. Any other extension, a failed load or a cancelled
        /// channel dialog returns early, before the navigation and scaling steps.
        /// </summary>
        public void readSEGY(BackgroundWorker worker, frmMain main_form)
        {
            worker.ReportProgress(0);
            // ignore_delay is read from the settings form on every load, so a changed checkbox
            // takes effect at the next readSEGY.
            this.ignore_delay = main_form.frmSet.chkNoDelay.Checked;
            nav_start = 0;
            // The extension is lowered before comparison, so .SGY and .sgy behave the same.
            string ext = Path.GetExtension(fname).ToLower();
            if (ext.CompareTo(".jsf") == 0)
            {
                if (!LoadJSFFile(worker))
                    return;
            }
            else if (ext.CompareTo(".seg") == 0 || ext.CompareTo(".segy") == 0 || ext.CompareTo(".sgy") == 0)
            {
                if (File.Exists(fname_processed + ".header")) //file is preprocessed
                {
                    readProcessedSEGYHeader();
                }
                else //first-time preprocessing
                {
                    if (!processSEGY(worker))
                        return;
                }
                //choose a channel number and then load that channel's data
                active_channel_index = main_form.settings.active_channel_index; //this will throw an exception if settings didn't already exist
                if (channel.Count == 1)
                    active_channel_index = 0; //reset active channel if file has less channels
                if ((active_channel_index < 0) || active_channel_index > (channel.Count - 1)) //poll user if bad active channel number
                {
                    // The dialog lists this file's channel numbers. Cancelling returns before any
                    // trace data is read, so traces keeps whatever it held.
                    frmChooseChannel frm1 = new frmChooseChannel();
                    frm1.setLabel(String.Format(Defines.msg["IDS_SEGYCHANERR"], main_form.settings.active_channel_index + 1, Path.GetFileName(fname)));
                    frm1.setChannels(channel);
                    frm1.setFilename(fname);
                    DialogResult ret = frm1.ShowDialog();
                    int chan = frm1.getChannelIndex();
                    frm1.Dispose();
                    if (ret.Equals(DialogResult.OK))
                        active_channel_index = chan;
                    else
                        return;
                }
                // Only the active channel's cache file is read into traces.
                readProcessedSEGYData(worker);
            }
            else
                return;

            // With use_nav_from 0, navigation is skipped. Otherwise positions are cached per
            // project and channel index: computed once, then read back from the cache.
            if (nav.use_nav_from != 0)
            {
                int start = 0;
                int end = 0;
                if (!nav.cachedFileExists(main_form.settings.projectPath, active_channel_index))
                    nav.cacheNavigation(main_form, this, main_form.settings.projectPath, active_channel_index, main_form.settings.latency);
                // Without track positions nothing is cached, and the traces keep their own.
                if (nav.cachedFileExists(main_form.settings.projectPath, active_channel_index))
                    nav.readCachedNavigation(traces, main_form.settings.projectPath, active_channel_index, out start, out end);
                // readCachedNavigation reports a half-open range [start, end) of traces that have
                // positions. With start 5 and end 105, traces keeps the 100 traces from index 5
                // and nav_start becomes 5. When end is not above start, all traces are kept.
                int diff = end - start;
                if (diff > 0)
                {
                    //update # of traces
                    ntraces[active_channel_index] = diff;
                    nav_start = start;

                    //get subset of traces with valid nav coordinates
                    SEGY_header[] temp = new SEGY_header[diff];
                    // The range is copied through a temporary array into a new traces array of
                    // exactly diff elements, so traces.Length stays equal to the updated ntraces
                    // entry.
                    Array.Copy(traces, start, temp, 0, diff);
                    traces = new SEGY_header[diff];
                    Array.Copy(temp, 0, traces, 0, diff);
                }
            }
            // Latency correction runs on the trimmed traces, whether or not navigation was used.
            if (main_form.settings.latency != 0)
                Navigation.correctLatency(traces, main_form.settings.latency);
            
            // The display range starts as the channel's full data range. TVG1 is dropped so that
            // gain built for earlier data is not applied to the new traces.
            scalemin = Convert.ToDouble(minval[active_channel_index]);
            scalemax = Convert.ToDouble(maxval[active_channel_index]);
            TVG1 = null;
        }

        /// <summary>
        /// Builds the cache from a SEG-Y file in two passes. The first pass reads the textual and
        /// binary headers, skips extended textual blocks, then walks trace headers only, skipping
        /// sample bytes, to learn the channel numbers, per-channel trace counts and maxsamps. The
        /// second pass seeks back to the first trace and, for each trace, decodes the header to
        /// host order, appends header and samples to its channel file, adds the 200 Hz high-passed
        /// copy and stores the raw spectrum. It ends by writing the .header summary.
        /// </summary>
        private bool processSEGY(BackgroundWorker worker)
        {
            worker.ReportProgress(0);
            int i, j;
            // Scratch buffer reused for headers and sample blocks. It grows after the first pass
            // once maxsamps is known.
            byte[] ebuf = new byte[32768];

            FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // The 3200-byte textual header is read and discarded; rh is then reused for the
            // extended textual blocks.
            byte[] rh = new byte[3200]; //skip past textual header
            br.Read(rh, 0, 3200);
            br.Read(ebuf, 0, 400); //binary header

            // Bytes 24-25 of the binary header hold the sample format code. Read as big-endian,
            // format 1 stored as 00 01 gives 1; stored little-endian as 01 00, it gives 256. That
            // is outside 0..255, so the header is taken as little-endian and read again without
            // swapping.
            Int16 temp = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(ebuf, 24));
            bool headerBigEndian = true;
            if (temp < 0 || temp > 255)
            {
                headerBigEndian = false;
                temp = BitConverter.ToInt16(ebuf, 24);
                // The revision at bytes 300-301 is decoded with the same byte order as the format
                // code.
                SEGY_revision = BitConverter.ToInt16(ebuf, 300); 
            }
            else
                SEGY_revision = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(ebuf, 300));
            data_type = temp; //reset to file's data type
            // Only formats 1, 2, 3, 5 and 8 have readers below, and anything else stops before any
            // cache file is created.
            if (data_type != 1 && data_type != 2 && data_type != 3 && data_type != 5 && data_type != 8)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_SEGYINVALIDTYPE"], Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                br.Close();
                fs.Close();
                return false;
            }
            int extended_blocks = 0;
            // Bytes 304-305 give the number of extended textual header blocks. A positive count
            // means exactly that many 3200-byte blocks; a negative value means blocks continue
            // until one contains the end stanza searched for below.
            temp = headerBigEndian ? IPAddress.NetworkToHostOrder(BitConverter.ToInt16(ebuf, 304)) : BitConverter.ToInt16(ebuf, 304);
            if (temp != 0)
            {
                j = 0;
                // With a count of 2, the first block sets j to 1 and continues, and the second
                // sets j to 2 and breaks, leaving extended_blocks at 2. A read that returns 0
                // bytes means the file ended inside the extended header, and processing fails with
                // no message.
                while (true)
                {
                    if (br.Read(rh, 0, 3200) == 0)
                    {
                        fs.Close();
                        br.Close();
                        return false;
                    }
                    extended_blocks++;
                    if (temp > 0)
                    {
                        j++;
                        if (j >= temp)
                        {
                            break;
                        }
                        continue;
                    }
                    string strAll = System.Text.Encoding.ASCII.GetString(rh);
                    // Whitespace is removed before searching, so the stanza still matches when
                    // spaces or line breaks appear between its characters.
                    string str = new string(strAll.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                    // The counter above is incremented once per block, and the seek below depends
                    // on this count.
                    if (str.IndexOf("((SEG:EndText))", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        break;
                    }
                }
            }
            //now we can start reading the traces
            ntraces = new List<int>();
            channel = new List<int>();
            // Trace byte order is decided once, from the first trace header, and then applied to
            // every trace.
            bool determine_isBigEndian = false;
            try
            {
                while (true)
                {
                    if (br.Read(ebuf, 0, 240) == 0)
                        break;
                    if (!determine_isBigEndian)
                    {
                        // Bytes 88-89 hold the coordinate units code, and the same 0..255 test
                        // used for the format code picks the byte order. If neither order gives a
                        // value in 0..255, isBigEndian keeps its earlier value.
                        temp = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(ebuf, 88));
                        if (temp < 0 || temp > 255)
                        {
                            temp = BitConverter.ToInt16(ebuf, 88);
                            if (temp >= 0 && temp < 256)
                                isBigEndian = false;
                        }
                        else
                            isBigEndian = true;
                        determine_isBigEndian = true;
                    }
                    // The channel number comes from bytes 24-27 and the sample count from bytes
                    // 114-115. The sample count decides how many data bytes to skip.
                    int chan_num = BitConverter.ToInt32(ebuf, 24);
                    Int16 num_samps = BitConverter.ToInt16(ebuf, 114);
                    if (isBigEndian)
                    {
                        chan_num = IPAddress.NetworkToHostOrder(chan_num);
                        num_samps = IPAddress.NetworkToHostOrder(num_samps);
                    }
                    if (num_samps > 0)
                    {
                        // Bytes per sample are 2 for format 3, 1 for format 8 and 4 otherwise; for
                        // example, 1000 samples of format 3 skip 2000 bytes.
                        if (data_type == 3) //2 byte ints
                            br.BaseStream.Seek(num_samps * 2, SeekOrigin.Current); //skip trace data
                        else if (data_type == 8) //1 byte ints
                            br.BaseStream.Seek(num_samps, SeekOrigin.Current); //skip trace data
                        else //4 byte floats or 4 byte ints
                            br.BaseStream.Seek(num_samps * 4, SeekOrigin.Current); //skip trace data
                        if (num_samps > maxsamps)
                            maxsamps = num_samps;
                    }
                    // Channels are indexed in order of first appearance: traces from channels 3,
                    // 1, 3 give channel [3, 1] and ntraces [2, 1].
                    if (channel.Count == 0)
                    {
                        channel.Add(chan_num);
                        ntraces.Add(1);
                    }
                    else
                    {
                        int index = channel.IndexOf(chan_num);
                        if (index >= 0)
                            ntraces[index]++;
                        else
                        {
                            channel.Add(chan_num);
                            ntraces.Add(1);
                        }
                    }
                }
            }
            catch
            {
                // Reached when the scan throws. A message reports the count found for the active
                // channel, and processing continues with the traces counted so far.
                if (ntraces.Max() == 0)
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_SEGYCORRUPT1"], Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    fs.Close();
                    br.Close();
                    return false;
                }
                else
                    Defines.MessageBox_Top(string.Format(Defines.msg["IDS_SEGYCORRUPT2"], ntraces[active_channel_index]), Defines.msg["IDS_SEGYUNABLEREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //recalculate max lengths for swap
            if (data_type == 3 && maxsamps * 2 > ebuf.Length)
                ebuf = new byte[maxsamps * 2];
            else if (data_type == 8 && maxsamps > ebuf.Length)
                ebuf = new byte[maxsamps];
            else if (maxsamps * 4 > ebuf.Length)
                ebuf = new byte[maxsamps * 4];

            // Each channel index gets one writer for its trace file and one for its spectrum file.
            // FileMode.Create truncates any earlier cache for that channel.
            FileStream[] mychan = new FileStream[channel.Count];
            BinaryWriter[] mychan_bw = new BinaryWriter[channel.Count];
            for (i = 0; i < channel.Count; i++)
            {
                mychan[i] = new FileStream(fname_processed + String.Format(".{0}", channel[i]), FileMode.Create, FileAccess.Write);
                mychan_bw[i] = new BinaryWriter(mychan[i]);
            }

            FileStream[] mychan_fft = new FileStream[channel.Count];
            BinaryWriter[] mychan_fft_bw = new BinaryWriter[channel.Count];
            for (i = 0; i < channel.Count; i++)
            {
                mychan_fft[i] = new FileStream(fname_processed + String.Format(".{0}.fft", channel[i]), FileMode.Create, FileAccess.Write);
                mychan_fft_bw[i] = new BinaryWriter(mychan_fft[i]);
            }

            // Delay and value extremes start at plus and minus infinity, so the first real value
            // replaces them.
            delay_min = new double[channel.Count];
            delay_max = new double[channel.Count];
            minval = new double[channel.Count];
            maxval = new double[channel.Count];
            for (i = 0; i < channel.Count; i++)
            {
                delay_min[i] = double.PositiveInfinity;
                delay_max[i] = double.NegativeInfinity;
                minval[i] = double.PositiveInfinity;
                maxval[i] = double.NegativeInfinity;
            }
            maxsamps_delay = new int[channel.Count];
            // Per-trace delay, sample interval and channel index over all channels. They are used
            // after the pass to find each channel's largest delay shift; NaN marks traces that do
            // not count.
            double[] delays = new double[ntraces.Sum()];
            short[] sampints = new short[ntraces.Sum()];
            int[] channels = new int[ntraces.Sum()];

            // Rewinds to the first trace header: 3600 bytes of textual and binary header plus 3200
            // bytes per extended block, for example 10000 with two blocks.
            fs.Seek(3600u + extended_blocks * 3200u, SeekOrigin.Begin);
            for (int t = 0; t < ntraces.Sum(); t++)
            {
                worker.ReportProgress((t + 1) * 100 / ntraces[active_channel_index]);
                //get trace header
                br.Read(ebuf, 0, 240);
                SEGY_header seis_head = new SEGY_header();
                // Fields are read as host-order values and swapped as one block below when the
                // file is big-endian. The offsets follow the SEG-Y trace header layout.
                seis_head.seq_num = BitConverter.ToInt32(ebuf, 0);
                seis_head.seq_reel = BitConverter.ToInt32(ebuf, 4);
                seis_head.shot_num = BitConverter.ToInt32(ebuf, 8);
                seis_head.shot_tr = BitConverter.ToInt32(ebuf, 12);
                seis_head.espn = BitConverter.ToInt32(ebuf, 16);
                seis_head.rp_num = BitConverter.ToInt32(ebuf, 20);
                seis_head.rp_tr = BitConverter.ToInt32(ebuf, 24);
                seis_head.trc_id = BitConverter.ToInt16(ebuf, 28);
                seis_head.num_vstk = BitConverter.ToInt16(ebuf, 30);
                seis_head.cdp_fold = BitConverter.ToInt16(ebuf, 32);
                seis_head.use = BitConverter.ToInt16(ebuf, 34);
                seis_head.range = BitConverter.ToInt32(ebuf, 36);
                seis_head.grp_elev = BitConverter.ToInt32(ebuf, 40);
                seis_head.src_elev = BitConverter.ToInt32(ebuf, 44);
                seis_head.src_depth = BitConverter.ToInt32(ebuf, 48);
                seis_head.grp_datum = BitConverter.ToInt32(ebuf, 52);
                seis_head.src_datum = BitConverter.ToInt32(ebuf, 56);
                seis_head.src_wbd = BitConverter.ToInt32(ebuf, 60);
                seis_head.grp_wbd = BitConverter.ToInt32(ebuf, 64);
                seis_head.elev_scalar = BitConverter.ToInt16(ebuf, 68);
                seis_head.coord_scalar = BitConverter.ToInt16(ebuf, 70);
                seis_head.src_long = BitConverter.ToInt32(ebuf, 72);
                seis_head.src_lat = BitConverter.ToInt32(ebuf, 76);
                seis_head.grp_long = BitConverter.ToInt32(ebuf, 80);
                seis_head.grp_lat = BitConverter.ToInt32(ebuf, 84);
                if (seis_head.src_long == 0 && seis_head.src_lat == 0) //if src coordinates are blank
                {
                    seis_head.src_long = seis_head.grp_long; //then set src coordinates equal to grp coordinates
                    seis_head.src_lat = seis_head.grp_lat;
                }
                seis_head.coord_units = BitConverter.ToInt16(ebuf, 88); //1=length,2=arc seconds,3=decimal degrees,4=dms
                seis_head.wvel = BitConverter.ToInt16(ebuf, 90);
                seis_head.sbvel = BitConverter.ToInt16(ebuf, 92);
                seis_head.src_up_vel = BitConverter.ToInt16(ebuf, 94);
                seis_head.grp_up_vel = BitConverter.ToInt16(ebuf, 96);
                seis_head.src_static = BitConverter.ToInt16(ebuf, 98);
                seis_head.grp_static = BitConverter.ToInt16(ebuf, 100);
                seis_head.tot_static = BitConverter.ToInt16(ebuf, 102);
                seis_head.laga = BitConverter.ToInt16(ebuf, 104);
                seis_head.lagb = BitConverter.ToInt16(ebuf, 106);
                seis_head.delay_mils = BitConverter.ToInt16(ebuf, 108);
                seis_head.smute_mils = BitConverter.ToInt16(ebuf, 110);
                seis_head.emute_mils = BitConverter.ToInt16(ebuf, 112);
                seis_head.nsamps = BitConverter.ToInt16(ebuf, 114);
                seis_head.si_micros = BitConverter.ToInt16(ebuf, 116);
                seis_head.other_1 = new short[19];
                for (int o = 0; o < 19; o++)
                    seis_head.other_1[o] = BitConverter.ToInt16(ebuf, 118 + (o * 2));
                seis_head.year = BitConverter.ToInt16(ebuf, 156);
                seis_head.day_of_yr = BitConverter.ToInt16(ebuf, 158);
                seis_head.hour = BitConverter.ToInt16(ebuf, 160);
                seis_head.min = BitConverter.ToInt16(ebuf, 162);
                seis_head.sec = BitConverter.ToInt16(ebuf, 164);
                seis_head.mils = BitConverter.ToInt16(ebuf, 166);
                seis_head.tr_weight = BitConverter.ToInt16(ebuf, 168);
                seis_head.other_2 = new short[5];
                for (int o = 0; o < 5; o++)
                    seis_head.other_2[o] = BitConverter.ToInt16(ebuf, 170 + (o * 2));

                if (isBigEndian)
                {
                    seis_head.seq_num = IPAddress.NetworkToHostOrder(seis_head.seq_num);
                    seis_head.seq_reel = IPAddress.NetworkToHostOrder(seis_head.seq_reel);
                    seis_head.shot_num = IPAddress.NetworkToHostOrder(seis_head.shot_num);
                    seis_head.shot_tr = IPAddress.NetworkToHostOrder(seis_head.shot_tr);
                    seis_head.espn = IPAddress.NetworkToHostOrder(seis_head.espn);
                    seis_head.rp_num = IPAddress.NetworkToHostOrder(seis_head.rp_num);
                    seis_head.rp_tr = IPAddress.NetworkToHostOrder(seis_head.rp_tr);
                    seis_head.trc_id = IPAddress.NetworkToHostOrder(seis_head.trc_id);
                    seis_head.num_vstk = IPAddress.NetworkToHostOrder(seis_head.num_vstk);
                    seis_head.cdp_fold = IPAddress.NetworkToHostOrder(seis_head.cdp_fold);
                    seis_head.use = IPAddress.NetworkToHostOrder(seis_head.use);
                    seis_head.range = IPAddress.NetworkToHostOrder(seis_head.range);
                    seis_head.grp_elev = IPAddress.NetworkToHostOrder(seis_head.grp_elev);
                    seis_head.src_elev = IPAddress.NetworkToHostOrder(seis_head.src_elev);
                    seis_head.src_depth = IPAddress.NetworkToHostOrder(seis_head.src_depth);
                    seis_head.grp_datum = IPAddress.NetworkToHostOrder(seis_head.grp_datum);
                    seis_head.src_datum = IPAddress.NetworkToHostOrder(seis_head.src_datum);
                    seis_head.src_wbd = IPAddress.NetworkToHostOrder(seis_head.src_wbd);
                    seis_head.grp_wbd = IPAddress.NetworkToHostOrder(seis_head.grp_wbd);
                    seis_head.elev_scalar = IPAddress.NetworkToHostOrder(seis_head.elev_scalar);
                    seis_head.coord_scalar = IPAddress.NetworkToHostOrder(seis_head.coord_scalar);
                    seis_head.src_long = IPAddress.NetworkToHostOrder(seis_head.src_long);
                    seis_head.src_lat = IPAddress.NetworkToHostOrder(seis_head.src_lat);
                    seis_head.grp_long = IPAddress.NetworkToHostOrder(seis_head.grp_long);
                    seis_head.grp_lat = IPAddress.NetworkToHostOrder(seis_head.grp_lat);
                    seis_head.coord_units = IPAddress.NetworkToHostOrder(seis_head.coord_units);
                    seis_head.wvel = IPAddress.NetworkToHostOrder(seis_head.wvel);
                    seis_head.sbvel = IPAddress.NetworkToHostOrder(seis_head.sbvel);
                    seis_head.src_up_vel = IPAddress.NetworkToHostOrder(seis_head.src_up_vel);
                    seis_head.grp_up_vel = IPAddress.NetworkToHostOrder(seis_head.grp_up_vel);
                    seis_head.src_static = IPAddress.NetworkToHostOrder(seis_head.src_static);
                    seis_head.grp_static = IPAddress.NetworkToHostOrder(seis_head.grp_static);
                    seis_head.tot_static = IPAddress.NetworkToHostOrder(seis_head.tot_static);
                    seis_head.laga = IPAddress.NetworkToHostOrder(seis_head.laga);
                    seis_head.lagb = IPAddress.NetworkToHostOrder(seis_head.lagb);
                    seis_head.delay_mils = IPAddress.NetworkToHostOrder(seis_head.delay_mils);
                    seis_head.smute_mils = IPAddress.NetworkToHostOrder(seis_head.smute_mils);
                    seis_head.emute_mils = IPAddress.NetworkToHostOrder(seis_head.emute_mils);
                    seis_head.nsamps = IPAddress.NetworkToHostOrder(seis_head.nsamps);
                    seis_head.si_micros = IPAddress.NetworkToHostOrder(seis_head.si_micros);
                    for (int o = 0; o < 19; o++)
                        seis_head.other_1[o] = IPAddress.NetworkToHostOrder(seis_head.other_1[o]);
                    seis_head.year = IPAddress.NetworkToHostOrder(seis_head.year);
                    seis_head.day_of_yr = IPAddress.NetworkToHostOrder(seis_head.day_of_yr);
                    seis_head.hour = IPAddress.NetworkToHostOrder(seis_head.hour);
                    seis_head.min = IPAddress.NetworkToHostOrder(seis_head.min);
                    seis_head.sec = IPAddress.NetworkToHostOrder(seis_head.sec);
                    seis_head.mils = IPAddress.NetworkToHostOrder(seis_head.mils);
                    seis_head.tr_weight = IPAddress.NetworkToHostOrder(seis_head.tr_weight);
                    for (int o = 0; o < 5; o++)
                        seis_head.other_2[o] = IPAddress.NetworkToHostOrder(seis_head.other_2[o]);
                }

                // posnum is the channel index. It is looked up from rp_tr after the swap, the same
                // bytes 24-27 value collected in the first pass, so it matches an entry in
                // channel.
                int posnum = channel.IndexOf(seis_head.rp_tr);
                delays[t] = Double.NaN;
                if (!(isTraceCorrupt(seis_head))) //don't count corrupt traces for delays
                {
                    // The delay is in ms after elev_scalar scaling (see getDelaymils). Only
                    // non-corrupt traces with samples get an entry in delays.
                    double mils = getDelaymils(seis_head);
                    if (mils < delay_min[posnum])
                        delay_min[posnum] = mils;
                    else if (mils > delay_max[posnum])
                        delay_max[posnum] = mils;
                    if (seis_head.nsamps > 0)
                    {
                        delays[t] = mils;
                        sampints[t] = seis_head.si_micros;
                        channels[t] = posnum;
                    }
                }

                //write trace header to file   
                mychan_bw[posnum].Write(seis_head.seq_num);
                // The field order and types written here must match the reads in
                // readProcessedSEGYData exactly. Each record is a fixed-size header, then the
                // original samples, then the high-passed samples for non-corrupt traces.
                mychan_bw[posnum].Write(seis_head.seq_reel);
                mychan_bw[posnum].Write(seis_head.shot_num);
                mychan_bw[posnum].Write(seis_head.shot_tr);
                mychan_bw[posnum].Write(seis_head.espn);
                mychan_bw[posnum].Write(seis_head.rp_num);
                mychan_bw[posnum].Write(seis_head.rp_tr);
                mychan_bw[posnum].Write(seis_head.trc_id);
                mychan_bw[posnum].Write(seis_head.num_vstk);
                mychan_bw[posnum].Write(seis_head.cdp_fold);
                mychan_bw[posnum].Write(seis_head.use);
                mychan_bw[posnum].Write(seis_head.range);
                mychan_bw[posnum].Write(seis_head.grp_elev);
                mychan_bw[posnum].Write(seis_head.src_elev);
                mychan_bw[posnum].Write(seis_head.src_depth);
                mychan_bw[posnum].Write(seis_head.grp_datum);
                mychan_bw[posnum].Write(seis_head.src_datum);
                mychan_bw[posnum].Write(seis_head.src_wbd);
                mychan_bw[posnum].Write(seis_head.grp_wbd);
                mychan_bw[posnum].Write(seis_head.elev_scalar);
                mychan_bw[posnum].Write(seis_head.coord_scalar);
                mychan_bw[posnum].Write(seis_head.src_long);
                mychan_bw[posnum].Write(seis_head.src_lat);
                mychan_bw[posnum].Write(seis_head.grp_long);
                mychan_bw[posnum].Write(seis_head.grp_lat);
                mychan_bw[posnum].Write(seis_head.coord_units);
                mychan_bw[posnum].Write(seis_head.wvel);
                mychan_bw[posnum].Write(seis_head.sbvel);
                mychan_bw[posnum].Write(seis_head.src_up_vel);
                mychan_bw[posnum].Write(seis_head.grp_up_vel);
                mychan_bw[posnum].Write(seis_head.src_static);
                mychan_bw[posnum].Write(seis_head.grp_static);
                mychan_bw[posnum].Write(seis_head.tot_static);
                mychan_bw[posnum].Write(seis_head.laga);
                mychan_bw[posnum].Write(seis_head.lagb);
                mychan_bw[posnum].Write(seis_head.delay_mils);
                mychan_bw[posnum].Write(seis_head.smute_mils);
                mychan_bw[posnum].Write(seis_head.emute_mils);
                mychan_bw[posnum].Write(seis_head.nsamps);
                mychan_bw[posnum].Write(seis_head.si_micros);
                for (int o = 0; o < 19; o++)
                    mychan_bw[posnum].Write(seis_head.other_1[o]);
                mychan_bw[posnum].Write(seis_head.year);
                mychan_bw[posnum].Write(seis_head.day_of_yr);
                mychan_bw[posnum].Write(seis_head.hour);
                mychan_bw[posnum].Write(seis_head.min);
                mychan_bw[posnum].Write(seis_head.sec);
                mychan_bw[posnum].Write(seis_head.mils);
                mychan_bw[posnum].Write(seis_head.tr_weight);
                for (int o = 0; o < 5; o++)
                    mychan_bw[posnum].Write(seis_head.other_2[o]);
                //write extra header with floats for delay, si, and others
                mychan_bw[posnum].Write(seis_head._delay);
                mychan_bw[posnum].Write(seis_head._smute_sec);
                mychan_bw[posnum].Write(seis_head._emute_sec);
                mychan_bw[posnum].Write(seis_head._si_secs);
                mychan_bw[posnum].Write(seis_head._wbt_secs);
                mychan_bw[posnum].Write(seis_head._end_of_rp);
                mychan_bw[posnum].Write(seis_head.dummy1);
                mychan_bw[posnum].Write(seis_head.dummy2);
                mychan_bw[posnum].Write(seis_head.dummy3);
                mychan_bw[posnum].Write(seis_head.dummy4);
                mychan_bw[posnum].Write(seis_head.dummy5);
                mychan_bw[posnum].Write(seis_head.dummy6);
                mychan_bw[posnum].Write(seis_head.dummy7);
                mychan_bw[posnum].Write(seis_head.dummy8);
                mychan_bw[posnum].Write(seis_head.dummy9);

                //read trace data (survey data)
                if (seis_head.nsamps > 0)
                {
                    // The raw bytes are copied unchanged into the float array and decoded by
                    // IBMFloat2IEEE, which reads each value most significant byte first.
                    if (data_type == 1) //4-byte floats, use IBM format
                    {
                        br.Read(ebuf, 0, seis_head.nsamps * 4);
                        seis_head.fdata_orig = new float[seis_head.nsamps];
                        seis_head.fdata_seabed = new float[seis_head.nsamps];
                        Buffer.BlockCopy(ebuf, 0, seis_head.fdata_orig, 0, seis_head.nsamps * 4);
                        IBMFloat2IEEE(ref seis_head.fdata_orig);
                        // Extremes are taken from the decoded original samples, before any
                        // filtering.
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            if (seis_head.fdata_orig[i] < minval[posnum])
                                minval[posnum] = seis_head.fdata_orig[i];
                            if (seis_head.fdata_orig[i] > maxval[posnum])
                                maxval[posnum] = seis_head.fdata_orig[i];
                            }
                        // The channel file stores the decoded IEEE floats in host order, so later
                        // loads need no conversion.
                        Buffer.BlockCopy(seis_head.fdata_orig, 0, ebuf, 0, seis_head.nsamps * 4);
                        mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 4);
                    }
                    else if (data_type == 2) //4-byte ints
                    {
                        br.Read(ebuf, 0, seis_head.nsamps * 4);
                        seis_head.idata_orig = new int[seis_head.nsamps];
                        seis_head.idata_seabed = new int[seis_head.nsamps];
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            seis_head.idata_orig[i] = BitConverter.ToInt32(ebuf, i * 4);
                            if (isBigEndian)
                                seis_head.idata_orig[i] = IPAddress.NetworkToHostOrder(seis_head.idata_orig[i]);
                            if (seis_head.idata_orig[i] < minval[posnum])
                                minval[posnum] = seis_head.idata_orig[i];
                            if (seis_head.idata_orig[i] > maxval[posnum])
                                maxval[posnum] = seis_head.idata_orig[i];
                        }
                        Buffer.BlockCopy(seis_head.idata_orig, 0, ebuf, 0, seis_head.nsamps * 4);
                        mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 4);
                    }
                    else if (data_type == 3) //2-byte ints
                    {
                        br.Read(ebuf, 0, seis_head.nsamps * 2);
                        seis_head.sdata_orig = new short[seis_head.nsamps];
                        seis_head.sdata_seabed = new short[seis_head.nsamps];
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            seis_head.sdata_orig[i] = BitConverter.ToInt16(ebuf, i * 2);
                            if (isBigEndian)
                                seis_head.sdata_orig[i] = IPAddress.NetworkToHostOrder(seis_head.sdata_orig[i]);
                            if (seis_head.sdata_orig[i] < minval[posnum])
                                minval[posnum] = seis_head.sdata_orig[i];
                            if (seis_head.sdata_orig[i] > maxval[posnum])
                                maxval[posnum] = seis_head.sdata_orig[i];
                        }
                        Buffer.BlockCopy(seis_head.sdata_orig, 0, ebuf, 0, seis_head.nsamps * 2);
                        mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 2);
                    }
                    else if (data_type == 5) //4-byte floats, use IEEE format
                    {
                        br.Read(ebuf, 0, seis_head.nsamps * 4);
                        seis_head.fdata_orig = new float[seis_head.nsamps];
                        seis_head.fdata_seabed = new float[seis_head.nsamps];
                        
                        // For big-endian IEEE floats, the four bytes are reversed into fbytes
                        // before BitConverter decodes them, because BitConverter uses the
                        // machine's byte order.
                        byte[] fbytes = new byte[4];
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            if (isBigEndian == true)
                            {
                                for (j = 0; j < 4; j++)
                                    fbytes[j] = ebuf[i * 4 + 3 - j];
                                seis_head.fdata_orig[i] = BitConverter.ToSingle(fbytes, 0);
                            }
                            else
                                seis_head.fdata_orig[i] = BitConverter.ToSingle(ebuf, i * 4);
                            if (seis_head.fdata_orig[i] < minval[posnum])
                                minval[posnum] = seis_head.fdata_orig[i];
                            if (seis_head.fdata_orig[i] > maxval[posnum])
                                maxval[posnum] = seis_head.fdata_orig[i];
                        }
                        Buffer.BlockCopy(seis_head.fdata_orig, 0, ebuf, 0, seis_head.nsamps * 4);
                        mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 4);
                    }
                    else if (data_type == 8) //1-byte ints
                    {
                        br.Read(ebuf, 0, seis_head.nsamps);
                        seis_head.bdata_orig = new SByte[seis_head.nsamps];
                        seis_head.bdata_seabed = new SByte[seis_head.nsamps];
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            // unchecked reinterprets each byte as signed, so 200 becomes -56.
                            seis_head.bdata_orig[i] = unchecked((SByte)ebuf[i]);
                            if (seis_head.bdata_orig[i] < minval[posnum])
                                minval[posnum] = seis_head.bdata_orig[i];
                            if (seis_head.bdata_orig[i] > maxval[posnum])
                                maxval[posnum] = seis_head.bdata_orig[i];
                        }
                        Buffer.BlockCopy(seis_head.bdata_orig, 0, ebuf, 0, seis_head.nsamps);
                        mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps);
                    }
                    //now perform FFT on this trace to determine where seabed might be
                    //high-pass filter here at 200hz
                    if (!isTraceCorrupt(seis_head)) //but not if the trace is corrupt in the first place
                    {
                        double tempval3 = 200; //this stays constant across all trace sample intervals
                        // This is the Nyquist frequency for the current trace: with si_micros 100
                        // the rate is 10000 Hz and Nyquist is 5000 Hz. The property is overwritten
                        // for every trace, so the value saved in the summary comes from the last
                        // transformed trace.
                        Nyquist = 1e6 / seis_head.si_micros / 2;

                        DRAROVIO_Math fftran = new DRAROVIO_Math();
                        // The FFT length is the next power of two at or above nsamps: 1000 samples
                        // give FFTLOG 10 and FFTLEN 1024, and the tail is zero-padded.
                        int FFTLOG = (int)Math.Ceiling(Math.Log(seis_head.nsamps * 1.0, 2)); //first convert nsamps to power of 2
                        int FFTLEN = 1 << FFTLOG;
                        fftran.init_FFT(FFTLOG);
                        double[] intmp = new double[FFTLEN];
                        double[] freq = new double[FFTLEN];
                        double[] fft_dat1 = new double[FFTLEN];
                        double[] fft_dat2 = new double[FFTLEN];
                        //make filter
                        Array.Clear(intmp, 0, FFTLEN);
                        // intmp is a high-pass mask. Bins up to FFTLEN/2 carry frequency i * 2 *
                        // Nyquist / FFTLEN, the upper bins carry negative frequencies, and each
                        // bin above 200 Hz in magnitude gets 1. At 10000 Hz and FFTLEN 1024 the
                        // spacing is about 9.77 Hz, so bins 0 to 20 (up to about 195 Hz) and their
                        // mirrors are zeroed, while bin 21 (about 205 Hz) passes.
                        for (i = 0; i <= FFTLEN / 2; i++)
                        {
                            freq[i] = (float)(i * Nyquist * 2 / FFTLEN);
                            if (freq[i] > tempval3)
                                intmp[i] = 1;
                        }
                        for (i = FFTLEN / 2 + 1; i < FFTLEN; i++)
                        {
                            freq[i] = (float)((i - FFTLEN) * (Nyquist * 2.0) / FFTLEN);
                            if (freq[i] < -tempval3)
                                intmp[i] = 1;
                        }
                        for (i = 0; i < seis_head.nsamps; i++)
                        {
                            if (data_type == 1 || data_type == 5)
                                fft_dat1[i] = seis_head.fdata_orig[i];
                            else if (data_type == 2)
                                fft_dat1[i] = Convert.ToDouble(seis_head.idata_orig[i]);
                            else if (data_type == 3)
                                fft_dat1[i] = Convert.ToDouble(seis_head.sdata_orig[i]);
                            else if (data_type == 8)
                                fft_dat1[i] = Convert.ToDouble(seis_head.bdata_orig[i]);
                        }
                        // The imaginary part starts at zero and the real part past nsamps is
                        // cleared, so the padding adds nothing to the spectrum.
                        Array.Clear(fft_dat2, 0, FFTLEN);
                        Array.Clear(fft_dat1, seis_head.nsamps, FFTLEN - seis_head.nsamps);
                        fftran.doTransform(ref fft_dat1, ref fft_dat2, false);
                        // The unfiltered spectrum goes to the .fft file as FFTLEN real doubles
                        // followed by FFTLEN imaginary doubles: one block per transformed trace,
                        // in trace order. filter_data reads the blocks back in that order.
                        byte[] fft_bytes = new byte[FFTLEN * 8 * 2];
                        Buffer.BlockCopy(fft_dat1, 0, fft_bytes, 0, FFTLEN * 8);
                        Buffer.BlockCopy(fft_dat2, 0, fft_bytes, FFTLEN * 8, FFTLEN * 8);
                        mychan_fft_bw[posnum].Write(fft_bytes, 0, FFTLEN * 8 * 2);
                        // The mask zeroes low-frequency bins in both parts before the inverse
                        // transform; the first nsamps real values are the filtered trace.
                        for (int o = 0; o < FFTLEN; o++)
                        {
                            fft_dat1[o] *= intmp[o];
                            fft_dat2[o] *= intmp[o];
                        }
                        fftran.doTransform(ref fft_dat1, ref fft_dat2, true); //inverse fft with cached data
                        if (data_type == 1 || data_type == 5)
                        {
                            for (int o = 0; o < seis_head.nsamps; o++)
                            {
                                // Results are clamped to the target type's range before
                                // conversion, because Convert.ToInt32, ToInt16 and ToSByte throw
                                // OverflowException outside it. The integer conversions round to
                                // the nearest value, ties to even.
                                if (fft_dat1[o] > Single.MaxValue)
                                    seis_head.fdata_seabed[o] = Single.MaxValue;
                                else if (fft_dat1[o] < Single.MinValue)
                                    seis_head.fdata_seabed[o] = Single.MinValue;
                                else
                                    seis_head.fdata_seabed[o] = Convert.ToSingle(fft_dat1[o]);
                            }
                            // The second block written to the cache is the fdata_seabed values just
                            // computed. The same holds for every data type below.
                            Buffer.BlockCopy(seis_head.fdata_seabed, 0, ebuf, 0, seis_head.nsamps * 4);
                            mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 4);
                        }
                        else if (data_type == 2)
                        {
                            for (int o = 0; o < seis_head.nsamps; o++)
                            {
                                if (fft_dat1[o] > Int32.MaxValue)
                                    seis_head.idata_seabed[o] = Int32.MaxValue;
                                else if (fft_dat1[o] < Int32.MinValue)
                                    seis_head.idata_seabed[o] = Int32.MinValue;
                                else
                                    seis_head.idata_seabed[o] = Convert.ToInt32(fft_dat1[o]);
                            }
                            Buffer.BlockCopy(seis_head.idata_seabed, 0, ebuf, 0, seis_head.nsamps * 4);
                            mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 4);
                        }
                        else if (data_type == 3)
                        {
                            for (int o = 0; o < seis_head.nsamps; o++)
                            {
                                if (fft_dat1[o] > Int16.MaxValue)
                                    seis_head.sdata_seabed[o] = Int16.MaxValue;
                                else if (fft_dat1[o] < Int16.MinValue)
                                    seis_head.sdata_seabed[o] = Int16.MinValue;
                                else
                                    seis_head.sdata_seabed[o] = Convert.ToInt16(fft_dat1[o]);
                            }
                            Buffer.BlockCopy(seis_head.sdata_seabed, 0, ebuf, 0, seis_head.nsamps * 2);
                            mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps * 2);
                        }
                        else if (data_type == 8)
                        {
                            for (int o = 0; o < seis_head.nsamps; o++)
                            {
                                if (fft_dat1[o] > SByte.MaxValue)
                                    seis_head.bdata_seabed[o] = SByte.MaxValue;
                                else if (fft_dat1[o] < SByte.MinValue)
                                    seis_head.bdata_seabed[o] = SByte.MinValue;
                                else
                                    seis_head.bdata_seabed[o] = Convert.ToSByte(fft_dat1[o]);
                            }
                            Buffer.BlockCopy(seis_head.bdata_seabed, 0, ebuf, 0, seis_head.nsamps);
                            mychan_bw[posnum].Write(ebuf, 0, seis_head.nsamps);
                        }
                    }
                }
            }

            for (i = 0; i < channel.Count; i++)
            {
                mychan_bw[i].Close();
                mychan[i].Close();
                mychan_fft_bw[i].Close();
                mychan_fft[i].Close();
            }
            br.Close();
            fs.Close();

            //calculate trace sample ranges based on extremes in delay
            for (i = 0; i < ntraces.Sum(); i++)
            {
                if (!double.IsNaN(delays[i]))
                {
                    int posnum = channels[i];
                    // This is the shift in samples relative to the channel's earliest delay. A 12
                    // ms delay with a 10 ms minimum at 100 µs per sample gives 1000 * 2 / 100 = 20
                    // rows, and the largest value per channel extends the image height.
                    int delayms = (int)Math.Round(1000 * (delays[i] - delay_min[posnum]) / sampints[i]);
                    if (delayms > maxsamps_delay[posnum])
                        maxsamps_delay[posnum] = delayms;
                }
            }

            //write big-endian flag
            FileStream fw = new FileStream(fname_processed + ".header", FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fw);
            // Summary layout: revision (short), format (short), maxsamps (int), isBigEndian
            // (bool), Nyquist (double), channel count (int). Then, per channel: trace count,
            // channel number and largest delay shift (ints), followed by delay min, delay max,
            // value min and value max (doubles). readProcessedSEGYHeader reads exactly this order.
            // Because the summary is written last, a run that fails earlier leaves no .header, and
            // readSEGY processes the file again next time.
            bw.Write(SEGY_revision);
            bw.Write(data_type);
            bw.Write(maxsamps);
            bw.Write(isBigEndian);
            bw.Write(Nyquist);
            int num_channels = channel.Count;
            bw.Write(num_channels);
            for (int t = 0; t < num_channels; t++)
            {
                bw.Write(ntraces[t]);
                bw.Write(channel[t]);
                bw.Write(maxsamps_delay[t]);
                bw.Write(delay_min[t]);
                bw.Write(delay_max[t]);
                bw.Write(minval[t]);
                bw.Write(maxval[t]);
            }
            bw.Close();
            fw.Close();

            return true;
        }
        /// <summary>
        /// Restores the fields saved at the end of processSEGY, in the same order and types, and
        /// rebuilds the per-channel arrays and lists from them. The channel files themselves are
        /// not opened.
        /// </summary>
        private void readProcessedSEGYHeader()
        {
            FileStream fw = new FileStream(fname_processed + ".header", FileMode.Open, FileAccess.Read);
            BinaryReader bw = new BinaryReader(fw);
            SEGY_revision = bw.ReadInt16();
            data_type = bw.ReadInt16();
            maxsamps = bw.ReadInt32();
            isBigEndian = bw.ReadBoolean();
            Nyquist = bw.ReadDouble();
            int num_channels = bw.ReadInt32();
            maxsamps_delay = new int[num_channels];
            delay_min = new double[num_channels];
            delay_max = new double[num_channels];
            minval = new double[num_channels];
            maxval = new double[num_channels];
            ntraces = new List<int>();
            channel = new List<int>();
            for (int t = 0; t < num_channels; t++)
            {
                ntraces.Add(bw.ReadInt32());
                channel.Add(bw.ReadInt32());
                maxsamps_delay[t] = bw.ReadInt32();
                delay_min[t] = bw.ReadDouble();
                delay_max[t] = bw.ReadDouble();
                minval[t] = bw.ReadDouble();
                maxval[t] = bw.ReadDouble();
            }
            bw.Close();
            fw.Close();
        }

        /// <summary>
        /// Reads every record of the active channel's cache file into a new traces array, in the
        /// order processSEGY wrote it: the fixed header, then nsamps original samples, then nsamps
        /// high-passed samples for non-corrupt traces. The working array starts as a copy of the
        /// original, and the high-passed arrays of corrupt traces stay all zero.
        /// </summary>
        private void readProcessedSEGYData(BackgroundWorker worker)
        {
            worker.ReportProgress(0);
            //recalculate max lengths for swap
            byte[] ebuf;
            if (data_type == 3)
                ebuf = new byte[maxsamps * 2];
            else if (data_type == 8)
                ebuf = new byte[maxsamps];
            else
                ebuf = new byte[maxsamps * 4];

            // The array is sized from ntraces, so the summary's count must equal the number of
            // records in the file; a shorter file makes the reads throw at end of stream.
            traces = new SEGY_header[ntraces[active_channel_index]]; //load all traces for this channel from file
            //load survey data
            FileStream fs = new FileStream(fname_processed + String.Format(".{0}", channel[active_channel_index]), FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            for (int t = 0; t < ntraces[active_channel_index]; t++)
            {
                worker.ReportProgress((t + 1) * 100 / ntraces[active_channel_index]);
                //load header
                traces[t].seq_num = br.ReadInt32();
                traces[t].seq_reel = br.ReadInt32();
                traces[t].shot_num = br.ReadInt32();
                traces[t].shot_tr = br.ReadInt32();
                traces[t].espn = br.ReadInt32();
                traces[t].rp_num = br.ReadInt32();
                traces[t].rp_tr = br.ReadInt32();
                traces[t].trc_id = br.ReadInt16();
                traces[t].num_vstk = br.ReadInt16();
                traces[t].cdp_fold = br.ReadInt16();
                traces[t].use = br.ReadInt16();
                traces[t].range = br.ReadInt32();
                traces[t].grp_elev = br.ReadInt32();
                traces[t].src_elev = br.ReadInt32();
                traces[t].src_depth = br.ReadInt32();
                traces[t].grp_datum = br.ReadInt32();
                traces[t].src_datum = br.ReadInt32();
                traces[t].src_wbd = br.ReadInt32();
                traces[t].grp_wbd = br.ReadInt32();
                traces[t].elev_scalar = br.ReadInt16();
                traces[t].coord_scalar = br.ReadInt16();
                traces[t].src_long = br.ReadInt32();
                traces[t].src_lat = br.ReadInt32();
                traces[t].grp_long = br.ReadInt32();
                traces[t].grp_lat = br.ReadInt32();
                
                traces[t].coord_units = br.ReadInt16();
                traces[t].wvel = br.ReadInt16();
                traces[t].sbvel = br.ReadInt16();
                traces[t].src_up_vel = br.ReadInt16();
                traces[t].grp_up_vel = br.ReadInt16();
                traces[t].src_static = br.ReadInt16();
                traces[t].grp_static = br.ReadInt16();
                traces[t].tot_static = br.ReadInt16();
                traces[t].laga = br.ReadInt16();
                traces[t].lagb = br.ReadInt16();
                traces[t].delay_mils = br.ReadInt16();
                traces[t].smute_mils = br.ReadInt16();
                traces[t].emute_mils = br.ReadInt16();
                traces[t].nsamps = br.ReadInt16();
                traces[t].si_micros = br.ReadInt16();
                traces[t].other_1 = new short[19];
                for (int o = 0; o < 19; o++)
                    traces[t].other_1[o] = br.ReadInt16();
                traces[t].year = br.ReadInt16();
                traces[t].day_of_yr = br.ReadInt16();
                traces[t].hour = br.ReadInt16();
                traces[t].min = br.ReadInt16();
                traces[t].sec = br.ReadInt16();
                traces[t].mils = br.ReadInt16();
                traces[t].tr_weight = br.ReadInt16();
                traces[t].other_2 = new short[5];
                for (int o = 0; o < 5; o++)
                    traces[t].other_2[o] = br.ReadInt16();

                traces[t]._delay = br.ReadSingle();
                traces[t]._smute_sec = br.ReadSingle();
                traces[t]._emute_sec = br.ReadSingle();
                traces[t]._si_secs = br.ReadSingle();
                traces[t]._wbt_secs = br.ReadSingle();
                traces[t]._end_of_rp = br.ReadInt32();

                traces[t].dummy1 = br.ReadSingle();
                traces[t].dummy2 = br.ReadSingle();
                traces[t].dummy3 = br.ReadSingle();
                traces[t].dummy4 = br.ReadSingle();
                traces[t].dummy5 = br.ReadSingle();
                traces[t].dummy6 = br.ReadSingle();
                traces[t].dummy7 = br.ReadSingle();
                traces[t].dummy8 = br.ReadSingle();
                traces[t].dummy9 = br.ReadSingle();

                // Traces with no samples have no data blocks in their record, and all their sample
                // arrays stay null.
                if (traces[t].nsamps > 0)
                {
                    //now read data
                    if (data_type == 1 || data_type == 5)
                    {
                        traces[t].fdata_orig = new float[traces[t].nsamps];
                        // processSEGY stored the samples in host order, so they are block-copied
                        // without any byte swapping.
                        Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 4), 0, traces[t].fdata_orig, 0, traces[t].nsamps * 4);
                        traces[t].fdata = new float[traces[t].nsamps];
                        traces[t].fdata_seabed = new float[traces[t].nsamps];
                        Array.Copy(traces[t].fdata_orig, traces[t].fdata, traces[t].nsamps);
                    }
                    else if (data_type == 2)
                    {
                        traces[t].idata_orig = new int[traces[t].nsamps];
                        Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 4), 0, traces[t].idata_orig, 0, traces[t].nsamps * 4);
                        traces[t].idata = new int[traces[t].nsamps];
                        traces[t].idata_seabed = new int[traces[t].nsamps];
                        Array.Copy(traces[t].idata_orig, traces[t].idata, traces[t].nsamps);
                    }
                    else if (data_type == 3)
                    {
                        traces[t].sdata_orig = new short[traces[t].nsamps];
                        Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 2), 0, traces[t].sdata_orig, 0, traces[t].nsamps * 2);
                        traces[t].sdata = new short[traces[t].nsamps];
                        traces[t].sdata_seabed = new short[traces[t].nsamps];
                        Array.Copy(traces[t].sdata_orig, traces[t].sdata, traces[t].nsamps);
                    }
                    else if (data_type == 8)
                    {
                        traces[t].bdata_orig = new SByte[traces[t].nsamps];
                        Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps), 0, traces[t].bdata_orig, 0, traces[t].nsamps);
                        traces[t].bdata = new SByte[traces[t].nsamps];
                        traces[t].bdata_seabed = new SByte[traces[t].nsamps];
                        Array.Copy(traces[t].bdata_orig, traces[t].bdata, traces[t].nsamps);
                    }

                    // The corruption test uses the header just read, the same test processSEGY
                    // used when deciding whether to write the high-passed block, so the records
                    // stay aligned.
                    if (!isTraceCorrupt(t))
                    { 
                        //now we can load up the FFT
                        if (data_type == 1 || data_type == 5)
                            Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 4), 0, traces[t].fdata_seabed, 0, traces[t].nsamps * 4);
                        else if (data_type == 2)
                            Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 4), 0, traces[t].idata_seabed, 0, traces[t].nsamps * 4);
                        else if (data_type == 3)
                            Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps * 2), 0, traces[t].sdata_seabed, 0, traces[t].nsamps * 2);
                        else if (data_type == 8)
                            Buffer.BlockCopy(br.ReadBytes(traces[t].nsamps), 0, traces[t].bdata_seabed, 0, traces[t].nsamps);
                    }
                } //if nsamps isn't zero
            }
            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Reads a JSF file entirely in memory as a single channel 0 with data_type 3. A first pass
        /// walks the messages (a 16-byte header, then a body) only to count subbottom sonar data
        /// messages. A second pass rewinds and, for each such message, builds a header from fixed
        /// body offsets, fills int16 samples, tracks value and delay extremes and computes the 200
        /// Hz high-passed copy. It returns false on a short read, a bad marker or size, or when no
        /// trace is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        public bool LoadJSFFile(BackgroundWorker worker = null)
        {
            if (worker != null)
            {
                worker.ReportProgress(0);
            }

            int i;
            FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            if (!fs.CanRead)
            {
                return false;
            }
            // Every message body must fit in this buffer; a larger message size makes the load
            // fail.
            byte[] rbuf = new byte[500000];
            ntraces = new List<int>();
            channel = new List<int>();
            // One entry in each list: JSF input is treated as a single channel numbered 0.
            ntraces.Add(0);
            channel.Add(0);
            data_type = 3; //in JSF, unscaled data is signed short types arranged in complex pairs
            List<SEGY_header> seglist = new List<SEGY_header>();

            while (br.BaseStream.Position != br.BaseStream.Length)
            {
                int rret = br.Read(rbuf, 0, 16);
                // The buffer is pinned so its first 16 bytes can be marshalled into the header
                // struct, and the handle is freed right away.
                GCHandle gch = GCHandle.Alloc(rbuf, GCHandleType.Pinned);
                JSF.SSHeaderStruct tss = (JSF.SSHeaderStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(JSF.SSHeaderStruct));
                gch.Free();
                // The read must return a full struct carrying the expected marker; otherwise
                // loading stops.
                if (rret != Marshal.SizeOf(tss) || tss.m_Marker != 0x1601)
                {
                    return false;
                }
                int msgSize = (int)tss.m_MsgSize;
                if (msgSize < 0 || msgSize > rbuf.Length)
                {
                    return false;
                }
                // The body is read even for messages that are not counted, which leaves the stream
                // at the next message header.
                if (br.Read(rbuf, 0, msgSize) != tss.m_MsgSize)
                {
                    return false;
                }
                // Only messages whose subsystem and type match the subbottom sonar constants are
                // traces. The second pass uses the same test, so both passes agree on the count.
                if (tss.m_Subsystem == JSF.JSF_SUBBOTTOM_DATA && tss.m_MessageType == JSF.JSF_SONAR_DATA)
                {
                    ntraces[0]++;
                } //if R2S data packet
            } //loop through each JSF packet
            // A file without such messages fails here, before the per-channel arrays are created.
            if (ntraces[0] == 0)
            {
                return false;
            }
            delay_min = new double[channel.Count];
            delay_max = new double[channel.Count];
            minval = new double[channel.Count];
            maxval = new double[channel.Count];
            for (i = 0; i < channel.Count; i++)
            {
                delay_min[i] = double.PositiveInfinity;
                delay_max[i] = double.NegativeInfinity;
                minval[i] = double.PositiveInfinity;
                maxval[i] = double.NegativeInfinity;
            }
            maxsamps_delay = new int[channel.Count];
            double[] delays = new double[ntraces.Sum()];
            short[] sampints = new short[ntraces.Sum()];
            int[] channels = new int[ntraces.Sum()];

            br.BaseStream.Position = 0;
            maxsamps = 0;
            int count = 0;
            while (br.BaseStream.Position != br.BaseStream.Length)
            {
                if (worker != null)
                {
                    worker.ReportProgress((count + 1) * 100 / ntraces[active_channel_index]);
                }
                int rret = br.Read(rbuf, 0, 16);
                GCHandle gch = GCHandle.Alloc(rbuf, GCHandleType.Pinned);
                JSF.SSHeaderStruct tss = (JSF.SSHeaderStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(JSF.SSHeaderStruct));
                gch.Free();
                if (rret != Marshal.SizeOf(tss) || tss.m_Marker != 0x1601)
                {
                    return false;
                }
                int msgSize = (int)tss.m_MsgSize;
                if (msgSize < 0 || msgSize > rbuf.Length)
                {
                    return false;
                }
                if (br.Read(rbuf, 0, msgSize) != tss.m_MsgSize)
                {
                    return false;
                }
                if (tss.m_Subsystem == JSF.JSF_SUBBOTTOM_DATA && tss.m_MessageType == JSF.JSF_SONAR_DATA)
                {
                    //JSF files can have segy headers interspersed in the trace data
                    //but it is currently unknown how to read them in well
                    SEGY_header seis_head = new SEGY_header();
                    // Offsets are within the message body. The body starts with a 240-byte trace
                    // header read at fixed positions, and the samples start at byte 240.
                    ushort tr_type = BitConverter.ToUInt16(rbuf, 34); //type of data (raw and Q [magnitude], raw and in-phase, or Q [magnitude] only)
                    ushort num_samps = BitConverter.ToUInt16(rbuf, 114);
                    if (num_samps > maxsamps) maxsamps = num_samps;
                    // All three int16 arrays are allocated for every data message, even when it
                    // has no samples.
                    seis_head.sdata = new short[num_samps];
                    seis_head.sdata_orig = new short[num_samps];
                    seis_head.sdata_seabed = new short[num_samps];
                    short tr_gain = BitConverter.ToInt16(rbuf, 168);
                    // Type 1 stores complex pairs of int16. Each sample is the magnitude scaled by
                    // 2^-tr_gain and truncated to short: real 3, imaginary 4 and gain 0 give 5,
                    // while gain 1 gives 2.5, stored as 2.
                    if (tr_type == 1) //magnitude only
                    {
                        int k = 240;
                        double temp1, temp2, temp3;
                        double div1 = Math.Pow(2, -tr_gain);
                        // The loop also stops when the next pair would run past the message body,
                        // leaving the remaining samples at 0.
                        for (i = 0; i < num_samps && k + 4 <= msgSize; i++)
                        {
                            Int16 real = BitConverter.ToInt16(rbuf, k);
                            Int16 imag = BitConverter.ToInt16(rbuf, k + 2);
                            temp2 = real * div1;
                            temp3 = imag * div1;
                            temp1 = Math.Sqrt(temp2 * temp2 + temp3 * temp3);
                            seis_head.sdata_orig[i] = (short)temp1;
                            if (seis_head.sdata_orig[i] < minval[0])
                                minval[0] = seis_head.sdata_orig[i];
                            if (seis_head.sdata_orig[i] > maxval[0])
                                maxval[0] = seis_head.sdata_orig[i];
                            k += 4;
                        }
                    }
                    else //unknown situation, treat data as shorts
                    {
                        // Other types read one int16 per sample, again bounded by the body size.
                        for (int k = 240, l = 0; l < num_samps && k + 2 <= tss.m_MsgSize; k += 2, l++)
                        {
                            Int16 real = BitConverter.ToInt16(rbuf, k);
                            seis_head.sdata_orig[l] = real;
                            if (seis_head.sdata_orig[l] < minval[0])
                                minval[0] = seis_head.sdata_orig[l];
                            if (seis_head.sdata_orig[l] > maxval[0])
                                maxval[0] = seis_head.sdata_orig[l];
                        }
                    }
                    seis_head.nsamps = (short)num_samps;
                    // The working copy starts equal to the original, as in the SEG-Y cache load.
                    Array.Copy(seis_head.sdata_orig, seis_head.sdata, seis_head.nsamps);
                    // The trace number comes from body bytes 8-11, and the coordinates from bytes
                    // 80-87 as integers.
                    seis_head.shot_tr = BitConverter.ToInt32(rbuf, 8);
                    double srx = BitConverter.ToInt32(rbuf, 80);
                    double srz = BitConverter.ToInt32(rbuf, 84);
                    seis_head.coord_scalar = 1;
                    int ss = BitConverter.ToInt16(rbuf, 88); //units of the coordinates: 0=unknown,1=meters,2=secs_arc,3=decdeg
                    // Sets coord_scalar and coord_units from the unit code. For arc seconds, the
                    // raw values are divided by 10000 and multiplied by 60 and then 1000, so
                    // 36000000 becomes 216000000.
                    switch (ss)
                    {
                        case 1: //meters
                            seis_head.coord_scalar = -1000;
                            seis_head.coord_units = 1;  //1=length
                            break;
                        case 3: //decimal degrees
                            seis_head.coord_scalar = -10;
                            seis_head.coord_units = 1;  //1=length
                            break;
                        case 2: //arc seconds
                            seis_head.coord_scalar = -1000;
                            srx /= 10000;
                            srz /= 10000;
                            srx *= 60; //convert to arc minutes
                            srz *= 60;
                            srx *= 1000; //convert to milliminutes
                            srz *= 1000;
                            seis_head.coord_units = 2;  //2=arcseconds
                            break;
                        default:
                            seis_head.coord_units = 3;
                            break;
                    }
                    seis_head.src_long = (int)srx;
                    seis_head.src_lat = (int)srz;
                    // The value at byte 200 is split as milliseconds into hours, minutes, seconds
                    // and milliseconds: 3723456 gives 1 h, 2 min, 3 s and 456 ms.
                    uint tr_time1 = BitConverter.ToUInt32(rbuf, 200);
                    uint tr_time2 = tr_time1 / (1000 * 60 * 60);
                    tr_time1 -= tr_time2 * (1000 * 60 * 60);
                    uint tr_time3 = tr_time1 / (1000 * 60);
                    tr_time1 -= tr_time3 * (1000 * 60);
                    uint tr_time4 = tr_time1 / 1000;
                    tr_time1 -= tr_time4 * 1000;
                    seis_head.hour = (short)tr_time2;
                    seis_head.min = (short)tr_time3;
                    seis_head.sec = (short)tr_time4;
                    seis_head.mils = (short)tr_time1;
                    seis_head.year = BitConverter.ToInt16(rbuf, 156);
                    seis_head.day_of_yr = BitConverter.ToInt16(rbuf, 158);
                    seis_head.tr_weight = tr_gain;
                    // Integer division turns 20000 into 20 µs.
                    ushort sampint = (ushort)((uint)BitConverter.ToUInt16(rbuf, 116) / 1000); //original value is nanoseconds
                    seis_head.si_micros = (short)sampint;
                    delays[count] = double.NaN;
                    // The delay uses the same getDelaymils rule as SEG-Y. Unlike processSEGY there
                    // is no corruption test here, so every data message counts toward the delay
                    // extremes.
                    double ttemp1 = getDelaymils(seis_head);
                    if (ttemp1 < delay_min[0])
                        delay_min[0] = ttemp1;
                    else if (ttemp1 > delay_max[0])
                        delay_max[0] = ttemp1;
                    if (seis_head.nsamps > 0)
                    {
                        delays[count] = ttemp1;
                        sampints[count] = seis_head.si_micros;
                        channels[count] = 0;
                    }
                    // This is the same 200 Hz high-pass as in processSEGY, but the result stays in
                    // memory and no spectrum file is written.
                    double tempval3 = 200;
                    Nyquist = 1e6 / seis_head.si_micros / 2;

                    DRAROVIO_Math fftran = new DRAROVIO_Math();
                    int FFTLOG = (int)Math.Ceiling(Math.Log(seis_head.nsamps * 1.0, 2)); //first convert nsamps to power of 2
                    int FFTLEN = 1 << FFTLOG;
                    fftran.init_FFT(FFTLOG);
                    double[] intmp = new double[FFTLEN];
                    double[] freq = new double[FFTLEN];
                    double[] fft_dat1 = new double[FFTLEN];
                    double[] fft_dat2 = new double[FFTLEN];
                    //make filter
                    Array.Clear(intmp, 0, FFTLEN);
                    for (i = 0; i <= FFTLEN / 2; i++)
                    {
                        freq[i] = (float)(i * Nyquist * 2 / FFTLEN);
                        if (freq[i] > tempval3)
                            intmp[i] = 1;
                    }
                    for (i = FFTLEN / 2 + 1; i < FFTLEN; i++)
                    {
                        freq[i] = (float)((i - FFTLEN) * (Nyquist * 2.0) / FFTLEN);
                        if (freq[i] < -tempval3)
                            intmp[i] = 1;
                    }
                    for (i = 0; i < seis_head.nsamps; i++)
                    {
                        fft_dat1[i] = Convert.ToDouble(seis_head.sdata_orig[i]);
                    }
                    Array.Clear(fft_dat2, 0, FFTLEN);
                    Array.Clear(fft_dat1, seis_head.nsamps, FFTLEN - seis_head.nsamps);
                    fftran.doTransform(ref fft_dat1, ref fft_dat2, false);
                    for (i = 0; i < FFTLEN; i++)
                    {
                        fft_dat1[i] *= intmp[i];
                        fft_dat2[i] *= intmp[i];
                    }
                    fftran.doTransform(ref fft_dat1, ref fft_dat2, true); //inverse fft with cached data
                    for (i = 0; i < seis_head.nsamps; i++)
                    {
                        if (fft_dat1[i] > Int16.MaxValue)
                            seis_head.sdata_seabed[i] = Int16.MaxValue;
                        else if (fft_dat1[i] < Int16.MinValue)
                            seis_head.sdata_seabed[i] = Int16.MinValue;
                        else
                            seis_head.sdata_seabed[i] = Convert.ToInt16(fft_dat1[i]);
                    } //finished processing a trace
                    seglist.Add(seis_head);
                    count++;
                } //if R2S data packet
            } //loop through each JSF packet
            if (seglist.Count == 0)
            {
                return false;
            }
            // As in processSEGY, each channel's largest delay shift in samples extends the image
            // height.
            for (i = 0; i < ntraces.Sum(); i++)
            {
                if (!double.IsNaN(delays[i]))
                {
                    int posnum = channels[i];
                    int delayms = (int)Math.Round(1000 * (delays[i] - delay_min[posnum]) / sampints[i]);
                    if (delayms > maxsamps_delay[posnum])
                        maxsamps_delay[posnum] = delayms;
                }
            }
            // traces is assigned only here, after a complete pass.
            traces = seglist.ToArray();
            return true;
        }
        /// <summary>
        /// Rebuilds the working sample arrays of the active channel from the originals. Without
        /// bandpass, it copies each original back. With bandpass, it builds a frequency axis, gets
        /// a mask from Numerical.make_filter for lo, hi and sharp, and for each non-empty,
        /// non-corrupt trace multiplies its spectrum by the mask. The spectrum comes from the .fft
        /// cache when usable and is computed otherwise. The inverse is clamped into the working
        /// array; original and high-passed arrays are not modified.
        /// </summary>
        public void filter_data(bool bandpass, double lo, double hi, double sharp, BackgroundWorker worker)
        {
            worker.ReportProgress(0);
            int i;
            if (!bandpass) //no bandpass filter
            {
                // Traces with zero samples are skipped, since their arrays are null.
                for (int t = 0; t < ntraces[active_channel_index]; t++)
                {
                    if (traces[t].nsamps != 0)
                    {
                        worker.ReportProgress(100 * (t + 1) / ntraces[active_channel_index]);
                        if (data_type == 1 || data_type == 5)
                            Array.Copy(traces[t].fdata_orig, traces[t].fdata, traces[t].nsamps);
                        else if (data_type == 2)
                            Array.Copy(traces[t].idata_orig, traces[t].idata, traces[t].nsamps);
                        else if (data_type == 3)
                            Array.Copy(traces[t].sdata_orig, traces[t].sdata, traces[t].nsamps);
                        else if (data_type == 8)
                            Array.Copy(traces[t].bdata_orig, traces[t].bdata, traces[t].nsamps);
                    }
                }
                worker.ReportProgress(100);
                return;
            }
            DRAROVIO_Math fftran = new DRAROVIO_Math();
            //cache an empty array large enough to handle any trace in the survey
            int FFTLOG = (int)Math.Ceiling(Math.Log(maxsamps * 1.0, 2)); //first convert maxsamps to power of 2
            int FFTLEN = 1 << FFTLOG;
            fftran.init_FFT(FFTLOG);
            double[] intmp = new double[FFTLEN];
            double[] freq = new double[FFTLEN];
            double[] fft_dat1 = new double[FFTLEN];
            double[] fft_dat2 = new double[FFTLEN];
            Array.Clear(intmp, 0, FFTLEN);
            // Frequencies use the stored Nyquist. Bin i below the midpoint is i * 2 * Nyquist /
            // FFTLEN Hz, and the upper bins are negative frequencies.
            for (i = 0; i <= FFTLEN / 2; i++)
            {
                freq[i] = (float)(i * Nyquist * 2 / FFTLEN);
            }
            for (i = FFTLEN / 2 + 1; i < FFTLEN; i++)
            {
                freq[i] = (float)((i - FFTLEN) * (Nyquist * 2.0) / FFTLEN);
            }
            // make_filter returns the mask through intmp from the bin frequencies in freq, so freq
            // must match the current FFT length.
            Numerical.make_filter(ref freq, lo, hi, sharp, out intmp);
            FileStream mychan_fft = null;
            BinaryReader mychan_fft_br = null;
            int FFTBUFLEN = FFTLEN * 8 * 2;
            byte[] fft_bytes = new byte[FFTBUFLEN];
            // The spectrum cache is named by channel number, as processSEGY names it, and JSF files
            // have no cache. It is not used when the navigation subset removed leading traces.
            if (nav_start == 0 && File.Exists(fname_processed + String.Format(".{0}.fft", channel[active_channel_index])))
            {
                mychan_fft = new FileStream(fname_processed + String.Format(".{0}.fft", channel[active_channel_index]), FileMode.Open, FileAccess.Read);
                mychan_fft_br = new BinaryReader(mychan_fft);
            }
            for (int t = 0; t < ntraces[active_channel_index]; t++)
            {
                worker.ReportProgress(100 * (t + 1) / ntraces[active_channel_index]);
                if (traces[t].nsamps != 0 && !isTraceCorrupt(t))
                {
                    // Comparing with the previous trace lets runs of equal-length traces share one
                    // FFT setup. The new axis uses 1e6 / si_micros, the full sampling rate, which
                    // gives the same bin frequencies as 2 * Nyquist.
                    if (t > 0)
                    {
                        if (traces[t].nsamps != traces[t - 1].nsamps)
                        {
                            FFTLOG = (int)Math.Ceiling(Math.Log(traces[t].nsamps * 1.0, 2)); //first convert nsamps to power of 2
                            FFTLEN = 1 << FFTLOG;
                            fftran.init_FFT(FFTLOG);
                            freq = new double[FFTLEN];
                            fft_dat1 = new double[FFTLEN];
                            fft_dat2 = new double[FFTLEN];
                            FFTBUFLEN = FFTLEN * 8 * 2;
                            fft_bytes = new byte[FFTBUFLEN];

                            double Nyquist1 = 1e6 / traces[t].si_micros;
                            for (i = 0; i <= FFTLEN / 2; i++)
                            {
                                freq[i] = (float)(i * Nyquist1 / FFTLEN);
                            }
                            for (i = FFTLEN / 2 + 1; i < FFTLEN; i++)
                            {
                                freq[i] = (float)((i - FFTLEN) * Nyquist1 / FFTLEN);
                            }
                            Numerical.make_filter(ref freq, lo, hi, sharp, out intmp);
                        }
                    }
                    // Cached spectra are read in sequence, one per valid trace. Skipping or
                    // reordering traces here would misalign the file, so the cache is not opened
                    // when the navigation subset removed leading traces.
                    if (mychan_fft_br != null)
                    {
                        // Each block holds FFTLEN real doubles followed by FFTLEN imaginary
                        // doubles, as processSEGY wrote them.
                        fft_bytes = mychan_fft_br.ReadBytes(FFTBUFLEN);
                        Buffer.BlockCopy(fft_bytes, 0, fft_dat1, 0, FFTLEN * 8);
                        Buffer.BlockCopy(fft_bytes, FFTLEN * 8, fft_dat2, 0, FFTLEN * 8);
                    
                    }
                    else
                    {
                        // Without a usable cache, the spectrum is computed from the original
                        // samples, so filtering again does not compound on earlier results.
                        for (i = 0; i < traces[t].nsamps; i++)
                        {
                            if (data_type == 1 || data_type == 5)
                                fft_dat1[i] = traces[t].fdata_orig[i];
                            else if (data_type == 2)
                                fft_dat1[i] = Convert.ToDouble(traces[t].idata_orig[i]);
                            else if (data_type == 3)
                                fft_dat1[i] = Convert.ToDouble(traces[t].sdata_orig[i]);
                            else if (data_type == 8)
                                fft_dat1[i] = Convert.ToDouble(traces[t].bdata_orig[i]);
                        }
                        Array.Clear(fft_dat2, 0, FFTLEN);
                        Array.Clear(fft_dat1, traces[t].nsamps, FFTLEN - traces[t].nsamps);
                        fftran.doTransform(ref fft_dat1, ref fft_dat2, false);
                    }
                    // Only the first nsamps real values of the inverse are kept.
                    for (i = 0; i < FFTLEN; i++)
                    {
                        fft_dat1[i] *= intmp[i];
                        fft_dat2[i] *= intmp[i];
                    }
                    fftran.doTransform(ref fft_dat1, ref fft_dat2, true); //inverse fft with cached data
                    if (data_type == 1 || data_type == 5)
                    {
                        for (i = 0; i < traces[t].nsamps; i++)
                        {
                            // Same clamping as in processSEGY, this time writing into the working
                            // arrays.
                            if (fft_dat1[i] > Single.MaxValue)
                                traces[t].fdata[i] = Single.MaxValue;
                            else if (fft_dat1[i] < Single.MinValue)
                                traces[t].fdata[i] = Single.MinValue;
                            else
                                traces[t].fdata[i] = Convert.ToSingle(fft_dat1[i]);
                        }
                    }
                    else if (data_type == 2)
                    {
                        for (i = 0; i < traces[t].nsamps; i++)
                        {
                            if (fft_dat1[i] > Int32.MaxValue)
                                traces[t].idata[i] = Int32.MaxValue;
                            else if (fft_dat1[i] < Int32.MinValue)
                                traces[t].idata[i] = Int32.MinValue;
                            else
                                traces[t].idata[i] = Convert.ToInt32(fft_dat1[i]);
                        }
                    }
                    else if (data_type == 3)
                    {
                        for (i = 0; i < traces[t].nsamps; i++)
                        {
                            if (fft_dat1[i] > Int16.MaxValue)
                                traces[t].sdata[i] = Int16.MaxValue;
                            else if (fft_dat1[i] < Int16.MinValue)
                                traces[t].sdata[i] = Int16.MinValue;
                            else
                                traces[t].sdata[i] = Convert.ToInt16(fft_dat1[i]);
                        }
                    }
                    else if (data_type == 8)
                    {
                        for (i = 0; i < traces[t].nsamps; i++)
                        {
                            if (fft_dat1[i] > SByte.MaxValue)
                                traces[t].bdata[i] = SByte.MaxValue;
                            else if (fft_dat1[i] < SByte.MinValue)
                                traces[t].bdata[i] = SByte.MinValue;
                            else
                                traces[t].bdata[i] = Convert.ToSByte(fft_dat1[i]);
                        }
                    }
                } //finished processing a trace
            }
            if (mychan_fft_br != null)
                mychan_fft_br.Close();
            if (mychan_fft != null)
                mychan_fft.Close();
            worker.ReportProgress(100);
        }

        /// <summary>
        /// Takes effect at the next generateImage. readSEGY resets both bounds to the channel's
        /// data range.
        /// </summary>
        public void setScaleMin(float f)
        {
            this.scalemin = f;
        }

        public void setScaleMax(float f)
        {
            this.scalemax = f;
        }

        /// <summary>
        /// Read only by generateImage; getValue returns signed values whatever the polarity.
        /// </summary>
        public void setPolarity(int n)
        {
            this.polarity = n;
        }

        public void setTVG(int type, int slope)
        {
            this.TVG.type = type;
            this.TVG.slope = slope;
        }

        /// <summary>
        /// Stores a copy of the gain table, so later changes to the caller's array do not affect
        /// drawing. null turns gain off in getValue and generateImage.
        /// </summary>
        public void setTVG1(double[] TVGin)
        {
            if (TVGin == null)
            {
                this.TVG1 = null;
                return;
            }
            int len = TVGin.Length;
            this.TVG1 = new double[len];
            Array.Copy(TVGin, TVG1, len);
        }

        /// <summary>
        /// Stores a copy of per-trace row shifts, indexed by position in traces. generateImage
        /// moves every pixel of trace ii down by swell[ii] rows; null disables the shift.
        /// </summary>
        public void setSwell(int[] swell_correct)
        {
            if (swell_correct == null)
            {
                this.swell = null;
                return;
            }
            this.swell = new int[swell_correct.Length];
            Array.Copy(swell_correct, this.swell, this.swell.Length);
        }

        /// <summary>
        /// Stores a copy of per-trace sample indices. generateImage paints samples with an index
        /// below bottom[ii] as palette index 0; null shows every sample.
        /// </summary>
        public void setBottom(int[] bottom_new)
        {
            if ((bottom_new == null))
            {
                this.bottom = null;
                return;
            }
            this.bottom = new int[bottom_new.Length];
            Array.Copy(bottom_new, this.bottom, this.bottom.Length);
        }

        /// <summary>
        /// Converts a display row of a trace into a time in ms. The row is first moved back by the
        /// trace's delay shift to a sample index, which is timed as sample * si_micros / 1000 plus
        /// the trace delay. At 100 µs per sample, row 50 gives 15 ms both for a trace delayed 10 ms
        /// (the minimum) and for one delayed 12 ms (shift 20, sample 30, 3 + 12).
        /// </summary>
        public double getDepthms(int tracenum, int samplenum)
        {
            // Null traces or an out-of-range trace number give 0 instead of an exception. The
            // sample number is not range-checked, so rows past the trace still get a time.
            if (traces == null)
                return 0;
            if (tracenum < 0 || tracenum >= traces.Length)
                return 0;
            if (delay_max[active_channel_index] != delay_min[active_channel_index])
            {
                double delayms = 1000 * (getDelaymils(tracenum) - delay_min[active_channel_index]) / traces[tracenum].si_micros;
                samplenum -= (int)Math.Round(delayms);
            }
            return (samplenum * traces[tracenum].si_micros * 0.001 + getDelaymils(tracenum));
        }

        public double getDelaymils(int tracenum)
        {
            return getDelaymils(traces[tracenum]);
        }

        /// <summary>
        /// Returns the recording delay in ms. Revision 0 files use the raw header value. Later
        /// revisions apply a nonzero elev_scalar, multiplying when it is positive and dividing by
        /// its magnitude when negative: delay_mils 150 gives 15 with scalar -10 and 300 with scalar
        /// 2.
        /// </summary>
        public double getDelaymils(SEGY_header trace)
        {
            if (SEGY_revision > 0)
            {
                if (trace.elev_scalar != 0)
                {
                    if (trace.elev_scalar > 0)
                        return trace.delay_mils * 1.0 * trace.elev_scalar;
                    else if (trace.elev_scalar < 0)
                        return -(trace.delay_mils * 1.0 / trace.elev_scalar);
                }
            }
            return trace.delay_mils;
        }

        /// <summary>
        /// The same shift that getValue and getDepthms use, returned as whole samples; it is zero
        /// when all delays of the channel match.
        /// </summary>
        public int getDelaySamples(int tracenum)
        {
            if (delay_min[active_channel_index] == delay_max[active_channel_index])
                return 0; //delays are consistent so return zero samples offset
            double delayms = 1000 * (getDelaymils(tracenum) - delay_min[active_channel_index]) / traces[tracenum].si_micros;
            return (int)Math.Round(delayms);
        }

        /// <summary>
        /// A trace counts as corrupt when its sample count is negative or its coordinate units code
        /// lies outside 0..255. processSEGY, readProcessedSEGYData and filter_data all use this
        /// test to decide whether a high-passed block and a spectrum exist, so changing it
        /// misaligns caches written before the change.
        /// </summary>
        private bool isTraceCorrupt(SEGY_header trace)
        {
            if (trace.nsamps < 0)
                return true;
            if (trace.coord_units < 0 || trace.coord_units > 255) //if outside large EPP standard's upper bound
                return true;
            if (Single.IsInfinity(trace.delay_mils) || Single.IsNaN(trace.delay_mils))
                return true;
            if (Single.IsInfinity(trace.si_micros) || Single.IsNaN(trace.si_micros))
                return true;
            return false;
        }

        private bool isTraceCorrupt(int tracenum)
        {
            return isTraceCorrupt(traces[tracenum]);
        }

        /// <summary>
        /// Builds the trace time from year, day of year, hour, minute and second; day_of_yr 32
        /// lands on the first day of the second month, and milliseconds are dropped. Values that
        /// DateTime rejects, such as year 0 or hour 24, make it return the current time instead.
        /// </summary>
        public DateTime getDate(int tracenum)
        {
            try
            {
                DateTime dt = new DateTime(traces[tracenum].year, 1, 1, traces[tracenum].hour, traces[tracenum].min, traces[tracenum].sec).AddDays(traces[tracenum].day_of_yr - 1);
                return dt;
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Passes to svp.ms2depth the times of the top row (0) and the bottom row (maxsamps plus
        /// the channel's largest delay shift), both computed on trace 0, with the tide and geodesy
        /// objects and the dates of the first and last traces. Without seabed depths, the second
        /// argument is the constant 1e10; with them, it is the time of the seabed sample of the
        /// first or last trace.
        /// </summary>
        public void depthRange(out double dmin, out double dmax, SVP svp, Seabed seabed, Tide tide, Geodesy geo)
        {
            int span = maxsamps + maxsamps_delay[active_channel_index];
            int num = ntraces[active_channel_index] - 1;
            if (seabed.depth == null)
            {
                dmin = svp.ms2depth(getDepthms(0, 0), 1e10, tide, getDate(0), geo);
                dmax = svp.ms2depth(getDepthms(0, span), 1e10, tide, getDate(num), geo);
            }
            else
            {
                dmin = svp.ms2depth(getDepthms(0, 0), getDepthms(0, seabed.depth[0]), tide, getDate(0), geo);
                dmax = svp.ms2depth(getDepthms(0, span), getDepthms(num, seabed.depth[num]), tide, getDate(num), geo);
            }
        }

        /// <summary>
        /// Sets the constant added to every sample in getValue and generateImage. It is not written
        /// to the cache, so it applies only to this object.
        /// </summary>
        public void setDataOffset(int newOffset)
        {
            if (newOffset == this.dataOffset)
            {
                return;
            }
            this.dataOffset = newOffset;
        }
    }
}
