/*
 * Summarizes a set of doubles as minimum, maximum, mean, sample standard deviation and count. The
 * standard error is derived from the standard deviation and count when read. Empty input, or any
 * NaN, sets the four statistics to NaN and leaves Count at 0. Only the five stored values go
 * through Serialize and the PropertyBag constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
    public class MeasurementValueSummary : IPropertyBagSerializable
    {
        #region Constructors

        public MeasurementValueSummary(IEnumerable<double> data)
        {
            // Reuses the input if it is already a list, so a lazy sequence is enumerated only once
            // while the two loops below run over it.
            var list = data as IList<double> ?? data.ToArray();

            // Marks the result as undefined. Count is not set here, so it stays 0.
            Action methodToExecute = () =>
            {
                Min = double.NaN;
                Max = double.NaN;
                Average = double.NaN;
                StandardDeviation = double.NaN;
            };

            if (!list.Any())
            {
                methodToExecute();
                return;
            }

            double min = double.MaxValue;
            double max = double.MinValue;
            double sum = 0;

            foreach (double value in list)
            {
                var d = value;
                if (min > d)
                {
                    min = d;
                }
                if (max < d)
                {
                    max = d;
                }
                sum += d;
            }

            // NaN compares false with everything, so all-NaN input leaves min at MaxValue, and any
            // NaN makes the sum NaN. Either case sends the summary to the undefined branch.
            if (min == double.MaxValue || max == double.MinValue || double.IsNaN(sum))
            {
                methodToExecute();
                return;
            }

            var average = sum /list.Count;
            double sumOfSquares = 0;
            foreach (double d in list)
            {
                sumOfSquares += GlobalUtilities.Pow2(d - average);
            }

            // Sample deviation with n − 1 in the divisor. For example, values 2 and 4 have mean 3
            // and squared deviations 1 + 1 = 2, which gives sqrt(2 / 1) ≈ 1.414. A single value
            // gives 0.
            var standardDev = list.Count > 1 ? Math.Sqrt(sumOfSquares/(list.Count - 1)) : 0;

            Min = min;
            Max = max;
            // When every value is equal, the average is taken directly from min, so it matches the
            // value exactly instead of the rounded sum / count.
            if (min == max)
            {
                Average = min;
                StandardDeviation = 0;
            }
            else
            {
                Average = average;
                StandardDeviation = standardDev;
            }
            Count = list.Count;
        }

        public MeasurementValueSummary(PropertyBag propertyBag)
        {
            Min = propertyBag.GetDouble("Min");
            Max = propertyBag.GetDouble("Max");
            Average = propertyBag.GetDouble("Average");
            StandardDeviation = propertyBag.GetDouble("StandardDeviation");
            Count = propertyBag.GetInt("Count");
        }
        
        #endregion

        #region Public Properties

        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Average { get; private set; }

        public double StandardDeviation { get; private set; }

        public int Count { get; private set; }

        [PropertyBagNotSerialized]
        public double StandardError
        {
            get
            {
                // Avoids dividing by zero. An empty or NaN summary therefore reports 0 here, even
                // though StandardDeviation is NaN.
                if (Count == 0)
                {
                    return 0;
                }
                return StandardDeviation/Math.Sqrt(Count);
            }
        }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDouble("Min", Min);
            propertyBag.SetDouble("Max", Max);
            propertyBag.SetDouble("Average", Average);
            propertyBag.SetDouble("StandardDeviation", StandardDeviation);
            propertyBag.SetInt("Count", Count);
            return propertyBag;
        }

        public static MeasurementValueSummary Deserialize(PropertyBag propertyBag)
        {
            return new MeasurementValueSummary(propertyBag);
        }

        #endregion
    }
}
