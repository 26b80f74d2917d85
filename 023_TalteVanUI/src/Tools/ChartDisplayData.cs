using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.UI.Tools
{
    /// <summary>A way to store information about how to display a chart.</summary>
    public class ChartDisplayData
    {
        /// <summary>
        /// Constructs a new chart display data semantic class.
        /// </summary>
        /// <param name="xLabel">Label of the X axis.</param>
        /// <param name="yLabel">Label of the Y axis.</param>
        /// <param name="minX">Minimum value of the X axis.</param>
        /// <param name="maxX">Maximum value of the X axis.</param>
        /// <param name="minY">Minimum value of the Y axis.</param>
        /// <param name="maxY">Maximum value of the Y axis.</param>
        /// <param name="variables">Variables to display in the chart.</param>
        /// <param name="maxNumberOfGridLinesX">Maximum number of X axis grid lines.</param>
        /// <param name="maxNumberOfGridLinesY">Maximum number of Y axis grid lines.</param>
        public ChartDisplayData(string xLabel, string yLabel, double minX, double maxX, double minY, double maxY, ChartDisplayVariable[] variables, int maxNumberOfGridLinesX, int maxNumberOfGridLinesY)
        {
            XLabel = xLabel;
            YLabel = yLabel;
            double[] xGridLines = GetGridLineLocations(minX, maxX, maxNumberOfGridLinesX);
            // The axis bounds snap outward to the first and last grid lines. Example: min 3, max
            // 47, at most 5 lines gives divisor 20 and lines 0, 20, 40, 60, so MinX is 0, MaxX is
            // 60 and XGridLines is {20, 40}.
            MinX = xGridLines.First();
            MaxX = xGridLines.Last();
            XGridLines = xGridLines.Skip(1).Take(xGridLines.Length - 2).ToArray(); // Grid lines equal or outside of the grid area can't be shown.
            double[] yGridLines = GetGridLineLocations(minY, maxY, maxNumberOfGridLinesY);
            MinY = yGridLines.First();
            MaxY = yGridLines.Last();
            YGridLines = yGridLines.Skip(1).Take(yGridLines.Length - 2).ToArray(); // Grid lines equal or outside of the grid area can't be shown.
            Variables = variables;
        }

        /// <summary>Label of the X axis.</summary>
        public string XLabel { get; private set; }

        /// <summary>Label of the Y axis.</summary>
        public string YLabel { get; private set; }

        /// <summary>Minimum value of the X axis.</summary>
        public double MinX { get; set; }

        /// <summary>Maximum value of the X axis.</summary>
        public double MaxX { get; set; }

        /// <summary>Minimum value of the Y axis.</summary>
        public double MinY { get; set; }

        /// <summary>Maximum value of the Y axis.</summary>
        public double MaxY { get; set; }

        /// <summary>Variables to display in the chart.</summary>
        public ChartDisplayVariable[] Variables { get; set; }

        /// <summary>Locations of X grid lines.</summary>
        public double[] XGridLines { get; private set; }

        /// <summary>Locations of Y grid lines.</summary>
        public double[] YGridLines { get; private set; }

        /// <summary>Possible divisor for grid lines.</summary>
        private static readonly int[] GridLineDivisors = { 1, 2, 5 };

        /// <summary>
        /// Gets grid line locations that fit within the specified range and don't have an unnecessarily specified number of digits after the decimal point.
        /// </summary>
        public static double[] GetGridLineLocations(double min, double max, int maxNumberOfGridLines)
        {
            // A NaN bound gives a fixed 0 to 1 range, which leaves no interior grid lines.
            if (double.IsNaN(min) || double.IsNaN(max))
                return new double[] { 0, 1 };

            // If min and max are exactly the same, just adjust them.
            if (min == max)
            {
                // Without widening, every divisor would give one division, and the first loop
                // below would shrink the divisor forever.
                min -= 0.01;
                max += 0.01;
            }

            // 3 grid lines is the absolute minimum, no charts with fewer than 3 grid lines will be allowed.
            if (maxNumberOfGridLines < 3)
                maxNumberOfGridLines = 3;

            // Determine initial exponent and multiplier.
            int divisorIndex = 0;
            // The divisor runs through 1, 2 and 5 times a power of ten. Stepping the index down
            // below 0 wraps it to 5 and divides the multiplier by 10, giving 1, 0.5, 0.2, 0.1,
            // 0.05 and so on.
            double divisorMultiplier = 1;
            // Shrinks the divisor until at least the maximum number of lines fit.
            while (GetNumberOfDivisions(min, max, GetDivisor(divisorIndex, divisorMultiplier)) < maxNumberOfGridLines)
            {
                divisorIndex--;
                if (divisorIndex < 0)
                {
                    divisorIndex = GridLineDivisors.Length - 1;
                    divisorMultiplier /= 10;
                }
            }

            // Determine better exponent and multiplier.
            while (GetNumberOfDivisions(min, max, GetDivisor(divisorIndex, divisorMultiplier)) > maxNumberOfGridLines)
            {
                // Grows the divisor again until the count no longer exceeds the maximum, ending on
                // the finest divisor in the series that fits.
                divisorIndex++;
                if (divisorIndex >= GridLineDivisors.Length)
                {
                    divisorIndex = 0;
                    divisorMultiplier *= 10;
                }
            }

            // Determine all gridline locations and the number of decimal places required to display them without floating point inaccuracies.
            double divisor = GetDivisor(divisorIndex, divisorMultiplier);
            // Decimals kept for rounding are derived from the divisor. A divisor of 0.05 gives
            // -log10(0.0005) truncated to 3, and 20 gives 0. Rounding at each step stops float
            // error from piling up across additions.
            int numberOfDecimals = Math.Max(0, -(int)Math.Log10(divisor / 100));
            // The first line is the divisor multiple at or below min.
            double gridLine = Math.Floor(min / divisor) * divisor;
            var gridLines = new List<double> { gridLine };
            // Stops at the first line at or above max, so the result always has at least two
            // entries.
            while (gridLine < max)
            {
                gridLine = Math.Round(gridLine + divisor, numberOfDecimals);
                gridLines.Add(gridLine);
            }

            return gridLines.ToArray();
        }

        /// <summary>Gets a divisor using the divisor multiplier and divisor index.</summary>
        private static double GetDivisor(int divisorIndex, double divisorMultiplier)
        {
            return GridLineDivisors[divisorIndex] * divisorMultiplier;
        }

        /// <summary>
        /// Gets the exact number of divisions that will fit between the minimum and maximum. Divisors are 1, 2, 5, 10, 20, 50, 100, 200, 500, etc.
        /// </summary>
        private static int GetNumberOfDivisions(double min, double max, double divisor)
        {
            min = Math.Floor(min / divisor) * divisor;
            // The +1 counts both end lines, not just the spans between them.
            return (int)Math.Ceiling(((max - min) / divisor)) + 1;
        }
    }
}
