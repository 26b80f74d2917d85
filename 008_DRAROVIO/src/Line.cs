/*
 * Holds one reflector as a polyline of integer points in rising X order, with a parallel list of
 * end-point flags. It stores them in the project's DRAROVIO folder under a name built from the
 * source file, an optional channel suffix and the reflector's name or number. AddPoint and
 * MovePoint change the lists without saving; DelPoint, ToggleEndNode and the first constructor
 * save at once. The exports convert each point through the main form to depth and position,
 * writing either an XYZ text file with a settings sidecar or an EDT file headed by a copied RAW
 * header, with along-line distance from calcDBL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DRAROVIO
{
    class Line
    {
        /// <summary>
        /// Stays null for lines made by the two-argument constructor, so write2file and both
        /// exports return without touching disk.
        /// </summary>
        private string filename = null;
        /// <summary>
        /// nodes and endNode are kept the same length, so index n in one matches index n in the
        /// other.
        /// </summary>
        public List<Point> nodes { get; private set; }
        public List<bool> endNode { get; private set; }

        //--< ファイル名 + ".channel" + [映像番号] + ".reflector" + [反射面の通し番号] >ってファイル名でリフレクタのポイント列(座標はピンポン番号やtwtMs)が格納
        public Line(int x, int y, string projectPath, string fname, int num, Settings settings, int channel){
            // Starts a reflector from one point and saves at once, truncating any file of the same
            // name. Example: project P, file a.sgy, channel 2 and index 0 with no name give
            // P\DRAROVIO\a.sgy.channel2.reflector1. A non-empty reflector_name[0] replaces
            // .reflector1 with a dot plus that name, and channel 0 adds no suffix.
            nodes = new List<Point>();
            nodes.Add(new Point(x,y));
            endNode = new List<bool>();
            endNode.Add(false);
            filename = projectPath + @"\DRAROVIO\" + Path.GetFileName(fname);
            if (channel != 0) filename += ".channel" + channel.ToString();
           
            //--< [映像番号] + ".reflector" + [反射面の通し番号] >
            //2019.05.24 修正 リフレクタの名前表示に対応（リフレクタの名前を直接編集するのは対応していない）
            if (settings != null && settings.reflector_name != null && settings.reflector_name.Length > num &&
                settings.reflector_name[num] != null && !settings.reflector_name[num].Equals("")) filename += "." + settings.reflector_name[num];
            else filename += ".reflector" + (num + 1).ToString();

            write2file();

        }

        /// <summary>
        /// Reopens a saved reflector using the same naming rule as the constructor above; when no
        /// file exists, nodes and endNode stay null and FindNearest returns 0.
        /// </summary>
        public Line(string projectPath, string fname, int num, Settings settings, int channel)
        {
            filename = projectPath + @"\DRAROVIO\" + Path.GetFileName(fname);
            if (channel != 0) filename += ".channel" + channel.ToString();

            //2019.05.24 修正 リフレクタの名前表示に対応（リフレクタの名前を直接編集するのは対応していない）
            if (settings != null && settings.reflector_name != null && settings.reflector_name.Length > num &&
                settings.reflector_name[num] != null && !settings.reflector_name[num].Equals(""))
                filename += "." + settings.reflector_name[num];
            else filename += ".reflector" + (num + 1).ToString();

            if (File.Exists(filename))
                readfromfile();

        }
        /// <summary>
        /// An in-memory line with no file name, so every save is skipped.
        /// </summary>
        public Line(int x, int y)
        {
            nodes = new List<Point>();
            nodes.Add(new Point(x, y));
            endNode = new List<bool>();
            endNode.Add(false);
            filename = null;
        }

        /// <summary>
        /// Renames the file after a name change. The old file is deleted with errors ignored,
        /// everything from the last dot on is replaced, and the points are written under the new
        /// name. For example, ...a.sgy.reflector2 with lineInd 2 and no name becomes
        /// ...a.sgy.reflector3.
        /// </summary>
        public void UpdateLineName(Settings settings, int lineInd)
        {
            try
            {
                if (File.Exists(filename)) File.Delete(filename);
            }
            catch
            { }

            String fname;
            //2019.05.24 修正 リフレクタの名前表示に対応（リフレクタの名前を直接編集するのは対応していない）
            if (settings != null && settings.reflector_name != null && settings.reflector_name.Length > lineInd &&
                settings.reflector_name[lineInd] != null && !settings.reflector_name[lineInd].Equals(""))
                fname = "." + settings.reflector_name[lineInd];
            else fname = ".reflector" + (lineInd + 1).ToString();

            filename = filename.Remove(filename.LastIndexOf('.'));
            filename += fname;
            write2file();

        }

        /// <summary>
        /// Keeps at most one point per X. A point at an existing X replaces it and keeps its end
        /// flag; otherwise it goes before the first larger X, or at the end. The returned index is
        /// where the point now sits: with X values 10 and 30, x = 20 returns 1 and x = 40 appends
        /// at 2. Nothing is saved here.
        /// </summary>
        public int AddPoint(int x, int y)
        {
            bool inserted = false;
            
            int i;
            for (i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].X == x)
                {
                    nodes[i] = new Point(x, y);
                    inserted = true;
                    break;
                }
                else if (nodes[i].X > x)
                {
                    nodes.Insert(i, new Point(x, y));
                    endNode.Insert(i, false);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
            {
                nodes.Add(new Point(x, y));
                endNode.Add(false);
            }
            return i;
        }
        /// <summary>
        /// Removes the point and its flag together and saves; an invalid n makes RemoveAt throw.
        /// </summary>
        public void DelPoint(int n)
        {
            nodes.RemoveAt(n);
            endNode.RemoveAt(n);
            write2file();
        }

        public void MovePoint(int n, int x, int y)
        {
            // A move that would reach or pass a neighbour's X is ignored, which keeps X strictly
            // rising. With neighbours at 10 and 30, x may go from 11 to 29. Nothing is saved here.
            if ((n > 0 && nodes[n - 1].X >= x) || (n < nodes.Count - 1 && nodes[n + 1].X <= x)) return;
            nodes[n] = new Point(x, y);
        }

        public void ToggleEndNode(int n)
        {
            // Out-of-range indices are ignored; the flag is saved as the sign of X.
            if (n < 0 || n > nodes.Count - 1) return;
            endNode[n] = !endNode[n];
            write2file();
        }

        /// <summary>
        /// Returns the index with the smallest squared distance, keeping the first on ties, and
        /// puts that distance in dist. sameX gets the last index whose X equals x, or -1. A null or
        /// empty list gives index 0 and dist 1e99.
        /// </summary>
        public int FindNearest(int x, int y, out double dist, out int sameX)
        {
            sameX = -1;
            if (nodes == null || nodes.Count == 0)
            {
                dist = 1e99;
                return 0;
            }
            dist = (x - nodes[0].X) * (x - nodes[0].X) + (y - nodes[0].Y) * (y - nodes[0].Y);
            if (x == nodes[0].X) sameX = 0;
            int i, ret = 0;
            for (i = 1; i < nodes.Count; i++)
            {
                if (x == nodes[i].X) sameX = i;
                double d = (x - nodes[i].X) * (x - nodes[i].X) + (y - nodes[i].Y) * (y - nodes[i].Y);
                if (d < dist)
                {
                    dist = d;
                    ret = i;
                }
            }
            return ret;
        }
        /// <summary>
        /// Runs the same nearest search without the distance or same-X outputs; starting the loop
        /// at 0 only compares the first point with itself.
        /// </summary>
        public int FindNearest(int x, int y)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return 0;
            }
            double d0 = (x - nodes[0].X) * (x - nodes[0].X) + (y - nodes[0].Y) * (y - nodes[0].Y);
            int r = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                double d = (x - nodes[i].X) * (x - nodes[i].X) + (y - nodes[i].Y) * (y - nodes[i].Y);
                if (d < d0)
                {
                    d0 = d;
                    r = i;
                }
            }
            return r;
        }
        /// <summary>
        /// Reads the Int32 count and then the X, Y pairs that write2file produced; a negative X
        /// marks an end point and is stored as positive. Any read error leaves both lists empty and
        /// shows a message.
        /// </summary>
        void readfromfile()
        {
            // Allocates lists if the second constructor left them null, otherwise clears them, so
            // loading replaces the contents rather than appending.
            if (nodes == null)
            {
                nodes = new List<Point>();
                endNode = new List<bool>();
            }
            else if (nodes.Count != 0)
            {
                nodes.Clear();
                endNode.Clear();
            }
            BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            try
            {
                //星印に対応 program11(2019.06.14) 
                int n = br.ReadInt32();
                Point pt = new Point();
                for (int i = 0; i < n; i++)
                {
                    pt.X = br.ReadInt32();
                    pt.Y = br.ReadInt32();
                    if (pt.X < 0)
                    {
                        endNode.Add(true);
                        pt.X = -pt.X;
                    }
                    else
                    {
                        endNode.Add(false);
                    }
                    nodes.Add(pt);
                }
            }
            catch
            {
                nodes.Clear();
                endNode.Clear();
                Defines.MessageBox_Top("Error loading file " + filename + ".", "File read error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            br.Close();
        }

        /// <summary>
        /// The binary layout is an Int32 count, then per point an Int32 X (negated for end points)
        /// and an Int32 Y. An empty line deletes its file instead of writing a zero count. A call
        /// with no arguments binds to this overload, not to the one with an optional worker.
        /// </summary>
        public void write2file()
        {
            if (filename == null) return;

            FileStream fs;
            BinaryWriter bw;
            if (nodes.Count == 0)
            {
                if (File.Exists(filename))
                {
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (IOException ex)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], ex.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return;
            }
            fs = null;
            bw = null;
            try
            {
                // FileMode.Create truncates an existing file, so the whole point list is rewritten
                // on every save.
                fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                bw = new BinaryWriter(fs);
                bw.Write(nodes.Count);
                for (int i = 0; i < nodes.Count; i++)
                {
                    //星印に対応 program11(2019.06.14) 
                    if (!endNode[i]) bw.Write(nodes[i].X);
                    else bw.Write(-nodes[i].X);
                    bw.Write(nodes[i].Y);
                }
                // program29.2(2019.09.04)
                // Visual Studio2019でビルドしたときに
                // 閉じた途端に「BinaryWriter でオブジェクトが廃棄されました。」と言われるのを回避するためにCloseします。
                bw.Close();
                fs.Close();
            }
            catch (IOException ex)
            {
                if (bw != null)
                    bw.Close();
                if (fs != null) 
                    fs.Close();
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLESAVE"], ex.ToString()), Defines.msg["IDS_ERRORSAVE"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// This matches the method above but can be cancelled. A cancel leaves a file truncated by
        /// FileMode.Create, with the header count set to the number of points already written.
        /// </summary>
        public void write2file(System.ComponentModel.BackgroundWorker worker = null)
        {
            if (filename == null) return;

            FileStream fs;
            BinaryWriter bw;
            if (nodes.Count == 0)
            {
                if (File.Exists(filename))
                {
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (IOException ex)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], ex.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                return;
            }
            fs = null;
            bw = null;
            try
            {
                fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                bw = new BinaryWriter(fs);
                bw.Write(nodes.Count);
                for (int i = 0; i < nodes.Count; i++)
                {
                    //星印に対応 program11(2019.06.14) 
                    if (!endNode[i]) bw.Write(nodes[i].X);
                    else bw.Write(-nodes[i].X);
                    bw.Write(nodes[i].Y);

                    if (worker != null && worker.CancellationPending)
                    {
                        // Seek moves the underlying stream to offset 0, so the Int32 count is
                        // overwritten in place while the points already written stay.
                        bw.Seek(0, SeekOrigin.Begin);
                        bw.Write(i + 1);
                        // program29.2(2019.09.04)
                        // Visual Studio2019でビルドしたときに
                        // 閉じた途端に「BinaryWriter でオブジェクトが廃棄されました。」と言われるのを回避するためにCloseします。
                        bw.Close();
                        fs.Close();
                        return;
                    }
                }
                // program29.2(2019.09.04)
                // Visual Studio2019でビルドしたときに
                // 閉じた途端に「BinaryWriter でオブジェクトが廃棄されました。」と言われるのを回避するためにCloseします。
                bw.Close();
                fs.Close();
            }
            catch (IOException ex)
            {
                if (bw != null)
                    bw.Close();
                if (fs != null) 
                    fs.Close();
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLESAVE"], ex.ToString()), Defines.msg["IDS_ERRORSAVE"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Writes one row per point inside the trace range to projectPath\Sort, converting the
        /// point's time to depth or isopach and its trace to a position.
        /// </summary>
        public void write2xyz(frmMain main_form, int type, Layback layback)
        {
            if (nodes.Count == 0) return;
            if (filename == null) return;

            // The reflector extension, an optional .channelN part and the source extension are
            // stripped. P\DRAROVIO\a.sgy.channel1.reflector2 gives fname a and ext .reflector2,
            // and a.sgy.reflector2 gives the same pair, so the output becomes
            // Sort\a[.channelN].reflector2.xyz.
            string fname = Path.GetFileNameWithoutExtension(filename);
            //ファイル名を作る際に、正しい拡張子になるように修正
            if (Path.GetExtension(fname).Length > 7 && Path.GetExtension(fname).Substring(1, 7).Equals("channel")) fname = Path.GetFileNameWithoutExtension(fname);
            fname = Path.GetFileNameWithoutExtension(fname);
            string ext = Path.GetExtension(filename); 
           


            string fn = main_form.settings.projectPath + @"\Sort\" + fname;
            if (main_form.segy.active_channel_index != 0) fn += ".channel" + main_form.settings.active_channel_index.ToString();
            fn += ext + ".xyz";

            // An existing export is moved to .BAK, replacing any older .BAK. Failures only show a
            // message, and FileMode.Create below still overwrites fn.
            if (File.Exists(fn))
            {
                if (File.Exists(fn + ".BAK"))
                {
                    try
                    {
                        File.Delete(fn + ".BAK");
                    }
                    catch (IOException ex)
                    {
                        Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEDELETE"], ex.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                try
                {
                    File.Move(fn, fn + ".BAK");
                }
                catch (IOException ex)
                {
                    Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEMOVE"], fn, fn + ".BAK", ex.ToString()), Defines.msg["IDS_ERRORMOVE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }

            // By default every trace from 0 to ntraces counts, with both ends inclusive; the XYZ
            // border checkbox narrows the range to the border limits.
            int left = 0, right = main_form.segy.ntraces[main_form.settings.active_channel_index];
            if (main_form.frmSet.chkBorderXYZ.Checked)
            {
                left = main_form.border.limits[0];
                right = main_form.border.limits[1];
            }

            FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            foreach (Point p in nodes)
            {
                if (p.X >= left && p.X <= right)
                {
                    double twtMs = main_form.segy.getDepthms(p.X, p.Y);
                    double depth, isopach;
                    // Without seabed data the seabed time is given as 1e99 and isopach is 0.
                    // Otherwise the seabed pick at this trace is converted to time and used for
                    // both the depth and isopach calls.
                    if(main_form.seabed.depth == null)
                    {
                        //海底面のデータがない場合は、外れ値を検知してそれより深い反射面を表層としてはじく使い方であっても、外れ値は含めてリフレクタの深さを計算する
                        depth = main_form.svp.ms2depth(twtMs, 1e99, main_form.tide, main_form.segy.getDate(p.X), main_form.geo);
                        isopach = 0;
                    }
                    else
                    {
                        depth = main_form.svp.ms2depth(twtMs, main_form.segy.getDepthms(p.X, main_form.seabed.depth[p.X]), main_form.tide,
                            main_form.segy.getDate(p.X), main_form.geo);
                        isopach = main_form.svp.ms2isopach(twtMs, main_form.segy.getDepthms(p.X, main_form.seabed.depth[p.X]), main_form.geo);
                    }
                    double lat, lon, lath, lonh;
                    // The position comes from track interpolation unless a valid layback is given;
                    // only the lath and lonh outputs are written.
                    if (layback == null || !layback.isValid())
                        main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, p.X,
                            Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[p.X], out lon, out lat, out lath, out lonh);
                    else
                        layback.doCorrection(main_form.vt.tracks, main_form.segy, p.X, out lat, out lon, main_form.geo, 
                            main_form.segy.active_channel_index, out lath, out lonh);

                    // type 1 writes depth, 2 writes isopach and 3 writes both. Any other type
                    // writes no rows, but the file and its .ref sidecar are still created.
                    if (type == 1) sw.Write(String.Format("{0:F2},{1:F2},{2:F2}\n", lonh, lath, depth));
                    else if (type == 2) sw.Write(String.Format("{0:F2},{1:F2},{2:F2}\n", lonh, lath, isopach));
                    else if (type == 3) sw.Write(String.Format("{0:F2},{1:F2},{2:F2},{3:F2}\n", lonh, lath, depth, isopach));

                }
            }
            sw.Close();
            fs.Close();

            // The sidecar gets one message per setting: SV profile file or fixed velocities, value
            // type, zone number, missing seabed, layback state, tide and latency.
            using (fs = new FileStream(fn + ".ref", FileMode.Create, FileAccess.Write))
            using (sw = new StreamWriter(fs))
            {
                if (main_form.svp.useSVProfile) sw.WriteLine(Defines.msg["IDS_XYZREF3"], main_form.svp.filename);
                else
                {
                    sw.WriteLine(Defines.msg["IDS_XYZREF1"], main_form.svp.WaterColumn);
                    sw.WriteLine(Defines.msg["IDS_XYZREF2"], main_form.svp.Sediment);
                }
                if (type == 1) sw.WriteLine(Defines.msg["IDS_XYZREF4"]);
                else if (type == 2) sw.WriteLine(Defines.msg["IDS_XYZREF5"]);
                else if (type == 3) sw.WriteLine(Defines.msg["IDS_XYZREF6"]);
                sw.WriteLine(Defines.msg["IDS_XYZREF7"], main_form.geo.getZoneNumber());
                if (main_form.seabed.depth == null) 
                {
                    sw.WriteLine(Defines.msg["IDS_XYZREF8"]);
                    sw.WriteLine("         " + Defines.msg["IDS_XYZREF9"]);
                    sw.WriteLine("         " + Defines.msg["IDS_XYZREF10"]);
                }

                if (layback == null) sw.WriteLine(Defines.msg["IDS_XYZREF11"]);
                else if (!layback.isValid()) sw.WriteLine(Defines.msg["IDS_XYZREF12"]);
                else sw.WriteLine(Defines.msg["IDS_XYZREF13"], layback.correction);

                if (main_form.tide.active) sw.WriteLine(Defines.msg["IDS_XYZREF14"]);
                else sw.WriteLine(Defines.msg["IDS_XYZREF15"]);

                if (main_form.settings.latency > 0) sw.WriteLine(Defines.msg["IDS_XYZREF16"], main_form.settings.latency);
                else sw.WriteLine(Defines.msg["IDS_XYZREF17"]);
            }
        }

        /// <summary>
        /// Exports a line to an EDT file.
        /// </summary>
        /// <param name="main_form">Program hook</param>
        /// <param name="layback">Layback calculator and corrector</param>
        /// <returns>Filename of EDT-file produced</returns>
        public string write2edt(frmMain main_form, Layback layback)
        {
            if (nodes.Count == 0) return "";
            if (filename == null) return "";

            // Naming follows write2xyz but targets projectPath\Edit with .edt. The header source
            // is projectPath\Raw\<fname>.RAW.
            string fname = Path.GetFileNameWithoutExtension(filename);
            //ファイル名を作る際に、正しい拡張子になるように修正
            if (Path.GetExtension(fname).Length > 7 && Path.GetExtension(fname).Substring(1, 7).Equals("channel")) fname = Path.GetFileNameWithoutExtension(fname);
            fname = Path.GetFileNameWithoutExtension(fname);
            string ext = Path.GetExtension(filename);


            string fn = main_form.settings.projectPath + @"\Edit\" + fname;
            if (main_form.segy.active_channel_index != 0) fn += ".channel" + main_form.segy.active_channel_index.ToString();
            fn += ext + ".edt";


            string rawname = main_form.settings.projectPath + @"\Raw\" + fname + ".RAW";
            // The range rule matches the XYZ export, but it is driven by the EDT border checkbox.
            int left = 0, right = main_form.segy.ntraces[main_form.settings.active_channel_index];
            if (main_form.frmSet.chkBorderEDT.Checked)
            {
                left = main_form.border.limits[0];
                right = main_form.border.limits[1];
            }

            StreamWriter sw = new StreamWriter(new FileStream(fn, FileMode.Create, FileAccess.Write));
            // This FTP line is written here, so FTP lines in the RAW file are skipped below. It is
            // not added to checksum, which starts from 0x235.
            sw.Write("FTP ALL 2\n");


            double[] X = null;
            double[] Y = null;
            bool LNB = false;
            int nLIN = 0, nPTS = 0;
            double Plx = 0, Ply = 0;
            UInt32 checksum = 0x235;
            // RAW lines up to EOH are copied verbatim, and their character codes are added to
            // checksum. Inside a block opened by LIN n, PTS lines fill X and Y from their first
            // two numbers, LBP sets Plx and Ply, and LNN closes the block.
            if (File.Exists(rawname))
            {
                foreach (string line in File.ReadLines(rawname))
                {
                    string[] s = line.Split(' ');
                    if (s[0].Equals("EOH", StringComparison.CurrentCultureIgnoreCase)) break;
                    else if (s[0].Equals("FTP", StringComparison.CurrentCultureIgnoreCase)) continue;
                    else
                    {
                        if (s[0].Equals("LIN", StringComparison.CurrentCultureIgnoreCase)) 
                        { 
                            nLIN = int.Parse(s[1]);
                            X = new double[nLIN];
                            Y = new double[nLIN];
                            LNB = true;
                        }
                        if (LNB)
                        {
                            if (s[0].Equals("PTS", StringComparison.CurrentCultureIgnoreCase)) 
                            {
                                X[nPTS] = double.Parse(s[1]);
                                Y[nPTS] = double.Parse(s[2]);
                                nPTS++;
                            }
                            else if (s[0].Equals("LBP", StringComparison.CurrentCultureIgnoreCase)) 
                            {
                                Plx = double.Parse(s[1]);
                                Ply = double.Parse(s[2]);
                            }
                            else if (s[0].Equals("LNN", StringComparison.CurrentCultureIgnoreCase)) LNB = false;
                        }
                        sw.Write(line + "\n");
                        foreach (char c in line) checksum += Convert.ToUInt32(c);
                    }
                }
            }
            else checksum = 0x235;

            //EDT must have LNR and LNB statements. If they do not exist in RAW file, we will make some in the EDT.
            if (X == null || nLIN < 2) 
            {
                // Builds a two-point line from the first and last trace positions, with the LBP
                // equal to the first point. The LIN, PTS, LBP and LNN lines are written and
                // checksummed like copied ones. X and Y take the lat and lon outputs, while the
                // PTS text uses lonh and lath.
                nLIN = 2;
                X = new double[2];
                Y = new double[2];
                string tmp = "LIN 2";
                sw.Write(tmp + "\n");
                foreach (char c in tmp) checksum += Convert.ToUInt32(c);
                double lat, lon, lath, lonh;
                main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, 0, Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[0], out lon, out lat, out lath, out lonh);
                tmp = string.Format("PTS {0} {1} 0.00", lonh, lath);
                string tmp2 = string.Format("LBP {0} {1} 0.00", lonh, lath);
                sw.Write(tmp + "\n");
                foreach (char c in tmp) checksum += Convert.ToUInt32(c);
                X[0] = lat;
                Y[0] = lon;
                Plx = lat;
                Ply = lon;
                int tnr = main_form.segy.traces.Length - 1;
                main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, tnr, Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[tnr], out lon, out lat, out lath, out lonh);
                tmp = string.Format("PTS {0} {1} 0.00", lonh, lath);
                sw.Write(tmp + "\n");
                foreach (char c in tmp) checksum += Convert.ToUInt32(c);
                X[1] = lat;
                Y[1] = lon;
                sw.Write(tmp2 + "\n");
                foreach (char c in tmp2) checksum += Convert.ToUInt32(c);
                tmp = "LNN " + Path.GetFileName(fn).ToUpper();
                sw.Write(tmp + "\n");
                foreach (char c in tmp) checksum += Convert.ToUInt32(c);
            }
            //Determine which end of the line this is
            if ((Plx - X[0]) * (Plx - X[0]) + (Ply - Y[0]) * (Ply - Y[0]) >
                (Plx - X[1]) * (Plx - X[1]) + (Ply - Y[1]) * (Ply - Y[1]))
            {
                // Reversing flips the whole polyline, so X[0] becomes the vertex nearer the LBP;
                // only the first two vertices are compared.
                Array.Reverse(X);
                Array.Reverse(Y);
            }
            //From here on, line starts from Plx, Ply and goes towards X[0], Y[0]

            //Calculate distance between line points
            double[] delta = new double[nLIN-1];
            // delta[k] is the length of the segment from vertex k to k+1; vertices (0,0), (3,4),
            // (3,10) give 5 and 6. nPTS is reused as the loop index.
            for (nPTS = 1; nPTS < nLIN; nPTS++) delta[nPTS-1] = Math.Sqrt((X[nPTS] - X[nPTS-1]) * (X[nPTS] - X[nPTS-1]) + (Y[nPTS] - Y[nPTS-1]) * (Y[nPTS] - Y[nPTS-1]));

            //Close the EDT header
            sw.Write("EOH " + checksum.ToString() + "\n");

            foreach (Point p in nodes)
            {
                if (p.X >= left && p.X <= right)
                {
                    double twtMs = main_form.segy.getDepthms(p.X, p.Y);
                    double lat, lon;
                    double X2, Y2;
                    double depth, isopach;
                    if (main_form.seabed.depth == null)
                    {
                        //海底面のデータがない場合は、外れ値を検知してそれより深い反射面を表層としてはじく使い方であっても、外れ値は含めてリフレクタの深さを計算する
                        depth = main_form.svp.ms2depth(twtMs, 1e99, main_form.tide, main_form.segy.getDate(p.X), main_form.geo);
                        isopach = 0;
                    }
                    else
                    {
                        depth = main_form.svp.ms2depth(twtMs, main_form.segy.getDepthms(p.X, main_form.seabed.depth[p.X]), main_form.tide,
                            main_form.segy.getDate(p.X), main_form.geo);
                        isopach = main_form.svp.ms2isopach(twtMs, main_form.segy.getDepthms(p.X, main_form.seabed.depth[p.X]), main_form.geo);
                    }
                    if (layback == null || !layback.isValid()) main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.settings.active_channel_index, p.X,
                            Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[p.X], out lon, out lat, out X2, out Y2);
                    else layback.doCorrection(main_form.vt.tracks, main_form.segy, p.X, out lon, out lat, main_form.geo,
                            main_form.settings.active_channel_index, out X2, out Y2);

                    double lsld = 0;
                    double lslg = 0;
                    // XYtoLL turns the X2, Y2 outputs into two angles in degrees, and each is
                    // rewritten as whole degrees × 100 plus minutes: 35.5 becomes 3530.0 and -35.5
                    // becomes -3530.0.
                    main_form.geo.XYtoLL(Y2, X2, ref lslg, ref lsld, true);
                    lslg = Math.Truncate(lslg) * 100 + (lslg - Math.Truncate(lslg)) * 60;
                    lsld = Math.Truncate(lsld) * 100 + (lsld - Math.Truncate(lsld)) * 60;

                    // SLM is the point's distance along the survey line from calcDBL, passed
                    // through Pos2WorkUnits.
                    double SLM = calcDBL(lat, lon, X, Y, delta);
                    main_form.geo.Pos2WorkUnits(ref SLM);
                    // Each record has 38 comma-separated fields ending in a comma, followed by a
                    // checksum. Mostly empty fields keep the column positions. Time parts are
                    // joined with ToString and no padding.
                    string stmp = string.Format("{0},{1},{2},{3},{4:F3},{5},{6},{7:F3},{8},{9},{10},{11},{12},{13},{14},{15},{16:0000.0000},{17:00000.0000},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29:.00},{30},{31},{32},{33},{34},{35},{36},{37},",
                        1, Y2, X2, main_form.segy.traces[p.X].hour.ToString() + ":" + main_form.segy.traces[p.X].min.ToString()
                        + ":" + main_form.segy.traces[p.X].sec.ToString() + "." + main_form.segy.traces[p.X].mils.ToString(),
                        depth, "", "", isopach, "", "", "", "", "", "", "", "", lslg, lsld, "", "", "", "", "", "", "", "", "", "",
                        "", SLM, "", "", "", "", "", "", "", "");
                    // Resetting to 0 makes each record's checksum the sum of that record's
                    // characters only, independent of the header value.
                    checksum = 0;
                    foreach (char c in stmp) checksum += Convert.ToUInt32(c);
                    stmp += checksum.ToString() + "\n";
                    sw.Write(stmp);
                }
            }

            sw.Close();
            // Returns the EDT path; an empty string means there were no points or no file name.
            return fn;
        }

        /// <summary>
        /// Returns how far along the polyline X, Y point P projects; l holds one length per
        /// segment, one fewer than the vertices. Each segment qualifies when P's projection,
        /// measured from both ends, falls strictly inside it, and the winner is the segment whose
        /// projection lies closest to one of its own ends. If none qualifies, the first or last
        /// segment is used, whichever end vertex P is nearer. The result sums the preceding lengths
        /// plus P's signed projection, so it can be negative or pass the end.
        /// </summary>
        public static double calcDBL(double Px, double Py,double []X, double []Y,double []l)
        {
            double dx, dy,nx,ny; 
            int ln = -1;
            double leastdelta = 1e99;
            double smallest;
            int i;
            for(i = 0; i < l.Length; i++)
            {
                dx = Px - X[i];
                dy = Py - Y[i];
                nx = (X[i + 1] - X[i]) / l[i];
                ny = (Y[i + 1] - Y[i]) / l[i];
                double d1 = dx * nx + dy * ny;

                dx = Px - X[i + 1];
                dy = Py - Y[i + 1];
                nx = -nx;
                ny = -ny;
                double d2 = dx * nx + dy * ny;

                // Example with vertices (0,0), (10,0), (20,0) and P = (15,3): segment 0 gives d1 =
                // 15, so P is not inside. Segment 1 gives d1 = d2 = 5, so ln = 1 and the result is
                // 10 + 5 = 15.
                if (d1 > 0 && d2 > 0 && d1 < l[i] && d2 < l[i])
                {
                    double d = Math.Min(d1, d2);
                    if (d < leastdelta)
                    {
                        ln = i;
                        leastdelta = d;
                    }
                }
            }

            //If we have found a suitable line section we calculate the shot cumulative distance
            if (ln == -1)
            {
                // With the same line, P = (-4,0) qualifies nowhere but is nearer (0,0), so segment
                // 0 is used and the result is -4.
                double e1 = (Px - X[0]) * (Px - X[0]) + (Py - Y[0]) * (Py - Y[0]);
                int last = X.Length - 1;
                double e2 = (Px - X[last]) * (Px - X[last]) + (Py - Y[last]) * (Py - Y[last]);
                if (e1 < e2) ln = 0;
                else ln = last - 1;
            }

            smallest = 0;
            for (i = 0; i < ln; i++)
                smallest += l[i];

            //ensure right orientation of points
            dx = Px - X[ln];
            dy = Py - Y[ln];
            nx = X[ln + 1] - X[ln];
            ny = Y[ln + 1] - Y[ln];
            // The direction is normalised from the vertices rather than taken from l.
            double length = Math.Sqrt(nx * nx + ny * ny);
            nx /= length;
            ny /= length;
            smallest += dx * nx + dy * ny;
            return smallest;
        }
    }
}
