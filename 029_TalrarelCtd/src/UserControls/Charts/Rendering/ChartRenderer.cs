using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.UserControls.Charts.Colors;

namespace Talrarel.Ctd.UserControls.Charts.Rendering
{
    /// <summary>
    /// Draws the charted files of one chart: a line through each file's points in its chart
    /// colour, and the points themselves when samples are shown. Deleted samples are drawn grey.
    /// </summary>
    internal sealed class ChartRenderer : BitmapBasedGraph
    {
        private readonly ChartElementModel _chartElementModel;

        public ChartRenderer(ChartElementModel chartElementModel)
        {
            _chartElementModel = chartElementModel;
        }

        /// <summary>Draws again; with fitToView the chart is first zoomed to all points.</summary>
        public void ScheduleRefreshPlot(bool fitToView)
        {
            // Zooming needs an attached chart; without one the plot is only redrawn.
            if (fitToView && _chartElementModel.Chart != null)
            {
                var bounds = DataRect.Empty;
                foreach (var elements in _chartElementModel.GetCurrentFileGraphEleements())
                {
                    // Files with no points or an empty extent would otherwise distort the union.
                    if (elements.Points != null && !elements.DataRect.IsEmpty)
                        bounds.Union(elements.DataRect);
                }
                if (!bounds.IsEmpty)
                {
                    // A 5% margin on each side: x from 0 to 100 shows -5 to 105. The 1e-6 floor
                    // keeps a single point or a flat line from giving a zero-sized view.
                    double dx = Math.Max(bounds.Width * 0.05, 1e-6);
                    double dy = Math.Max(bounds.Height * 0.05, 1e-6);
                    _chartElementModel.Chart.Visible = new DataRect(bounds.XMin - dx, bounds.YMin - dy, bounds.Width + 2 * dx, bounds.Height + 2 * dy);
                }
            }
            UpdateVisualization();
        }

        protected override BitmapSource RenderFrame(DataRect visible, Rect output)
        {
            int pointSize = AppSettings.ChartsPointSize;
            bool showSamples = AppSettings.ChartsIsShowSamplesEnabled;
            // Rounded up so the bitmap covers fractional output sizes.
            using (var renderer = new BitmapRenderer((int)Math.Ceiling(output.Width), (int)Math.Ceiling(output.Height)))
            {
                foreach (var elements in _chartElementModel.GetCurrentFileGraphEleements())
                {
                    var points = elements.Points;
                    if (points == null || points.Length == 0)
                        continue;
                    // A negative index falls back to the first colour.
                    int colorIndex = elements.FileModel.ChartColorIndex < 0 ? 0 : elements.FileModel.ChartColorIndex;
                    var colors = FileColors.ChartColors[colorIndex];
                    using (var pen = new Pen(colors.Color, (float)AppSettings.ChartsLineWidth))
                    {
                        // GroupBy collects all points of one type across the whole file, keeping
                        // their order, and draws each type as one line. Deleted points are left
                        // out, so the line joins across them.
                        foreach (var run in points.GroupBy(p => p.PointType))
                        {
                            if (run.Key == ChartPointType.Deleted)
                                continue;
                            var screen = run.Select(p => ToScreen(p, visible, output)).ToArray();
                            // A polyline needs at least two points.
                            if (screen.Length > 1)
                                renderer.CheckCoordinatesAndDrawPolyline(pen, screen);
                        }
                    }
                    // With samples hidden, only spot samples and deleted points are drawn, so
                    // files with neither skip the point loop.
                    if (!showSamples && !points.Any(p => p.PointType == ChartPointType.SpotSample || p.PointType == ChartPointType.Deleted))
                        continue;
                    foreach (var point in points)
                    {
                        if (!showSamples && point.PointType != ChartPointType.SpotSample && point.PointType != ChartPointType.Deleted)
                            continue;
                        var p = ToScreen(point, visible, output);
                        var brush = point.PointType == ChartPointType.Deleted ? Brushes.Gray : colors.MapDrawingBrush;
                        // Spot samples are drawn three times larger: a point size of 4 gives 12.
                        float size = point.PointType == ChartPointType.SpotSample ? pointSize * 3 : pointSize;
                        // Points more than 1e6 pixels away are skipped, which keeps huge
                        // coordinates out of FillEllipse.
                        if (Math.Abs(p.X) < 1e6 && Math.Abs(p.Y) < 1e6)
                            renderer.Graphics.FillEllipse(brush, p.X - size / 2, p.Y - size / 2, size, size);
                    }
                }
                return renderer.ToBitmapSource();
            }
        }

        private static PointF ToScreen(ChartPoint point, DataRect visible, Rect output)
        {
            // Y is flipped so that YMin lands on the bottom edge. With visible X from 0 to 10 over
            // 200 pixels, X 5 maps to Left + 100.
            return new PointF((float)(output.Left + output.Width * (point.X - visible.XMin) / visible.Width),
                              (float)(output.Bottom - output.Height * (point.Y - visible.YMin) / visible.Height));
        }
    }
}
