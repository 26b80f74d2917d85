using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using TalteVan.UI.Core;

namespace TalteVan.UI.Tools
{
    /// <summary>
    /// Every font is Segoe UI; the desktop build uses a plain font, while the device may request a
    /// ClearType font.
    /// </summary>
    public static class Fonts
    {
        /// <summary>
        /// This returns a font with the default size and style, using Segoe UI.
        /// </summary>
        /// <returns></returns>
        public static Font GetFont()
        {
            return GetFont(AppSettings.FontSize);
        }

        /// <summary>
        /// This returns a font of the specified size and regular style, using Segoe UI.
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static Font GetFont(int fontSize)
        {
            if (Globals.GlobalConstants.IsRunningOnDesktop)
            {
                return new System.Drawing.Font("Segoe UI", fontSize, FontStyle.Regular);
            }
            return GetFont(fontSize, FontStyle.Regular);
        }

        /// <summary>
        /// Gets a the standard font with the specified style.
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public static Font GetFont(FontStyle fontStyle)
        {
            if (Globals.GlobalConstants.IsRunningOnDesktop)
            {
                return new System.Drawing.Font("Segoe UI", AppSettings.FontSize, fontStyle);
            }
            return GetFont(AppSettings.FontSize, fontStyle);
        }

        /// <summary>
        /// This returns a font with the specified size and style, using Segoe UI.
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public static Font GetFont(int fontSize, FontStyle fontStyle)
        {
            if (Globals.GlobalConstants.IsRunningOnDesktop)
            {
                return new System.Drawing.Font("Segoe UI", fontSize, fontStyle);
            }
            return GetFontCompactFrameworkOnly(fontSize, fontStyle);
        }


        /// <summary>
        /// This may only be called if it is running on a device.  If it is desktop, use the
        /// other GetFont().
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public static Font GetFontCompactFrameworkOnly(int fontSize, FontStyle fontStyle)
        {
            // Without ClearType a plain font is enough; the LogFont path below exists only to ask
            // for ClearType rendering.
            if (!AppSettings.EnableClearType)
            {
                return new System.Drawing.Font("Segoe UI", fontSize, fontStyle);
            }
            Microsoft.WindowsCE.Forms.LogFont logFont = new Microsoft.WindowsCE.Forms.LogFont();
            // Converts points to pixels at 96 DPI; the negative height asks for character height
            // rather than cell height, e.g. 9 pt gives -12.
            logFont.Height = -fontSize * 96 / 72;
            logFont.FaceName = "Segoe UI";
            logFont.OutPrecision = Microsoft.WindowsCE.Forms.LogFontPrecision.Raster;
            logFont.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
            // Styles are compared by equality, so only plain Bold or plain Underline take effect;
            // a combined style gets neither.
            if (fontStyle == FontStyle.Bold)
            {
                logFont.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Bold;
            }
            if (fontStyle == FontStyle.Underline)
            {
                logFont.Underline = 1;
            }
            return Font.FromLogFont(logFont);
        }

        /// <summary>
        /// This creates a bitmap holding the given text rotated 90 degrees clockwise,
        /// suitable for use as a vertical label.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Bitmap GetVerticalLabel(string text, int fontSize, FontStyle fontStyle, Color foreground, Color background)
        {
            var font = new System.Drawing.Font("Segoe UI", fontSize, fontStyle);

            int width, height;
            // A 1x1 bitmap supplies a Graphics only for measuring; sizes are rounded up and kept
            // at least 1 so the bitmaps below are never empty.
            using (var g = Graphics.FromImage(new Bitmap(1, 1)))
            {
                var size = g.MeasureString(text, font);
                width = Math.Max(1, (int)Math.Ceiling(size.Width));
                height = Math.Max(1, (int)Math.Ceiling(size.Height));
            }
            var bitmapText = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // The target swaps width and height because the text is turned a quarter turn.
            var bitmapRotated = new Bitmap(height, width, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (var g = Graphics.FromImage(bitmapText))
            {
                var fillBrush = new SolidBrush(background);
                var textBrush = new SolidBrush(foreground);
                g.FillRectangle(fillBrush, 0, 0, width, height);
                g.DrawString(text, font, textBrush, 0, 0);

                unsafe
                {
                    var lockedBits = bitmapText.LockBits(new Rectangle(0, 0, width, height),
                        System.Drawing.Imaging.ImageLockMode.ReadOnly,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var lockedBitsRotated = bitmapRotated.LockBits(new Rectangle(0, 0, height, width),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                    // Both bitmaps are 32-bit ARGB, so one int is one pixel and rows are read as a
                    // packed array of width ints.
                    int* source = (int*)lockedBits.Scan0.ToPointer();
                    int* target = (int*)lockedBitsRotated.Scan0.ToPointer();

                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // This rotates 90 degrees clockwise
                            target[y + (width - 1 - x) * height] = source[x + y * width];
                        }
                    }

                    bitmapText.UnlockBits(lockedBits);
                    bitmapRotated.UnlockBits(lockedBitsRotated);
                }
            }
            return bitmapRotated;
        }
    }
}
