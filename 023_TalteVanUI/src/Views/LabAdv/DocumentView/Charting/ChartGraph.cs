/*
 * Draws a ChartControlModel's series as a bitmap for the chart plotter. At most the newest
 * NumberOfRealTimeSamplesToDisplay rows are rendered, with each series drawn in its own color.
 * Gaps where values are NaN split a line into separate polylines. While drawing, it tracks the
 * minimum and maximum of all plotted values. When these change, it asks the dispatcher to rescale
 * the plotter's visible area to fit them with some padding. The model is picked up whenever
 * DataContext changes, and that change also schedules a redraw.
 */
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using TalteVan.UI.Controls.D3Charting;
using TalteVan.UI.Views.LabAdv;
using TalteVan.UI.Views.LabAdv.DocumentView.Charting;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Charting
{
    public sealed class ChartGraph : CustomGraphBase
    {
        private ChartControlModel _viewModel;
        /// <summary>
        /// Last fitted Y range; a rescale is only scheduled when a frame's range differs from
        /// these.
        /// </summary>
        private double _currentDataMaxY = 100;
        private double _currentDatatMinY;
        private readonly ChartPlotter _chart;

        public ChartGraph(ChartPlotter chart)
        {
            _chart = chart;
            this.DataContextChanged += (_, __) =>
            {
                _viewModel = this.DataContext as ChartControlModel;
                ScheduleRefreshGraph();
            };

            //set the default size here so at lease something is shown during initial load
            SetValue(Viewport2D.ContentBoundsProperty, new DataRect(0, _currentDatatMinY, LabAdvUtilities.NumberOfRealTimeSamplesToDisplay, _currentDataMaxY));
        }

        protected override BitmapSource RenderFrame(DataRect dataRect, Rect outputRect)
        {
            // A degenerate output area of one pixel or less yields a blank image instead of a
            // zero-size bitmap.
            if (outputRect.Width <= 1 || outputRect.Height <= 1) return NewBlankImage();

            TalteVan.Globals.Common.AppendOnlyArray<double[]> data = _viewModel.GetData();
            if (data == null) return NewBlankImage();
            int count = data.Length;
            if (count < 1) return NewBlankImage();

            const int pointsInPlot = LabAdvUtilities.NumberOfRealTimeSamplesToDisplay;

            // For example, with 250 rows and a window of 200, drawing starts at row 50 and x runs
            // from 0 to 199.
            int index = count <= pointsInPlot ? 0 : count - pointsInPlot;
            // One coordinate buffer is reused for every series; each series overwrites every slot
            // from index to count before drawing.
            var waveCoordinates = new PointF[count - index];

            double localMin = double.NaN;
            double localMax = double.NaN;

            var curValues = _viewModel.CurrentValues;

            using (var renderer = new BitmapRenderer((int)System.Math.Ceiling(outputRect.Width),
                (int)System.Math.Ceiling(outputRect.Height)))
            {
                // Series count is taken from the first row. Series without a CurrentValues entry
                // are skipped.
                for (int valueIx = 0; valueIx < data[0].Length; valueIx++)
                {
                    if (valueIx >= curValues.Count) continue;

                    // A hidden series is skipped only while some other series is visible, so
                    // hiding every series draws them all.
                    if (!curValues[valueIx].IsLineVisible && curValues.Any(cv => cv.IsLineVisible))
                    {
                        continue;
                    }

                    for (int sampleIx = index; sampleIx < count; sampleIx++)
                    {
                        var d = data[sampleIx][valueIx];

                        // NaN values do not affect the range, but they still yield a point with a
                        // NaN Y, which ExtractValidSections later removes.
                        if (!double.IsNaN(d))
                        {
                            if (double.IsNaN(localMin))
                            {
                                localMin = d;
                                localMax = d;
                            }
                            else
                            {
                                if (localMin > d) localMin = d;
                                if (localMax < d) localMax = d;
                            }
                        }

                        waveCoordinates[sampleIx - index] =
                            DataToPixelCoordinates(sampleIx - index, d, dataRect, outputRect);
                    }
                    var color = curValues[valueIx].Color;

                    using (var pen = new Pen(color, 2) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
                    {
                        foreach (PointF[] points in ExtractValidSections(waveCoordinates))
                        {
                            renderer.CheckCoordinatesAndDrawPolyline(pen, points);
                        }
                    }
                }

                // If every drawn value was NaN, the previous range is kept.
                if (!double.IsNaN(localMin))
                {
                    if (_currentDatatMinY != localMin || _currentDataMaxY != localMax)
                    {
                        _currentDatatMinY = localMin;
                        _currentDataMaxY = localMax;
                        // Padding is a tenth of the span, or 1 for a flat line. For example, min 0
                        // and max 50 give padding 5, and the view runs from -5 with a height of
                        // 60.
                        double verticalPadding = localMax == localMin ? 1 : ((localMax - localMin) / 10);
                        // The visible rectangle is set through the dispatcher rather than directly
                        // inside rendering.
                        AppContext.Dispatcher.InvokeAsync(() =>
                        {
                            _chart.Visible = new DataRect(0, _currentDatatMinY - verticalPadding, 199,
                                _currentDataMaxY - _currentDatatMinY + 2 * verticalPadding);
                        });
                    }
                }

                return renderer.ToBitmapSource();
            }
        }

        /// <summary>
        /// Splits points into runs with no NaN Y. For example, Y values 1, NaN, 2, 3 give the
        /// sections [1] and [2, 3]; all-NaN input gives no sections.
        /// </summary>
        private static PointF[][] ExtractValidSections(PointF[] allPoints)
        {
            // Without any NaN, the input array itself is returned as the single section, with no
            // copying.
            if (allPoints.All(p => !double.IsNaN(p.Y))) return new[] { allPoints };

            var sections = new System.Collections.Generic.List<PointF[]>();

            var currentSection = new System.Collections.Generic.List<PointF>();

            foreach (var p in allPoints)
            {
                if (!double.IsNaN(p.Y))
                {
                    currentSection.Add(p);
                }
                else
                {
                    if (currentSection.Any())
                    {
                        sections.Add(currentSection.ToArray());
                        currentSection.Clear();
                    }
                }
            }

            if (currentSection.Any())
            {
                sections.Add(currentSection.ToArray());
            }

            return sections.ToArray();
        }
    }
}
