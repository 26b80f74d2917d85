/*
 * Draws a north arrow inside the data area, turned by the rotation the ship track layers last drew
 * with. Draw gives up when the element is hidden, when there are no ship track layers, or when
 * their rotations differ. Otherwise it sets a centre near the right edge of the data area and
 * draws a ring, then two polylines built from polar points around that centre.
 */
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Layers;
using System;
using System.Linq;

namespace TalteVan.Framework.UI.Charting.Control.FrameElements
{
    /// <summary>
    /// Element that describes a north-pointing arrow on the plot
    /// </summary>
    public class NorthArrow : FrameElementBase
    {
        #region Constructors
        public NorthArrow(ChartModel chart)
            : base(chart, false)
        {
        }
        #endregion

        #region FrameElementBase methods
        public override void Draw(IGraphicRenderer renderer)
        {
            if (!IsVisible)
                return;

            var layout = Chart.FrameConfiguration.Layout;

            // Requires ship track layers sharing a single rotation to draw
            var angles = Chart.Layers.OfType<IShipTrackLayer>().Select(l => l.GetLastDrawnRotationRadians()).ToArray();
            if (!angles.Any())
                return;

            var rotation = angles.Min();
            // Min equals Max only when every layer reports the same rotation; 0.5 and 0.7 would
            // differ, so nothing is drawn.
            if (rotation != angles.Max())
                return;

            var legend = Chart.GetLegend();
            // A visible legend aligned top-right takes that corner, so the arrow moves to the
            // bottom-right instead.
            var isCornerBelowLegend = legend != null &&
                legend.IsVisible &&
                legend.HorizontalAlignment == HorizontalAlignment.Right &&
                legend.VerticalAlignment == VerticalAlignment.Top;
            var centerX = (layout!.DataRight - ChartTheme.FontSize * 2);
            var centerY = isCornerBelowLegend ?
                (layout.DataBottom - ChartTheme.FontSize * 2) :
                (layout.DataTop + ChartTheme.FontSize * 2);

            var radius = ChartTheme.FontSize;
            var lineWidth = ChartTheme.LineWidth;

            FloatPoint getPoint(double angleFromNorthDegrees, double radiusFactor)
            {
                // With rotation 0, zero degrees from north gives 90°, putting the tip at (centerX,
                // centerY - radius), straight above the centre; positive offsets turn
                // counterclockwise.
                var angle = rotation + (90 + angleFromNorthDegrees) * Math.PI / 180;
                return new FloatPoint((float)(centerX + radius * Math.Cos(angle) * radiusFactor),
                    (float)(centerY - radius * Math.Sin(angle) * radiusFactor));
            }

            // The ring's radius is padded by the line width so it stays clear of the arrow tip.
            renderer.DrawCircle(ChartTheme.FrameColor, lineWidth, centerX, centerY, radius + lineWidth);

            renderer.DrawPolyline(ChartTheme.FrameColor, lineWidth, false, new[] {
                getPoint(0, 1),
                getPoint(90, 1),
                getPoint(90, 0.5),
                getPoint(150, 1),
                getPoint(-150, 1),
                getPoint(-90, 0.5),
                getPoint(-90, 1),
                getPoint(0, 1),
            });

            // Lower-left, upper-left, lower-right, upper-right at 0.4 radius trace the letter N
            // inside the arrow.
            renderer.DrawPolyline(ChartTheme.FrameColor, lineWidth, false, new[] {
                getPoint(150, 0.4),
                getPoint(30, 0.4),
                getPoint(-150, 0.4),
                getPoint(-30, 0.4),
            });
        }
        #endregion
    }
}
