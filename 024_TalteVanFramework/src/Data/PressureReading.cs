using System;
using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// A single frozen pressure reading.
    /// </summary>
    public class PressureReading : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time"></param>
        /// <param name="pressure"></param>
        public PressureReading(DateTime time, double pressure)
        {
            // This is a plain pair of a timestamp and a pressure value; no range or unit check is
            // done when it is built.
            Time = time;
            Pressure = pressure;
        }

        /// <summary>
        /// Construct <see cref="PressureReading"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public PressureReading(PropertyBag propertyBag)
        {
            Time = propertyBag.GetDateTime("Time");
            // Pressure is stored with its measurement kind, so the units are kept with the value
            // when it is saved and loaded.
            Pressure = propertyBag.GetValueWithUnits("Pressure", Measurements.Pressure);
        }

        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Pressure (kPa)
        /// </summary>
        public double Pressure { get; private set; }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDateTime("Time", Time);
            propertyBag.SetValueWithUnits("Pressure", Measurements.Pressure, Pressure);
            return propertyBag;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static PressureReading Deserialize(PropertyBag propertyBag)
        {
            return new PressureReading(propertyBag);
        }
    }
}
