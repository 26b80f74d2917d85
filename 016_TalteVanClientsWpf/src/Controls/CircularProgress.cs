/*
 * A WPF shape that draws an open elliptical arc whose length shows Value as a percentage of a full
 * turn. The static constructor registers Value with a clamping coerce callback and AffectsRender,
 * so each change redraws the shape. It also gives the class its own defaults: a frozen solid
 * stroke brush, a transparent fill and a stroke thickness of 10. DefiningGeometry turns Value into
 * an arc that starts at the top of the ellipse and sweeps clockwise.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TalteVan.Clients.Wpf.Controls
{
    public class CircularProgress : Shape
    {
        private static FrameworkPropertyMetadata valueMetadata;
        public static readonly DependencyProperty ValueProperty;
        static CircularProgress()
        {
            valueMetadata = new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsRender, null,
                new CoerceValueCallback(CoerceValue));

            ValueProperty = DependencyProperty.Register(
                "Value", typeof(double), typeof(CircularProgress),
                valueMetadata);

            var brush = new SolidColorBrush(Color.FromArgb(255, 6, 176, 37));
            // A frozen brush is immutable, so this single instance can serve as the shared default
            // stroke for every CircularProgress.
            brush.Freeze();
            StrokeProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(brush));

            FillProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(Brushes.Transparent));

            StrokeThicknessProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(10.0));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static object CoerceValue(DependencyObject depObj,
            object baseVal)
        {
            // Clamps to 0 through 99.999 rather than 100, because at 100 the end point would equal
            // the start and a single arc could not draw a full ring; for example 150 becomes
            // 99.999 and -5 becomes 0.
            var val = (double)baseVal;

            // Ensures Value is in the valid range.
            return Math.Max(Math.Min(val, 99.999), 0.0);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The start angle of 90 degrees is the top of the ellipse; for Value 25 the end
                // angle is 90 - 25/100*360 = 0, the rightmost point, a quarter turn clockwise.
                double angleStart = 90.0;

                // Converts Value into a suitable angle for DegreesToPos.
                // - Multiply by 360 to go from a percentage to degrees.
                // - Subtract from 90 to draw clockwise from the start
                //   position.
                double angleEnd = 90.0 - Value / 100.0 * 360.0;

                // The stroke is centred on the path, so the radii shrink by the stroke thickness
                // to keep it inside the render bounds; Max stops the radii going negative when the
                // control is smaller than its stroke.
                double width = Math.Max(0.0, RenderSize.Width - StrokeThickness);
                double height = Math.Max(0.0, RenderSize.Height - StrokeThickness);

                // Calculates the start position using an angle.
                // The position is relative to the center of an ellipse.
                double posStartX = width / 2.0 * Math.Cos(angleStart * Math.PI / 180.0);
                // Y is computed with up as positive, so below it is subtracted from the centre,
                // since screen Y grows downward.
                double posStartY = height / 2.0 * Math.Sin(angleStart * Math.PI / 180.0);

                // Calculates the end position using an angle.
                double posEndX = width / 2.0 * Math.Cos(angleEnd * Math.PI / 180.0);
                double posEndY = height / 2.0 * Math.Sin(angleEnd * Math.PI / 180.0);

                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    // The figure is filled but not closed, giving an open arc with no chord back
                    // to the start.
                    ctx.BeginFigure(new Point(RenderSize.Width / 2.0 + posStartX,
                        RenderSize.Height / 2.0 - posStartY), true, false);
                    // The large-arc flag is set once the sweep passes 180 degrees; for example
                    // Value 60 sweeps 216 degrees, so the longer of the two possible arcs is
                    // drawn.
                    ctx.ArcTo(new Point(RenderSize.Width / 2.0 + posEndX,
                        RenderSize.Height / 2.0 - posEndY),
                        new Size(width / 2.0, height / 2.0),
                        0.0, (angleStart - angleEnd) > 180,
                        SweepDirection.Clockwise, true, false);
                }

                return geometry;
            }
        }
    }
}
