// Stand-in for the bitmap renderer used with DynamicDataDisplay graphs: a GDI+
// bitmap to draw a frame on, turned into a WPF bitmap at the end.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Microsoft.Research.DynamicDataDisplay
{
    public sealed class BitmapRenderer : IDisposable
    {
        // GDI+ fails on coordinates far outside the bitmap, so points are clamped to this range.
        private const float CoordinateLimit = 1e6f;

        private readonly Bitmap _bitmap;

        public BitmapRenderer(int width, int height)
        {
            _bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            Graphics = Graphics.FromImage(_bitmap);
            Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        }

        public Graphics Graphics { get; private set; }

        /// <summary>
        /// Draws the polyline through the points, leaving gaps at points that are not numbers and
        /// clamping points far off the bitmap.
        /// </summary>
        public void CheckCoordinatesAndDrawPolyline(Pen pen, PointF[] points)
        {
            var run = new List<PointF>();
            foreach (var point in points)
            {
                if (float.IsNaN(point.X) || float.IsNaN(point.Y))
                {
                    DrawRun(pen, run);
                    run.Clear();
                    continue;
                }
                run.Add(new PointF(Clamp(point.X), Clamp(point.Y)));
            }
            DrawRun(pen, run);
        }

        private void DrawRun(Pen pen, List<PointF> run)
        {
            if (run.Count > 1)
            {
                Graphics.DrawLines(pen, run.ToArray());
            }
        }

        private static float Clamp(float value)
        {
            return Math.Max(-CoordinateLimit, Math.Min(CoordinateLimit, value));
        }

        public BitmapSource ToBitmapSource()
        {
            Graphics.Flush();
            var data = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height), ImageLockMode.ReadOnly, _bitmap.PixelFormat);
            try
            {
                var source = BitmapSource.Create(_bitmap.Width, _bitmap.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null,
                    data.Scan0, data.Stride * _bitmap.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                _bitmap.UnlockBits(data);
            }
        }

        public void Dispose()
        {
            Graphics.Dispose();
            _bitmap.Dispose();
        }
    }
}
