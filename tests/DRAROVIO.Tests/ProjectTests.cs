/*
 * Exercises whole projects on a Started fixture: creating and reopening them, moving between
 * lines, exporting XYZ and fence files, automatic settings, latency correction and line removal.
 * The assertions show the fixture's two lines, L1 with 50 traces and L2 with 40, with positions 10
 * m apart eastwards from 500000 m. Two tests work without the form: one checks how a line path is
 * stored in the settings file, and one writes a JSF file with WriteJsf and starts a new project
 * from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAROVIO;
using Xunit;

namespace DRAROVIO.Tests
{
    /// <summary>
    /// Project work through the main form's own handlers, behind the licence check.
    /// </summary>
    public class ProjectTests
    {
        [Fact]
        public void NewProjectOpenAgainAndSwitchLines()
        {
            using (var s = new Started())
            {
                // A new project opens on the first line with its bitmap drawn and no boxes
                // recorded.
                s.New();
                Assert.Empty(s.Boxes);
                Assert.Equal(s.Lines[0], s.Main.segy.fname);
                Assert.NotNull(s.Main.segy.offScreenBMP);
                // Handlers are invoked by name; the next line, L2, has 40 traces.
                s.Click("btnSEGYNext_Click");
                Assert.Equal(40, s.Main.segy.ntraces[0]);

                // A second fixture on the same folder opens the saved project, so the line list
                // must come back from disk; it starts again on the first line, with 50 traces.
                using (var o = new Started(s.Dir))
                {
                    o.Open();
                    Assert.Empty(o.Boxes);
                    Assert.Equal(s.Lines, o.Main.settings.SEGY_files);
                    Assert.Equal(50, o.Main.segy.ntraces[0]);
                    o.Click("btnSEGYNext_Click");
                    Assert.Equal(s.Lines[1], o.Main.segy.fname);
                    o.Click("btnSEGYPrev_Click");
                    Assert.Equal(s.Lines[0], o.Main.segy.fname);
                    Assert.Equal(new[] { 500000.0, 500010 }, o.Main.vt.tracks.positions[0].X[0].Take(2));
                }
            }
        }

        [Fact]
        public void ExportsXyzAndFenceOfTheCurrentLine()
        {
            using (var s = new Started())
            {
                s.New();
                s.Click("btnSEGYNext_Click");
                s.Seabed();
                // Passes the first export menu item as the sender to the depth export handler.
                s.Click("depthToolStripMenuItem_Click", s.Get<ToolStripMenuItem[]>("exportMenuItems")[0]);
                s.Click("exportFence_Click");

                // One box with this text is the only one expected across both exports.
                Assert.Equal(new[] { "Confirm export settings" }, s.Boxes);
                string[] rows = File.ReadAllLines(Path.Combine(s.Dir, "Sort", "L2.seabed.xyz"));
                // One row per trace of L2; row 39 lies at 500000 + 10 × 39 = 500390.
                Assert.Equal(40, rows.Length);
                Assert.StartsWith("500390.00,6000000.00,4.", rows[39]);
                using (var r = new BinaryReader(File.OpenRead(Path.Combine(s.Dir, "DRAROVIO", "L2.sgy.fence"))))
                {
                    // The file starts with two int32 values, 300 and 40, the second matching the
                    // trace count; a third int32 is read and skipped.
                    Assert.Equal(new[] { 300, 40 }, new[] { r.ReadInt32(), r.ReadInt32() });
                    r.ReadInt32();
                    // the 40 traces of L2 lie 10 m apart eastwards from 500000 m
                    var x = Enumerable.Range(0, 40).Select(i => r.ReadDouble()).OrderBy(v => v).ToArray();
                    Assert.Equal(Enumerable.Range(0, 40).Select(i => 500000.0 + 10 * i), x);
                }
                // The fence export selects only the current line in the settings list.
                Assert.Equal(new object[] { "L2.sgy" }, s.Main.frmSet.lstFenceFiles.SelectedItems.Cast<object>());
            }
        }

        [Fact]
        public void ExportsFenceOfAllLines()
        {
            using (var s = new Started())
            {
                s.New();
                s.Click("btnSEGYNext_Click");
                // Selects every line for the fence, and the current line still stays L2.
                s.Click("allLinesToolStripMenuItem_Click");

                Assert.Equal(new object[] { "L1.sgy", "L2.sgy" }, s.Main.frmSet.lstFenceFiles.SelectedItems.Cast<object>());
                Assert.Equal(s.Lines[1], s.Main.segy.fname);
            }
        }

        [Fact]
        public void AutoSettingsOverAllLines()
        {
            using (var s = new Started())
            {
                s.New();
                // Results are checked only after s.Idle returns.
                s.Main.BestFit();
                s.Idle();

                // A seabed file is expected for each line and rectified polarity is chosen, while
                // the view ends on the first line with its seabed loaded.
                Assert.True(File.Exists(Path.Combine(s.Dir, "DRAROVIO", "L1.sgy.seabed")));
                Assert.True(File.Exists(Path.Combine(s.Dir, "DRAROVIO", "L2.sgy.seabed")));
                Assert.True(s.Main.frmSet.rdoPolarityRectified.Checked);
                Assert.Equal(s.Lines[0], s.Main.segy.fname);
                Assert.NotNull(s.Main.seabed.depth);
            }
        }

        [Fact]
        public void LatencyCorrectionReloadsTheProject()
        {
            using (var s = new Started())
            {
                s.New();
                s.Click("btnSEGYNext_Click");
                // Sets a latency of 1 on L2 before the correction reloads the project.
                s.Main.frmSet.txtLatency.Text = "1";
                s.Main.LatencyCorrect();
                s.Idle();

                // Settings read fresh from the project file hold the latency, which shows it was
                // saved.
                Assert.Equal(1.0, new Settings(20, Path.Combine(s.Dir, "DRAROVIO.xml")).latency);
                // The view comes back on L2; trace 20, which would otherwise lie at 500000 + 10 ×
                // 20 = 500200, is expected at 500190.
                Assert.Equal(s.Lines[1], s.Main.segy.fname);
                // A second late at 10 m a second: each trace sits where the ship was 10 m before.
                Assert.Equal(500190.0, s.Main.vt.tracks.positions[1].X[0][20], 3);
            }
        }

        [Fact]
        public void RemovesTheCurrentLine()
        {
            using (var s = new Started())
            {
                s.New();
                // Removes the current line, L1, from the saved list; the view moves to L2 with its
                // 40 traces.
                s.Click("btnRemoveFile_Click");

                Assert.Equal(new[] { s.Lines[1] }, new Settings(20, Path.Combine(s.Dir, "DRAROVIO.xml")).SEGY_files);
                Assert.Equal(s.Lines[1], s.Main.segy.fname);
                Assert.Equal(40, s.Main.segy.ntraces[0]);
            }
        }

        [Fact]
        public void LineInSiblingFolderWithProjectNamePrefixStaysAbsolute()
        {
            string root = Path.Combine(Path.GetTempPath(), "drarovio-" + Guid.NewGuid().ToString("N"));
            // P2 begins with the project folder's name, P, but lies beside that folder rather than
            // inside it.
            string project = Path.Combine(root, "P"), line = Path.Combine(root, "P2", "a.sgy");
            Directory.CreateDirectory(project);
            try
            {
                string xml = Path.Combine(project, "DRAROVIO.xml");
                var settings = new Settings(20, xml, project);
                settings.SEGY_files.Add(line);
                settings.WriteSettings();

                // The path must read back unchanged, as the absolute path.
                Assert.Equal(new[] { line }, new Settings(20, xml).SEGY_files);
            }
            finally
            {
                // Deletes both folders recursively, even when the assertion fails.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void NewProjectFromJsfLine()
        {
            using (var s = new Started())
            {
                string jsf = Path.Combine(s.Dir, "Raw", "J1.jsf");
                // Six pings of 200 samples; New is given the raw JSF file instead of a SEG-Y line.
                WriteJsf(jsf, 6, 200);
                s.New(jsf);

                Assert.Empty(s.Boxes);
                Assert.Equal(new[] { 6 }, s.Main.segy.ntraces);
                Assert.Equal(200, s.Main.segy.maxsamps);
                // Sample 80 holds the pair (3, 4), whose magnitude, sqrt(9 + 16), is 5.
                Assert.Equal(5.0, s.Main.segy.getValue(2, 80, true));
                // An X of 500000000 mm plus 10000 mm a ping gives 500000 m and 500010 m.
                Assert.Equal(new[] { 500000.0, 500010 }, s.Main.vt.tracks.positions[0].X[0].Take(2));
            }
        }

        /// <summary>
        /// JSF as the program's reader takes it: 16-byte message headers (marker 0x1601, type 80,
        /// subsystem 0, size) each followed by a sonar message of 240 bytes and int16 sample pairs
        /// (format 1, magnitude; the pair (3, 4) at sample 80, (0, 1) elsewhere), ping number at
        /// 8, X/Y in mm at 80/84 (units 1 at 88), sample count at 114, interval in ns at 116,
        /// year and day at 156/158 and the milliseconds of the day at 200. Pings are a second and
        /// 10 m apart.
        /// </summary>
        static void WriteJsf(string path, int pings, int samples)
        {
            using (var w = new BinaryWriter(File.Create(path)))
                for (int t = 0; t < pings; t++)
                {
                    // 240 bytes of sonar header plus 4 bytes, two int16, a sample; 200 samples
                    // make 1040 bytes.
                    var m = new byte[240 + 4 * samples];
                    BitConverter.GetBytes(t + 1).CopyTo(m, 8);
                    BitConverter.GetBytes((short)1).CopyTo(m, 34);
                    // 500000000 mm is 500000 m, and each ping adds 10000 mm, or 10 m.
                    BitConverter.GetBytes(500000000 + 10000 * t).CopyTo(m, 80);
                    BitConverter.GetBytes(600000000).CopyTo(m, 84);
                    BitConverter.GetBytes((short)1).CopyTo(m, 88);
                    BitConverter.GetBytes((ushort)samples).CopyTo(m, 114);
                    // 50000 ns, or 50 µs a sample.
                    BitConverter.GetBytes((ushort)50000).CopyTo(m, 116);
                    BitConverter.GetBytes((short)2020).CopyTo(m, 156);
                    BitConverter.GetBytes((short)100).CopyTo(m, 158);
                    // 43200000 ms is noon, and each ping comes one second later.
                    BitConverter.GetBytes(43200000 + 1000 * t).CopyTo(m, 200);
                    for (int i = 0; i < samples; i++)
                    {
                        BitConverter.GetBytes((short)(i == 80 ? 3 : 0)).CopyTo(m, 240 + 4 * i);
                        BitConverter.GetBytes((short)(i == 80 ? 4 : 1)).CopyTo(m, 242 + 4 * i);
                    }
                    // The 16-byte message header: marker, a zero int16, type 80, four bytes of
                    // which the last is the ping index, a zero int16 and the size of the message
                    // that follows, 2 + 2 + 2 + 4 + 2 + 4 = 16.
                    w.Write((short)0x1601);
                    w.Write((short)0);
                    w.Write((short)80);
                    w.Write((byte)0);
                    w.Write((byte)0);
                    w.Write((byte)0);
                    w.Write((byte)t);
                    w.Write((short)0);
                    w.Write((uint)m.Length);
                    w.Write(m);
                }
        }
    }
}
