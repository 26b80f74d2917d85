/*
 * Draws one of two overlaid series for the data-management chart into a bitmap on each render
 * pass. RenderFrame reads the dataset, the selected sample, the x-axis mode and the left or right
 * graph configuration from the shared DataChartModel. It returns a blank image when the output
 * area is too small, the dataset is missing, the field is "(none)" or the visibility list does not
 * match the field's elements. Otherwise, for every visible element, it walks the samples in file
 * order, converts each value to display units and maps it to pixels. Points collect into a segment
 * that is drawn as a polyline or a dot when it ends. A gray cursor line with markers for the
 * selected sample is drawn last, on top of the series.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using TalteVan.UI.Controls.D3Charting;

// D3 intro:  https://www.c-sharpcorner.com/UploadFile/1436cd/dynamic-datadisplay-introduction/

namespace Talrarel.UI.Views.DataManagement
{
    /// <summary>
    /// Renders either the left or the right series, depending on _isLeft. That flag chooses both
    /// the graph configuration and the line style, so two instances can share one DataChartModel.
    /// </summary>
    public sealed class DataGraph : CustomGraphBase
    {
        /// <summary>
        /// Shared model that supplies the dataset, the selected sample, the axis mode and both
        /// graph configurations on every frame.
        /// </summary>
        private readonly DataChartModel _viewModel;
        /// <summary>
        /// True selects LeftGraphConfiguration and solid lines. False selects
        /// RightGraphConfiguration and dotted lines.
        /// </summary>
        private readonly bool _isLeft;

        /// <summary>
        /// The initial content bounds are given in OLE Automation date units on x, starting at
        /// UswMinDate, which matches the time-axis mode used when plotting.
        /// </summary>
        public DataGraph(DataChartModel viewModel, bool isLeft)
        {
            _viewModel = viewModel;
            _isLeft = isLeft;

            // Setup default visible bounds.
            base.SetValue(Viewport2D.ContentBoundsProperty, new DataRect(GlobalConstants.UswMinDate.ToOADate(), 0, GlobalConstants.UswMinDate.AddYears(1).ToOADate(), 1));
        }

        #region Custom Graph Rendering

        protected override BitmapSource RenderFrame(DataRect dataRect, Rect outputRect)
        {
            // An output area of one pixel or less on either side has nothing useful to draw, so it
            // is skipped before any model access.
            if (outputRect.Width <= 1 || outputRect.Height <= 1)
            {
                return NewBlankImage();
            }

            // Get sample(s) and field that need to be plotted.
            DisplaySample? selectedSample = _viewModel.DataManagementViewModel.SelectedSample;  // optional
            DisplayDataSet displayDataSet = _viewModel.DataManagementViewModel.DisplayDataSet;  // required (graph won't load properly without it)
            // Without a dataset there is nothing to iterate, so a blank frame is returned.
            if (displayDataSet == null)
            {
                return NewBlankImage();
            }

            GraphConfigurationControlModel graphConfig = _isLeft ? _viewModel.LeftGraphConfiguration : _viewModel.RightGraphConfiguration;
            DisplayField field = graphConfig.DisplayField;  // required (it can be "(none)")
            // This is a reference comparison, so only the shared NoneField instance matches here.
            if (field == DisplayFields.NoneField)
            {
                // No need to render anything.
                return NewBlankImage();
            }

            // SampleField is set only for non-system fields. NoneField, a system field, has
            // already returned above.
            SampleField sampleField = field.SampleField;
            IUnitOfMeasurement unit = field.Unit;

            // Determine whether samples number will be plotted or date/time.
            bool isSampleNumberXAxis = _viewModel.IsSampleNumberXAxis;

            ReadOnlyCollection<ElementVisibilityModel> elementsVisibility = graphConfig.ElementsVisibility;
            // Element visibility is indexed by element index below, so a list of a different
            // length would misalign or overrun. Nothing is drawn in that case.
            if (elementsVisibility.Count != sampleField.ElementCount)
            {
                return NewBlankImage();
            }

            // Create a bitmap and draw samples onto it using Graphics object.
            try
            {
                ReadOnlyCollection<System.Windows.Media.Color> elementColors = PresentationConstants.ChartElementColors;
                // The VelocityXZ field is matched by FieldIndex and gets its own palette in place
                // of the general chart colors.
                if (field.FieldIndex == DisplayFields.VelocityXZField.FieldIndex)
                {
                    elementColors = PresentationConstants.ProfileXZElementColors;
                }

                // Pixel sizes are rounded up, for example 300.4 × 120.0 becomes a 301 × 120
                // bitmap.
                using (var renderer = new BitmapRenderer((int)Math.Ceiling(outputRect.Width), (int)Math.Ceiling(outputRect.Height)))
                {
                    // One pen is made per palette color, 1.7 px wide with round joins. The dash
                    // style keeps the left and right series distinguishable when overlaid.
                    Pen[] pens = elementColors
                        .Select(c => new Pen(Color.FromArgb(ColorHelper.ToArgb(c)), 1.7f) { LineJoin = LineJoin.Round, DashStyle = _isLeft ? DashStyle.Solid : DashStyle.Dot })
                        .ToArray();

                    // The finally block disposes every pen even when drawing throws, including the
                    // OverflowException caught below.
                    try
                    {
                        // Holds the points of the current unbroken segment. It is reused across
                        // samples and cleared after each flush.
                        var pointsToPlot = new Collection<PointF>();

                        // For each element...
                        for (var elementIndex = 0; elementIndex < sampleField.ElementCount; elementIndex++)
                        {
                            if (!elementsVisibility[elementIndex].IsVisible)
                            {
                                continue;
                            }

                            // For each sample...
                            for (var sampleIndex = 0; sampleIndex < displayDataSet.SamplesOrderedByFile.Count; sampleIndex++)
                            {
                                DisplaySample sample = displayDataSet.SamplesOrderedByFile[sampleIndex];
                                int sampleNumber = sample.SampleNumber;
                                DateTime sampleTime = sample.SampleTime;

                                // Samples hold base-unit values indexed by [field, element], and
                                // they are converted to the field's display unit before plotting.
                                double sampleValue = unit.ConvertFromBaseUnitOrNoUnit(displayDataSet.SamplesOrderedByFile[sampleIndex][sampleField.FieldIndex, elementIndex]);
                                // The last sample of each file ends the segment, so lines never
                                // join data from two different files.
                                bool forceNewLineSegment = displayDataSet.SamplesOrderedByFile[sampleIndex].IsLastSampleInFile;

                                // A sample time outside UswMinDate..UswMaxDate or a NaN value is
                                // not plotted, and it breaks the line.
                                bool toDraw = sampleTime >= GlobalConstants.UswMinDate && sampleTime <= GlobalConstants.UswMaxDate && !double.IsNaN(sampleValue);
                                if (toDraw)
                                {
                                    // The x value must use the same units as the axis: the sample
                                    // number in sample-number mode, otherwise the OLE Automation
                                    // date.
                                    PointF point = DataToPixelCoordinates(isSampleNumberXAxis ? sampleNumber : sampleTime.ToOADate(), sampleValue, dataRect, outputRect);
                                    // Anything beyond 50000 px from the origin, or NaN, is dropped
                                    // and splits the line rather than being drawn.
                                    if (float.IsNaN(point.X) || float.IsNaN(point.Y) || Math.Abs(point.X) > 50000 || Math.Abs(point.Y) > 50000)
                                    {
                                        // Force a new line segment.
                                        // Previously, the program would crash if we tried to plot certain crazy-looking coordinates.
                                        forceNewLineSegment = true;
                                    }
                                    else
                                    {
                                        // A valid point is added before the flush check, so the
                                        // last sample of a file is still included in its segment.
                                        pointsToPlot.Add(point);
                                    }
                                }
                                else
                                {
                                    forceNewLineSegment = true;
                                }

                                if (forceNewLineSegment)
                                {
                                    // A lone point cannot form a line, so it is drawn as a 4×4 dot
                                    // centered on it (offset by 2 on each axis).
                                    if (pointsToPlot.Count == 1)
                                    {
                                        // Colors cycle by element: with a 4-color palette, element
                                        // 4 reuses color 0.
                                        renderer.Graphics.FillEllipse(pens[elementIndex % pens.Length].Brush, pointsToPlot[0].X - 2, pointsToPlot[0].Y - 2, 4, 4);
                                    }
                                    else if (pointsToPlot.Count > 1)
                                    {
                                        renderer.CheckCoordinatesAndDrawPolyline(pens[elementIndex % pens.Length], pointsToPlot.ToArray());
                                    }

                                    // The buffer is cleared after every flush, including one with
                                    // zero points, so the next segment starts empty.
                                    pointsToPlot.Clear();
                                }
                            }
                        }
                    }
                    finally
                    {
                        foreach (Pen pen in pens)
                        {
                            pen.Dispose();
                        }
                    }

                    // If current offset sample and all elements are valid, plot it on top of existing graph.
                    if (selectedSample.HasValue && selectedSample.Value.SampleTime >= GlobalConstants.UswMinDate && selectedSample.Value.SampleTime <= GlobalConstants.UswMaxDate)
                    {
                        // The selected-sample cursor is drawn after the series so that it sits on
                        // top. Its pen is separate from the disposed series pens.
                        using (var p = new Pen(Color.Gray, 2))
                        {
                            double x = isSampleNumberXAxis ? selectedSample.Value.SampleNumber : selectedSample.Value.SampleTime.ToOADate();
                            float pixelX = (float)DataToPixelX(x, dataRect, outputRect);
                            // The vertical cursor spans the full height of the output rectangle at
                            // the sample's x position.
                            renderer.Graphics.DrawLine(p, pixelX, (float)outputRect.Top, pixelX, (float)outputRect.Bottom);

                            for (var elementIndex = 0; elementIndex < sampleField.ElementCount; elementIndex++)
                            {
                                if (!elementsVisibility[elementIndex].IsVisible)
                                {
                                    continue;
                                }

                                // Each visible element's value for the selected sample gets the
                                // same base-to-display conversion as the series.
                                double sampleValue = unit.ConvertFromBaseUnitOrNoUnit(selectedSample.Value[sampleField.FieldIndex, elementIndex]);
                                float sampleValueY = (float)DataToPixelY(sampleValue, dataRect, outputRect);

                                // An element whose value maps to a NaN pixel position gets no
                                // marker.
                                if (!double.IsNaN(sampleValueY))
                                {
                                    // Draws an 8×8 dot centered on the element's value along the
                                    // cursor line.
                                    renderer.Graphics.FillEllipse(p.Brush, pixelX - 4, sampleValueY - 4, 8, 8);
                                }
                            }
                        }
                    }

                    // The bitmap is converted before the using block disposes the renderer.
                    return renderer.ToBitmapSource();
                }
            }
            catch (OverflowException)
            {
                // It's probably dividing very small double by very large double.
                // Don't log it, the exception happens a lot because of floating panel resizes.
                return NewBlankImage();
            }
        }

        #endregion
    }
}
