/*
 * Control that shows one bitmap at a fixed location. Its frame takes the bitmap's width and
 * height, and rendering copies the bitmap into that frame at the caller's offset through a
 * color-keyed ImageAttributes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.FormsX
{
    public class PictureBox : Control
    {
        private readonly Bitmap _bitmap;

        /// <summary>
        /// image must not be null, because its Width and Height are read while building the base
        /// frame.
        /// </summary>
        public PictureBox(Bitmap image, Point location) : base(new Rectangle(location.X, location.Y, image.Width, image.Height))
        {
            _bitmap = image;
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            var drawPoint = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);

            var imgAtt = new ImageAttributes();

            // The top-left pixel color is treated as transparent
            imgAtt.SetColorKey(_bitmap.GetPixel(0, 0), _bitmap.GetPixel(0, 0));

            // Copies a source region of Frame.Width by Frame.Height starting at pixel (0, 0), so
            // the bitmap is drawn 1:1 as long as Frame keeps its constructed size.
            graphics.GdiGraphics.DrawImage(_bitmap, new Rectangle(drawPoint.X, drawPoint.Y, Frame.Width, Frame.Height), 0, 0, Frame.Width, Frame.Height, GraphicsUnit.Pixel, imgAtt);
        }
    }
}
