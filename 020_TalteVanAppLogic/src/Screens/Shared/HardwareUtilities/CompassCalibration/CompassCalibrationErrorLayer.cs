/*
 * Draws the calibration error distribution as a polar plot in the renderer's own pixel space. It
 * paints a grey reference circle, then compass axes with an arrow at the top and the labels 0, 90,
 * 180 and 270 placed clockwise. Last comes a closed blue curve whose distance from the centre at
 * each 10-degree heading is the circle radius plus the error times the model's exaggeration. The
 * layer marks itself changed when the changed property name passes the IsNullOrValue check for
 * CalibrationErrorExaggeration, and the handler attached in the constructor is removed in Dispose.
 */
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using System.ComponentModel;
using System.Linq;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public class CompassCalibrationErrorLayer : LayerBase
    {
        public CompassCalibrationErrorLayer(string name, CompassCalibrationDataModel calibrationDataModel) :
            base(name, VerticalAxisSide.Right, true)
        {
            CalibrationData = calibrationDataModel;
            CalibrationData.PropertyChanged += DataChanged;
        }

        public CompassCalibrationDataModel CalibrationData { get; }

        private void DataChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (GlobalUtilities.IsNullOrValue(eventArgs.PropertyName, "CalibrationErrorExaggeration"))
            {
                SetContentChanged();
            }
        }

        public override void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context,
                                                                 out XyRange lastKnownRange, bool doNotDrawJustUpdateLastKnownRange)
        {
            lastKnownRange = new XyRange(-100, -100, 100, 100);   // Exact dimensions: it is important that eventual delta lines are cut to the screen boundaries            
            // A request for the range alone returns here, before any drawing.
            if (doNotDrawJustUpdateLastKnownRange) return;
            // The exaggeration is read once, so every point of one draw uses the same scale.
            var exaggerationCached = CalibrationData.CalibrationErrorExaggeration;
            // Without a distribution nothing is drawn, and the canvas is not even cleared.
            if (CalibrationData.CalibrationErrorDistribution == null)
                return;
            // Label size drops from 12 to 8 on renderers 300 pixels wide or narrower.
            int fontSize = renderer.Width > 300 ? 12 : 8;
            uint textColor = 0xFF000000;
            // The reference radius is three eighths of the smaller side, so a 400 by 300 canvas
            // gives a radius of about 112.
            float circleRadius = renderer.Width < renderer.Height ? renderer.Width * 3 / 8 : renderer.Height * 3 / 8;

            // Clears the canvas to opaque white first, because everything after this is painted
            // straight onto it.
            renderer.ClearCanvas(0xFFFFFFFF);
            renderer.DrawCircle(0xFFB0B0B0, 2.0f, renderer.Width / 2, renderer.Height / 2, circleRadius);
            //Direction lines
            renderer.DrawLine(0xFF000000, 2.0F, false, (int)(renderer.Width / 100), (int)(renderer.Height / 2), (renderer.Width - renderer.Width / 100), (int)(renderer.Height / 2));
            // The vertical axis stops 1% short of the top and bottom, as the horizontal one does
            // at the sides. The next two short strokes form an arrowhead at its top, reaching 5
            // pixels to each side and 7 down.
            renderer.DrawLine(0xFF000000, 2.0F, false, (int)(renderer.Width / 2), (int)(renderer.Height / 100), (int)(renderer.Width / 2), (renderer.Height - renderer.Height / 100));
            renderer.DrawLine(0xFF000000, 2.0F, false, (int)(renderer.Width / 2), (int)(renderer.Height / 100), (int)(renderer.Width / 2) - 5, (int)(renderer.Height / 100) + 7);
            renderer.DrawLine(0xFF000000, 2.0F, false, (int)(renderer.Width / 2), (int)(renderer.Height / 100), (int)(renderer.Width / 2) + 5, (int)(renderer.Height / 100) + 7);

            // Labels go top, right, bottom and left in compass order, so 90 sits to the right of
            // 0.
            renderer.DrawText("0", (float)(fontSize), textColor, (float)((renderer.Width / 2) + 6), (int)(renderer.Height / 100), HorizontalAlignment.Left, VerticalAlignment.Top);
            renderer.DrawText("90", (float)(fontSize), textColor, (int)(renderer.Width - renderer.Width / 100), (float)((renderer.Height / 2) + 2), HorizontalAlignment.Right, VerticalAlignment.Top);
            renderer.DrawText("180", (float)(fontSize), textColor, (float)((renderer.Width / 2) + 2), (int)(renderer.Height - renderer.Height / 100 + 2), HorizontalAlignment.Left, VerticalAlignment.Bottom);
            renderer.DrawText("270", (float)(fontSize), textColor, (int)(renderer.Width / 100), (float)((renderer.Height / 2) + 2), HorizontalAlignment.Left, VerticalAlignment.Top);
            // The curve needs 36 entries, one per 10 degrees; with fewer, only the circle, the
            // axes and the labels appear.
            if (CalibrationData.CalibrationErrorDistribution.Count < 36)
                return;
            var points = CalibrationData.CalibrationErrorDistribution.Select((err, ix) => // X = X + R cos(angle) Y = Y + R sin(angle)
            {
                int angle = ix * 10;
                //Move dialing from compass standard clockwise to standard counter clockwise
                int screenAngle = 90 - angle; //flip the angle sign, ramp by 90
                // Radius is exaggeration × error + circle radius, and Y is subtracted because
                // screen Y grows downward. Entry 0 gets screenAngle 90, so it lands straight above
                // the centre; entry 9 gets screenAngle 0, so it lands to the right. A negative
                // error pulls its point inside the circle.
                return new FloatPoint((float)((exaggerationCached * CalibrationData.CalibrationErrorDistribution[ix] + circleRadius) * System.Math.Cos(screenAngle * (System.Math.PI / 180))
                + renderer.Width / 2d), (float)(-((exaggerationCached * CalibrationData.CalibrationErrorDistribution[ix] + circleRadius) * System.Math.Sin(screenAngle * (System.Math.PI / 180))) + renderer.Height / 2d));
            }).ToList();

            // The Error line
            points.Add(points.First());  // Just to close the polyline graphically
            // Drawn 1 pixel wide in blue; with 36 entries, the last segment runs from the
            // 350-degree point back to the 0-degree point.
            renderer.DrawPolyline(0xFF0000FF, 1.0f, false, points);
        }

        /// <summary>
        /// One legend entry built from the label; DrawLegend below paints nothing.
        /// </summary>
        public override int GetLegendItemCount()
        {
            return 1;
        }

        public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex)
        {
            return LegendUtilities.GetDefaultLegendInfo(this, itemIndex, Label, renderer);
        }

        public override void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height)
        {
        }

        protected override void Dispose(bool isDisposing)
        {
            // Detaching the handler drops the model's reference to this layer.
            if (isDisposing) CalibrationData.PropertyChanged -= DataChanged;
            base.Dispose(true);
        }
    }
}
