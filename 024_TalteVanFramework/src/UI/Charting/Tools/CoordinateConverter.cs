/*
 * Maps chart data coordinates to renderer pixel coordinates and back, using the axis ranges and
 * inversion flags. The constructor reduces each axis to an offset and a scale, so each conversion
 * is one subtraction and one multiplication, and the back conversions undo exactly that.
 */
using System;
using System.Runtime.CompilerServices;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;

namespace TalteVan.Framework.UI.Charting.Tools
{
    public class CoordinateConverter
    {
        private readonly double _subtractX;
        private readonly double _scaleX;
        private readonly double _subtractY;
        private readonly double _scaleY;

        public CoordinateConverter(IGraphicRenderer renderer, VerticalAxisConfiguration context) : 
                                this(new IntSize(renderer.Width, renderer.Height), context)
        { 
                                    
        }

        public CoordinateConverter(IntSize size, VerticalAxisConfiguration context) : this(size.Width, size.Height, context.HorizontalRange, context.InvertHorizontalAxis, context.VerticalRange, context.InvertVerticalAxis)
        {

        }
        
        public CoordinateConverter(int rendererWidth, int rendererHeight, Range horizontalRange, bool invertHorizontalAxis, Range verticalRange, bool invertVerticalAxis)
        {
            // Pixels per data unit, negated when the axis is inverted. Example: width 200 and
            // range 0..50 give scale 4, so x=10 maps to 40. Inverted, the scale is -4 with offset
            // 50, so x=10 maps to (10-50)*-4 = 160.
            _scaleX = ((double)rendererWidth) / horizontalRange.Span * (invertHorizontalAxis ? -1 : 1);
            _subtractX = invertHorizontalAxis ? horizontalRange.Max : horizontalRange.Min;
            // Y is flipped by default, because pixel rows grow downward. Example: height 100 and
            // range 0..10 give scale -10 with offset 10. Then y=10 maps to pixel 0 and y=0 maps to
            // pixel 100.
            _scaleY = ((double)rendererHeight) / verticalRange.Span * (invertVerticalAxis ? 1 : -1);
            _subtractY = invertVerticalAxis ? verticalRange.Min : verticalRange.Max;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float ConvertX(double x)
        {
            return (float)((x - _subtractX) * _scaleX);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float ConvertY(double y)
        {
            return (float)((y - _subtractY) * _scaleY);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FloatPoint Convert(double x, double y)
        {
            return new FloatPoint(ConvertX(x), ConvertY(y));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FloatPoint Convert(TalteVan.Framework.Data.XyData point)
        {
            return new FloatPoint(ConvertX(point.X), ConvertY(point.Y));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double ConvertBackX(float x)
        {
            // Divides by the scale, then adds the offset back. With scale 4 and offset 0, pixel 40
            // returns 10.
            return x / _scaleX + (_subtractX);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double ConvertBackY(double y)
        {
            return y / _scaleY + (_subtractY);
        }
    }
}
