using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DRAROVIO
{
    /// <summary>
    /// Numerical helpers for tracks, seabed picks, the TVG curve and the band-pass filter.
    /// </summary>
    static class Numerical
    {
        /// <summary>
        /// Thins a polyline to n points, keeping the first and last and spacing the others evenly
        /// by index.
        /// </summary>
        public static void downsample(ref List<Point> pts, int n)
        {
            if (n < 2 || pts.Count <= n)
                return;
            List<Point> result = new List<Point>(n);
            for (int i = 0; i < n; i++)
                result.Add(pts[(int)Math.Round(i * (pts.Count - 1) / (double)(n - 1))]);
            pts = result;
        }

        /// <summary>
        /// Linear interpolation of y(x) at xi. x must increase. Points outside x are extended
        /// along the first or last segment; a single point gives a constant.
        /// </summary>
        public static void linear(double[] x, double[] y, double[] xi, out double[] yi)
        {
            yi = new double[xi.Length];
            if (x.Length == 0)
                return;
            if (x.Length == 1)
            {
                for (int i = 0; i < xi.Length; i++)
                    yi[i] = y[0];
                return;
            }
            for (int i = 0; i < xi.Length; i++)
            {
                int k = Array.BinarySearch(x, xi[i]);
                if (k >= 0)
                {
                    yi[i] = y[k];
                    continue;
                }
                // k is the complement of the first index above xi; use the segment below it.
                k = ~k - 1;
                if (k < 0)
                    k = 0;
                else if (k > x.Length - 2)
                    k = x.Length - 2;
                double dx = x[k + 1] - x[k];
                yi[i] = (dx == 0) ? y[k] : y[k] + (y[k + 1] - y[k]) * (xi[i] - x[k]) / dx;
            }
        }

        /// <summary>
        /// Band-pass gain (0..1) at each frequency, for positive and negative (mirrored)
        /// frequencies alike: a Butterworth high-pass at lo times a Butterworth low-pass at hi,
        /// both of order 1 + 19 * sharp, so sharp = 1 (100 %) gives order 20. lo = 0 leaves out
        /// the high-pass. freq, lo and hi share one unit.
        /// </summary>
        public static void make_filter(ref double[] freq, double lo, double hi, double sharp, out double[] filter)
        {
            int order = 1 + (int)Math.Round(19 * Math.Max(0.0, Math.Min(1.0, sharp)));
            filter = new double[freq.Length];
            for (int i = 0; i < freq.Length; i++)
            {
                double f = Math.Abs(freq[i]);
                double g = 1.0;
                if (lo > 0)
                    g *= (f == 0) ? 0.0 : 1.0 / Math.Sqrt(1.0 + Math.Pow(lo / f, 2 * order));
                if (hi > 0)
                    g *= 1.0 / Math.Sqrt(1.0 + Math.Pow(f / hi, 2 * order));
                filter[i] = g;
            }
        }

        /// <summary>
        /// Centred moving average over width samples, rounded. With shrinkEnds the window shrinks
        /// near the ends to the samples there are; without it the ends keep their values.
        /// </summary>
        public static void smooth(ref int[] data, int width, bool shrinkEnds)
        {
            if (data == null || width < 2)
                return;
            int half = width / 2;
            int[] result = new int[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                int a = i - half, b = i + half;
                if (a < 0 || b >= data.Length)
                {
                    if (!shrinkEnds)
                    {
                        result[i] = data[i];
                        continue;
                    }
                    int d = Math.Min(i, data.Length - 1 - i);
                    a = i - d;
                    b = i + d;
                }
                long sum = 0;
                for (int j = a; j <= b; j++)
                    sum += data[j];
                result[i] = (int)Math.Round(sum / (double)(b - a + 1));
            }
            data = result;
        }

        /// <summary>
        /// Centred running median over width samples; the window is cut at the ends.
        /// </summary>
        public static void median(ref int[] data, int width)
        {
            if (data == null || width < 2)
                return;
            data = runningMedian(data, width);
        }

        /// <summary>
        /// Replaces the given fraction of samples that lie furthest from their 11-sample running
        /// median by that median, e.g. 0.05 replaces the worst 5 %.
        /// </summary>
        public static void removeOutliers(ref int[] data, double fraction)
        {
            if (data == null || data.Length == 0)
                return;
            int[] med = runningMedian(data, 11);
            int n = (int)Math.Round(data.Length * fraction);
            int[] result = (int[])data.Clone();
            int[] data1 = data;
            foreach (int i in Enumerable.Range(0, data.Length).OrderByDescending(k => Math.Abs(data1[k] - med[k])).Take(n))
            {
                if (data[i] != med[i])
                    result[i] = med[i];
            }
            data = result;
        }

        private static int[] runningMedian(int[] data, int width)
        {
            int half = width / 2;
            int[] result = new int[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                int a = Math.Max(0, i - half), b = Math.Min(data.Length - 1, i + half);
                int[] w = new int[b - a + 1];
                Array.Copy(data, a, w, 0, w.Length);
                Array.Sort(w);
                result[i] = w[w.Length / 2];
            }
            return result;
        }
    }
}
