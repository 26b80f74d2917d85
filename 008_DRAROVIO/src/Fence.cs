/*
 * Builds a reduced copy of the current section image, paired with the track position of each kept
 * column and a scaled seabed line, and writes it to a binary .fence file in the project's track
 * folder. The constructor finds the track entry for the open SEG-Y file, sets the trace range,
 * then calls scaleBMP to fill the fields. exportToFile writes those fields out, so it relies on a
 * constructor that found a track. Dispose frees the reduced bitmap.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace DRAROVIO
{
    class Fence : IDisposable
    {
        /// <summary>
        /// Height of the full image before resizing; it rescales the seabed samples and is written
        /// to the file.
        /// </summary>
        private int orig_height;
        private double[] x;
        private double[] y;
        private int[] seabed;
        private Bitmap bitmap;
        private double depth_range;
        private int border_start;
        private int border_end;
        private string filename;

        public void Dispose()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }
        public Fence(frmMain main_form)
        {
            int i = 0;
            for (; i < main_form.vt.tracks.positions.Count; i++)
            {
                // A track matches when its file name without extension equals the SEG-Y file's
                // name including its extension.
                if (Path.GetFileName(main_form.segy.fname).Equals(Path.GetFileNameWithoutExtension(Path.GetFileName(main_form.vt.tracks.positions[i].filename))))
                {
                    break;
                }
            }
            // With no match, the bitmap, the arrays and filename are left null.
            if (i==main_form.vt.tracks.positions.Count)
            {
                // Couldn't find tracking for file
                return;
            }
            Bitmap full_bmp = new Bitmap(main_form.segy.offScreenBMP);

            // Correct depths
            double min_depth = 0, max_depth = 0;
            main_form.segy.depthRange(out min_depth, out max_depth, main_form.svp, main_form.seabed, main_form.tide, main_form.geo);

            // The trace range must be set before scaleBMP, which crops and samples with it; it
            // defaults to every trace of the active channel.
            border_start = 0;
            border_end = main_form.segy.ntraces[main_form.settings.active_channel_index] - 1;
            if (main_form.border != null && main_form.frmSet.chkBorderFence.Checked)
            {
                border_start = main_form.border.limits[0];
                border_end = main_form.border.limits[1];
            }

            if (main_form.seabed == null)
            {
                scaleBMP(ref full_bmp, main_form.vt.tracks.positions[i].X[main_form.segy.active_channel_index],
                         main_form.vt.tracks.positions[i].Y[main_form.segy.active_channel_index], null, max_depth - min_depth);
            }
            else
            {
                scaleBMP(ref full_bmp, main_form.vt.tracks.positions[i].X[main_form.segy.active_channel_index],
                         main_form.vt.tracks.positions[i].Y[main_form.segy.active_channel_index], 
                         main_form.seabed.depth, 
                         max_depth - min_depth);
            }
            string name = Path.GetFileName(main_form.segy.fname);
            name += ".fence";

            this.filename = main_form.settings.projectPath + Defines.TRACKS_LOC + name;
        }

        public void exportToFile()
        {
            // Layout, little-endian through BinaryWriter: original height, column count and
            // reduced height as ints; x and then y per column as doubles; raw pixel rows; seabed
            // per column as ints; depth range as a double; border start and end as ints.
            using (FileStream outputStream = new FileStream(this.filename, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(outputStream))
                {
                    int value = this.orig_height;
                    writer.Write(value);
                    value = this.x.Length;
                    writer.Write(value);
                    value = bitmap.Height;
                    writer.Write(value);

                    foreach (double i in x)
                    {
                        writer.Write(i);
                    }
                    foreach (double i in y)
                    {
                        writer.Write(i);
                    }
                    Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    BitmapData bmd = bitmap.LockBits(r, ImageLockMode.ReadOnly, bitmap.PixelFormat);
                    IntPtr ptr = bmd.Scan0;
                    // Stride is negative for bottom-up bitmaps and includes any row padding, so
                    // the byte count uses its absolute value times the height.
                    byte[] bytes = new byte[Math.Abs(bmd.Stride) * bitmap.Height];
                    System.Runtime.InteropServices.Marshal.Copy(ptr, bytes, 0, bytes.Length);
                    writer.Write(bytes);
                    bitmap.UnlockBits(bmd);
                    foreach (int i in seabed)
                    {
                        writer.Write(i);
                    }
                    writer.Write(depth_range);
                    writer.Write(border_start);
                    writer.Write(border_end);
                }
            }
        }

        public void scaleBMP(ref Bitmap bmp, double[] X, double[] Y, int[] Seabed, double depth)
        {
            this.orig_height = bmp.Height;
            Bitmap original = new Bitmap(bmp);
            // Bitmap columns run mirrored to trace order, so traces border_start..border_end sit
            // at columns W-1-border_end to W-1-border_start. Example: width 1000 and traces
            // 100..399 keep columns 600..899.
            if (border_start != 0 || border_end != bmp.Width - 1)
            {
                // Cut out chunk of image
                Rectangle r = new Rectangle(bmp.Width - 1 - border_end, 0, border_end - border_start + 1, bmp.Height);
                original = original.Clone(r, bmp.PixelFormat);
            }
            int w, h;
            int[] index;
            // Each side is capped at 2048 pixels; index maps every output column to a source
            // column of the cropped image, so x, y and seabed get one entry per output column.
            if (original.Height<2048 && original.Width<2048)
            {
                w = original.Width;
                h = original.Height;
                index = new int[w];
                for (int i=0;i<w;i++)
                {
                    index[i] = i;
                }
            }
            else if (original.Height>=2048 && original.Width >=2048)
            {
                w = 2048;
                h = 2048;
                index = new int[w];
                for (int i = 0; i < 2048; i++)
                {
                    // Spreads 2048 columns over the whole width: with 4096 columns, output 0 reads
                    // column 0 and output 2047 reads 4095.
                    index[i] = (int)Math.Round(i * (original.Width - 1.0) / 2047.0);
                }
            }
            else if (original.Height >= 2048)
            {
                w = original.Width;
                h = 2048;
                index = new int[w];
                for (int i = 0; i < w; i++)
                {
                    index[i] = i;
                }
            }
            else
            {
                w = 2048;
                h = original.Height;
                index = new int[w];
                for (int i = 0; i < 2048; i++)
                {
                    index[i] = (int)Math.Round(i * (original.Width - 1.0) / 2047.0);
                }
            }
            this.bitmap = new Bitmap(original, new Size(w, h));
            this.x = new double[w];
            this.y = new double[w];
            this.seabed = new int[w];
            for (int i = 0; i < w; i++)
            {
                this.x[i] = X[index[i] + border_start];
                this.y[i] = Y[index[i] + border_start];
                if (Seabed == null)
                {
                    this.seabed[i] = 0;
                }
                else
                {
                    // Seabed rows are scaled by the height ratio: row 1000 in a 4000-row image
                    // becomes floor(1000*2048/4000) = 512.
                    this.seabed[i] = (int)Math.Floor((double)(Seabed[index[i] + border_start]) * (double)(h) / this.orig_height);
                }
            }
            this.depth_range = depth;

        }
    }
}
