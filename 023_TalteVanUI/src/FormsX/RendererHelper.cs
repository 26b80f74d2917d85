/*
 * Extends Graphics to draw two strings in one rectangle, the first pinned to its top and the
 * second to its bottom, each in a strip as tall as its measured text.
 */
using System.Drawing;

namespace TalteVan.UI.FormsX
{
    internal static class RendererHelper
    {
        public static void DrawTwoLineString(this Graphics graphics, string line1, string line2, Rectangle box, Font font, Brush brush)
        {
            int height = (int) graphics.MeasureString(line1, font).Height + 2;
            graphics.DrawString(line1, font, brush, new Rectangle(box.Left, box.Top, box.Width, height), new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            height = (int)graphics.MeasureString(line2, font).Height + 2;
            // The second strip ends 2 pixels above the box bottom; with tall text in a short box
            // the two strips can overlap.
            graphics.DrawString(line2, font, brush, new Rectangle(box.Left, box.Bottom - height - 2, box.Width, height), new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Far });
        }
    }
}
