/*
 * Measures how evenly calibrated points lie on a sphere by the spread of their lengths, given as a
 * standard deviation in percent of the mean. The instance methods also store the mean in
 * MeanMagnitude; the static ones do not. ComputeBinnedStdevPercent first groups points into a
 * CalMap grid and works on each non-empty cell's mean length, so densely sampled directions weigh
 * no more than sparse ones. The remaining properties are plain result fields that Reset sets to
 * fixed starting values.
 */
using System;
using System.Collections.Generic;

namespace G4CompassMath.Data
{
    public class CalStatistics
    {
        public CalStatistics()
        {
            Reset();
        }

        public double MeanMagnitude
        {
            get;
            set;
        }

        public double StdevMagnitudePercentBins0
        {
            get;
            set;
        }

        public double StdevMagnitudePercentBins3
        {
            get;
            set;
        }

        public double StdevMagnitudePercentBins6
        {
            get;
            set;
        }

        public double StdevMagnitudePercentBins10
        {
            get;
            set;
        }

        public double AvgPointsPerCell
        {
            get;
            set;
        }

        public double PassScore
        {
            get;
            set;
        }

        public int RunTimeMs
        {
            get;
            set;
        }

        public double CalErrorInDegrees
        {
            get;
            set;
        }

        public int SampleCount
        {
            get;
            set;
        }

        public string ScoreString
        {
            get;
            set;
        }

        /// <summary>
        /// The starting values are not all zero: AvgPointsPerCell becomes 1 and PassScore becomes
        /// 100.
        /// </summary>
        public void Reset()
        {
            MeanMagnitude = 0;
            StdevMagnitudePercentBins6 = StdevMagnitudePercentBins10 = 0;
            StdevMagnitudePercentBins3 = StdevMagnitudePercentBins0 = 0;
            AvgPointsPerCell = 1;
            PassScore = 100;
            RunTimeMs = 0;
            CalErrorInDegrees = 0;
            SampleCount = 0;
            ScoreString = "";
        }

        /// <summary>
        /// Computes the variance in one pass as the mean of the squares minus the square of the
        /// mean. Lengths 9, 10 and 11 give a sum of 30, a sum of squares of 302 and a mean of 10.
        /// The variance is then 100.667 - 100 = 0.667, the stdev is 0.816, and the result is 8.16.
        /// Abs keeps a tiny negative rounding result out of Sqrt. An empty list sets both
        /// MeanMagnitude and the result to NaN.
        /// </summary>
        public double ComputeMeanAndStdevPercent(List<CalPoint> points)
        {
            int num = points.Count;
            if (num == 0)
            {
                // this is a serious error
                MeanMagnitude = double.NaN;
                return double.NaN;
            }

            double sum = 0;
            double sumsq = 0;
            for (int i = 0; i < num; i++)
            {
                var mag = points[i].Magnitude();
                sum += mag;
                sumsq += mag * mag;
            }

            MeanMagnitude = sum / num;
            var stdev = Math.Sqrt(Math.Abs(sumsq / num - MeanMagnitude * MeanMagnitude));
            return 100 * stdev / MeanMagnitude;
        }

        /// <summary>
        /// Performs the same computation over lengths that are already given as numbers;
        /// ComputeBinnedStdevPercent passes per-cell mean lengths here.
        /// </summary>
        public double ComputeMeanAndStdevPercent(List<double> points)
        {
            int num = points.Count;
            if (num == 0)
            {
                // this is a serious error
                MeanMagnitude = double.NaN;
                return double.NaN;
            }

            double sum = 0;
            double sumsq = 0;
            for (int i = 0; i < num; i++)
            {
                var mag = points[i];
                sum += mag;
                sumsq += mag * mag;
            }

            MeanMagnitude = sum / num;
            var stdev = Math.Sqrt(Math.Abs(sumsq / num - MeanMagnitude * MeanMagnitude));
            return 100 * stdev / MeanMagnitude;
        }

        /// <summary>
        /// Static form of the same formula: it returns the percent but stores no mean.
        /// </summary>
        public static double ComputeStdevPercent(List<CalPoint> points)
        {
            int num = points.Count;
            if (num == 0)
            {
                // this is a serious error
                return double.NaN;
            }

            double sum = 0;
            double sumsq = 0;
            for (int i = 0; i < num; i++)
            {
                var mag = points[i].Magnitude();
                sum += mag;
                sumsq += mag * mag;
            }

            var mean = sum / num;
            var stdev = Math.Sqrt(Math.Abs(sumsq / num - mean * mean));
            return 100 * stdev / mean;
        }

        /// <summary>
        /// Static counterpart for plain numbers; an empty list also gives NaN.
        /// </summary>
        public static double ComputeStdevPercent(List<double> points)
        {
            int num = points.Count;
            if (num == 0)
            {
                // this is a serious error
                return double.NaN;
            }
            double sum = 0;
            double sumsq = 0;
            for (int i = 0; i < num; i++)
            {
                var mag = points[i];
                sum += mag;
                sumsq += mag * mag;
            }
            var mean = sum / num;
            var stdev = Math.Sqrt(Math.Abs(sumsq / num - mean * mean));
            return 100 * stdev / mean;
        }

        /// <summary>
        /// Below 0.01 degrees the points are measured directly. Otherwise each point goes into the
        /// CalMap cell for its azimuth and elevation, empty cells are dropped, and the spread of
        /// the cell means is returned. MeanMagnitude ends up as the mean of those cell means, not
        /// of the points.
        /// </summary>
        public double ComputeBinnedStdevPercent(List<CalPoint> points, double nominalCellSize)
        {
            if (nominalCellSize < .01)
                return ComputeMeanAndStdevPercent(points); // no binning

            var map = new CalMap(nominalCellSize);
            map.InitMap(nominalCellSize);
            int num = points.Count;
            for (var i = 0; i < num; i++)
            {
                var pt = points[i];
                map.AddPoint(pt);
            }

            var binPtMagnitudes = new List<double>();
            map.GetCellMeanMagnitudes(ref binPtMagnitudes);
            return ComputeMeanAndStdevPercent(binPtMagnitudes);
        }
    }
}
