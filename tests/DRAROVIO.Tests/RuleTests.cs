/*
 * Runs end-to-end checks of the survey program through the Survey and Started helpers, which
 * provide a working directory and the main object. The tests write synthetic SEG-Y lines and raw
 * navigation logs, load them, and check the results: EDT track files, interpolated positions,
 * target records, seabed picks and a border-limited XYZ export. The expected numbers fit traces
 * one second apart from 12:00:00 and, without raw navigation, 10 m apart from easting 500000.
 */
using System;
using System.IO;
using System.Linq;
using DRAROVIO;
using Xunit;

namespace DRAROVIO.Tests
{
    public class RuleTests
    {
        [Fact]
        public void LicenceCheckRefusesWithoutDongle()
        {
            using (var s = new Survey())
            {
                // The dongle library is there, so the refusal is the check's own.
                Assert.True(new TestDLL().CheckDLLExists("nps64.dll"));
                // The licence check must refuse when no dongle answers, even though its library is
                // present.
                Assert.False(new Hardlock().Check());
            }
        }

        [Fact]
        public void ExportedEdtReadsBackAsTrack()
        {
            using (var s = new Survey())
            {
                // Five traces. The value function returns 1000 at index 200 and 1 everywhere else.
                var segy = s.Read(s.WriteSegy("line1.sgy", 5, 400, (t, i) => i == 200 ? 1000 : 1));
                s.LoadTracks();
                var line = new Line(1, 200, s.Dir, segy.fname, 0, s.Main.settings, 0);
                // Adds a second point at trace 3, which is why the file holds two records.
                line.AddPoint(3, 200);
                string edt = line.write2edt(s.Main, null);

                var all = new All();
                all.OpenRead(edt);
                all.ReadHeader();
                Assert.Equal(2, all.version);
                Assert.Equal(2, all.rec_count);
                double time = 0, easting = 0, northing = 0;
                all.ReadRecord(ref time, ref easting, ref northing);
                all.ReadRecord(ref time, ref easting, ref northing);
                all.CloseRead();
                // The second record is trace 3: 43200 + 3 = 43203 s and 500000 + 3 × 10 = 500030
                // east.
                Assert.Equal(new[] { 43203.0, 500030, 6000000 }, new[] { time, easting, northing });
            }
        }

        [Fact]
        public void NavigationFromRawLoggerPositions()
        {
            using (var s = new Survey())
            {
                string segy = s.WriteSegy("line1.sgy", 4, 100, (t, i) => 1f);
                // The logger's device 2 fixes every 2 s from 12:00:00, moving 20 m a fix.
                File.WriteAllLines(Path.Combine(s.Dir, "Raw", "line1.raw"), new[] { "FTP NEW 2", "DEV 2 4 \"Navigation\"", "EOH" }
                    .Concat(Enumerable.Range(0, 4).Select(k => string.Format("POS 2 {0} {1} 7000000", 43200 + 2 * k, 700000 + 20 * k))));
                s.Main.settings.use_nav_from[0] = (int)Navigation.USE_NAV_FROM.RAW;
                s.Read(segy);
                s.LoadTracks();

                // Fixes 2 s and 20 m apart give 10 m per one-second trace: 700000, 700010, 700020
                // and 700030.
                Assert.Equal(new[] { 700000.0, 700010, 700020, 700030 }, s.Main.vt.tracks.positions[0].X[0]);
                // The navigation device number is taken from the log, here 2.
                Assert.Equal(2, s.Main.settings.raw_nav_device[0]);
            }
        }

        [Fact]
        public void NavigationFromRawLoggerAcrossMidnight()
        {
            using (var s = new Survey())
            {
                string segy = s.WriteSegy("line1.sgy", 5, 100, (t, i) => 1f);
                // The traces are timed 23:59:58 to 00:00:02, one a second (hour, minute and
                // second at header bytes 160 to 165).
                using (var f = File.OpenWrite(segy))
                    for (int t = 0; t < 5; t++)
                    {
                        // Seconds of day wrap at 86400, giving 86398, 86399, 0, 1 and 2.
                        int sec = (86398 + t) % 86400;
                        // 3600 = 3200 + 400 bytes of SEG-Y file headers. Each trace is a 240-byte
                        // header plus 100 four-byte samples, 640 bytes in all.
                        f.Seek(3600 + t * 640 + 160, SeekOrigin.Begin);
                        // Hour, minute and second are written as big-endian 16-bit values.
                        foreach (int v in new[] { sec / 3600, sec / 60 % 60, sec % 60 })
                            f.Write(new[] { (byte)(v >> 8), (byte)v }, 0, 2);
                    }
                // Fixes every 2 s from 23:59:56, moving 20 m a fix; the logger's clock restarts at
                // midnight.
                File.WriteAllLines(Path.Combine(s.Dir, "Raw", "line1.raw"), new[] { "FTP NEW 2", "DEV 2 4 \"Navigation\"", "EOH" }
                    .Concat(Enumerable.Range(0, 5).Select(k => string.Format("POS 2 {0} {1} 7000000", (86396 + 2 * k) % 86400, 700000 + 20 * k))));
                // The fixes are at 86396, 86398, 0, 2 and 4 s, with the wrap after 86398.
                s.Main.settings.use_nav_from[0] = (int)Navigation.USE_NAV_FROM.RAW;
                s.Read(segy);
                s.LoadTracks();

                // Trace 0 at 23:59:58 is 2 s after the first fix, so it sits at 700020. Crossing
                // midnight still adds 10 m a second, up to 700060 at 00:00:02.
                Assert.Equal(new[] { 700020.0, 700030, 700040, 700050, 700060 }, s.Main.vt.tracks.positions[0].X[0]);
            }
        }

        [Fact]
        public void TargetsPersistInTheTargetDatabase()
        {
            using (var s = new Survey())
            {
                var segy = s.Read(s.WriteSegy("line1.sgy", 5, 400, (t, i) => 1f));
                s.LoadTracks();
                // The target is named from trace 2's time, 12:00:02, at easting 500020, with depth
                // 7.5 and isopach 1.5.
                new Target(s.Dir, s.Main.geo).AddTarget(s.Main.vt.tracks, ref segy, s.Main.geo, 1.5, true, true, 2, 100, "line1.sgy", null, 0, 7.5);

                // A new Target reading the same directory finds the entry, so it was written to
                // disk.
                var t = new Target(s.Dir, s.Main.geo).targets.Single();
                Assert.Equal(new object[] { "12:00:02", "2020-04-09", "line1.sgy", 7.5, 1.5, 500020.0 },
                    new object[] { t.name, t.date, t.segy_file, t.depth, t.isopach, t.x_pos });
            }
        }

        [Fact]
        public void SavedSeabedSurvivesReloadingTheLine()
        {
            using (var s = new Started())
            {
                s.New();
                s.Main.frmSet.chkFilterSeabed.Checked = true;
                // Picks the seabed with the seabed filter switched on.
                s.Seabed();
                int[] picks = s.Main.seabed.depth;
                s.Main.ReloadSEGY();
                s.Idle();

                // The picks made before reloading must come back unchanged after the reload.
                Assert.Equal(picks, s.Main.seabed.depth);
            }
        }

        [Fact]
        public void BorderLimitsTracesAndXyzExport()
        {
            using (var s = new Started())
            {
                // Around the first half of line 1 (eastings 500000 to 500240).
                string bdr = Path.Combine(s.Dir, "half.bdr");
                // A rectangle from easting 499995 to 500245, wide in northing, so only easting
                // limits traces.
                File.WriteAllLines(bdr, new[] { "499995 5999000", "500245 5999000", "500245 6001000", "499995 6001000" });
                s.New();
                s.Main.border = new Border();
                Assert.True(s.Main.border.init(bdr, s.Main));
                s.Main.ReloadSEGY();
                s.Idle();
                s.Seabed();
                s.Main.frmSet.chkBorderXYZ.Checked = true;
                s.Click("depthToolStripMenuItem_Click", s.Get<System.Windows.Forms.ToolStripMenuItem[]>("exportMenuItems")[0]);

                // At 10 m a trace, trace 24 sits at 500240 and trace 25 at 500250, outside 500245.
                Assert.Equal(new[] { 0, 24 }, s.Main.border.limits);
                // The first comma-separated column of the exported seabed file is the easting.
                var east = File.ReadAllLines(Path.Combine(s.Dir, "Sort", "L1.seabed.xyz")).Select(r => double.Parse(r.Split(',')[0])).ToArray();
                Assert.Equal(500000.0, east.First());
                // The last exported easting must stay inside the border's trace range.
                Assert.InRange(east.Last(), 500230.0, 500240.0);
            }
        }
    }
}
