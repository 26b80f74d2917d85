using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DRAROVIO
{
    /// <summary>
    /// The 256-entry colour tables of the profile image (cmbCTable order: greyscale, rainbow,
    /// copper, heat, blue-red, rainbow A1, rainbow A2, bipolar rainbow). rainbow_r/g/b hold the
    /// rainbow table for the track view's depth colours.
    /// </summary>
    class cmap
    {
        public int[] rainbow_r = new int[256];
        public int[] rainbow_g = new int[256];
        public int[] rainbow_b = new int[256];

        public cmap()
        {
            // Blue through cyan, green and yellow to red: hue 240 to 0 degrees.
            for (int i = 0; i < 256; i++)
            {
                double h = 4.0 * (255 - i) / 255.0;
                double x = 1.0 - Math.Abs(h % 2 - 1.0);
                double r = 0, g = 0, b = 0;
                if (h < 1) { r = 1; g = x; }
                else if (h < 2) { r = x; g = 1; }
                else if (h < 3) { g = 1; b = x; }
                else { g = x; b = 1; }
                rainbow_r[i] = (int)Math.Round(255 * r);
                rainbow_g[i] = (int)Math.Round(255 * g);
                rainbow_b[i] = (int)Math.Round(255 * b);
            }
        }

        public void getGreyscale(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
                cp.Entries[i] = Color.FromArgb(i, i, i);
        }

        public void getRainbow(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
                cp.Entries[i] = Color.FromArgb(rainbow_r[i], rainbow_g[i], rainbow_b[i]);
        }

        public void getCopper(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
                cp.Entries[i] = Color.FromArgb(Math.Min(255, (int)Math.Round(1.25 * i)), (int)Math.Round(0.7812 * i), (int)Math.Round(0.4975 * i));
        }

        /// <summary>
        /// Black through red and yellow to white.
        /// </summary>
        public void getHeat(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
                cp.Entries[i] = Color.FromArgb(Math.Min(255, 3 * i), Math.Max(0, Math.Min(255, 3 * i - 255)), Math.Max(0, 3 * i - 510));
        }

        /// <summary>
        /// Blue through white (entry 128) to red.
        /// </summary>
        public void getBlueRed(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
            {
                if (i < 128)
                    cp.Entries[i] = Color.FromArgb(2 * i, 2 * i, 255);
                else
                    cp.Entries[i] = Color.FromArgb(255, 2 * (255 - i) + 1, 2 * (255 - i) + 1);
            }
        }

        /// <summary>
        /// The rainbow rising out of black over the first 64 entries.
        /// </summary>
        public void getRainbowA1(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
            {
                double f = Math.Min(1.0, i / 64.0);
                cp.Entries[i] = Color.FromArgb((int)(f * rainbow_r[i]), (int)(f * rainbow_g[i]), (int)(f * rainbow_b[i]));
            }
        }

        /// <summary>
        /// The rainbow running into white over the last 64 entries.
        /// </summary>
        public void getRainbowA2(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
            {
                double f = Math.Max(0.0, (i - 191) / 64.0);
                cp.Entries[i] = Color.FromArgb((int)(rainbow_r[i] + f * (255 - rainbow_r[i])), (int)(rainbow_g[i] + f * (255 - rainbow_g[i])), (int)(rainbow_b[i] + f * (255 - rainbow_b[i])));
            }
        }

        /// <summary>
        /// For signed data: the rainbow on the amplitude's size, blue at entry 128 (zero) and red
        /// at both ends.
        /// </summary>
        public void getRainbowBi(ref ColorPalette cp)
        {
            for (int i = 0; i < 256; i++)
            {
                int k = Math.Min(255, 2 * Math.Abs(i - 128));
                cp.Entries[i] = Color.FromArgb(rainbow_r[k], rainbow_g[k], rainbow_b[k]);
            }
        }
    }
}
