/*
 * Draws a small panel with a tilt bubble and, unless it is set to bubble-only, a countdown and a
 * flow direction arrow below the bubble. SetAccelerometerAndVelocity, SetTimeLeft and IsBubbleOnly
 * store new values and call NotifyChanged only when something changed. RenderToGraphics then draws
 * everything from that stored state. The tilt ball and the arrow are colored good or bad against
 * the two warning thresholds passed to the constructor. The accelerometer value that is drawn
 * combines each new reading with the previous raw reading.
 */
using System;
using System.Drawing;
using System.Globalization;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
    /// <summary>
    /// Draws the tilt bubble and, unless only the bubble is shown, the flow direction arrow
    /// </summary>
    public class TiltBubbleAndFlowDirectionControl : Control
    {
        /// <summary>
        /// When this is NaN the arrow is always drawn in the good color.
        /// </summary>
        private readonly double _velocityAngleForWarning;
        private readonly double _tiltForWarning;
        private bool _isBubbleOnly;
        private XyzData _accelerometer = XyzData.UndefinedValue;
        private XyzData _velocity = XyzData.UndefinedValue;
        /// <summary>
        /// int.MaxValue means there is no countdown. Only values from 0 to int.MaxValue - 1 are
        /// shown.
        /// </summary>
        private int _timeLeft = int.MaxValue;
        private readonly Font _font = Fonts.GetFont();
        /// <summary>
        /// Holds the last raw reading, kept apart from _accelerometer, which holds the combined
        /// value that is drawn.
        /// </summary>
        private XyzData _accelerometerPreviousValueForAveraging = XyzData.UndefinedValue;

        public TiltBubbleAndFlowDirectionControl(double tiltForWarning, double velocityAngleForWarning) : base(new Rectangle(243, 37, 70, 170))
        {
            _tiltForWarning = tiltForWarning;
            _velocityAngleForWarning = velocityAngleForWarning;
        }

        public bool IsBubbleOnly
        {
            get => _isBubbleOnly;
            set
            {
                if (_isBubbleOnly == value) return;
                _isBubbleOnly = value;
                NotifyChanged();
            }
        }

        public void SetAccelerometerAndVelocity(XyzData accelerometer, XyzData velocity)
        {
            if (_accelerometer == accelerometer && _velocity == velocity) return;
            // On the first reading there is no previous value, so the raw reading is used
            // unchanged. After that, the previous raw reading and the new one are combined through
            // Interpolate with weights 1 and 1.
            _accelerometer = _accelerometerPreviousValueForAveraging.IsUndefined ? accelerometer : _accelerometerPreviousValueForAveraging.Interpolate(1, 1, accelerometer);
            _accelerometerPreviousValueForAveraging = accelerometer;
            _velocity = velocity;
            NotifyChanged();
        }

        public void SetTimeLeft(int timeLeft)
        {
            if (_timeLeft == timeLeft) return;
            _timeLeft = timeLeft;
            NotifyChanged();
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible) return;
            var framePosition = new Point(offset.X + Frame.Left, offset.Y + Frame.Top);
            var mainPen = new Pen(Appearance.Theme.MainColor);
            // The countdown is shown only when the arrow is shown and a valid time has been set.
            var isCountingDown = !_isBubbleOnly && _timeLeft < int.MaxValue && _timeLeft >= 0;
            if (isCountingDown)
            {
                var str = _timeLeft.ToString(NumberFormatInfo.InvariantInfo) + Units.MeasurementTypeImplementations.TimeSpanMeasurementType.SecondUnit.Abbreviation;
                // For font sizes 10 and 11 the text box is 4 or 2 pixels shorter. Because the text
                // is bottom-aligned, this lifts it.
                var fontCorrection = AppSettings.FontSize == 10 ? -4 : AppSettings.FontSize == 11 ? -2 : 0;
                graphics.GdiGraphics.DrawString(str, _font, new SolidBrush(Appearance.Theme.TextColor), new RectangleF(framePosition.X, framePosition.Y, Frame.Width, Frame.Height + fontCorrection), new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Far
                });
            }
            
            // The bubble sits 1 pixel down while counting down and 10 pixels otherwise. In
            // bubble-only mode it sits 90 pixels down, so with the 70-by-170 frame it ends at 160.
            var yOffset = isCountingDown ? 1 : 10;
            if (IsBubbleOnly) yOffset = 90;

            // STARTING BUBBLE
            graphics.GdiGraphics.DrawEllipse(mainPen, framePosition.X, framePosition.Y + yOffset, Frame.Width, Frame.Width);
            // The inner ring is half the outer diameter and centred. For a width of 70 it is drawn
            // at an inset of 17 with a size of 35.
            graphics.GdiGraphics.DrawEllipse(mainPen, framePosition.X + Frame.Width / 4, framePosition.Y + yOffset + Frame.Width / 4, Frame.Width - Frame.Width / 2, Frame.Width - Frame.Width / 2);
            
            // TILT
            if (!_accelerometer.IsUndefined)
            {
                var tilt = FrameworkUtilities.ComputeTilt(_accelerometer);
                var xyAngleRad = _accelerometer.XyAngle() * Math.PI / 180;
                var tiltColor = tilt < _tiltForWarning ? Appearance.Theme.IndicatorsGoodColor :  Appearance.Theme.IndicatorsBadColor;
                var tiltBrush = new SolidBrush(tiltColor);
                var ballSize = Frame.Width / 4;
                // The ball moves further from the centre as tilt grows. It reaches a quarter of
                // the width at 1.5 times the warning tilt and is capped at a quarter of the width
                // plus 1. For example, with width 70 and warning 4, a tilt of 3 gives 17.5 × 3 / 6
                // = 8.75, and a tilt of 10 is capped at 18.5.
                var radius = Math.Min(Frame.Width / 4d + 1, Frame.Width / 4d * (tilt / (1.5 * _tiltForWarning)));
                var bubbleX = (int)(radius * Math.Sin(xyAngleRad));
                // Sine drives X and cosine drives Y. Screen Y grows downward, so an angle of 0
                // moves the ball straight down.
                var bubbleY = (int)(radius * Math.Cos(xyAngleRad));
                // The ball's diameter is half the frame width, and it is centred on the displaced
                // point.
                var x1 = framePosition.X + Frame.Width / 2 + bubbleX - ballSize;
                var y1 = framePosition.Y + yOffset + Frame.Width / 2 + bubbleY - ballSize;
                var ellipseSize = ballSize * 2;
                graphics.GdiGraphics.FillEllipse(tiltBrush, x1, y1, ellipseSize, ellipseSize);
                graphics.GdiGraphics.DrawString(tilt.ToString("0.0", NumberFormatInfo.InvariantInfo), _font, new SolidBrush(Color.Black), new RectangleF(x1, y1, ellipseSize, ellipseSize), new StringFormat
                {
                    Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center
                });
            }
            
            // In bubble-only mode nothing below the bubble is drawn.
            if (_isBubbleOnly) return;

            // ARROW
            yOffset = Frame.Width + (isCountingDown ? 5 : 20);

            graphics.GdiGraphics.DrawEllipse(mainPen, framePosition.X, framePosition.Y + yOffset, Frame.Width, Frame.Width);
            // A velocity whose |X| + |Y| is not above 0.0005 draws only the empty circle.
            if (!_velocity.IsUndefined && Math.Abs(_velocity.X) + Math.Abs(_velocity.Y) > 0.0005)
            {
                var velocityAngle = _velocity.XyAngle();
                var velocityAngleRad = velocityAngle * Math.PI / 180;
                // Adding π flips the offset, so (x1, y1) is the tail and (x2, y2) is the head. An
                // angle of 0 points the arrow up, and 90 points it right.
                var dx = (int)Math.Round(Math.Sin(velocityAngleRad + Math.PI) * Frame.Width / 2);
                var dy = (int)Math.Round(Math.Cos(velocityAngleRad + Math.PI) * Frame.Width / 2);
                // The arrow is good when no threshold is set, or when the angle lies within the
                // threshold of 0 or of ±180, that is, along the axis in either direction. With a
                // threshold of 20, angles of 10, 170 and -175 are good and 90 is bad.
                var arrowColor = double.IsNaN(_velocityAngleForWarning) || Math.Abs(velocityAngle) < _velocityAngleForWarning || velocityAngle < -180 + _velocityAngleForWarning || velocityAngle > 180 - _velocityAngleForWarning ? Appearance.Theme.IndicatorsGoodColor : Appearance.Theme.IndicatorsBadColor;
                var x1 = framePosition.X + Frame.Width / 2 + dx;
                var y1 = framePosition.Y + yOffset + Frame.Width / 2 - dy;
                var x2 = framePosition.X + Frame.Width / 2 - dx;
                var y2 = framePosition.Y + yOffset + Frame.Width / 2 + dy;
                graphics.DrawLine(2, arrowColor, false, x1, y1, x2, y2);
                // Two 8-pixel strokes run back from the head at ±30° to the shaft to form the
                // arrowhead.
                graphics.DrawLine(2, arrowColor, false, x2, y2, (int)Math.Round(x2 - 8 * Math.Sin(velocityAngleRad - Math.PI / 6)), (int)Math.Round(y2 + 8 * Math.Cos(velocityAngleRad - Math.PI / 6)));
                graphics.DrawLine(2, arrowColor, false, x2, y2, (int)Math.Round(x2 - 8 * Math.Sin(velocityAngleRad + Math.PI / 6)), (int)Math.Round(y2 + 8 * Math.Cos(velocityAngleRad + Math.PI / 6)));
                graphics.GdiGraphics.DrawString(velocityAngle.ToString("0.0", NumberFormatInfo.InvariantInfo), _font, new SolidBrush(Appearance.Theme.TextColor), new RectangleF(framePosition.X, framePosition.Y + yOffset, Frame.Width, Frame.Width), new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                });
            }
        }
    }
}
