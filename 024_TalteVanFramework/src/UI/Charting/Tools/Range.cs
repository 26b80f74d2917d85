using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.UI.Charting.Tools
{
    /// <summary>
    /// A closed range of values from Min to Max, as used for chart axes. A range with a NaN end is
    /// undefined.
    /// </summary>
    [Immutable]
    public class Range : IPropertyBagSerializable
    {
        public Range(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public Range(PropertyBag propertyBag)
        {
            // The keys must match those written by Serialize.
            Min = propertyBag.GetDouble("Min");
            Max = propertyBag.GetDouble("Max");
        }

        /// <summary>
        /// A range with both ends NaN.
        /// </summary>
        public static readonly Range Undefined = new Range(double.NaN, double.NaN);

        public double Min { get; }

        public double Max { get; }

        /// <summary>
        /// Max minus Min, e.g. 10 for the range 5 to 15.
        /// </summary>
        public double Span => Max - Min;

        public double Center => (Min + Max) / 2;

        public bool IsUndefined => double.IsNaN(Min) || double.IsNaN(Max);

        /// <summary>
        /// Returns the range scaled by the factor around its center, e.g. 0 to 10 resized by 2
        /// gives -5 to 15.
        /// </summary>
        public Range GetResized(double factor)
        {
            var halfSpan = Span * factor / 2;
            return new Range(Center - halfSpan, Center + halfSpan);
        }

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDouble("Min", Min);
            propertyBag.SetDouble("Max", Max);
            return propertyBag;
        }

        public static Range Deserialize(PropertyBag propertyBag)
        {
            return new Range(propertyBag);
        }
    }
}
