using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.Map.CoordinateConversions;

namespace Talrarel.Ctd.GeoreferencedImages
{
    /// <summary>How an image is placed on the map.</summary>
    public enum GeoreferencedImageProjection
    {
        /// <summary>
        /// Longitude and latitude are linear in the image's pixels, as its world file gives them
        /// (six lines: pixel width, two rotation terms that must be 0, pixel height (negative),
        /// and the longitude and latitude of the top-left pixel's centre).
        /// </summary>
        LinearWorld
    }

    /// <summary>An image file placed on the map by the world file beside it.</summary>
    public sealed class GeoreferencedImage
    {
        public GeoreferencedImage(BitmapSource bitmap, GeoreferencedImageProjection projection)
        {
            var bitmapImage = bitmap as BitmapImage;
            if (bitmapImage == null || bitmapImage.UriSource == null || !bitmapImage.UriSource.IsFile)
                throw new NotSupportedException("The image must be read from a file.");
            ImagePath = bitmapImage.UriSource.LocalPath;
            Projection = projection;

            double[] world = ReadWorldFile(ImagePath);
            if (world[1] != 0 || world[2] != 0)
                throw new NotSupportedException("Rotated images are not supported.");
            double west = world[4] - world[0] / 2;
            double north = world[5] - world[3] / 2;
            double east = west + world[0] * bitmap.PixelWidth;
            double south = north + world[3] * bitmap.PixelHeight;
            double top = D3Mercator.LatitudeToD3Mercator(Math.Min(north, WebMercator.MaxLatitude));
            double bottom = D3Mercator.LatitudeToD3Mercator(Math.Max(south, -WebMercator.MaxLatitude));
            D3MercatorDataRect = new DataRect(west, bottom, east - west, top - bottom);
        }

        public string ImagePath { get; private set; }
        public GeoreferencedImageProjection Projection { get; private set; }
        public DataRect D3MercatorDataRect { get; private set; }

        /// <summary>Reads "image.pgw", "image.pngw" or "image.wld" beside "image.png".</summary>
        private static double[] ReadWorldFile(string imagePath)
        {
            string extension = Path.GetExtension(imagePath);
            var candidates = new[]
                {
                    extension.Length >= 3 ? Path.ChangeExtension(imagePath, extension.Substring(0, 2) + extension.Substring(extension.Length - 1) + "w") : null,
                    imagePath + "w",
                    Path.ChangeExtension(imagePath, ".wld")
                };
            string worldFile = candidates.FirstOrDefault(f => f != null && File.Exists(f));
            if (worldFile == null)
                throw new NotSupportedException("No world file found for " + Path.GetFileName(imagePath) + ".");
            var values = File.ReadAllLines(worldFile).Where(l => l.Trim().Length > 0)
                             .Select(l => double.Parse(l.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            if (values.Length != 6)
                throw new NotSupportedException("A world file must hold six numbers.");
            return values;
        }
    }
}
