/*
 * Wraps a caller-owned bitmap with a GDI+ Graphics drawn onto it and adds helpers for plain and
 * dashed lines, diagonal hatching, and single-line centred text cut to fit a rectangle. Dispose
 * releases only the Graphics; the bitmap stays with the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalteVan.Framework.Utilities
{
    public sealed class GraphicsX : IDisposable
    {
        #region Constructor

        // The client is responsible for disposing this object as well as the images that were added to it
        public GraphicsX(Bitmap bitmap)
        {
            Bitmap = bitmap;
            GdiGraphics = Graphics.FromImage(Bitmap);
        }

        #endregion

        #region Methods - Public

        public void DrawLine(int penWidth, Color color, bool dashed, int x1, int y1, int x2, int y2)
        {
            // A new pen is created on each call with the given width and colour.
            var pen = new Pen(color, penWidth);
            if (dashed)
                pen.DashStyle = DashStyle.Dash;

            GdiGraphics.DrawLine(pen, x1, y1, x2, y2);
        }

        public void DrawLine(Color color, int x1, int y1, int x2, int y2)
        {
            DrawLine(1, color, false, x1, y1, x2, y2);
        }

        public void DrawLines(Color color, Point[] points)
        {
            DrawLines(1, color, points);
        }

        public void DrawLines(int penWidth, Color color, Point[] points)
        {
            GdiGraphics.DrawLines(new Pen(color, penWidth), points);
        }

        public void HatchRectangle(Pen pen, Rectangle rect, int spacing, bool isLeftHatch)
        {
            // Diagonals start on the top edge every spacing pixels, and the second loop starts
            // them on the side edge from spacing onward, so the corner line isn't drawn twice.
            // Each length is clipped to stay inside the rectangle. Example: in a 10x4 rectangle
            // with spacing 4, the top starts are 0, 4 and 8 with lengths 4, 4 and 2. Spacing must
            // be positive, or the loop never advances.
            for (int x = 0; x < rect.Width; x += spacing)
            {
                int length = Math.Min(rect.Width - x, rect.Height);
                // A left hatch runs down and to the right from the left edge; otherwise the lines
                // run down and to the left from the right edge.
                if (isLeftHatch)
                    GdiGraphics.DrawLine(pen, rect.Left + x, rect.Top, rect.Left + x + length, rect.Top + length);
                else
                    GdiGraphics.DrawLine(pen, rect.Right - x, rect.Top, rect.Right - x - length, rect.Top + length);
            }
            for (int y = spacing; y < rect.Height; y += spacing)
            {
                int length = Math.Min(rect.Height - y, rect.Width);
                if (isLeftHatch)
                    GdiGraphics.DrawLine(pen, rect.Left, rect.Top + y, rect.Left + length, rect.Top + y + length);
                else
                    GdiGraphics.DrawLine(pen, rect.Right, rect.Top + y, rect.Right - length, rect.Top + y + length);
            }
        }

        public void DrawStringCenteredTruncated(String text, Font font, Brush brush, Rectangle rect, StringAlignment lineAlignment)
        {
            // Drops one trailing character at a time until the measured width fits, always keeping
            // at least one character and adding no ellipsis; an empty string is drawn as is.
            while (text.Length > 1 && GdiGraphics.MeasureString(text, font).Width > rect.Width)
            {
                text = text.Substring(0, text.Length - 1);
            }
            GdiGraphics.DrawString(text, font, brush, rect, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = lineAlignment });
        }

        #endregion

        public void Dispose()
        {
            // Repeated Dispose calls are ignored.
            if (_isDisposed)
                return;
            _isDisposed = true;

            GdiGraphics.Dispose();
        }

        #region Fields

        private bool _isDisposed;

        #endregion

        #region Properties

        public Bitmap Bitmap { get; private set; }

        public Graphics GdiGraphics { get; private set; }

        #endregion
    }
}
