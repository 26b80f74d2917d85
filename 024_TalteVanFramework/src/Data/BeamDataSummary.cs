using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Summary of BeamData
    /// </summary>
    public class BeamDataSummary : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public BeamDataSummary(IEnumerable<BeamData> data)
        {
            // The input is materialized once, because it is enumerated three times below; an input
            // that is already a list is used as is.
            var asList = data as IList<BeamData> ?? data.ToArray();
            Beam0 = new MeasurementValueSummary(asList.Select(b => b.Beam0));
            Beam1 = new MeasurementValueSummary(asList.Select(b => b.Beam1));
            Beam2 = new MeasurementValueSummary(asList.Select(b => b.Beam2));
        }

        /// <summary>
        /// Construct <see cref="BeamDataSummary"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public BeamDataSummary(PropertyBag propertyBag)
        {
            Beam0 = propertyBag.GetSerializable("Beam0", pb => MeasurementValueSummary.Deserialize(pb));
            Beam1 = propertyBag.GetSerializable("Beam1", pb => MeasurementValueSummary.Deserialize(pb));
            Beam2 = propertyBag.GetSerializable("Beam2", pb => MeasurementValueSummary.Deserialize(pb));
        }
        
        /// <summary>
        /// Beam 1 summary (m/s)
        /// </summary>
        public MeasurementValueSummary Beam0 { get; private set; }

        /// <summary>
        /// Beam 2 summary (m/s)
        /// </summary>
        public MeasurementValueSummary Beam1 { get; private set; }

        /// <summary>
        /// Beam 3 summary (m/s)
        /// </summary>
        public MeasurementValueSummary Beam2 { get; private set; }
        
        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetSerializable("Beam0", Beam0);
            propertyBag.SetSerializable("Beam1", Beam1);
            propertyBag.SetSerializable("Beam2", Beam2);
            return propertyBag;
        }
        
        /// <summary>
        /// Number of (valid) beams.
        /// </summary>
        public int GetBeamCount()
        {
            // The count is 3 when Beam2 has a real average and 2 when that average is NaN; beams 0
            // and 1 are never checked.
            if (!double.IsNaN(Beam2.Average))
            {
                return 3;
            }
            return 2;
        }

        /// <summary>
        /// Get a particular beam.
        /// </summary>
        /// <param name="index">0-based index</param>
        public MeasurementValueSummary GetItem(int index)
        {
            // Index is 0-based, so the valid values are 0, 1 and 2; any other value throws
            // ArgumentException.
            switch (index)
            {
                case 0:
                    return Beam0;
                case 1:
                    return Beam1;
                case 2:
                    return Beam2;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static BeamDataSummary Deserialize(PropertyBag propertyBag)
        {
            return new BeamDataSummary(propertyBag);
        }
    }
}
