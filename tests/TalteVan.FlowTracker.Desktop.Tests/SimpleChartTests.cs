/*
 * Two rendering tests draw chart controls through GraphicsX onto a 320×240 bitmap. The first gives
 * a point-measurement chart 609 one-second values and passes only if rendering finishes without
 * throwing. The second gives the diagnostics control a sample whose three beam SNR profiles are
 * all zero, then checks that a pixel on the plot's bottom line is black.
 */
using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Utilities;
using TalteVan.Units;
using TalteVan.UI.Controls;
using TalteVan.UI.Views.DataCollection.PointMeasurement;
using Xunit;

namespace TalteVan.FlowTracker.Desktop.Tests
{
    public class SimpleChartTests
    {
        [Fact]
        public void ALongPointMeasurementChartDraws()
        {
            // The point measurement chart's frame and a 609 s averaging time, one sample a second.
            var info = new SimpleChartDisplayInfo("Temperature", Measurements.Temperature, 3, 609);
            // Each value is 15 + (i % 7) / 10, so the series cycles 15.0, 15.1 … 15.6 and the
            // chart gets a small non-flat range to scale.
            for (int i = 0; i < 609; i++) info.Data.Append(new[] { 15 + i % 7 / 10.0 });
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = new GraphicsX(bitmap))
            {
                // There is no assertion: a throw while laying out or drawing all 609 points is the
                // only way this test fails.
                new SimpleChartControl(new Rectangle(3, 3, 233, 153), info).RenderToGraphics(graphics, Point.Empty);
            }
        }

        [Fact]
        public void AFlatDiagnosticsProfileIsDrawnAlongTheBottom()
        {
            // The probe out of the water: every beam's SNR profile is zero.
            var beams = Enumerable.Range(0, 3).Select(b => new DiagnosticsBeamData(new BeamStatistics(40, 0.1, 0), new double[47])).ToArray();
            // The 47 cell positions run from 0.02 in steps of 0.005 (0.02 to 0.25), one for each
            // zero in every beam's 47-element SNR profile.
            var sample = new DiagnosticsSample(DateTime.UtcNow, new AdvData(new XyzData(0, 0, 0), new BeamData(0, 0, 0), new BeamData(0, 0, 0)),
                new SensorData(20, 1480, 0, 12, new XyzData(0, 0, -1)), new BoundaryData(0.2, 1, 0.005), Enumerable.Range(0, 47).Select(i => 0.02 + 0.005 * i).ToArray(), beams);
            var control = new DiagnosticsControl();
            control.SetData(sample, null);
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = new GraphicsX(bitmap))
            {
                // With every SNR at zero, the profile line coincides with the frame's bottom, so a
                // black pixel is expected there.
                control.RenderToGraphics(graphics, Point.Empty);
                // The frame's plot area runs from x 114 to 231, its bottom line at y 193.
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(170, 193).ToArgb());
            }
        }
    }
}
