using System;
using System.Linq;

namespace Talrarel.Globals.Filters
{
    public static class GaussianFilter
    {
        // Creates array of Guassian coffecients given a spread (sigma) and number of points on either size
        // of the current point to consider in the filtering.
        // points on each side must be >= 0
        public static double[] GetGaussFilterCoefficients(double sigma, int pointsOnEachSide)
        {
            double[] returnArray = new double[(pointsOnEachSide * 2) + 1];
            double valueToAdd;
            double offset;

            for (int i = 0; i < returnArray.Length; i++)
            {
                offset = pointsOnEachSide - i;

                valueToAdd = System.Math.Exp((-1.0 * System.Math.Pow(offset, 2.0)) / (2.0 * System.Math.Pow(sigma, 2.0)));
                returnArray[i] = valueToAdd;
            }

            // Normalising makes the weights sum to 1, so filtering does not change the signal
            // level. A sigma of 0 gives 0/0 weights off the centre.
            double total = returnArray.Sum();

            for (int i = 0; i < returnArray.Length; i++)
            {
                returnArray[i] = returnArray[i] / total;
            }

            return returnArray;
        }
    }
}
