/*
 * Builds a bitmap of the profile, either a copy of the whole off-screen image or the picture box's
 * background at the control's size. It can have the main form draw the interpretation onto that
 * bitmap, then asks for a file name and saves it in the chosen format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Saves the profile as an image: the part on screen or the whole line, with or without the
    /// interpretation (seabed, reflectors, targets, markers) drawn over it.
    /// </summary>
    static class Screenshot
    {
        public static void screenshot(frmMain main_form, bool interp, bool entiresegy)
        {
            // Without a loaded profile image there is nothing to copy, so no dialog is shown.
            if (main_form.segy == null || main_form.segy.offScreenBMP == null)
                return;

            Bitmap img;
            if (entiresegy)
            {
                Bitmap src = main_form.segy.offScreenBMP;
                img = new Bitmap(src.Width, src.Height);
                using (Graphics g = Graphics.FromImage(img))
                    g.DrawImage(src, 0, 0, src.Width, src.Height);
            }
            else
            {
                // The bitmap has the control's size and stays blank when the control has no
                // background image.
                img = new Bitmap(main_form.picMain.Width, main_form.picMain.Height);
                if (main_form.picMain.BackgroundImage != null)
                    using (Graphics g = Graphics.FromImage(img))
                        g.DrawImage(main_form.picMain.BackgroundImage, 0, 0);
            }
            if (interp)
                main_form.drawBitmap(img, entiresegy);

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.FileName = string.Format("Screenshot {0:yyyyMMdd HHmmss}.png", DateTime.Now);
            saveFileDialog1.Filter = (Defines.msg["IDS_PNGFILEFILTER"] + Defines.msg["IDS_JPGFILEFILTER"] + Defines.msg["IDS_BMPFILEFILTER"]).TrimEnd('|');
            saveFileDialog1.Title = Defines.msg["IDS_SAVEIMG"];
            if (saveFileDialog1.ShowDialog() == DialogResult.OK && saveFileDialog1.FileName != "")
            {
                // FilterIndex follows the filter order PNG, JPG, BMP.
                ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Bmp };
                // FilterIndex counts from 1, so it is shifted and clamped to 0..2. For example,
                // index 2 saves JPEG, and a value outside 1..3 falls back to PNG or BMP.
                img.Save(saveFileDialog1.FileName, formats[Math.Max(0, Math.Min(2, saveFileDialog1.FilterIndex - 1))]);
            }
            img.Dispose();
        }
    }
}
