/*
 * Draws the current profile sample into a bitmap for a chart whose visible data area is a
 * DataRect. Each frame reads the profile model, the field and the visibility of each element from
 * the shared DataManagementViewModel. It converts each point's depth and value to display units,
 * maps them to pixels, and draws each run of points as a polyline, or as a dot if the run has one
 * point. A translucent band then shades the area outside the water. Any exception while drawing
 * gives a blank image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using TalteVan.UI.Controls.D3Charting;
using Rect = System.Windows.Rect;

namespace Talrarel.UI.Views.DataManagement
{
    public sealed class ProfileGraph : CustomGraphBase
    {
        #region Constructor

        public ProfileGraph(DataManagementViewModel viewModel)
        {
            _viewModel = viewModel;

            // The base class doesn't initialize this.  It needs to have a valid date.
            SetValue(Viewport2D.ContentBoundsProperty,
                     new DataRect(GlobalConstants.UswMinDate.ToOADate(), 0, GlobalConstants.UswMinDate.AddYears(1).ToOADate(), 1));
        }

        #endregion

        #region Private Methods

        protected override System.Windows.Media.Imaging.BitmapSource RenderFrame(DataRect dataRect, Rect outputRect)
        {
            // An output area 1 pixel wide or high, or smaller, returns a blank image before any
            // bitmap is created.
            if (outputRect.Width <= 1 || outputRect.Height <= 1)
            {
                return NewBlankImage();
            }

            ProfileDataModel model = _viewModel.ProfileDataModel;

            if (model == null)
            {
                return NewBlankImage();
            }

            ProfileDisplayField field = _viewModel.ProfileField;

            if (field == null)
            {
                return NewBlankImage();
            }

            IUnitOfMeasurement dataUnit = field.Unit;

            // ---

            var profileElementsVisibility = _viewModel.ProfileElementsVisibility;

            // This one is handled differently and is not configurable yet.
            var colors = PresentationConstants.ChartElementColors;

            // The VelocityXyz field uses its own colour set. Every other field uses the shared
            // chart colours.
            if (field.FieldIndex == ProfileDisplayFields.VelocityXyz.FieldIndex)
            {
                colors = PresentationConstants.ProfileXZElementColors;
            }

            try
            {
                // Rounding up means a fractional output size still fits. For example, 100.4 pixels
                // wide gives a 101-pixel bitmap.
                using (var bitmapRenderer = new BitmapRenderer((int) Math.Ceiling(outputRect.Width),
                                                               (int) Math.Ceiling(outputRect.Height)))
                {
                    // The pens in this array draw solid lines despite the name. Each element picks
                    // its pen by element index modulo the pen count, so the colours repeat when
                    // there are more elements than colours.
                    var dots = colors.Select(c => new Pen(System.Drawing.Color.FromArgb(c.ToArgb()), 1.7F)
                                                  {
                                                      LineJoin = LineJoin.Round,
                                                      DashStyle = DashStyle.Solid,
                                                  }).ToArray();

                    // The pens in this array draw dotted lines.
                    var dashes = colors.Select(c => new Pen(System.Drawing.Color.FromArgb(c.ToArgb()), 1.7F)
                                                    {
                                                        LineJoin = LineJoin.Round,
                                                        DashStyle = DashStyle.Dot,
                                                    }).ToArray();

                    // The finally block disposes every pen even when drawing throws. The outer
                    // catch then turns that failure into a blank image.
                    try
                    {
                        // This list is shared by all elements. It is cleared after every stroke,
                        // and the last point of an element always forces a stroke, so no points
                        // carry over to the next element.
                        List<PointF> points = new List<PointF>();

                        // The instrument's Z position in display length units. Up-looking devices
                        // use it to measure depths from the instrument.
                        double instrumentPosition = PresentationConstants
                            .LengthUnit.ConvertFromBaseUnit(model.DeviceConfiguration.ChannelShapeConfiguration
                                                                .ChannelInstrumentPosition.Z);

                        // The loop stops at the shorter of the visibility list and the data, so
                        // extra entries in either one are ignored.
                        for (int i = 0; i < profileElementsVisibility.Count && i < model.Data.Length; ++i)
                        {
                            if (profileElementsVisibility[i].IsVisible == false)
                            {
                                continue;
                            }

                            var elementPoints = model.Data[i];

                            if (elementPoints == null)
                            {
                                continue;
                            }

                            // The last good point is reset for each element, so one element's join
                            // point never leaks into the next.
                            var lastGoodPoint = new PointF(0f, 0f);

// ReSharper disable once LoopCanBeConvertedToQuery
                            for (int j = 0; j < elementPoints.Length; ++j)
                            {
                                double depth = PresentationConstants.LengthUnit.ConvertFromBaseUnit(elementPoints[j].Y);

                                // For up-looking devices the depth is flipped around the
                                // instrument position. For example, instrument 2.0 and a point Y
                                // of 0.5 give a depth of 1.5.
                                if (model.DeviceConfiguration.ChannelShapeConfiguration.IqOrientation ==
                                    IqOrientation.UpLooking)
                                {
                                    depth = instrumentPosition - depth;
                                }

                                double value = dataUnit.ConvertFromBaseUnitOrNoUnit(elementPoints[j].X);

                                bool stroke;

                                // Element index 4 ignores good cells. Its line breaks only at NaN
                                // values and at the last point, and it is always drawn with the
                                // solid pen.
                                if (i == 4)
                                {
                                    stroke = j == elementPoints.Length - 1;

                                    if (double.IsNaN(value))
                                    {
                                        stroke = true;
                                    }
                                    else
                                    {
                                        points.Add(DataToPixelCoordinates(value, depth, dataRect, outputRect));
                                    }

                                    if (stroke)
                                    {
                                        // A run of a single point is drawn as a 4-pixel filled
                                        // circle centred on that point.
                                        if (points.Count == 1)
                                        {
                                            bitmapRenderer.Graphics.FillEllipse(dots[i%dots.Length].Brush,
                                                                                points[0].X - 2f, points[0].Y - 2F, 4F, 4F);
                                        }
                                        else if (points.Count > 1)
                                        {
                                            bitmapRenderer.CheckCoordinatesAndDrawPolyline(dots[i%dots.Length],
                                                                                           points.ToArray());
                                        }

                                        points.Clear();
                                    }
                                }
                                else
                                {
                                    // Reads the good-cell count for this element index. A missing
                                    // entry throws, and the outer catch turns that into a blank
                                    // image.
                                    var goodCells = model.GoodCells[i];

                                    // The first point after the good cells starts with the last
                                    // good point, so the dotted part joins onto the end of the
                                    // solid part. A count of 0 never adds it.
                                    if ((j == goodCells) && (goodCells != 0))
                                    {
                                        points.Add(lastGoodPoint);
                                    }

                                    stroke = j == elementPoints.Length - 1;
                                    // Example with 5 points and 3 good cells. Point 2 ends the
                                    // first run, and points 0–2 are drawn solid. Points 3 and 4
                                    // are then drawn dotted, starting from point 2.
                                    var breakLine = j == goodCells - 1;
                                    if (breakLine)
                                    {
                                        points.Add(DataToPixelCoordinates(value, depth, dataRect, outputRect));
                                        lastGoodPoint = new PointF(points[points.Count - 1].X, points[points.Count - 1].Y);
                                    }

                                    // The break point was already added above, so it is not added
                                    // twice. A NaN value is never added and just ends the current
                                    // run.
                                    if (double.IsNaN(value) || breakLine)
                                    {
                                        stroke = true;
                                    }
                                    else
                                    {
                                        points.Add(DataToPixelCoordinates(value, depth, dataRect, outputRect));
                                    }

                                    if (stroke)
                                    {
                                        if (points.Count == 1)
                                        {
                                            bitmapRenderer.Graphics.FillEllipse(dots[i%dots.Length].Brush,
                                                                                points[0].X - 2f, points[0].Y - 2F, 4F, 4F);
                                        }
                                        else if (points.Count > 1)
                                        {
                                            // Only the run that ends at the last good cell uses
                                            // the solid pen. A run ended by a NaN or by the last
                                            // point uses the dotted pen, even inside the good
                                            // cells.
                                            if (breakLine)
                                            {
                                                bitmapRenderer.CheckCoordinatesAndDrawPolyline(
                                                    dots[i%dots.Length], points.ToArray());
                                            }
                                            else
                                            {
                                                bitmapRenderer.CheckCoordinatesAndDrawPolyline(
                                                    dashes[i%dashes.Length], points.ToArray());
                                            }
                                        }

                                        points.Clear();
                                    }
                                }
                            }
                        }


                        // Add a shading of the area outside the water
                        // for all profile display elements

                        if (model.DeviceConfiguration.ChannelShapeConfiguration.IqOrientation ==
                            IqOrientation.UpLooking)
                        {
                            // For up-looking devices, the shading starts at the pixel row of depth
                            // 0 and goes down to the bottom of the output.
                            double waterLevel =
                                DataToPixelY(PresentationConstants.LengthUnit.ConvertFromBaseUnit(0), dataRect,
                                             outputRect);

                            if (waterLevel > outputRect.Top)
                            {
                                // Black at alpha 100 out of 255, so the plotted lines stay visible
                                // underneath.
                                using (var brush = new SolidBrush(System.Drawing.Color.FromArgb(100, 0, 0, 0)))
                                {
                                    bitmapRenderer.Graphics.FillRectangle(brush, (float) outputRect.Left,
                                                                          (float) waterLevel, (float) outputRect.Width,
                                                                          (float) (outputRect.Bottom - waterLevel));
                                }
                            }
                        }
                        else if (!double.IsNaN(model.Depth))
                        {
                            // Otherwise, when Depth is not NaN, the shading starts at the top of
                            // the output and extends toward the pixel row of the sample depth.
                            double waterLevel =
                                DataToPixelY(PresentationConstants.LengthUnit.ConvertFromBaseUnit(model.Depth), dataRect,
                                             outputRect);

                            if (waterLevel > outputRect.Top)
                            {
                                using (var brush = new SolidBrush(System.Drawing.Color.FromArgb(100, 0, 0, 0)))
                                {
                                    bitmapRenderer.Graphics.FillRectangle(brush, (float) outputRect.Left,
                                                                          (float) outputRect.Top, (float) outputRect.Width,
                                                                          (float) waterLevel);
                                }
                            }
                        }
                    }
                    finally
                    {
                        foreach (var pen in dots)
                        {
                            pen.Dispose();
                        }

                        foreach (var pen in dashes)
                        {
                            pen.Dispose();
                        }
                    }

                    // The bitmap is converted inside the using block, before the renderer is
                    // disposed.
                    return bitmapRenderer.ToBitmapSource();
                }
            }
            catch
            {
                // Any failure while converting, sizing or drawing gives a blank frame instead of
                // passing the exception on.
                return NewBlankImage();
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Read on every render, so each frame shows the view model's current model, field and
        /// visibility.
        /// </summary>
        private readonly DataManagementViewModel _viewModel;

        #endregion
    }
}
