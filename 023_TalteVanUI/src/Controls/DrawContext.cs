using System.Drawing;
using System.Drawing.Drawing2D;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Controls
{
    /// <summary>
    /// Drawing surface handed to a chart: the graphics and the screen position of the control.
    /// </summary>
    public class DrawContext
    {
        private readonly GraphicsX _graphics;
        private readonly Point _origin;

        public DrawContext(GraphicsX graphics, Point origin)
        {
            _graphics = graphics;
            _origin = origin;
        }

        public Point CurrentOrigin()
        {
            return _origin;
        }

        public void EnableAntiAliasingMode()
        {
            _graphics.GdiGraphics.SmoothingMode = SmoothingMode.AntiAlias;
        }

        public void DisableAntiAliasingMode()
        {
            _graphics.GdiGraphics.SmoothingMode = SmoothingMode.None;
        }

        public void DrawLine(int x1, int y1, int x2, int y2, Color color)
        {
            _graphics.DrawLine(color, x1, y1, x2, y2);
        }

        public void DrawLines(Point[] points, Color color)
        {
            _graphics.DrawLines(color, points);
        }

        /// <summary>
        /// The text is drawn in the rectangle with the given alignments; with truncate set it is
        /// shortened to fit the width. The format string, when not empty, formats the text.
        /// </summary>
        public void DrawString(string text, Font font, Color color, Rectangle rectangle, string format, StringAlignment alignment, StringAlignment lineAlignment, bool truncate = false)
        {
            if (!string.IsNullOrEmpty(format))
            {
                text = string.Format(format, text);
            }
            while (truncate && text.Length > 1 && _graphics.GdiGraphics.MeasureString(text, font).Width > rectangle.Width)
            {
                text = text.Substring(0, text.Length - 1);
            }
            _graphics.GdiGraphics.DrawString(text, font, new SolidBrush(color), rectangle, new StringFormat { Alignment = alignment, LineAlignment = lineAlignment });
        }
    }
}
