/*
 * Draws chart primitives with GDI+ onto an off-screen 32-bit premultiplied bitmap, then copies
 * those pixels into a frozen WPF BitmapSource. The Graphics and Bitmap live as long as the
 * renderer. Each call makes its own pen, brush or font and disposes it before returning. Colours
 * are ARGB values in a uint, and in the fill-and-outline methods a colour of 0 leaves that part
 * out. Callers draw first, then call ToBitmapSource, then Dispose, because ToBitmapSource reads
 * the bitmap that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalteVan.Framework.UI.Charting.Drawing;
using HorizontalAlignment = TalteVan.Framework.UI.Charting.Drawing.HorizontalAlignment;
using VerticalAlignment = TalteVan.Framework.UI.Charting.Drawing.VerticalAlignment;

namespace TalteVan.Clients.Wpf.Controls.Charting
{
    /// <summary>
    /// Implements IGraphicRenderer on an off-screen bitmap, so the data layers of a chart can be
    /// drawn away from the UI thread. ToBitmapSource gives a frozen copy the UI thread can show.
    /// </summary>
    public sealed class BitmapRenderer : IGraphicRenderer
    {
        private const string FontFamilyName = "Calibri";

        /// <summary>
        /// Owned by this renderer; _graphics draws into this bitmap, and Dispose releases both.
        /// </summary>
        private readonly Bitmap _bitmap;
        private readonly Graphics _graphics;

        public BitmapRenderer(int width, int height)
        {
            Width = width;
            Height = height;
            // Format32bppPArgb keeps its bytes in the same order as PixelFormats.Pbgra32 in
            // ToBitmapSource, so the pixels are copied without conversion; changing one format
            // means changing the other.
            _bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            _graphics = Graphics.FromImage(_bitmap);
            _graphics.SmoothingMode = SmoothingMode.AntiAlias;
            _graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
        }

        public int Width { get; }

        public int Height { get; }

        public void ClearCanvas(uint color) => _graphics.Clear(GetColor(color));

        /// <summary>
        /// Casting x1 to float makes the int overload unusable for this call, so it goes to the
        /// float overload; without the cast it would call itself.
        /// </summary>
        public void DrawLine(uint color, float width, bool isDashed, int x1, int y1, int x2, int y2) => DrawLine(color, width, isDashed, (float)x1, y1, x2, y2);

        public void DrawLine(uint color, float width, bool isDashed, float x1, float y1, float x2, float y2)
        {
            using (var pen = GetPen(color, width, isDashed))
                _graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        /// <summary>
        /// A fill colour of 0 makes FillAndOutlineRectangle draw only the outline.
        /// </summary>
        public void DrawRectangle(uint color, float width, bool isDashed, int left, int top, int right, int bottom) => FillAndOutlineRectangle(0, color, width, isDashed, left, top, right, bottom);

        public void DrawRectangle(uint color, float width, bool isDashed, float left, float top, float right, float bottom) => FillAndOutlineRectangle(0, color, width, isDashed, left, top, right, bottom);

        public void DrawCircle(uint color, float width, float x, float y, float radius) => FillAndOutlineCircle(0, color, width, false, x, y, radius);

        public void FillRectangle(uint color, int left, int top, int right, int bottom) => FillAndOutlineRectangle(color, 0, 0, false, left, top, right, bottom);

        public void FillRectangle(uint color, float left, float top, float right, float bottom) => FillAndOutlineRectangle(color, 0, 0, false, left, top, right, bottom);

        public void FillCircle(uint color, float x, float y, float radius) => FillAndOutlineCircle(color, 0, 0, false, x, y, radius);

        /// <summary>
        /// As in the int DrawLine overload, the cast sends this call to the float version instead
        /// of back to itself.
        /// </summary>
        public void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, int left, int top, int right, int bottom) =>
            FillAndOutlineRectangle(fillColor, outlineColor, outlineWidth, outlineIsDashed, (float)left, top, right, bottom);

        /// <summary>A fill or outline colour of 0 (or an outline width of 0 or less) leaves that part out.</summary>
        public void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, float left, float top, float right, float bottom)
        {
            if (fillColor != 0)
                using (var brush = new SolidBrush(GetColor(fillColor)))
                    _graphics.FillRectangle(brush, left, top, right - left, bottom - top);
            if (outlineColor != 0 && outlineWidth > 0)
                using (var pen = GetPen(outlineColor, outlineWidth, outlineIsDashed))
                    _graphics.DrawRectangle(pen, left, top, right - left, bottom - top);
        }

        public void FillAndOutlineCircle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed, float x, float y, float radius)
        {
            // The circle is drawn in its bounding box; for example, centre (10,10) with radius 3
            // gives a box at (7,7) that is 6 by 6.
            if (fillColor != 0)
                using (var brush = new SolidBrush(GetColor(fillColor)))
                    _graphics.FillEllipse(brush, x - radius, y - radius, 2 * radius, 2 * radius);
            if (outlineColor != 0 && outlineWidth > 0)
                using (var pen = GetPen(outlineColor, outlineWidth, outlineIsDashed))
                    _graphics.DrawEllipse(pen, x - radius, y - radius, 2 * radius, 2 * radius);
        }

        /// <summary>Split into sections as XamlRenderer does, so no line joins one section to the next.</summary>
        public void DrawPolyline(uint color, float width, bool isDashed, IList<FloatPoint> points)
        {
            using (var pen = GetPen(color, width, isDashed))
            {
                foreach (var section in GraphicRendererUtilities.PolylineSplitIntoSectionsAndOptimize(points, Width, Height, false))
                {
                    // A section with a single point would draw nothing as a polyline, so it gets a
                    // short horizontal stroke one pen width long; for example, width 2 at (5,8)
                    // draws from (4,8) to (6,8).
                    if (section.Length > 1)
                        _graphics.DrawLines(pen, section.Select(p => new PointF(p.X, p.Y)).ToArray());
                    else if (section.Length == 1)
                        _graphics.DrawLine(pen, section[0].X - width / 2, section[0].Y, section[0].X + width / 2, section[0].Y);
                }
            }
        }

        /// <summary>As XamlRenderer: the line, and unless the fill colour is 0 the area below it down to the bottom.</summary>
        public void DrawBottom(uint outlineColor, float outlineWidth, uint fillColor, IList<FloatPoint> points)
        {
            if (fillColor != 0)
            {
                using (var brush = new SolidBrush(GetColor(fillColor)))
                {
                    foreach (var section in GraphicRendererUtilities.PolylineSplitIntoSectionsAndOptimize(points, Width, Height, false))
                    {
                        // A section with fewer than two points encloses no area, so it is skipped
                        // for the fill; DrawPolyline still draws it afterwards.
                        if (section.Length < 2)
                            continue;
                        // The polygon drops from the first point to the bottom edge, runs along
                        // the section and goes back down at the last point. With Height 20, the
                        // section (0,10),(5,4) becomes (0,20),(0,10),(5,4),(5,20).
                        var polygon = new[] { new PointF(section[0].X, Height) }
                            .Concat(section.Select(p => new PointF(p.X, p.Y)))
                            .Concat(new[] { new PointF(section[section.Length - 1].X, Height) }).ToArray();
                        _graphics.FillPolygon(brush, polygon);
                    }
                }
            }
            // The line is drawn after the fill so it stays on top, and it is never dashed here.
            DrawPolyline(outlineColor, outlineWidth, false, points);
        }

        public float MeasureTextWidth(string text, float size, bool isBold)
        {
            // GenericTypographic measures without the padding of the default StringFormat,
            // matching the format DrawString uses below.
            using (var font = GetFont(size, isBold))
                return _graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width;
        }

        /// <summary>Aligned on (x, y) as XamlRenderer aligns; vertical text is turned -90 degrees about that point.</summary>
        public void DrawText(string text, float size, bool isBold, uint color, float x, float y, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, bool isVertical = false)
        {
            using (var font = GetFont(size, isBold))
            using (var brush = new SolidBrush(GetColor(color)))
            {
                var textSize = _graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                // The offsets move the text's top-left corner so (x,y) becomes the chosen anchor;
                // for example, text 40 wide gives dx -20 when centred and -40 when right-aligned.
                var dx = horizontalAlignment == HorizontalAlignment.Center ? -textSize.Width / 2 : horizontalAlignment == HorizontalAlignment.Right ? -textSize.Width : 0;
                var dy = verticalAlignment == VerticalAlignment.Center ? -textSize.Height / 2 : verticalAlignment == VerticalAlignment.Bottom ? -textSize.Height : 0;
                // Saving and restoring the state keeps the translation and rotation to this one
                // string.
                var state = _graphics.Save();
                // Translating to (x,y) before rotating makes the rotation turn about the anchor.
                // The dx and dy offsets then apply in the rotated frame, so vertical text is
                // aligned along its own direction.
                _graphics.TranslateTransform(x, y);
                if (isVertical)
                    _graphics.RotateTransform(-90);
                _graphics.DrawString(text, font, brush, dx, dy, StringFormat.GenericTypographic);
                _graphics.Restore(state);
            }
        }

        /// <summary>A frozen copy of what has been drawn.</summary>
        public BitmapSource ToBitmapSource()
        {
            // The lock uses the bitmap's own pixel format, so no conversion happens. Rows may be
            // padded, so the buffer size is Stride times Height.
            var data = _bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            try
            {
                // BitmapSource.Create copies the pixel data, so the bitmap can be unlocked
                // afterwards. Freezing lets a thread other than the drawing thread use the result,
                // and 96 dpi makes one pixel one device-independent unit.
                var source = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Pbgra32, null, data.Scan0, data.Stride * Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                // Unlocking runs in finally, so the bitmap is unlocked even when Create throws.
                _bitmap.UnlockBits(data);
            }
        }

        public void Dispose()
        {
            // The Graphics is released before the bitmap it draws into.
            _graphics.Dispose();
            _bitmap.Dispose();
        }

        /// <summary>The font size is the em size in pixels, as in XamlRenderer.</summary>
        private static Font GetFont(float size, bool isBold) =>
            new Font(FontFamilyName, size, isBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// The unchecked cast keeps the bit pattern, so 0xFF0000FF becomes -16776961 and
        /// Color.FromArgb reads it as alpha FF, red 00, green 00, blue FF, an opaque blue.
        /// </summary>
        private static System.Drawing.Color GetColor(uint color) => System.Drawing.Color.FromArgb(unchecked((int)color));

        private static System.Drawing.Pen GetPen(uint color, float width, bool isDashed)
        {
            var pen = new System.Drawing.Pen(GetColor(color), width);
            if (isDashed)
                pen.DashPattern = new[] { 4f, 4f };
            return pen;
        }
    }
}
