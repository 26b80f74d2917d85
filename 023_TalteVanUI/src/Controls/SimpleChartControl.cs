/*
 * Draws a small line chart from a SimpleChartDisplayInfo: y labels at grid values picked by
 * GenerateGridLines, evenly spaced bottom labels, a bottom and a left axis, then each visible data
 * line. DrawingPoint maps samples to pixels and marks NaN samples with the InvalidDrawingYValue
 * sentinel. TransformForIndex buckets heights by the step ssm and marks skipped indexes with the
 * same sentinel. ExtractValidSections then splits each line at sentinels, and only runs of two or
 * more points are drawn as polylines; a line with a single valid sample gets a short dash instead.
 */
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Controls
{
    public class SimpleChartControl : Control
    {
        /// <summary>
        /// Y sentinel for points that must not be drawn; it is kept out of bucket sums and breaks
        /// lines into separate sections.
        /// </summary>
        private const int InvalidDrawingYValue = Int32.MinValue;
        private readonly SimpleChartDisplayInfo _info;

        public SimpleChartControl(Rectangle frame, SimpleChartDisplayInfo info) : base(frame)
        {
            _info = info;
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            // All drawing is placed relative to the frame's top-left corner, moved by the caller's
            // offset.
            var context = new DrawContext(graphics, new Point(Frame.Left + offset.X, Frame.Top + offset.Y));
            context.DisableAntiAliasingMode();

            var min = _info.DataMinimumValue;
            var max = _info.DataMaximumValue;

            // A positive-infinity bound stops rendering before anything is drawn.
            if (double.IsPositiveInfinity(min) || double.IsPositiveInfinity(max))
            {
                return;
            }

            var origin = context.CurrentOrigin();

            // With the default chart height of 147, the label panel is 147 / 8 = 18 px.
            var bottomLabelPanelHeight = Frame.Height / 8;

            // draw y labels
            var yGridLines = GenerateGridLines(_info.DataMinimumValue, _info.DataMaximumValue);
            // Grid values come from DataMinimumValue and DataMaximumValue, but their positions are
            // scaled by DataMinimum and DataMaximum.
            var minRange = _info.DataMinimum;
            var maxRange = _info.DataMaximum;
            // For height 147, dataHeight is 147 - 294 / 8 = 111, so a value's y is origin.Y + 121
            // minus its scaled height: the minimum lands at origin.Y + 121 and the maximum at
            // origin.Y + 10.
            int dataHeight = Frame.Height - (2 * Frame.Height / 8);
            foreach (var gridLine in yGridLines)
            {
                // Each label is centred vertically on its grid value's y, left-aligned in a band
                // the full frame width, and shown with one decimal.
                var y = origin.Y + Frame.Height - bottomLabelPanelHeight - 8 - (int)Math.Round(((gridLine - minRange) * dataHeight) / (maxRange - minRange));

                context.DrawString(gridLine.ToString("F1"),
                    UIResources.Fonts.TinyArial,
                    _info.LabelColor,
                    new Rectangle(origin.X, y - UIResources.Fonts.TinyArial.Height / 2, Frame.Width, UIResources.Fonts.TinyArial.Height), 
                    UIResources.Strings.Empty, 
                    System.Drawing.StringAlignment.Near, 
                    System.Drawing.StringAlignment.Near);
            }

            // cache the current visibility of each line so that visibility doesn't change in the middle of drawing
            var lineVisibilityCached = _info.LineVisibility;

            // draw the bottom labels
            if (_info.BottomLabels != null)
            {
                // Labels share the frame width less a 20 px margin on each side; for a 313 px
                // frame and 7 labels, each slot is 273 / 7 = 39 px wide and starts at X + 20 + 39
                // * i.
                var sampleSpacing = (Frame.Width - 40) / (double)_info.BottomLabels.Length;
                var labelRect = new Rectangle(
                    origin.X + 20,
                    origin.Y + Frame.Height - bottomLabelPanelHeight,
                    Frame.Width - 40,
                    bottomLabelPanelHeight);
                for (int i = 0; i < _info.BottomLabels.Length; i++)
                {
                    context.DrawString(
                        _info.BottomLabels[i],
                        UIResources.Fonts.TinyArial,
                        _info.LabelColor,
                        new Rectangle(
                            (int)Math.Round(labelRect.X + i * sampleSpacing),
                            labelRect.Y,
                            (int)Math.Round(labelRect.Width / (double)_info.BottomLabels.Length),
                            labelRect.Height), 
                            UIResources.Strings.Empty, 
                            System.Drawing.StringAlignment.Center, 
                            System.Drawing.StringAlignment.Center, 
                            true);
                }
            }

            // draw the bottom axis of the diagram
            context.DrawLine(origin.X, origin.Y + Frame.Height - bottomLabelPanelHeight, origin.X + Frame.Width, origin.Y + Frame.Height - bottomLabelPanelHeight, _info.AxisColor);

            // draw left value axis
            context.DrawLine(origin.X + 1, origin.Y, origin.X + 1, origin.Y + Frame.Height, _info.AxisColor);

            // draw data
            if (_info.DataLines != null)
            {
                // Every sample is kept while the samples fit the frame's columns; with more, they
                // are averaged in steps.
                var ssm = Math.Max(1.0, Math.Ceiling(_info.DataLines[0].Values.Length / (double)(Frame.Width - 30)));

                // ssm comes from the first line's length and is shared by all lines; a 313 px
                // frame gives 283 columns, so 600 samples give ceil(600 / 283) = 3 and 200 samples
                // give 1.
                for (int liIndex = 0; liIndex < _info.DataLines.Length; liIndex++)
                {
                    var v = _info.DataLines[liIndex].Values;

                    // A hidden line yields no values, the same as an all-NaN line, so it is
                    // skipped below; the visibility test is per line, not per sample.
                    var visibleValues = v.Where((double el, int ix) => !Double.IsNaN(v[ix]) && lineVisibilityCached.IsElementVisible(liIndex));

                    if (visibleValues.Count() < 2)
                    {
                        if (visibleValues.Count() == 1)
                        {
                            // With exactly one non-NaN value, IndexOf finds its position, because
                            // every other entry is NaN and cannot equal it.
                            var index = v.ToList().IndexOf(visibleValues.First());
                            DrawDataPoint(dataHeight, bottomLabelPanelHeight, context, origin, minRange, maxRange, liIndex, v, ssm, index);

                            continue; 
                        }

                        continue;
                    }
                    
                    System.Drawing.Point[] allPoints = CreatePoints(dataHeight, bottomLabelPanelHeight, context, origin, minRange, maxRange, liIndex, v, ssm);
                    

                    // Sections of one point cannot form a line and are dropped by the filter
                    // below.
                    var sections = ExtractValidSections(allPoints);
                    foreach (var section in sections.Where(section => section.Length > 1))
                    {
                        context.DrawLines(section, _info.DataLines[liIndex].Color);
                    }
                }
            }

            context.EnableAntiAliasingMode();
        }

        /// <summary>
        /// Maps every sample to a pixel point, then runs each point through TransformForIndex using
        /// bucket arrays private to this call, so accumulated heights never mix between lines.
        /// </summary>
        private System.Drawing.Point[] CreatePoints(int dataHeight, int bottomLabelPanelHeight, DrawContext context, Point origin, double minRange, double maxRange, int liIndex, double[] v, double ssm)
        {
            var points = Enumerable.Range(0, v.Length)
                .Select(ix => DrawingPoint(dataHeight, bottomLabelPanelHeight, origin, minRange, maxRange, liIndex, v, ix))
                .ToArray();

            // Bucket count is capped at the frame width less 30, at most one bucket per pixel
            // column, plus one for the last index, which ix / ssm can round up to.
            int ptCount = Math.Min(Frame.Width - 30, points.Count()) + 1;

            // Sums are long, so adding many int Y values does not wrap at the int range.
            long[] ts = new long[ptCount];
            int[] counts = new int[ptCount];

            for (int i = 0; i < ptCount; i++)
            {
                ts[i] = 0;
                counts[i] = 0;
            }

            // ToArray runs the transforms in index order; each result depends on what earlier
            // indexes have already added to the bucket.
            var allPoints = points.Select((System.Drawing.Point pt, Int32 ix) => TransformForIndex(ts, ix, pt, ssm, context, counts)).ToArray();
            return allPoints;
        }

        /// <summary>
        /// Draws a lone sample as a 7 px horizontal dash centred on its point; with freshly zeroed
        /// buckets, the transform returns the point's own Y when the index is a multiple of ssm.
        /// </summary>
        private void DrawDataPoint(int dataHeight, int bottomLabelPanelHeight, DrawContext context, Point origin, double minRange, double maxRange, int liIndex, double[] v, double ssm, int index)
        {
            var point = DrawingPoint(dataHeight, bottomLabelPanelHeight, origin, minRange, maxRange, liIndex, v, index);

            // These bucket arrays are sized from the first line's sample count, not from v.
            int ptCount = Math.Min(Frame.Width - 30, _info.DataLines[0].Values.Count()) + 1;
            long[] ts = new long[ptCount];
            int[] counts = new int[ptCount];
            var pt = TransformForIndex(ts, index, point, ssm, context, counts);
            context.DrawLine(pt.X - 3, pt.Y, pt.X + 3, pt.Y, _info.DataLines[liIndex].Color);
        }

        /// <summary>
        /// Each index sits 4 px right of the previous one, starting 3 px inside the frame; y uses
        /// the same scale as the grid labels, and NaN yields the sentinel.
        /// </summary>
        private System.Drawing.Point DrawingPoint(int dataHeight, int bottomLabelPanelHeight, Point origin, double minRange, double maxRange, int liIndex, double[] v, int ix)
        {
            var drawingY = double.IsNaN(v[ix]) ? InvalidDrawingYValue : 
                    origin.Y + Frame.Height - bottomLabelPanelHeight - 8 - 
                        (int)Math.Round(((v[ix] - minRange) * dataHeight) / (maxRange - minRange));
            var p = new System.Drawing.Point(origin.X + 3 + (int)Math.Round(ix * 4.0), drawingY);
            return p;
        }

        /// <summary>
        /// Returns runs of consecutive valid points, dropping sentinels and never adding empty
        /// runs; for A, invalid, B, C, invalid, invalid, D it returns [A], [B, C], [D]. When no
        /// point is invalid, the input array itself is the single section.
        /// </summary>
        private static System.Drawing.Point[][] ExtractValidSections(Point[] allPoints)
        {
            if (allPoints.All(p => p.Y != InvalidDrawingYValue))
            {
                return new[] { allPoints };
            }

            var result = new List<System.Drawing.Point[]>();
            var pointsInCurrentSection = new List<System.Drawing.Point>();
            foreach (var p in allPoints)
            {
                if (p.Y != InvalidDrawingYValue)
                {
                    pointsInCurrentSection.Add(p);
                }
                else if (pointsInCurrentSection.Any())
                {
                    result.Add(pointsInCurrentSection.ToArray());
                    pointsInCurrentSection.Clear();
                }
            }

            if (pointsInCurrentSection.Any())
            {
                result.Add(pointsInCurrentSection.ToArray());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Adds a valid point's height into its bucket; only indexes that are multiples of ssm
        /// return the bucket average, the rest are marked invalid and split the line.
        /// </summary>
        System.Drawing.Point TransformForIndex(long[] ts, Int32 ix, System.Drawing.Point pt, double ssm, DrawContext context, int[] counts)
        {
            // Rounding ix / ssm reaches at most the extra last bucket the callers add; ssm of
            // zero gives infinity or NaN here.
            var roundIndex = (int)Math.Round((double)ix / ssm);

            if (pt.Y != InvalidDrawingYValue)
            {
                ts[roundIndex] += pt.Y;
                ++counts[roundIndex];
            }

            // With ssm 3, ix 0 goes to bucket 0 and returns itself; ix 1 joins bucket 0 and ix 2
            // starts bucket 1, both returning invalid; ix 3 joins bucket 1 and returns the average
            // of ix 2 and 3. A returned value covers only what the bucket held so far. With ssm 1,
            // each index has its own bucket and keeps its own Y.
            if (ix % ssm != 0.0)
            {
                return new System.Drawing.Point(pt.X, InvalidDrawingYValue);
            }

            // Long division truncates the average toward zero, so heights 40 and 45 give 42.
            var ty = ts[roundIndex];

            // A bucket that held no valid point stays invalid.
            return new System.Drawing.Point(pt.X, counts[roundIndex] == 0 ? InvalidDrawingYValue : (int)(ty / counts[roundIndex]));
        }

        /// <summary>
        /// Scales both bounds down by powers of ten until each magnitude is at most 10, picks a
        /// step in those units, then scales the lines back. For 0 to 250: mult is 2, the bounds
        /// become 0 and 2.5, and the step grows 0.1, 0.2, 0.3 until 2.5 / 0.3 is at most 10, giving
        /// 0, 30, 60 up to 240. The upper bound itself is excluded.
        /// </summary>
        private double[] GenerateGridLines(double min, double max)
        {
            var mult = 0.0;
            var mn = Math.Abs(min);
            var mx = Math.Abs(max);
            while (mn > 10.0 || mx > 10.0)
            {
                mn /= 10.0;
                mx /= 10.0;
                ++mult;
            }

            var powerOfTen = Math.Pow(10.0, mult);
            // Bounds are rounded to one decimal in scaled units, so the first line can differ
            // slightly from min.
            var minNew = Math.Round(min / powerOfTen, 1);
            var maxNew = Math.Round(max / powerOfTen, 1);

            var span = maxNew - minNew;
            double incr = 0.0;
            // A zero or negative span leaves the step at 0; minNew is then not below maxNew, so
            // the loop adds nothing and the result is empty.
            if (span > 0.0)
            {
                if (span < 2.0)
                {
                    incr = 0.1;
                }
                else
                {
                    // The first pass divides by zero, giving infinity, so at least one 0.1 step is
                    // added; the loop ends on the smallest tenth step giving at most 10 intervals,
                    // up to floating-point drift.
                    while (!(span / incr <= 10.0))
                    {
                        incr += 0.1;
                    }
                }
            }

            var lines = new List<double>();
            for (var i = minNew; i < maxNew; i += incr)
            {
                var x = Math.Round(i * powerOfTen, 1);
                lines.Add(x);
            }

            return lines.ToArray();
        }
    }
}
