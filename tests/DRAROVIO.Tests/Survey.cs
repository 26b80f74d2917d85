using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using DRAROVIO;

namespace DRAROVIO.Tests
{
    /// <summary>
    /// A project folder (the host runtime's setting points at it) with the main form's parts
    /// joined as the program joins them after its start, and SEG-Y lines written into Raw.
    /// </summary>
    sealed class Survey : IDisposable
    {
        public readonly string Dir;
        public readonly frmMain Main;

        public Survey()
        {
            Dir = Path.Combine(Path.GetTempPath(), "drarovio-" + Guid.NewGuid().ToString("N"));
            foreach (string sub in new[] { "Raw", "DRAROVIO", "Sort", "Edit" })
                Directory.CreateDirectory(Path.Combine(Dir, sub));
            Environment.SetEnvironmentVariable("CORTL_PROJECT_DIR", Dir);
            Main = new frmMain();
            Main.vt = new frmTracks(Main, Main.NREFLECTORS);
            Main.frmSet = new frmSettings(Main);
            Main.settings = new Settings(Main.NREFLECTORS, Path.Combine(Dir, "DRAROVIO.xml"), Dir);
            Main.geo = new Geodesy();
            File.WriteAllText(Path.Combine(Dir, "survey32.ini"), "[Geodesy]\nProjId=3\nScale=0.9996\nFEast=500000\n");
            Main.geo.LoadSurveyINIFile(Dir);
        }

        /// <summary>
        /// Writes a big-endian SEG-Y line of IEEE floats (format 5, or signed bytes with format 8),
        /// 50 µs samples, one trace a second, traces 10 m apart eastwards; sample(trace, index)
        /// gives the amplitudes.
        /// </summary>
        public string WriteSegy(string name, int traces, int samples, Func<int, int, float> sample, short format = 5)
        {
            string path = Path.Combine(Dir, "Raw", name);
            WriteFile(path, traces, samples, sample, format);
            Main.settings.SEGY_files.Add(path);
            Main.settings.use_nav_from.Add(0);
            Main.settings.raw_nav_device.Add(-1);
            return path;
        }

        public static void WriteFile(string path, int traces, int samples, Func<int, int, float> sample, short format = 5)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[3200]);
                var bin = new byte[400];
                Put16(bin, 24, format);
                w.Write(bin);
                for (int t = 0; t < traces; t++)
                {
                    var h = new byte[240];
                    Put32(h, 0, t + 1);
                    Put32(h, 24, 1);
                    Put16(h, 70, -100);
                    Put32(h, 72, (500000 + 10 * t) * 100);
                    Put32(h, 76, 6000000 * 100);
                    Put16(h, 88, 1);
                    Put16(h, 114, (short)samples);
                    Put16(h, 116, 50);
                    Put16(h, 156, 2020);
                    Put16(h, 158, 100);
                    Put16(h, 160, 12);
                    Put16(h, 162, 0);
                    Put16(h, 164, (short)t);
                    w.Write(h);
                    for (int s = 0; s < samples; s++)
                        if (format == 8)
                            w.Write((sbyte)sample(t, s));
                        else
                            w.Write(BitConverter.GetBytes(sample(t, s)).Reverse().ToArray());
                }
            }
        }

        /// <summary>
        /// Reads the line as the program's read worker does and makes it the current line.
        /// </summary>
        public SEGY Read(string path)
        {
            var segy = new SEGY(Main.settings.projectPath, path, 0, -1);
            segy.readSEGY(new BackgroundWorker { WorkerReportsProgress = true }, Main);
            Main.segy = segy;
            return segy;
        }

        /// <summary>
        /// Builds the track view's positions of all lines and the line's seabed store, as loading
        /// a project does.
        /// </summary>
        public void LoadTracks()
        {
            Main.vt.initTracks(Main.settings, new System.Windows.Forms.ToolStripStatusLabel());
            Main.seabed = new Seabed(Main.settings.projectPath, Main.segy.fname, 0);
        }

        static void Put16(byte[] b, int at, short v) { BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v)).CopyTo(b, at); }
        static void Put32(byte[] b, int at, int v) { BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v)).CopyTo(b, at); }

        public void Dispose()
        {
            Main.vt.Dispose();
            Main.frmSet.Dispose();
            Main.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
