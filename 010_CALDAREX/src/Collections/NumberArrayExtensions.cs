using System;

namespace CALDAREX.Collections
{
    public struct ArrayStatistics
    {
        internal double sum;
        internal double sumSquares;
        internal double mean;
        internal double min;
        internal double max;
        internal double stdDev;
        internal double stdErr;
        internal int validCount;

        /// <summary>
        /// Gets an empty ArrayStatistics structure.
        /// </summary>
        /// <value>
        /// The empty.
        /// </value>
        public static ArrayStatistics Empty
        {
            get { return empty; }
        }

        /// <summary>
        /// Gets the Mean (average).
        /// </summary>
        /// <value>
        /// The mean.
        /// </value>
        public double Mean
        {
            get { return mean; }
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public double Min
        {
            get { return min; }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public double Max
        {
            get { return max; }
        }

        /// <summary>
        /// Gets the standard deviation.
        /// </summary>
        /// <value>
        /// The standard deviation.
        /// </value>
        public double StdDev
        {
            get { return stdDev; }
        }

        /// <summary>
        /// Gets the standard error.
        /// </summary>
        /// <value>
        /// The standard error.
        /// </value>
        public double StdErr
        {
            // Computed on each read from stdDev and validCount; Empty yields NaN.
            get { return stdDev / Math.Sqrt(validCount); }
        }

        /// <summary>
        /// Gets the valid (non NaN) value count.
        /// </summary>
        /// <value>
        /// Valid value count.
        /// </value>
        public int ValidCount
        {
            get { return validCount; }
        }

        /// <summary>
        /// Empty uses NaN for every statistic so callers can tell it apart from data that averages
        /// to zero.
        /// </summary>
        static ArrayStatistics empty = new ArrayStatistics() { validCount = 0, mean = Double.NaN, min = Double.NaN, max = Double.NaN, stdDev = Double.NaN, stdErr = Double.NaN };
    }

    /// <summary>
    /// Collection of extension methods for arrays of numbers.
    /// </summary>
    public static class NumberArrayExtensions
    {
        #region Double array extensions

        /// <summary>
        /// This method calculates the arithmetic mean (average).
        /// </summary>
        /// <param name="source">The source array.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count of items.</param>
        /// <returns>The mean of the array.</returns>
        public static ArrayStatistics Statistics(this double[] source, int startIndex = 0, int count = -1)
        {
            if (startIndex < 0)
                startIndex = 0;

            // A negative count means through the end of the array.
            if (count < 0)
                count = source.Length - startIndex;

            if (startIndex + count > source.Length)
                count = source.Length - startIndex;

            int lastIndex = startIndex + count;
            // Leading NaNs are skipped so the first valid value can seed min and max.
            while (startIndex < lastIndex && Double.IsNaN(source[startIndex]))
                startIndex++;

            // An all-NaN or empty range returns Empty instead of dividing by zero.
            if (startIndex >= lastIndex)
                return ArrayStatistics.Empty;

            // The average and standard deviation are summed simultaneously
            // to increase performance due to cache reuse.
            // It is important to note that the following algorithm 
            // is dangerous if the data contains values with large magnitudes.
            // If that is the case then the differences between the data values
            // and the mean probably should be summed first. 
            //
            // Variable declarations
            int index = startIndex;
            int validCount = 1;
            double min, max, sum, sumSquares;
            var value = source[index];
            min = sum = max = (double)value;
            sumSquares = value * value;
            index++;
            // Summation checking to make sure that the values are not
            // Double.NaN.  If they are Double.NaN then they are skipped
            while (index < lastIndex)
            {
                value = source[index++];
                if (!Double.IsNaN(value))
                {
                    if (value < min) min = value;
                    if (value > max) max = value;
                    sum += value;
                    sumSquares += value * value;
                    validCount++;
                }
            }
            // Return the asserted values based on the above summation.
            var mean = sum / validCount;

            return new ArrayStatistics()
            {
                validCount = validCount,
                min = min,
                max = max,
                sum = sum,
                sumSquares = sumSquares,
                mean = mean,
                stdDev = Math.Sqrt(Math.Abs((sumSquares / validCount) - (mean * mean)))
            };
        }

        #endregion Double array extensions

        #region Float array extensions

        /// <summary>
        /// This method calculates the arithmetic mean (average).
        /// </summary>
        /// <param name="source">The source array.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count of items.</param>
        /// <returns>The mean of the array.</returns>
        public static ArrayStatistics Statistics(this float[] source, int startIndex = 0, int count = -1)
        {
            if (startIndex < 0)
                startIndex = 0;

            // A negative count passes this check and is widened to the end of the array below.
            if (startIndex + count > source.Length)
                count = source.Length - startIndex;

            int lastIndex = startIndex + count;
            if (count < 0 || lastIndex > source.Length)
            {
                lastIndex = source.Length;
                count = lastIndex - startIndex;
            }

            while (startIndex < lastIndex && Single.IsNaN(source[startIndex]))
                startIndex++;

            if (startIndex >= lastIndex)
                return ArrayStatistics.Empty;

            // The average and standard deviation are summed simultaneously
            // to increase performance due to cache reuse.
            // It is important to note that the following algorithm 
            // is dangerous if the data contains values with large magnitudes.
            // If that is the case then the differences between the data values
            // and the mean probably should be summed first. 
            //
            // Variable declarations
            int index = startIndex;
            int validCount = 1;
            // Sums are kept as float, so precision is lower than in the double version; sum and
            // sumSquares are not stored in the result.
            float min, max, sum, sumSquares;
            var value = source[index];
            min = sum = max = (float)value;
            sumSquares = value * value;
            index++;
            // Summation checking to make sure that the values are not
            // Single.NaN.  If they are Single.NaN then they are skipped
            while (index < lastIndex)
            {
                value = source[index++];
                if (!Single.IsNaN(value))
                {
                    if (value < min) min = value;
                    if (value > max) max = value;
                    sum += value;
                    sumSquares += value * value;
                    validCount++;
                }
            }
            // Return the asserted values based on the above summation.
            double mean = sum / validCount;

            return new ArrayStatistics()
            {
                validCount = validCount,
                min = min,
                max = max,
                mean = mean,
                stdDev = Math.Sqrt(Math.Abs((sumSquares / validCount) - (mean * mean)))
            };
        }

        #endregion Float array extensions


    }
}
