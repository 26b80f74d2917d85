/*
 * Draws chart graphics onto a WPF DrawingContext that the caller supplies, sized by the given
 * width and height. Colours arrive as packed 32-bit ARGB values, and a value of 0 means "no fill"
 * or "no outline". The Draw and Fill variants for rectangles and circles all end in the two
 * FillAndOutline methods, which build a new brush and pen on each call. Polylines and filled
 * bottoms are first split into sections against the canvas size by GraphicRendererUtilities. Text
 * is built as FormattedText in Calibri, shifted for alignment and optionally rotated. Dispose
 * drops the context reference without closing the context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using TalteVan.Framework.UI.Charting.Drawing;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using FlowDirection = System.Windows.FlowDirection;
using HorizontalAlignment = TalteVan.Framework.UI.Charting.Drawing.HorizontalAlignment;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using VerticalAlignment = TalteVan.Framework.UI.Charting.Drawing.VerticalAlignment;

namespace TalteVan.Clients.Wpf.Controls.Charting
{
    public sealed class XamlRenderer : IGraphicRenderer, IDisposable
    {
        public const int MinBitmapWidthHeight = 10;

        /// <summary>
        /// Every drawing call goes through this context. It is set to null by Dispose.
        /// </summary>
        private DrawingContext _drawingContext;
        private bool _disposed;

        /// <summary>
        /// Both typefaces are built once per renderer and shared by MeasureTextWidth and DrawText,
        /// so measured widths match the drawn text.
        /// </summary>
        private readonly Typeface _normalFont = new Typeface(new FontFamily("Calibri"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal);
        private readonly Typeface _boldFont = new Typeface(new FontFamily("Calibri"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal);

        #region Constructors

        /// <summary>
        /// Width and Height set the canvas that ClearCanvas fills and that polylines are split
        /// against.
        /// </summary>
        public XamlRenderer(DrawingContext drawingContext, int width, int height)
        {
            Width = width;
            Height = height;
            _drawingContext = drawingContext;
        }
        #endregion

        #region Properties

        public int Width { get; }

        public int Height { get; }
        #endregion

        #region Functions

        /// <summary>
        /// A colour of 0 leaves the canvas as it is. Any other colour fills from (0,0) to
        /// (Width,Height), because FillRectangle takes right and bottom edges rather than sizes.
        /// </summary>
        public void ClearCanvas(uint color)
        {
            if (color == 0) { return; }
            FillRectangle(color, 0, 0, Width, Height);
        }

        #region Lines, Circles and Rectagles

        public void DrawLine(uint color, float width, bool isDashed, int x1, int y1, int x2, int y2)
        {
            _drawingContext.DrawLine(GetWindowsPen(color, width, isDashed), new Point(x1, y1), new Point(x2, y2));
        }

        public void DrawLine(uint color, float width, bool isDashed, float x1, float y1, float x2, float y2)
        {
            _drawingContext.DrawLine(GetWindowsPen(color, width, isDashed), new Point(x1, y1), new Point(x2, y2));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawCircle(uint color, float width, float x, float y, float radius)
        {
            // Passes fill 0, so only the outline is drawn, and dashing is always off for circles.
            FillAndOutlineCircle(0, color, width, false, x, y, radius);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawRectangle(uint color, float width, bool isDashed, int left, int top, int right, int bottom)
        {
            FillAndOutlineRectangle(0, color, width, isDashed, left, top, right, bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DrawRectangle(uint color, float width, bool isDashed, float left, float top, float right, float bottom)
        {
            FillAndOutlineRectangle(0, color, width, isDashed, left, top, right, bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillRectangle(uint color, int left, int top, int right, int bottom)
        {
            // Outline colour 0 means no pen is built, so the dashed flag here, false in this
            // overload and true in the float one, has no effect.
            FillAndOutlineRectangle(color, 0, 0, false, left, top, right, bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillRectangle(uint color, float left, float top, float right, float bottom)
        {
            FillAndOutlineRectangle(color, 0, 0, true, left, top, right, bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillCircle(uint color, float x, float y, float radius)
        {
            FillAndOutlineCircle(color, 0, 0, false, x, y, radius);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, int left, int top, int right, int bottom)
        {
            FillAndOutlineRectangle(fillColor, outlineColor, outlineWidth, outlineIsDashed, (float)left, (float)top, (float)right, (float)bottom);
        }

        /// <summary>
        /// Takes edges, not sizes: left 10 and right 30 give a 20-wide Rect. A right edge left of
        /// the left edge gives a negative width, which WPF's Rect constructor rejects with an
        /// exception.
        /// </summary>
        public void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, float left, float top, float right, float bottom)
        {
            var fillBrush = fillColor == 0 ? null : new SolidColorBrush(GetXamlColor(fillColor));
            // A null brush or pen makes DrawRectangle skip that part. The outline is skipped when
            // its colour is 0 or its width is 0 or less.
            var outlinePen = (outlineColor == 0 || outlineWidth <= 0) ? null : GetWindowsPen(outlineColor, outlineWidth, outlineIsDashed);

            _drawingContext.DrawRectangle(fillBrush, outlinePen, new Rect(left, top, right - left, bottom - top));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FillAndOutlineCircle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, float x, float y, float radius)
        {
            var fillBrush = fillColor == 0 ? null : new SolidColorBrush(GetXamlColor(fillColor));
            var outlinePen = (outlineColor == 0 || outlineWidth <= 0) ? null : GetWindowsPen(outlineColor, outlineWidth, outlineIsDashed);

            // The same radius is used for both axes, so the ellipse is a circle centred on (x, y).
            _drawingContext.DrawEllipse(fillBrush, outlinePen, new Point(x, y), radius, radius);
        }
        #endregion

        #region Polylines

        public void DrawPolyline(uint color, float width, bool isDashed, IList<FloatPoint> points)
        {
            // One pen is built and shared by every section.
            var pen = GetWindowsPen(color, width, isDashed);

            //seperate the points into sections
            var allSections = GraphicRendererUtilities.PolylineSplitIntoSectionsAndOptimize(points, Width, Height, false);
            foreach (var section in allSections)
            {
                var pts = section.Select(p => new Point(p.X, p.Y)).ToArray();
                DrawPolylineInternal(pen, width, pts);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void DrawPolylineInternal(Pen pen, float width, Point[] points)
        {
            try
            {
                if (points.Length > 1)
                {
                    for (var i = 1; i < points.Length; i++)
                    {
                        _drawingContext.DrawLine(pen, new Point(points[i - 1].X, points[i - 1].Y), new Point(points[i].X, points[i].Y));
                    }
                }
                else
                {
                    var singlePoint = points[0];
                    _drawingContext.DrawLine(pen, new Point(singlePoint.X - (width / 2), singlePoint.Y), new Point(singlePoint.X + (width / 2), singlePoint.Y));
                }
            }
            catch (OverflowException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the bottom line and, unless the fill colour is 0, fills the area below it down to
        /// the canvas bottom. Sections split as for polylines are filled one by one.
        /// </summary>
        public void DrawBottom(uint outlineColor, float outlineWidth, uint fillColor, IList<FloatPoint> points)
        {
            if (fillColor != 0)
            {
                var brush = new SolidColorBrush(GetXamlColor(fillColor));
                foreach (var section in GraphicRendererUtilities.PolylineSplitIntoSectionsAndOptimize(points, Width, Height, false))
                {
                    // Sections under two points get no fill but are still drawn by the polyline
                    // call below.
                    if (section.Length < 2)
                        continue;
                    var geometry = new StreamGeometry();
                    using (var context = geometry.Open())
                    {
                        // The closed, filled figure starts on the canvas bottom under the first
                        // point, runs through every point, then drops to the bottom under the last
                        // one. For points (0,40),(10,20) and Height 100 the polygon is
                        // (0,100),(0,40),(10,20),(10,100).
                        context.BeginFigure(new Point(section[0].X, Height), true, true);
                        context.PolyLineTo(section.Select(p => new Point(p.X, p.Y)).Concat(new[] { new Point(section[section.Length - 1].X, Height) }).ToList(), false, false);
                    }
                    // Freezing makes the geometry immutable before it is handed to the context.
                    geometry.Freeze();
                    _drawingContext.DrawGeometry(brush, null, geometry);
                }
            }
            // The outline is drawn after the fills so it lies on top of them.
            DrawPolyline(outlineColor, outlineWidth, false, points);
        }
        #endregion

        #region Texts

        /// <summary>
        /// Builds the same FormattedText as DrawText, using opaque black because colour does not
        /// change the width. It includes trailing whitespace, as the alignment offsets in DrawText
        /// do.
        /// </summary>
        public float MeasureTextWidth(string text, float size, bool isBold)
        {
            var formattedText = GetText(text, size, isBold, 0xFF000000u);
            return (float)formattedText.WidthIncludingTrailingWhitespace;
        }

        public void DrawText(string text, float size, bool isBold, uint color, float x, float y, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, bool isVertical = false)
        {
            var formattedText = GetText(text, size, isBold, color);

            var dx = 0.0;
            // Left leaves dx at 0, Center shifts back half the width and Right the full width. For
            // a 40-wide text, Center gives dx -20.
            if (horizontalAlignment == HorizontalAlignment.Center) dx = -(formattedText.WidthIncludingTrailingWhitespace / 2);
            else if (horizontalAlignment == HorizontalAlignment.Right) dx = -formattedText.WidthIncludingTrailingWhitespace;

            var dy = 0.0;
            if (verticalAlignment == VerticalAlignment.Center) dy = -(formattedText.Height / 2);
            else if (verticalAlignment == VerticalAlignment.Bottom) dy = -(formattedText.Height);

            // After the -90° turn, the text's own x axis runs up the screen and its y axis runs
            // right. The offsets are therefore swapped, as (dx, dy) becomes (dy, -dx):
            // Center/Center on 40×10 text turns (-20,-5) into (-5,20).
            if (isVertical)
            {
                var tmp = -dx;
                dx = dy;
                dy = tmp;
            }

            x += (float)dx;
            y += (float)dy;

            if (isVertical)
            {
                // The rotation is centred on the shifted origin, so the text starts there and
                // reads bottom to top. Each push must be matched by the Pop below, or the
                // transform would carry over to later drawing.
                _drawingContext.PushTransform(new RotateTransform(-90, x, y));
            }

            _drawingContext.DrawText(formattedText, new Point(x, y));

            if (isVertical)
            {
                _drawingContext.Pop();
            }
        }

        /// <summary>
        /// The size passes through GetWindowsFontSize unchanged and is used as the em size. The
        /// current culture drives both the text and its number substitution.
        /// </summary>
        private FormattedText GetText(string text, float size, bool isBold, uint color)
        {
            var pixelSize = GetWindowsFontSize(size);
            var font = isBold ? _boldFont : _normalFont;
            var brush = new SolidColorBrush(GetXamlColor(color));

            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, font, pixelSize, brush, new NumberSubstitution(NumberCultureSource.Text, CultureInfo.CurrentCulture, NumberSubstitutionMethod.Context), 10);
            return formattedText;
        }
        #endregion

        #region Images

        public void DrawImage(BitmapRenderer renderer, int sourceLeft, int sourceTop, int sourceRight, int sourceBottom, int destinationLeft, int destinationTop, int destinationRight, int destinationBottom)
        {
            
        }
        #endregion
        #endregion

        #region Static Functions

        /// <summary>
        /// Returns the size unchanged, so chart sizes are used directly as WPF em sizes.
        /// </summary>
        private static float GetWindowsFontSize(float pixelSize)
        {
            return pixelSize;
        }

        /// <summary>
        /// Alpha is in the top byte, then red, green and blue: 0xFF336699 gives A 255, R 0x33, G
        /// 0x66, B 0x99. Only the exact value 0 is treated as "none" elsewhere, so 0x00FFFFFF still
        /// produces a transparent brush.
        /// </summary>
        public static Color GetXamlColor(uint color)
        {
            var a = (byte)(color >> 24);
            var r = (byte)((color >> 16) & 0xFF);
            var g = (byte)((color >> 8) & 0xFF);
            var b = (byte)(color & 0xFF);
            return Color.FromArgb(a, r, g, b);
        }

        private Pen GetWindowsPen(uint color, float width, bool isDashed)
        {
            var pen = new Pen(new SolidColorBrush(GetXamlColor(color)), width);
            if (isDashed)
            {
                // The single entry is used for both dash and gap, and WPF scales dash entries by
                // the pen thickness. A width of 2 therefore gives dashes and gaps of 8 × 2 = 16
                // units.
                pen.DashStyle = new DashStyle(new double[] { width * 4 }, width * 4);
            }
            return pen;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Repeated calls return at once. Only the reference is cleared; the context stays with
        /// whoever created it.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) { return; }
            _disposed = true;
            _drawingContext = null;
        }
        #endregion
    }
}
