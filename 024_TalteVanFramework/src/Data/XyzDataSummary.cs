/*
 * Reduces a sequence of XyzData points to one MeasurementValueSummary per axis and round-trips
 * those three summaries through a PropertyBag under the keys X, Y and Z. The enumerable
 * constructor builds from live data, while the PropertyBag constructor and Deserialize rebuild a
 * stored summary.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Summary of XyzData
    /// </summary>
    public class XyzDataSummary : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public XyzDataSummary(IEnumerable<XyzData> data)
        {
            // The input is materialized once, so the three per-axis projections do not enumerate a
            // lazy or one-shot sequence three times; an existing list or array is reused as is.
            var asList = data as IList<XyzData> ?? data.ToArray();
            X = new MeasurementValueSummary(asList.Select(xyz => xyz.X));
            Y = new MeasurementValueSummary(asList.Select(xyz => xyz.Y));
            Z = new MeasurementValueSummary(asList.Select(xyz => xyz.Z));
        }

        /// <summary>
        /// Construct <see cref="XyzDataSummary"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public XyzDataSummary(PropertyBag propertyBag)
        {
            // These keys must stay identical to the ones written in Serialize, or stored summaries
            // will not be read back into the matching axis.
            X = propertyBag.GetSerializable("X", pb => MeasurementValueSummary.Deserialize(pb));
            Y = propertyBag.GetSerializable("Y", pb => MeasurementValueSummary.Deserialize(pb));
            Z = propertyBag.GetSerializable("Z", pb => MeasurementValueSummary.Deserialize(pb));
        }

        /// <summary>
        /// X summary
        /// </summary>
        public MeasurementValueSummary X { get; private set; }

        /// <summary>
        /// Y summary
        /// </summary>
        public MeasurementValueSummary Y { get; private set; }

        /// <summary>
        /// Z summary
        /// </summary>
        public MeasurementValueSummary Z { get; private set; }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetSerializable("X", X);
            propertyBag.SetSerializable("Y", Y);
            propertyBag.SetSerializable("Z", Z);
            return propertyBag;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static XyzDataSummary Deserialize(PropertyBag propertyBag)
        {
            return new XyzDataSummary(propertyBag);
        }
    }
}
