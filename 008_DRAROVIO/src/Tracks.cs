/*
 * Builds per-shot position tracks for each SEG-Y file in the project. It reuses a binary ".tracks"
 * cache file in the project's DRAROVIO folder when that file reads cleanly, and otherwise
 * regenerates the positions through a Navigation object and rewrites the cache. Each loaded or
 * generated file becomes one Positions entry whose coordinates are split into one array per
 * channel, in the order the channels first appear. Once all files are processed, the constructor
 * computes a bounding box over every coordinate. getLat and getLon then look an entry up by file
 * name, using a caller-held index as a cache between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace DRAROVIO
{
    /// <summary>
    /// This class is sort of a mini Navigation object. It holds the positions of shots along a survey line
    /// </summary>
    internal class Tracks
    {
        /// <summary>
        /// Entries are appended in file order, but a file whose navigation yields no points gets no
        /// entry, so an index here need not match the index in settings.SEGY_files. Stays null
        /// until the first entry is added.
        /// </summary>
        public List<Positions> positions { get; private set; }
        /// <summary>
        /// Index into positions set by setCurrent; it is -1 after construction.
        /// </summary>
        public int currentTrack { get; private set; }
        /// <summary>
        /// These four bounds form the box over all X and Y values of every entry, set by
        /// calculateRange; with no entries the box is 0..1 on both axes.
        /// </summary>
        public double xmin { get; private set; }
        public double xmax { get; private set; }
        public double ymin { get; private set; }
        public double ymax { get; private set; }
        /// <summary>
        /// X holds the values getLon returns and Y those getLat returns. X[i], Y[i] and channel[i]
        /// line up, and X[i]/Y[i] hold the points of channel[i] in file order.
        /// </summary>
        public struct Positions
        {
            public string filename;
            public List<double[]> X;
            public List<double[]> Y;
            public List<int> channel;
        };

        public Tracks(frmMain main_form, Settings settings, ToolStripStatusLabel status)
        {
            positions = null;
            // Records whether any file was regenerated, which decides whether the completion
            // message replaces the status text.
            bool found = false;

            for (int f = 0; f < settings.SEGY_files.Count; f++)
            {
                string trackfilename = settings.projectPath + "\\DRAROVIO\\" + Path.GetFileName(settings.SEGY_files[f]) + ".tracks";
                if (File.Exists(trackfilename))
                {
                    if (!readfromfile(trackfilename))
                    {
                        status.Text = string.Format(Defines.msg["IDS_CORRUPTTRACKS"], Path.GetFileName(trackfilename), f + 1, settings.SEGY_files.Count);
                        // DoEvents lets the status label repaint before the possibly slow
                        // regeneration starts.
                        Application.DoEvents();
                        found = true;
                        generateTracks(main_form, settings, f);
                    }
                }
                else
                {
                    status.Text = string.Format(Defines.msg["IDS_GENTRACKS"], Path.GetFileName(trackfilename), f + 1, settings.SEGY_files.Count);
                    Application.DoEvents();
                    found = true;
                    generateTracks(main_form, settings, f);
                }
            }

            // Runs only after every file is handled so the bounds cover all entries.
            calculateRange();

            currentTrack = -1;

            if (found)
            {
                status.Text = Defines.msg["IDS_TRACKSCOMPLETE"];
            }
        }

        private void generateTracks(frmMain main_form, Settings settings, int n)
        {
            Navigation nav = new Navigation(settings, n);

            double[] x;
            double[] y;
            List<int> ch;
            nav.readTracks(main_form, settings.projectPath, out x, out y, out ch, settings.latency);

            // With no points nothing is written and no entry is added.
            if (x == null || x.Length == 0)
            {
                return;
            }

            Positions t = new Positions();
            {
                t.filename = settings.projectPath + "\\DRAROVIO\\" + Path.GetFileName(settings.SEGY_files[n]) + ".tracks";
                // The cache is written before splitting so that the next run can take the
                // readfromfile path instead.
                write2file(t.filename, x, y, ch);
                t.channel = new List<int>();
                // Distinct keeps first-appearance order, so ch=[5,7,5] gives channel [5,7], the
                // same order readfromfile builds.
                t.channel.AddRange(ch.Distinct());

                List<double> xc = new List<double>();
                List<double> yc = new List<double>();
                t.X = new List<double[]>();
                t.Y = new List<double[]>();

                // Example: x=[1,2,3] with ch=[5,7,5] yields X=[[1,3],[2]]. xc and yc are cleared
                // and reused, and ToArray copies their contents per channel.
                for (int i = 0; i < t.channel.Count; i++)
                {
                    xc.Clear();
                    yc.Clear();
                    for (int j = 0; j < x.Length; j++)
                    {
                        if (ch[j] == t.channel[i])
                        {
                            xc.Add(x[j]);
                            yc.Add(y[j]);
                        }
                    }

                    t.X.Add(xc.ToArray());
                    t.Y.Add(yc.ToArray());
                }
            }

            if (positions == null)
            {
                positions = new List<Positions>();
            }
            positions.Add(t);

            return;
        }

        /// <summary>
        /// With no entries currentTrack becomes 0; when no entry name matches it keeps its previous
        /// value. Only file names are compared, so equal names in different folders resolve to the
        /// first entry.
        /// </summary>
        public void setCurrent(string filename)
        {
            if (positions == null)
            {
                this.currentTrack = 0;
                return;
            }

            string name = Path.GetFileName(filename) + ".tracks";

            for (int t = 0; t < positions.Count; t++)
            {
                if (name.Equals(Path.GetFileName(positions[t].filename)))
                {
                    this.currentTrack = t;
                    break;
                }
            }
        }

        private void calculateRange()
        {
            if (positions == null)
            {
                xmin = ymin = 0;
                xmax = ymax = 1;
                return;
            }
            // Seeds the bounds from the first point of the first channel of the first entry, which
            // every stored entry has since empty tracks are never added.
            xmin = xmax = positions[0].X[0][0];
            ymin = ymax = positions[0].Y[0][0];

            for (int p = 0; p < positions.Count; p++)
            {
                for (int c = 0; c < positions[p].X.Count; c++)
                {
                    double tmax = positions[p].X[c].Max();
                    if (tmax > xmax)
                    {
                        xmax = tmax;
                    }
                    double tmin = positions[p].X[c].Min();
                    if (tmin < xmin)
                    {
                        xmin = tmin;
                    }

                    tmax = positions[p].Y[c].Max();
                    if (tmax > ymax)
                    {
                        ymax = tmax;
                    }
                    tmin = positions[p].Y[c].Min();
                    if (tmin < ymin)
                    {
                        ymin = tmin;
                    }
                }
            }
        }

        /// <summary>
        /// channel is an index into the per-channel lists, in first-appearance order, not a channel
        /// number. cached_filepos is read and updated, so callers start with -1 and pass the same
        /// variable on later calls. Returns 0 when there are no entries or no entry has point n.
        /// </summary>
        public double getLat(string filename, int n, int channel, ref int cached_filepos)
        {
            if (positions == null)
            {
                return 0;
            }

            string name = Path.GetFileName(filename) + ".tracks";

            //Cache the filename match
            if (cached_filepos >= 0 && name.Equals(Path.GetFileName(positions[cached_filepos].filename)) && n < positions[cached_filepos].Y[channel].Count())
            {

                // Cache hit: skips the linear search when the remembered entry still has the same
                // file name and n is within range.
                return positions[cached_filepos].Y[channel][n];
            }

            //No valid cache available
            for (int t = 0; t < positions.Count; t++)
            {
                // A name match with too few points does not stop the search, and if nothing else
                // qualifies the result is 0.
                if (name.Equals(Path.GetFileName(positions[t].filename)) && n < positions[t].Y[channel].Count())
                {
                    cached_filepos = t;
                    return positions[t].Y[channel][n];
                }

            }

            return 0;
        }

        /// <summary>
        /// Same lookup as getLat, reading the X arrays instead of Y.
        /// </summary>
        public double getLon(string filename, int n, int channel, ref int cached_filepos)
        {
            if (positions == null)
            {
                return 0;
            }

            string name = Path.GetFileName(filename) + ".tracks";

            //Cache the filename match
            if (cached_filepos >= 0 && name.Equals(Path.GetFileName(positions[cached_filepos].filename)) && n < positions[cached_filepos].X[channel].Count())
            {

                return positions[cached_filepos].X[channel][n];
            }

            //No valid cache available
            for (int t = 0; t < positions.Count; t++)
            {
                if (name.Equals(Path.GetFileName(positions[t].filename)) && n < positions[t].X[channel].Count())
                {
                    cached_filepos = t;
                    return positions[t].X[channel][n];
                }

            }

            return 0;
        }

        /// <summary>
        /// Expects an Int32 point count followed, per point, by a double x, a double y and an Int32
        /// channel, as written by write2file. Any exception, such as a truncated file or a negative
        /// count, closes both streams and returns false without adding an entry.
        /// </summary>
        private bool readfromfile(string filename)
        {
            FileStream fs = null;
            BinaryReader r = null;

            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                r = new BinaryReader(fs);

                int n = r.ReadInt32();
                double[] x = new double[n];
                double[] y = new double[n];
                int[] ch = new int[n];
                Positions t = new Positions();
                {
                    t.filename = filename;
                    t.channel = new List<int>();
                    for (int j = 0; j < n; j++)
                    {
                        x[j] = r.ReadDouble();
                        y[j] = r.ReadDouble();
                        ch[j] = r.ReadInt32();

                        // Builds the channel list in first-appearance order so both load paths
                        // give the same layout.
                        if (t.channel.Count == 0 || !t.channel.Contains(ch[j]))
                        {
                            t.channel.Add(ch[j]);
                        }
                    }
                }

                r.Close();

                fs.Close();

                List<double> xc = new List<double>();
                List<double> yc = new List<double>();
                t.X = new List<double[]>();
                t.Y = new List<double[]>();

                for (int i = 0; i < t.channel.Count; i++)
                {
                    xc.Clear();
                    yc.Clear();
                    for (int j = 0; j < n; j++)
                    {
                        if (ch[j] == t.channel[i])
                        {
                            xc.Add(x[j]);
                            yc.Add(y[j]);
                        }
                    }

                    t.X.Add(xc.ToArray());
                    t.Y.Add(yc.ToArray());
                }

                if (positions == null)
                {
                    positions = new List<Positions>();
                }
                positions.Add(t);

                return true;
            }
            catch
            {
                if (r != null)
                {
                    r.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Writes the layout readfromfile expects, count first and then x, y, channel per point.
        /// With zero points it deletes any existing cache file instead, and a failed delete is
        /// shown in a message box rather than thrown.
        /// </summary>
        private void write2file(string filename, double[] x, double[] y, List<int> ch)
        {
            int n = x.Length;
            if (n == 0)
            {
                if (File.Exists(filename))
                {
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (IOException error)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], error.ToString()),
                            Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return;
            }

            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);

            BinaryWriter r = new BinaryWriter(fs);

            r.Write(n);
            for (int i = 0; i < n; i++)
            {
                r.Write(x[i]);
                r.Write(y[i]);
                r.Write(ch[i]);
            }

            r.Close();

            fs.Close();

            return;
        }

    }
}
