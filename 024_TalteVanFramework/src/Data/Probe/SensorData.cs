using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe
{
    /// <summary>
    /// Other ADVM sensors.
    /// </summary>
    public class SensorData : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="temperature"></param>
        /// <param name="soundSpeed"></param>
        /// <param name="pressure"></param>
        /// <param name="voltage"></param>
        /// <param name="accelerometer"></param>
        public SensorData(double temperature, double soundSpeed, double pressure, double voltage, XyzData accelerometer)
        {
            Temperature = temperature;
            SoundSpeed = soundSpeed;
            Pressure = pressure;
            Voltage = voltage;
            Accelerometer = accelerometer;
        }

        /// <summary>
        /// Construct <see cref="SensorData"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public SensorData(PropertyBag propertyBag)
        {
            // Each value is read with its measurement kind, so its units must match what Serialize
            // wrote for the same key.
            Temperature = propertyBag.GetValueWithUnits("Temperature", Measurements.Temperature);
            SoundSpeed = propertyBag.GetValueWithUnits("SoundSpeed", Measurements.SoundSpeed);
            Pressure = propertyBag.GetValueWithUnits("Pressure", Measurements.Pressure);
            Voltage = propertyBag.GetValueWithUnits("Voltage", Measurements.Voltage);
            // The accelerometer is stored as a nested serialized object, unlike the scalar
            // readings, which are stored as values with units.
            Accelerometer = propertyBag.GetSerializable("Accelerometer", pb => XyzData.Deserialize(pb));
        }

        /// <summary>
        /// Temperature (C)
        /// </summary>
        public double Temperature { get; private set; }
        
        /// <summary>
        /// Sound speed (m/s)
        /// </summary>
        public double SoundSpeed { get; private set; }

        /// <summary>
        /// Pressure (kPa)
        /// </summary>
        public double Pressure { get; private set; }

        /// <summary>
        /// Power (V)
        /// </summary>
        public double Voltage { get; private set; }

        /// <summary>
        /// Orientation of accelerometer
        /// </summary>
        public XyzData Accelerometer { get; private set; }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            // The scalar readings are stored with their measurement kinds so units are carried
            // with each value; the documented units are C, m/s, kPa and V.
            propertyBag.SetValueWithUnits("Temperature", Measurements.Temperature, Temperature);
            propertyBag.SetValueWithUnits("SoundSpeed", Measurements.SoundSpeed, SoundSpeed);
            propertyBag.SetValueWithUnits("Pressure", Measurements.Pressure, Pressure);
            propertyBag.SetValueWithUnits("Voltage", Measurements.Voltage, Voltage);
            propertyBag.SetSerializable("Accelerometer", Accelerometer);
            return propertyBag;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static SensorData Deserialize(PropertyBag propertyBag)
        {
            return new SensorData(propertyBag);
        }
    }
}
