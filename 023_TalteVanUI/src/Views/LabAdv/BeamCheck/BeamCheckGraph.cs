/*
 * Draws the beam-check chart as a bitmap, with one polyline per beam from the dialog model's
 * current data, each coloured by its beam index, and a vertical marker at the peak position when
 * there is one. The model's Data is read again on every frame render, so a newly published value
 * appears as soon as the graph is scheduled to refresh.
 */
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalteVan.UI.Controls.D3Charting;

namespace TalteVan.UI.Views.LabAdv.BeamCheck
{
    public sealed class BeamCheckGraph : CustomGraphBase
    {
        private readonly LabAdvBeamCheckDialogModel _viewModel;

        public BeamCheckGraph(LabAdvBeamCheckDialogModel viewModel)
        {
            _viewModel = viewModel;
            // These are the starting content bounds, 0 to 100 on both axes, used until the dialog
            // replaces them with the frame of the published data.
            SetValue(Viewport2D.ContentBoundsProperty, new DataRect(0, 0, 100, 100));
        }

        protected override BitmapSource RenderFrame(DataRect dataRect, Rect outputRect)
        {
            // Drawing is skipped for an output area of one pixel or less in either direction.
            if (outputRect.Width <= 1.0 || outputRect.Height <= 1.0)
                return NewBlankImage();

            BeamCheckData data = _viewModel.Data;

            if (data == null)
                return NewBlankImage();

            using (BitmapRenderer renderer = new BitmapRenderer((int)Math.Ceiling(outputRect.Width), (int)Math.Ceiling(outputRect.Height)))
            {
                for (int beamIndex = 0; beamIndex < data.Points.Length; ++beamIndex)
                {
                    var points = data.Points[beamIndex];

                    // A null entry is skipped, but the index still advances, so the remaining
                    // beams keep the colours that match their index.
                    if (points == null)
                        continue;

                    // The modulo wraps the palette when there are more beams than colours; for
                    // example, beam index 5 with four colours uses colour 1.
                    System.Drawing.Color color = LabAdvUtilities.BeamColors[beamIndex % LabAdvUtilities.BeamColors.Count];

                    using (var pen = new System.Drawing.Pen(color, 2.0f))
                    {
                        pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                        renderer.CheckCoordinatesAndDrawPolyline(pen, points.Select(p => DataToPixelCoordinates(p.X, p.Y, dataRect, outputRect)).ToArray());
                    }

                    if (!double.IsNaN(data.PeakPosition))
                    {
                        float x = (float)DataToPixelX(data.PeakPosition, dataRect, outputRect);
                        // The peak marker spans the full output height at the x pixel of the peak
                        // position.
                        renderer.Graphics.DrawLine(System.Drawing.Pens.LightSlateGray, x, (float)outputRect.Bottom, x, (float)outputRect.Top);
                    }
                }

                return renderer.ToBitmapSource();
            }
        }
    }
}
