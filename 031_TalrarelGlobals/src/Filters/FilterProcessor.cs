/*
 * Smooths a series with an odd-length weighted kernel centred on each sample. Each result is
 * divided by the sum of only the weights that overlap the data, so values near the edges are not
 * pulled toward zero. An empty series gives an empty result.
 */
using System.IO;

namespace Talrarel.Globals.Filters
{
    public static class FilterProcessor
    {
        public static double[] ApplyFilter(double[] arrayValues, double[] filter)
        {
            // An even-length kernel has no centre tap, so it is rejected.
            if (filter.Length % 2 == 0)
            {
                throw new InvalidDataException("Not a valid filter.");
            }
            var filterLengthDiv2 = filter.Length / 2;
            var newValues = new double[arrayValues.Length];
            for (var i = 0; i < newValues.Length; i++)
            {
                var totalDivisor = 0.0;
                var totalValue = 0.0;
                for (var j = 0; j < filter.Length; j++)
                {
                    var arrayValueIndex = i + j - filterLengthDiv2;
                    if (arrayValueIndex >= 0 && arrayValueIndex < arrayValues.Length)
                    {
                        totalDivisor += filter[j];
                        totalValue += filter[j] * arrayValues[arrayValueIndex];
                    }
                }
                // Example: kernel {1,2,1} over {4,8} gives, at index 0, (2*4 + 1*8) / 3 = 5.33,
                // because the left weight falls outside the data. Overlapping weights that sum to
                // zero divide by 1 rather than yielding infinity or NaN.
                newValues[i] = totalValue/(totalDivisor == 0 ? 1 : totalDivisor);
            }
            return newValues;
        }
    }
}
