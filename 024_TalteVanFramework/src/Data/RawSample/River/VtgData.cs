using System;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.RawSample.River
{
	/// <summary>
	/// Class on GPS VTG data (true north, lower number of sentences).
	/// </summary>
	[Immutable]
	public class VtgData : IPropertyBagSerializable
	{
		/// <summary>
		/// Creates a new instance from the provided data.
		/// </summary>
		/// <param name="deviceTime">Device time portion of sample start date/time. Date portion will be ignored.</param>
		/// <param name="tmgTrue">True north vector, in deg</param>
		/// <param name="tmgMag">Magnetic north vector, in deg</param>
		/// <param name="speed">Speed, in m/s.</param>
		/// <param name="faaMode">FAA mode flag.</param>
		public VtgData(TimeSpan deviceTime, double tmgTrue, double tmgMag, double speed, int faaMode)
		{
			// Only the time of day is kept; any date portion of the device time is ignored by
			// users of this value.
			DeviceTime = deviceTime;
			TmgTrue = tmgTrue;
			TmgMag = tmgMag;
			Speed = speed;
			FaaMode = faaMode;
		}

		#region Public Properties

		/// <summary>
		/// Device time portion of sample start date/time. Date portion will be ignored.
		/// </summary>
		public TimeSpan DeviceTime { get; }

		/// <summary>
		/// True north vector, in deg
		/// </summary>
		[PropertyBagSerialization("deg")]
		public double TmgTrue { get; }

		/// <summary>
		/// Magnetic north vector, in deg.
		/// </summary>
		[PropertyBagSerialization("deg")]
		public double TmgMag { get; }

		/// <summary>
		/// Speed, m/s.
		/// </summary>
		[PropertyBagSerialization("m/s")]
		public double Speed { get; }

		/// <summary>
		/// FAA mode flag.
		/// </summary>
		public int FaaMode { get; }

		#endregion Public Properties

		#region IPropertyBagSerializable Members

		/// <summary>Loads data from serialized data.</summary>
		public VtgData(PropertyBag propertyBag)
			: this(propertyBag.GetTimeSpan("DeviceTime"),
				propertyBag.GetValueWithUnits("TmgTrue", MeasurementTypes.Angle),
				propertyBag.GetValueWithUnits("TmgMag", MeasurementTypes.Angle),
				propertyBag.GetValueWithUnits("Speed", MeasurementTypes.Speed),
				propertyBag.GetInt("FaaMode"))
		{
		}

		/// <summary>Serializes the instance.</summary>
		public PropertyBag Serialize()
		{
			// Keys and measurement types must match those in the PropertyBag constructor.
			// DeviceTime is stored as a TimeSpan and FaaMode as a plain int, with no unit.
			PropertyBag propertyBag = new PropertyBag();
			propertyBag.SetTimeSpan("DeviceTime", DeviceTime);
			propertyBag.SetValueWithUnits("TmgTrue", MeasurementTypes.Angle, TmgTrue);
			propertyBag.SetValueWithUnits("TmgMag", MeasurementTypes.Angle, TmgMag);
			propertyBag.SetValueWithUnits("Speed", MeasurementTypes.Speed, Speed);
			propertyBag.SetInt("FaaMode", FaaMode);

			return propertyBag;
		}

		/// <summary>
		/// Used as the delegate RiverSample passes to GetSerializable. It is called only when the
		/// "Vtg" key is present, because a null Vtg is never written.
		/// </summary>
		public static VtgData Deserialize(PropertyBag propertyBag)
		{
			return new VtgData(propertyBag);
		}

		#endregion IPropertyBagSerializable Members
	}
}
