/*
 * Holds one immutable set of temperature, salinity, sound speed and battery voltage values. Each
 * is a double tagged with a unit string and is written to or read from a PropertyBag with its own
 * measurement type under matching keys.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;

namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp
{
    [Immutable]
    public class Sensors : IPropertyBagSerializable
    {
        public Sensors(double temperature, double salinity, double soundSpeed, double batteryVoltage)
        {
            Temperature = temperature;
            Salinity = salinity;
            BatteryVoltage = batteryVoltage;
            SoundSpeed = soundSpeed;
        }

        /// <summary>
        /// All four parameters are doubles, so the compiler cannot catch a swapped argument. They
        /// must be passed in the main constructor's order, with sound speed third and battery
        /// voltage fourth, even though that constructor assigns them in a different order.
        /// </summary>
        public Sensors(PropertyBag rawData)
            : this(rawData.GetValueWithUnits("Temperature", MeasurementTypeImplementations.MeasurementTypes.Temperature),
                rawData.GetValueWithUnits("Salinity", MeasurementTypeImplementations.MeasurementTypes.Salinity),
                rawData.GetValueWithUnits("SoundSpeed", MeasurementTypeImplementations.MeasurementTypes.Speed),
                rawData.GetValueWithUnits("BatteryVoltage", MeasurementTypeImplementations.MeasurementTypes.Voltage))
        { }

        [PropertyBagSerialization("C")]
        public double Temperature { get; }
        /// <summary>
        /// PSS-78 is the Practical Salinity Scale of 1978, on which salinity is a unitless number.
        /// </summary>
        [PropertyBagSerialization("PSS-78")]
        public double Salinity { get; }
        [PropertyBagSerialization("m/s")]
        public double SoundSpeed { get; }
        [PropertyBagSerialization("V")]
        public double BatteryVoltage { get; }

        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();

            pb.SetValueWithUnits("Temperature", MeasurementTypeImplementations.MeasurementTypes.Temperature, Temperature);
            pb.SetValueWithUnits("Salinity", MeasurementTypeImplementations.MeasurementTypes.Salinity, Salinity);
            pb.SetValueWithUnits("SoundSpeed", MeasurementTypeImplementations.MeasurementTypes.Speed, SoundSpeed);
            pb.SetValueWithUnits("BatteryVoltage", MeasurementTypeImplementations.MeasurementTypes.Voltage, BatteryVoltage);

            return pb;
        }

        public static Sensors Deserialize(PropertyBag propertyBag)
        {
            return new Sensors(propertyBag);
        }
    }
}
