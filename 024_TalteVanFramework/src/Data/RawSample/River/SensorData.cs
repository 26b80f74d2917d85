using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.RawSample.River
{
	/// <summary>
	/// Class representing data from 'sensors' subsytem of the ADP.
	/// </summary>
	[Immutable]
	public class SensorData : IPropertyBagSerializable
	{
		/// <summary>
		/// Creates a new instance from the provided raw data.
		/// </summary>
		/// <param name="temperature">Temperature in C</param>
		/// <param name="salinity">Salinity in PSS-78</param>
		/// <param name="batteryVoltage">Battery voltage in V</param>
		/// <param name="soundSpeed">Calculated sound speed in m/s.</param>
		public SensorData(double temperature, double salinity, double batteryVoltage, double soundSpeed)
		{
			// Values are stored as given, with no range check; the unit in each property's
			// attribute describes what callers are expected to pass.
			Temperature = temperature;
			Salinity = salinity;
			BatteryVoltage = batteryVoltage;
			SoundSpeed = soundSpeed;
		}

		#region Public Properties

		/// <summary>
		/// Water temparature, in C.
		/// </summary>
		[PropertyBagSerialization("C")]
		public double Temperature { get; }

		/// <summary>
		/// Water salinity, in PSS-78.
		/// </summary>
		[PropertyBagSerialization("PSS-78")]
		public double Salinity { get; }

		/// <summary>
		/// Battery voltage, in V.
		/// </summary>
		[PropertyBagSerialization("V")]
		public double BatteryVoltage { get; }

		/// <summary>
		/// Calculated sound speed, in m/s.
		/// </summary>
		[PropertyBagSerialization("m/s")]
		public double SoundSpeed { get; }

		#endregion Public Properties

		#region IPropertyBagSerializable Members

		/// <summary>Loads data from serialized data.</summary>
		public SensorData(PropertyBag propertyBag)
			: this(propertyBag.GetValueWithUnits("Temperature", MeasurementTypes.Temperature),
				propertyBag.GetValueWithUnits("Salinity", MeasurementTypes.Salinity),
				propertyBag.GetValueWithUnits("BatteryVoltage", MeasurementTypes.Voltage),
				propertyBag.GetValueWithUnits("SoundSpeed", MeasurementTypes.Speed))
		{
		}

		/// <summary>Serializes the instance.</summary>
		public PropertyBag Serialize()
		{
			// Each value is written together with its measurement type, and the loading
			// constructor reads it back with the same type; changing the type on only one side
			// changes how saved values are read.
			var propertyBag = new PropertyBag();
			propertyBag.SetValueWithUnits("Temperature", MeasurementTypes.Temperature, Temperature);
			propertyBag.SetValueWithUnits("Salinity", MeasurementTypes.Salinity, Salinity);
			propertyBag.SetValueWithUnits("BatteryVoltage", MeasurementTypes.Voltage, BatteryVoltage);
			propertyBag.SetValueWithUnits("SoundSpeed", MeasurementTypes.Speed, SoundSpeed);

			return propertyBag;
		}

		/// <summary>Deserializes the instance.</summary>
		public static SensorData Deserialize(PropertyBag propertyBag)
		{
			return new SensorData(propertyBag);
		}

		#endregion IPropertyBagSerializable Members
	}
}
