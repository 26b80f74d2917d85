using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace DRAROVIO
{
    class Target
    {
        public class TGT
        {
            public string name;
            public double x_pos;
            public double y_pos;
            public double depth;
            public double latitude;
            public double longitude;
            public string time;
            public string date;
            public double distance;
            public double bearing;
            public int code;
            public int @event;
            public double quality;
            public string notes;
            public string extra;
            public double angle;
            public double isopach;
            public bool visibleDisplay;
            public bool visibleVT;
            public string segy_file;
            public int segy_tracenum;
            public int segy_depth;
            public long dbase_id;

            public TGT(string _name, double _x_pos, double _y_pos, double _depth, double _northing, double _easting, string _time, string _date, double _distance, double _bearing, int _code, int _event, double _quality, string _notes, string _extra, double _angle, long _dbase_id, double _isopach)
            {
                name = _name;
                x_pos = _x_pos;
                y_pos = _y_pos;
                depth = _depth;
                latitude = _northing;
                longitude = _easting;
                time = _time;
                date = _date;
                distance = _distance;
                bearing = _bearing;
                code = _code;
                @event = _event;
                quality = _quality;
                notes = _notes;
                extra = _extra;
                angle = _angle;
                dbase_id = _dbase_id;
                isopach = _isopach;
            }
            public TGT()
            {
                name = "";
                x_pos = 0.0;
                y_pos = 0.0;
                depth = 0.0;
                latitude = 0.0;
                longitude = 0.0;
                time = "";
                date = "";
                distance = 0.0;
                bearing = 0.0;
                code = 0;
                @event = 0;
                quality = 0.0;
                notes = "";
                extra = "";
                angle = 0.0;
                dbase_id = -1;
                isopach = 0.0;
            }
        };

        long gid;
        public List<TGT> targets { get; private set; }
        IntPtr db = IntPtr.Zero;
        string filename_lookup;

        /// <summary>
        /// Constructor to open project targets and load them into the target list
        /// </summary>
        /// <param name="geo">Geodesy object created when a project is opened</param>
        public Target(string projectPath, Geodesy geo)
        {
            // The lookup file lives at <project>\DRAROVIO\DRAROVIO.tlu.
            filename_lookup = projectPath + "\\DRAROVIO\\DRAROVIO.tlu";
            if (targets == null)
            {
                targets = new List<TGT>();
            }
            else
            {
                targets.Clear();
            }
            TestDLL td = new TestDLL();
            bool dllExists;
            // The native library is chosen by process bitness, because a 64-bit process cannot
            // load a 32-bit DLL and the reverse. Without it there is no database handle, and
            // targets stay empty.
            if (Environment.Is64BitProcess)
                dllExists = td.CheckDLLExists("cotargets64.dll");
            else
                dllExists = td.CheckDLLExists("cotargets32.dll");
            if (dllExists)
            {
                initDB();
                readfromdatabase(geo);
            }
        }

        /// <summary>
        /// The finalizer releases the native database handle, since nothing else in this class
        /// frees it.
        /// </summary>
        ~Target()
        {
            if (db != IntPtr.Zero)
            {
                coTargets.TGTDB_Destroy(db);
                db = IntPtr.Zero;
            }
        }

        private bool initDB()
        {
            // Any earlier handle is destroyed first, so calling this again does not leak the old
            // database.
            if (db != IntPtr.Zero)
            {
                coTargets.TGTDB_Destroy(db);
                db = IntPtr.Zero;
            }

            db = coTargets.TGTDB_Create();
            if (db == IntPtr.Zero)
                return false;
            coTargets.TGTDB_SetSource(db, "DRAROVIO");
            // gid receives the group that all DRAROVIO targets are added to and queried by.
            coTargets.TGTDB_AddGroup(db, "DRAROVIO", ref gid);

            return true;
        }

        /// <summary>
        /// Add a new target to list of targets
        /// </summary>
        /// <param name="tracks">A tracks object</param>
        /// <param name="segy">The SEG-Y object we are picking from</param>
        /// <param name="geo">The geodesy object being used</param>
        /// <param name="iso">Isopach value at targets position</param>
        /// <param name="visibleDisplay">If it is an existing target is it visible on the display</param>
        /// <param name="visibleVT">If it is an existing target is it visible on the VTBase</param>
        /// <param name="tracenum">The trace the target is aligned with</param>
        /// <param name="depthpos">The depth position of the target in the trace</param>
        /// <param name="filename">The file name of the SEGY file the target was originally picked on</param>
        /// <param name="layback">The layback object if we are using one, else null</param>
        /// <param name="channel">The channel from which the tracks position is calculated</param>
        public void AddTarget(Tracks tracks, ref SEGY segy, Geodesy geo, double iso, bool visibleDisplay, bool visibleVT, int tracenum, int depthpos, string filename, Layback layback, int channel, double depth)
        {
            targets.Add(new TGT());
            int n = targets.Count - 1;
            targets[n].visibleDisplay = true;
            targets[n].visibleVT = true;

            double p_lat, p_lon, p_X, p_Y;
            if (layback == null || !layback.isValid())
                geo.getLatLonInterp(tracks, channel, tracenum, Path.GetFileName(segy.fname), ref segy.traces[tracenum], out p_lat, out p_lon, out p_Y, out p_X);
            else
                layback.doCorrection(tracks, segy, tracenum, out p_lat, out p_lon, geo, channel, out p_Y, out p_X);

            targets[n].x_pos = p_X;
            targets[n].y_pos = p_Y;
            geo.XYtoLL(p_X, p_Y, ref targets[n].latitude, ref targets[n].longitude, false);
            // Trace timestamps store year and day of year. The date is built as 1 January plus
            // (day_of_yr - 1) days, so day 1 gives 1 January.
            DateTime d = new DateTime((int)segy.traces[tracenum].year, 1, 1, (int)segy.traces[tracenum].hour, (int)segy.traces[tracenum].min, (int)segy.traces[tracenum].sec).AddDays(segy.traces[tracenum].day_of_yr - 1);
            targets[n].time = String.Format("{0:HH:mm:ss}", d);
            targets[n].date = String.Format("{0:yyyy-MM-dd}", d);
            // A new target is named by its pick time, HH:mm:ss. The lookup file matches on name
            // plus X/Y, so two picks in the same second are told apart only by position.
            targets[n].name = targets[n].time;
            targets[n].depth = depth;

            targets[n].isopach = iso;
            targets[n].segy_file = filename;
            targets[n].segy_tracenum = tracenum;
            targets[n].segy_depth = depthpos;
            targets[n].dbase_id = -1;

            // The database entry is created first, so dbase_id is set before the lookup file is
            // rewritten.
            UpdateDatabase(geo, n, false, true);
            writeLUfile(geo);
        }

        /// <summary>
        /// Update the target(s) in the database to match the current state in the target list
        /// </summary>
        /// <param name="geo">Geodesy object to allow app to update database</param>
        /// <param name="n">Index of the target in the list</param>
        /// <param name="updateall">Select whether to update all targets in the database, or just one</param>
        /// <param name="newTarget">If this target is new we need to create a new database entry</param>
        public void UpdateDatabase(Geodesy geo, int n, bool updateall = false, bool newTarget = false)
        {
            if (db == IntPtr.Zero)
                return;

            int t1, t2;
            if (updateall)
            {
                t1 = 0; t2 = targets.Count;
            }
            else
            {
                t1 = n; t2 = n + 1;
            }

            for (int i = t1; i < t2; i++)
            {
                // If this is an existing point just update, else create new target
                if (newTarget || targets[i].dbase_id < 0)
                {
                    coTargets.TGTDB_AddTarget(db, targets[i].latitude, targets[i].longitude, targets[i].name, out targets[i].dbase_id);
                    // If creation fails, the whole update stops, including any targets still left
                    // in an update-all pass.
                    if (targets[i].dbase_id < 0)
                        return;

                    coTargets.TGTDB_AddToGroup(db, gid, targets[i].dbase_id);
                }

                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_NAME, targets[i].name);
                coTargets.TGTDB_FieldSetXY(db, targets[i].dbase_id, targets[i].x_pos, targets[i].y_pos);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_DEPTH, targets[i].depth);
                // The date and time are stored as one "yyyy-MM-dd HH:mm:ss" text field.
                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_ACQUIRED, targets[i].date + " " + targets[i].time);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_DISTANCE, targets[i].distance);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_BEARING, targets[i].bearing);
                coTargets.TGTDB_FieldSetInt(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_CODE, targets[i].code);
                coTargets.TGTDB_FieldSetInt(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_EVENT, targets[i].@event);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_QUALITY, targets[i].quality);
                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_NOTES, targets[i].notes);
                int vis = (targets[i].visibleDisplay ? 0x1 : 0) | (targets[i].visibleVT ? 0x2 : 0);
                string extraVis = (string.IsNullOrEmpty(targets[i].extra) ? "" : targets[i].extra + ";") + "visible:" + vis.ToString();
                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_SYMBOL, extraVis);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_ANGLE, targets[i].angle);
                coTargets.TGTDB_FieldSetDouble(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_DEPTH_BURIAL, targets[i].isopach);
                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_SRC_PROGRAM, "DRAROVIO");
                coTargets.TGTDB_FieldSetText(db, targets[i].dbase_id, coTargets.TargetField.TGTFLD_SRC_LINE, targets[i].segy_file);
            }
        }

        /// <summary>
        /// Delete a target from the list
        /// </summary>
        /// <param name="n">The index of the target to delete</param>
        /// <param name="geo">The geodesy object to allow app to update database</param>
        public void DelTarget(int n, Geodesy geo)
        {
            if (db != IntPtr.Zero)
            {
                coTargets.TGTDB_DeleteTarget(db, targets[n].dbase_id);
            }
            targets.RemoveAt(n);
            writeLUfile(geo);
        }

        /// <summary>
        /// Delete all targets from the list
        /// </summary>
        public void DelAllTargets()
        {
            if (db != IntPtr.Zero)
            {
                long[] IDs = new long[targets.Count];
                for (int i = 0; i < targets.Count; i++)
                {
                    IDs[i] = targets[i].dbase_id;
                }
                // The IDs are gathered into one array so that all targets are deleted in a single
                // native call.
                coTargets.TGTDB_DeleteTargetList(db, targets.Count, IDs);
            }
            targets.Clear();
            // The lookup file is rewritten even without a database. An empty list deletes the
            // file.
            writeLUfile(null);
        }

        /// <summary>
        /// Update a target's position
        /// </summary>
        /// <param name="tracks">The currently loaded tracks object</param>
        /// <param name="n">The index of the target being moved</param>
        /// <param name="segy">The SEGY object of the line the target was picked on</param>
        /// <param name="geo">The geodesy object to allow the program to update the database on move</param>
        /// <param name="iso">The isopach value at the new position</param>
        /// <param name="tracenum">The new trace position of the target</param>
        /// <param name="depthpos">The new depth position of the target</param>
        /// <param name="layback">The layback object if we are using one, else null</param>
        /// <param name="channel">The channel from which the tracks position is calculated</param>
        public void MoveTarget(Tracks tracks, int n, ref SEGY segy, Geodesy geo, double iso, int tracenum, int depthpos, Layback layback, int channel, double depth)
        {
            double p_lat, p_lon, p_X, p_Y;
            if (layback == null || !layback.isValid())
            {
                // The out arguments pass p_lon before p_lat, the reverse of AddTarget. Only X and
                // Y are used below, and latitude and longitude are worked out again from them.
                geo.getLatLonInterp(tracks, channel, tracenum, Path.GetFileName(segy.fname), ref segy.traces[tracenum], out p_lon, out p_lat, out p_Y, out p_X);
            }
            else
                layback.doCorrection(tracks, segy, tracenum, out p_lat, out p_lon, geo, channel, out p_Y, out p_X);

            targets[n].x_pos = p_X;
            targets[n].y_pos = p_Y;
            geo.XYtoLL(p_X, p_Y, ref targets[n].latitude, ref targets[n].longitude, false);
            // Trace timestamps store year and day of year. The date is built as 1 January plus
            // (day_of_yr - 1) days, so day 1 gives 1 January.
            DateTime d = new DateTime((int)segy.traces[tracenum].year, 1, 1, (int)segy.traces[tracenum].hour, (int)segy.traces[tracenum].min, (int)segy.traces[tracenum].sec).AddDays(segy.traces[tracenum].day_of_yr - 1);
            targets[n].time = String.Format("{0:HH:mm:ss}", d);
            targets[n].date = String.Format("{0:yyyy-MM-dd}", d);
            // The name is reset to the new time. Unlike AddTarget, nothing is written to the
            // database or to the lookup file here.
            targets[n].name = targets[n].time;
            targets[n].depth = depth;

            targets[n].isopach = iso;
            targets[n].segy_tracenum = tracenum;
            targets[n].segy_depth = depthpos;
        }

        /// <summary>
        /// Set the visibility of a target(s) on the display/c-scan/t-scan/vtbase
        /// </summary>
        /// <param name="n">The index of the target to set the visibility for</param>
        /// <param name="visibleDisplay">Whether it is to be displayed on the display</param>
        /// <param name="visibleVT">Whether it is to be displayed on the vtbase</param>
        /// <param name="geo">The geodesy object used to update the database</param>
        /// <param name="setAll">Select whether all targets should reflect these visibility settings</param>
        /// <param name="onlyDisplay">Only set the display visibility, do not set the VTBase visibility</param>
        /// <param name="onlyVT">Only set the VTBase visibility, do not set the display visibility</param>
        public void SetVisibility(int n, bool visibleDisplay, bool visibleVT, Geodesy geo, bool setAll = false, bool onlyDisplay = false, bool onlyVT = false)
        {
            if (!setAll)
            {
                if (!onlyVT)
                    targets[n].visibleDisplay = visibleDisplay;
                if (!onlyDisplay)
                    targets[n].visibleVT = visibleVT;
            }
            else
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    if (!onlyVT)
                        targets[i].visibleDisplay = visibleDisplay;
                    if (!onlyDisplay)
                        targets[i].visibleVT = visibleVT;
                }
            }
            UpdateDatabase(geo, n, setAll);
        }

        /// <summary>
        /// Find the nearest target to an X,Y position within a certain distance
        /// </summary>
        /// <param name="northing">The target Y position</param>
        /// <param name="easting">The target X position</param>
        /// <param name="dist">The distance of the found target from the X,Y position</param>
        /// <param name="distlimit">The maximum allowed distance from the target</param>
        /// <param name="onlyNoLookup">Flag if we only want targets that don't have an entry for where they were picked from</param>
        /// <returns>The index of the nearest target</returns>
        private int FindNearest(double northing, double easting, out double dist, bool onlyNoLookup)
        {
            // With no candidates the distance stays at 1e99 and index 0 is returned. Callers must
            // check the distance before using the index.
            if (targets.Count == 0)
            {
                dist = 1e99;
                return 0;
            }

            dist = 1e99; int min = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                // Assumes segy_file is never null. The TGT constructor leaves it unset, and it is
                // only filled by AddTarget, by the database read, or by the lookup file.
                if (onlyNoLookup && targets[i].segy_file.Length > 0)
                    continue;

                // This is the squared distance, with no square root, so a limit must be compared
                // against its square.
                double d = ((northing - targets[i].y_pos) * (northing - targets[i].y_pos) + (easting - targets[i].x_pos) * (easting - targets[i].x_pos));
                if (d < dist)
                {
                    dist = d;
                    min = i;
                }
            }
            return min;
        }

        /// <summary>
        /// Write targets to look-up file
        /// </summary>
        public void writeLUfile(Geodesy geo)
        {
            // If there are no targets we want to clear the targets from the file
            if (targets.Count == 0)
            {
                if (File.Exists(filename_lookup))
                    try
                    {
                        File.Delete(filename_lookup);
                    }
                    catch (IOException e)
                    {
                        Defines.MessageBox_Top(String.Format(Defines.msg["IDS_UNABLEDELETE"], e.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                return;
            }

            StreamWriter f = new StreamWriter(filename_lookup);
            foreach (TGT t in targets)
            {
                // Each line holds the quoted name, X and Y to two decimals, the quoted SEG-Y file,
                // the trace and the depth position. Quotes keep names and paths that contain
                // spaces as one field.
                string ss = String.Format("\"{0}\" {1:F2} {2:F2} \"{3}\" {4} {5}\n", t.name, t.x_pos, t.y_pos, t.segy_file, t.segy_tracenum, t.segy_depth);
                f.Write(ss);
            }
            f.Close();
        }

        /// <summary>
        /// Read targets from database
        /// </summary>
        private void readfromdatabase(Geodesy geo)
        {
            if (targets == null)
            {
                targets = new List<TGT>();
            }
            if (targets.Count != 0)
            {
                targets.Clear();
            }

            if (db == IntPtr.Zero)
                return;

            // Read in the segy lookup information as well
            string[] strings = null;
            if (File.Exists(filename_lookup))
            {
                try
                {
                    strings = File.ReadAllLines(filename_lookup);
                }
                catch (IOException ee)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_UNABLEREAD"], filename_lookup, ee.ToString()), Defines.msg["IDS_ERRORREAD"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                for (int i = 0; i < strings.Length; i++)
                {
                    // Spaces and tabs outside quotes become newlines, so each line splits into
                    // fields while quoted text stays whole. The quotes are then trimmed, and the
                    // line is stored back joined by newlines.
                    char[] s = strings[i].ToCharArray();
                    bool quote = false;
                    for (int j = 0; j < s.Length; j++)
                    {
                        if (s[j] == '\"')
                            quote = !quote;
                        if (!quote)
                        {
                            if (s[j] == ' ' || s[j] == '\t')
                                s[j] = '\n';
                        }
                    }
                    string[] tmp = (new string(s)).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k = 0; k < tmp.Length; k++)
                    {
                        tmp[k] = tmp[k].Trim(new char[] { '\"' });
                    }
                    strings[i] = String.Join("\n", tmp);
                }
            }

            IntPtr dbq = coTargets.TGTDB_QueryOpenByGroup(db, gid);
            long dbid = 0;
            while (coTargets.TGTDB_QueryNext(db, dbq, ref dbid))
            {
                DRAROVIO.Target.TGT tnew = new DRAROVIO.Target.TGT();
                coTargets.SLegacyTarget leg = new coTargets.SLegacyTarget();
                coTargets.TGTDB_QueryGetLegacy(db, dbq, ref leg, ref dbid);

                tnew.dbase_id = dbid;
                tnew.name = leg.Name;
                tnew.x_pos = leg.X;
                tnew.y_pos = leg.Y;
                tnew.latitude = leg.Latitude;
                tnew.longitude = leg.Longitude;
                tnew.depth = leg.Depth;
                tnew.time = leg.Time;
                tnew.date = leg.Date;
                tnew.distance = leg.Distance;
                tnew.bearing = leg.Bearing;
                tnew.code = leg.Code;
                tnew.@event = leg.Event;
                tnew.quality = leg.Quality;
                tnew.notes = leg.Notes;
                tnew.angle = leg.Angle;

                coTargets.TGTDB_FieldGetDouble(db, dbid, coTargets.TargetField.TGTFLD_DEPTH_BURIAL, ref tnew.isopach);
                StringBuilder sb = new StringBuilder(128);
                coTargets.TGTDB_FieldGetText(db, dbid, coTargets.TargetField.TGTFLD_SRC_LINE, sb, 128);
                tnew.segy_file = sb.ToString();

                // Visibility is packed into the extra text as "visible:" followed by one digit.
                // Bit 1 is display visibility and bit 2 is VTBase visibility. It may come after
                // user text and a ';'. Only the user text is kept in extra.
                if (leg.Extra.StartsWith("visible:"))
                {
                    int i;
                    if (Int32.TryParse(leg.Extra.Substring(8, 1), out i))
                    {
                        tnew.visibleDisplay = (i & 0x1) == 0x1;
                        tnew.visibleVT = (i & 0x2) == 0x2;
                    }
                    // With no digit, or an unreadable one, visibility keeps the TGT defaults,
                    // which are false.
                    tnew.extra = "";
                }
                else if (leg.Extra.IndexOf(";visible:") != -1)
                {
                    int p = leg.Extra.IndexOf(";visible:");
                    tnew.extra = leg.Extra.Substring(0, p);
                    int i;
                    if (Int32.TryParse(leg.Extra.Substring(p + 9, 1), out i))
                    {
                        tnew.visibleDisplay = (i & 0x1) == 0x1;
                        tnew.visibleVT = (i & 0x2) == 0x2;
                    }
                }
                else
                    tnew.extra = leg.Extra;

                if (strings != null)
                {
                    double _x, _y;
                    for (int i = 0; i < strings.Length; i++)
                    {
                        // Assumes at least six fields per line. A shorter line would throw when
                        // fields 1 to 5 are read.
                        string[] s = strings[i].Split(new char[] { '\n' });
                        double.TryParse(s[1], out _x);
                        double.TryParse(s[2], out _y);
                        // A lookup entry applies when the name matches exactly and X and Y each
                        // lie within 0.01. This allows for the two-decimal rounding in
                        // writeLUfile.
                        if (tnew.name.Equals(s[0]) && Math.Abs(tnew.x_pos - _x) < 0.01 && Math.Abs(tnew.y_pos - _y) < 0.01)
                        {
                            tnew.segy_file = s[3];
                            // If either trace or depth fails to parse, segy_file is cleared, which
                            // marks the target as having no source line.
                            if (!Int32.TryParse(s[4], out tnew.segy_tracenum))
                                tnew.segy_file = "";
                            else if (!Int32.TryParse(s[5], out tnew.segy_depth))
                                tnew.segy_file = "";
                        }
                    }
                }

                targets.Add(tnew);
            }
            coTargets.TGTDB_QueryClose(db, dbq);
        }

        /// <summary>
        /// Finds the trace indexes on this line whose computed position sits on an unlinked target.
        /// The trace indexes go in outbox and the matching target indexes go in outtargets, in the
        /// same order.
        /// </summary>
        public void MatchTargets(Tracks tracks, ref SEGY segy, Geodesy geo, out List<int> outbox, out List<int> outtargets, Layback layback, int channel)
        {
            outbox = new List<int>();
            outtargets = new List<int>();
            for (int i = 0; i < segy.traces.Length; i++)
            {
                double p_lat, p_lon, p_X, p_Y;
                if (layback == null || !layback.isValid())
                    geo.getLatLonInterp(tracks, channel, i, Path.GetFileName(segy.fname), ref segy.traces[i], out p_lat, out p_lon, out p_Y, out p_X);
                else
                    layback.doCorrection(tracks, segy, i, out p_lat, out p_lon, geo, channel, out p_Y, out p_X);

                double d;
                // Only targets with no recorded SEG-Y file take part in matching. Targets whose
                // source line is already known are skipped.
                int j = FindNearest(p_Y, p_X, out d, true);

                // FindNearest returns a squared distance, so this keeps traces within about 0.032
                // work units of a target. That only fits positions that were copied from a track
                // point, not picked freely.
                if (d < 0.001)
                {
                    outbox.Add(i);
                    outtargets.Add(j);
                }
            }

            // Clean up the targets, remove consecutive values
            if (outbox.Count > 0)
            {
                bool goagain = true;
                while (goagain)
                {
                    goagain = false;
                    int n = outbox.Count;
                    // Each entry is the jump from one matched trace to the next, so a value of 1
                    // marks two adjacent traces hitting the same spot.
                    int[] diff = new int[n - 1];
                    for (int j = 0; j < n - 1; j++)
                    {
                        diff[j] = outbox[j + 1] - outbox[j];
                    }
                    // Only the first run of adjacent matches is found on each pass; the loop runs
                    // again until no run is left.
                    int start = -1;
                    int length = 1;
                    for (int j = 0; j < n - 1; j++)
                    {
                        if (start >= 0)
                        {
                            if (diff[j] == 1)
                                length++;
                            else
                                break;
                        }
                        else
                        {
                            if (diff[j] == 1)
                                start = j;
                        }
                    }
                    if (start >= 0)
                    {
                        goagain = true;
                        // A run found at index start with length L covers entries start to
                        // start+L, so L+1 traces. Only the middle one, at offset L/2, is kept. For
                        // example, traces 10,11,12,13 give L=3 and keep offset 1, trace 11.
                        for (int j = 0; j <= length; j++)
                        {
                            if (j != length / 2)
                            {
                                // Entries are marked with -1 rather than removed, so the indexes
                                // stay valid while the run is scanned. Because a run is left with
                                // one entry, later passes cannot find it again.
                                outbox[start + j] = -1;
                                outtargets[start + j] = -1;
                            }
                        }
                    }
                }
                // The two lists are kept parallel, so the same -1 entries are dropped from both.
                outbox.RemoveAll(i => { return (i == -1); });
                outtargets.RemoveAll(i => { return (i == -1); });
            }
        }

        public void TargetLayback(Tracks tracks, Geodesy geo, Layback layback, int channel)
        {
            for (int n = 0; n < targets.Count; n++)
            {
                int tracenum = targets[n].segy_tracenum;

                // Targets with no source line cannot be repositioned from a track, so each one is
                // reported by its one-based number and skipped.
                if (targets[n].segy_file.Length == 0)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_TGTNOTFOUND"], n + 1), Defines.msg["IDS_ERRORLOCTGT"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }

                int i;
                for (i = 0; i < tracks.positions.Count; i++)
                {
                    // The stored SEG-Y name is compared with the track file name without its
                    // extension.
                    if (Path.GetFileName(targets[n].segy_file).Equals(Path.GetFileNameWithoutExtension(Path.GetFileName(tracks.positions[i].filename))))
                        break;
                }

                // There is no matching track...
                if (i == tracks.positions.Count)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_TGTNOTRACK"], n + 1, targets[n].segy_file), Defines.msg["IDS_ERRORLOCTGT"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }

                // The position is taken straight from the track at the stored trace on this
                // channel. That index must lie within the track arrays.
                double p_lon = tracks.positions[i].X[channel][tracenum];
                double p_lat = tracks.positions[i].Y[channel][tracenum];
                if (layback != null && layback.isValid())
                    layback.doCorrection(tracks.positions[i].Y[channel], tracks.positions[i].X[channel], tracenum, out p_lat, out p_lon, geo);

                // Set the target position to be the track position.
                double t_X = p_lon; double t_Y = p_lat;
                // Track positions are converted to work units before being stored, unlike the
                // other paths that receive X/Y from geodesy or layback.
                geo.Pos2WorkUnits(ref t_X); geo.Pos2WorkUnits(ref t_Y);
                targets[n].x_pos = t_X;
                targets[n].y_pos = t_Y;
                geo.XYtoLL(t_X, t_Y, ref targets[n].latitude, ref targets[n].longitude, false);
            }
            // After all moves, every target is pushed to the database, and targets without records
            // are created.
            UpdateDatabase(geo, 0, true);
        }
    }
}
