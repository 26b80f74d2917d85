/*
 * Tests how DRAROVIO reads and processes survey lines, on synthetic data made inside a Survey. It
 * covers SEG-Y reading in several formats and with an extended text header, reflector picks
 * exported as XYZ, a sound speed profile read under a comma-decimal locale, seabed detection,
 * time-varied gain, band-pass filtering, and saving and loading of settings. Most tests write a
 * SEG-Y file whose sample values come from a function of trace and sample index, so each expected
 * value can be worked out from that function. The configuration test goes through the main form's
 * settings controls.
 */
using System;
using System.IO;
using System.Linq;
using DRAROVIO;
using Xunit;

namespace DRAROVIO.Tests
{
    public class LineProcessingTests
    {
        [Fact]
        public void ReadsSegyLineWithSeveralTraces()
        {
            using (var s = new Survey())
            {
                // Five traces of 400 samples with value 100 t + i, so trace 2, sample 37 reads
                // 237.
                var segy = s.Read(s.WriteSegy("line1.sgy", 5, 400, (t, i) => 100 * t + i));

                Assert.Equal(new[] { 5 }, segy.ntraces.ToArray());
                Assert.Equal(400, segy.maxsamps);
                Assert.Equal(5, segy.data_type);
                // A Nyquist frequency of 10000 Hz means sampling at 20 kHz, or 50 µs a sample.
                Assert.Equal(10000, segy.Nyquist);
                Assert.Equal(237.0, segy.getValue(2, 37, true, 0));
                Assert.Equal(3, segy.traces[3].sec);
            }
        }
    
        [Fact]
        public void ReadsSegyWithExtendedTextHeader()
        {
            using (var s = new Survey())
            {
                string path = s.WriteSegy("line1.sgy", 5, 400, (t, i) => 100 * t + i);
                // One extended textual header ended by its stanza; byte 304 of the binary header
                // is -1, read up to the stanza.
                byte[] b = File.ReadAllBytes(path);
                // 3504 is the 3200-byte textual header plus 304; two 0xFF bytes give -1 in 16
                // bits.
                b[3504] = b[3505] = 0xFF;
                byte[] ext = System.Text.Encoding.ASCII.GetBytes("((SEG: EndText))".PadRight(3200));
                // 3600 is the textual header plus the 400-byte binary header, so the 3200-byte
                // block goes in front of the first trace; the reader must step over it to find the
                // same traces.
                File.WriteAllBytes(path, b.Take(3600).Concat(ext).Concat(b.Skip(3600)).ToArray());
                var segy = s.Read(path);

                Assert.Equal(new[] { 5 }, segy.ntraces.ToArray());
                Assert.Equal(237.0, segy.getValue(2, 37, true, 0));
            }
        }

        [Fact]
        public void ReadsSegyOfSignedBytes()
        {
            using (var s = new Survey())
            {
                // Format 8 with values i - 50 over 100 samples: sample 37 gives -13, and the
                // minimum, -50, is at sample 0.
                var segy = s.Read(s.WriteSegy("line1.sgy", 3, 100, (t, i) => i - 50, 8));

                Assert.Equal(8, segy.data_type);
                Assert.Equal(-13.0, segy.getValue(1, 37, true, 0));
                Assert.Equal(-50.0, segy.minval[0]);
            }
        }
    
        [Fact]
        public void PicksReflectorAndExportsXyz()
        {
            using (var s = new Survey())
            {
                // Every sample is 1 except a peak of 1000 at sample 200 on each trace.
                var segy = s.Read(s.WriteSegy("line1.sgy", 5, 400, (t, i) => i == 200 ? 1000 : 1));
                s.LoadTracks();
                // Clicks on reflector 1 at trace 1 and trace 3, sample 200 (10 ms two-way time).
                var line = new Line(1, 200, s.Dir, segy.fname, 0, s.Main.settings, 0);
                line.AddPoint(3, 200);
                // Writes reflector 1 of this line to Sort/line1.reflector1.xyz under the survey
                // folder, which is read back below.
                line.write2xyz(s.Main, 1, null);

                string[] rows = File.ReadAllLines(Path.Combine(s.Dir, "Sort", "line1.reflector1.xyz"));
                // Trace 1 lies at 500010 and trace 3 at 500030, 10 m apart a trace; 7.50 m is what
                // the 5 ms one-way time of sample 200 gives at 1500 m/s.
                Assert.Equal(new[] { "500010.00,6000000.00,7.50", "500030.00,6000000.00,7.50" }, rows);
            }
        }
    
        [Fact]
        public void ReadsSoundSpeedProfileUnderCommaLocale()
        {
            // Saved so the thread's culture can be put back in finally, whatever readFile does.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            using (var s = new Survey())
            {
                // Depth then speed a line, with decimal points. 20 ms two-way is 10 ms one-way:
                // 1 ms down to 1.5 m, then 9 ms at 1500 m/s, 15 m in all.
                string path = Path.Combine(s.Dir, "profile.svp");
                // A header line, then two depth and speed pairs written with decimal points.
                File.WriteAllText(path, "FTP NEW\r\n1.5 1500.0\r\n30 1500.0\r\n");
                var svp = new SVP();
                // de-DE uses a comma as its decimal separator, so readFile passes only if it reads
                // these numbers regardless of the current culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    Assert.True(svp.readFile(path, s.Main.geo));
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Equal(15.0, svp.ms2depth(20, 1e10, s.Main.tide, DateTime.Now, s.Main.geo), 6);
            }
        }

        [Fact]
        public void DetectsSeabedOnSyntheticTraces()
        {
            using (var s = new Survey())
            {
                // The seabed echo deepens by 4 samples a trace, from sample 120; weak noise above.
                // The pick is the first sample where the echo falls again.
                var segy = s.Read(s.WriteSegy("line1.sgy", 6, 400, (t, i) =>
                    i == 120 + 4 * t ? 900f : i == 121 + 4 * t ? 500f : (i % 7) - 3f));
                var seabed = new Seabed(s.Dir, segy.fname, 0);
                seabed.calcSeabed(ref segy, 1.0, 0, false);

                Assert.Equal(new[] { 121, 125, 129, 133, 137, 141 }, seabed.depth);
            }
        }

        [Fact]
        public void AppliesExponentialTvgGain()
        {
            using (var s = new Survey())
            {
                // Exponential TVG with exponent 2 and gain 4, set on the settings form before
                // TVG.generate runs.
                s.Main.frmSet.rdoTVGExponential.Checked = true;
                s.Main.frmSet.nudTVGExp.Value = 2;
                s.Main.frmSet.nudTVGGain.Value = 4;
                // Three traces of 201 constant samples of 10, so sample 200 sits at x = 1 and
                // sample 100 at x = 0.5.
                var segy = s.Read(s.WriteSegy("line1.sgy", 3, 201, (t, i) => 10f));
                double[] gain;
                new TVG().generate(s.Main, segy.maxsamps, out gain);
                segy.setTVG1(gain);

                // The added gain rises from 0 to the set 4 as (e^(2x) - 1) / (e^2 - 1) over the
                // trace; samples are multiplied by 1 + gain, as in the image.
                Assert.Equal(50.0, segy.getValue(1, 200), 6);
                // At x = 0.5 the added gain is 4 (e - 1) / (e^2 - 1), and 10 (1 + gain) gives this
                // value; at x = 1 the gain is 4, which gave 10 × 5 = 50 above.
                Assert.Equal(10 + 40 * (Math.E - 1) / (Math.E * Math.E - 1), segy.getValue(1, 100), 6);
                // With the third argument true, the unscaled sample, 10, comes back.
                Assert.Equal(10.0, segy.getValue(1, 100, true));
            }
        }

        [Fact]
        public void BandPassFilterKeepsTheBandOnly()
        {
            using (var s = new Survey())
            {
                // About 1 kHz plus 8 kHz at 20 kHz sampling (25 and 205 cycles a 512-sample
                // trace); the pass band is 0.5 to 2 kHz.
                Func<int, double> low = i => 100 * Math.Sin(2 * Math.PI * 25 * i / 512.0);
                // At 20 kHz, 25 cycles in 512 samples is about 977 Hz, inside the pass band, and
                // 205 cycles is about 8008 Hz, outside it.
                var segy = s.Read(s.WriteSegy("line1.sgy", 2, 512, (t, i) => (float)(low(i) + 100 * Math.Sin(2 * Math.PI * 205 * i / 512.0))));
                segy.filter_data(true, 500, 2000, 1.0, new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true });

                // Checks samples 100 to 396 in steps of 37, away from the ends of the trace,
                // against the low tone with both values rounded to whole units.
                for (int i = 100; i < 400; i += 37)
                    Assert.Equal(low(i), segy.getValue(1, i, true), 0);
            }
        }

        [Fact]
        public void SavesAndLoadsConfiguration()
        {
            // Unique config path in the temp folder, deleted at the end of the test.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            using (var s = new Survey())
            {
                var set = s.Main.frmSet;
                // The isopach lists are filled before each Load, so indices such as 4 below fall
                // within their items.
                Isopach(set);
                var config = new Configuration();
                Line tvg;
                // Loads the defaults first; the returned line is not used.
                config.Load(s.Main, set, s.Main.vt, new frmFence(s.Main), out tvg);
                set.nudZoomX.Value = 2.5m;
                set.cmbCTable.SelectedIndex = 3;
                set.txtLow.Text = "1.5";
                set.chkTVG.Checked = true;
                // Two isopach rows; the second gets a 'to' index of 4 and a transparency of 40.
                set.AddIsopachControls(2);
                set.isopach_controls[1].to.SelectedIndex = 4;
                set.isopach_controls[1].transparency_value.Value = 40;
                // the main view's event markers and the track view's targets are separate settings
                set.chkShowTargets.Checked = false;
                // Update copies the controls into the configuration before it is written.
                config.Update(s.Main, set, s.Main.vt, new frmFence(s.Main), null);
                config.WriteToFile(file);
            }
            // A second survey starts with fresh forms, so the values checked below can only come
            // from the file.
            using (var s = new Survey())
            {
                var set = s.Main.frmSet;
                Isopach(set);
                var config = new Configuration();
                config.ReadFromFile(file);
                Line tvg;
                config.Load(s.Main, set, s.Main.vt, new frmFence(s.Main), out tvg);

                Assert.Equal(2.5m, set.nudZoomX.Value);
                Assert.Equal(3, set.cmbCTable.SelectedIndex);
                Assert.Equal("1.5", set.txtLow.Text);
                Assert.True(set.chkTVG.Checked);
                Assert.Equal(2, set.isopach_controls.Count);
                Assert.Equal(4, set.isopach_controls[1].to.SelectedIndex);
                Assert.Equal(40, set.isopach_controls[1].transparency_value.Value);
                // Event markers were never changed and read back checked, while the cleared
                // show-targets setting is restored unchecked.
                Assert.True(set.chkEventMarkers.Checked);
                Assert.False(set.chkShowTargets.Checked);
            }
            File.Delete(file);
        }

        /// <summary>
        /// The isopach lists as the main form's start fills them: seabed, then the reflectors.
        /// </summary>
        static void Isopach(frmSettings set)
        {
            // Both lists get "Seabed" followed by "Reflector 1" to "Reflector 20", 21 items in
            // all.
            foreach (var cmb in new[] { set.cmbIsopachPolygonFrom, set.cmbIsopachPolygonTo })
            {
                cmb.Items.Add("Seabed");
                for (int i = 0; i < 20; i++)
                    cmb.Items.Add("Reflector " + (i + 1));
            }
            // From selects the seabed, and to selects reflector 1.
            set.cmbIsopachPolygonFrom.SelectedIndex = 0;
            set.cmbIsopachPolygonTo.SelectedIndex = 1;
        }
    }
}
