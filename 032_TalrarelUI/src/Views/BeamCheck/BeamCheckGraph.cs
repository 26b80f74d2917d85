/*
 * Renders the beam-check profile plot as a bitmap, with one colored line per beam showing either
 * SNR or amplitude per cell (x) against cosine-scaled range (y). The constructor fixes the content
 * bounds once, from the view model's limits for the chosen variable. RenderFrame reads BeamData
 * from the view model on every call, so new data shows on the next redraw. Dashed vertical
 * noise-level lines are drawn only on the amplitude path, because the SNR path ends its beam
 * iteration with continue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using TalteVan.UI.Controls.D3Charting;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using PointF = System.Drawing.PointF;
using Talrarel.Globals;
using System.Windows.Threading;
using Unity;
using Talrarel.BusinessLogic.Devices;
using System.Windows.Media;
using Talrarel.Globals.Localization;



namespace Talrarel.UI.Views.BeamCheck
{
    public sealed class BeamCheckGraph : CustomGraphBase
    {
        /// <summary>
        /// Supplies the axis limits at construction, and the beam data and noise levels at each
        /// render.
        /// </summary>
        private readonly BeamCheckViewModel _viewModel;
        private int _multiplier;
        private int _offset;
        /// <summary>
        /// Selects both the x-axis limits in the constructor and the plotting branch in
        /// RenderFrame.
        /// </summary>
        private BeamCheckXAxis _profileVariable;

        public BeamCheckGraph(BeamCheckViewModel viewModel, BeamCheckXAxis profileVariable)
        {
            _viewModel = viewModel;
            _profileVariable = profileVariable;
            // The y extent of the plot is 6.0 base units converted to the current display depth
            // units.
            var maximumBeamRange = PresentationConstants.DisplayUnits.DepthUnits.ConvertFromBaseUnit(6.0);
            var maxSnr = _viewModel.MaxSnr;
            var minSnr = _viewModel.MinSnr;
            _multiplier = 10;
            _offset = 10;
            // Amplitude mode uses the amplitude limits and every other mode uses the SNR limits,
            // so min and max always come from the same pair.
            if (profileVariable == BeamCheckXAxis.Amplitude)
            {
                maxSnr = _viewModel.MaxAmp;
                minSnr = _viewModel.MinAmp;
            }
            else
            {
                maxSnr = _viewModel.MaxSnr;
                minSnr = _viewModel.MinSnr;
            }
            // Caps the x maximum at 1000 and also replaces a negative maximum with 1000, so 1500
            // becomes 1000 and -5 becomes 1000, while 800 is kept.
            if (maxSnr > 1000)
            {
                maxSnr = 1000;
            }
            if (maxSnr < 0)
            {
                maxSnr = 1000;
            }
            // DataRect takes x, y, width and height, so the width maxSnr - minSnr makes x run from minSnr to maxSnr.
            SetValue(Viewport2D.ContentBoundsProperty, new DataRect(minSnr, 0, maxSnr - minSnr, maximumBeamRange));
        }

        protected override BitmapSource RenderFrame(DataRect dataRect, Rect outputRect)
        {
            // A target area of 1 pixel or less in either dimension returns a blank image instead
            // of creating a renderer.
            if (outputRect.Width <= 1 || outputRect.Height <= 1)
            {
                return NewBlankImage();
            }
            var beamRelatedViewData = _viewModel.BeamData;
            // With no beam data yet there is nothing to draw, so a blank frame is returned.
            if (beamRelatedViewData == null) return NewBlankImage();


            // Ceiling rounds fractional sizes up so the bitmap covers the whole output area, for
            // example 300.2 pixels becomes 301.
            using (var bitmapRenderer = new BitmapRenderer((int)Math.Ceiling(outputRect.Width), (int)Math.Ceiling(outputRect.Height)))
            {
                // The beam index also selects the line color, and null beam entries are skipped
                // without using up a color.
                for (var beamIndex = 0; beamIndex < beamRelatedViewData.Length; beamIndex++)
                {
                    var beamData = beamRelatedViewData[beamIndex];
                    if (beamData != null)
                    {
                        // Each cell's y value is cos(angle)·(RangeOffset + RangeScale·index); for
                        // an angle of 0.5 rad (cos ≈ 0.8776), offset 0.2, scale 0.1 and cell 3,
                        // that gives 0.8776·0.5 ≈ 0.439.
                        var cosBeamAngle = Math.Cos(beamData.BeamAngle);
                        var cosineOffset = cosBeamAngle * beamData.RangeOffset;
                        var cosineScale = cosBeamAngle * beamData.RangeScale;
                        var dbScale = beamData.CountsToDbScale;
                        var dbOffset = beamData.CountsToDbOffset;
                        // PresentationConstants.BeamColors needs an entry for every beam index
                        // that holds data.
                        var adjustedBeamColor = Color.FromArgb(PresentationConstants.BeamColors[beamIndex].ToArgb());
                        // In SNR mode each cell value is converted with (value +
                        // dbOffset)·dbScale/10 before plotting, so value 100 with offset -20 and
                        // scale 0.5 plots at 80·0.5/10 = 4.
                        if (_profileVariable == BeamCheckXAxis.SNR)
                        {
                            using (var snrPen = new Pen(adjustedBeamColor, 2) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
                            {
                                bitmapRenderer.CheckCoordinatesAndDrawPolyline(
                                    snrPen,
                                    beamData.CellAmplitudes.Select(
                                        (snr, index) => DataToPixelCoordinates((snr + dbOffset)*dbScale/10,
                                                                                cosineOffset
                                                                                        +
                                                                                        (cosineScale*
                                                                                         index), dataRect,
                                                                                outputRect)
                                        ).ToArray());
                            }
                            // Skips the noise lines below, so they never appear in SNR mode.
                            continue;
                        }
                        else
                        {
                            // In amplitude mode the raw cell values are plotted directly on x,
                            // with no dB conversion.
                            using (var snrPen = new Pen(adjustedBeamColor, 2) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
                            {
                                bitmapRenderer.CheckCoordinatesAndDrawPolyline(
                                    snrPen,
                                    beamData.CellAmplitudes.Select(
                                        (amplitude, index) => DataToPixelCoordinates(amplitude,
                                                                                cosineOffset
                                                                                        +
                                                                                        (cosineScale*
                                                                                         index), dataRect,
                                                                                outputRect)).ToArray());
                            }
                        }



                        // Each noise level is drawn as a dashed vertical line spanning the visible
                        // y range, at x equal to that noise value, colored like beams 1 to 4 and
                        // then a fifth color for the vertical beam.
                        var noiseColor = Color.FromArgb(PresentationConstants.BeamColors[0].ToArgb());

                        var noisePen = new Pen(noiseColor, 1.5f);
                        // GDI+ dash lengths are multiples of the pen width, so this gives
                        // 7.5-pixel dashes and 4.5-pixel gaps at width 1.5.
                        noisePen.DashPattern = new float[] { 5, 3 };
                        bitmapRenderer.Graphics.
                            DrawLine(noisePen, DataToPixelCoordinates(_viewModel.NoiseBeam1, dataRect.YMin, dataRect, outputRect), 
                                              DataToPixelCoordinates(_viewModel.NoiseBeam1, dataRect.YMax, dataRect, outputRect));
                                              
                        noisePen.Color = Color.FromArgb(PresentationConstants.BeamColors[1].ToArgb());
                        bitmapRenderer.Graphics.
                            DrawLine(noisePen, DataToPixelCoordinates(_viewModel.NoiseBeam2, dataRect.YMin, dataRect, outputRect),
                                              DataToPixelCoordinates(_viewModel.NoiseBeam2, dataRect.YMax, dataRect, outputRect));
                        noisePen.Color = Color.FromArgb(PresentationConstants.BeamColors[2].ToArgb());
                        bitmapRenderer.Graphics.
                            DrawLine(noisePen, DataToPixelCoordinates(_viewModel.NoiseBeam3, dataRect.YMin, dataRect, outputRect), 
                                              DataToPixelCoordinates(_viewModel.NoiseBeam3, dataRect.YMax, dataRect, outputRect));
                        noisePen.Color = Color.FromArgb(PresentationConstants.BeamColors[3].ToArgb());
                        bitmapRenderer.Graphics.
                            DrawLine(noisePen, DataToPixelCoordinates(_viewModel.NoiseBeam4, dataRect.YMin, dataRect, outputRect), 
                                              DataToPixelCoordinates(_viewModel.NoiseBeam4, dataRect.YMax, dataRect, outputRect));

                        noisePen.Color = Color.FromArgb(PresentationConstants.BeamColors[4].ToArgb());
                        bitmapRenderer.Graphics.
                           DrawLine(noisePen, DataToPixelCoordinates(_viewModel.NoiseVb, dataRect.YMin, dataRect, outputRect), 
                                             DataToPixelCoordinates(_viewModel.NoiseVb, dataRect.YMax, dataRect, outputRect));
                        // This pen is created outside a using block, so it is disposed explicitly
                        // here.
                        noisePen.Dispose();
                    }
                }
                // Converts the GDI+ drawing into the WPF image that the chart displays.
                return bitmapRenderer.ToBitmapSource();
            }
        }
    }
}
