using static CALDAREX.Systems.Rs2.AdpSample;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.RawSample.River
{
	/// <summary>
	/// Class representing data from 'vb' subsystem.
	/// </summary>
	[Immutable]
	public class VbData : IPropertyBagSerializable
	{
		/// <summary>
		/// Creates a new instance from the provided raw data.
		/// </summary>
		/// <param name="pingCount">Number of pings received. May or may not be good.</param>
		/// <param name="goodPingCount">Number of good pings received. Some or none may be good.</param>
		/// <param name="beamSetId">0 if 24/30 degrees, 1 if 20 degrees (applicable only to certain firmware subversions, -1 if not known).</param>
		/// <param name="range">Range, in m</param>
		/// <param name="rangeStdDev">Range standard deviation, in m</param>
		/// <param name="contrast">Contrast, in dB</param>
		/// <param name="strength">Strength, in dB</param>
		public VbData(int pingCount, int goodPingCount, int beamSetId, double range, double rangeStdDev, double contrast, double strength)
		{
			// Values are stored as given; GoodPingCount <= PingCount and the BeamSetId range are
			// not checked here.
			PingCount = pingCount;
			GoodPingCount = goodPingCount;
			BeamSetId = beamSetId;
			Range = range;
			RangeStdDev = rangeStdDev;
			Contrast = contrast;
			Strength = strength;
		}

		/// <summary>A convenience constructor for postprocessed samples only.</summary>
		/// <param name="vb">The VB struct</param>
		public VbData(VB vb) : this((int)vb.pings, (int)vb.goodPings, -1, ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(vb.range_m), LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(double.NaN), ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(vb.contrast_dB), ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(vb.strength_dB))
		{
		}

		#region Public Properties

		/// <summary>Number of pings attempted to be received.</summary>
		public int PingCount { get; }

		/// <summary>Number of 'good' pings received, &lt;= PingCount</summary>
		public int GoodPingCount { get; }

		/// <summary>0 if 24/30 degrees, 1 if 20 degrees (applicable only to certain firmware subversions)</summary>
		public int BeamSetId { get; }

		/// <summary>Range as reported by the VB subsystem. In m.</summary>
		[PropertyBagSerialization("m")]
		public double Range { get; }

		/// <summary>Range standard deviation as reported by the VB subsystem. In m.</summary>
		[PropertyBagSerialization("m")]
		public double RangeStdDev { get; }

		/// <summary>Contrast (a quality metric). In dB</summary>
		[PropertyBagSerialization("dB")]
		public double Contrast { get; }

		/// <summary>Signal strength (a quality metric). In dB</summary>
		[PropertyBagSerialization("dB")]
		public double Strength { get; }

		#endregion Public Properties

		#region IPropertyBagSerializable Members

		/// <summary>Loads data from serialized data.</summary>
		public VbData(PropertyBag propertyBag)
			: this(propertyBag.GetInt("PingCount"),
				propertyBag.GetInt("GoodPingCount"),
				propertyBag.GetInt("BeamSetId"),
				propertyBag.GetValueWithUnits("Range", MeasurementTypes.Length),
				propertyBag.GetValueWithUnits("RangeStdDev", MeasurementTypes.Length),
				propertyBag.GetValueWithUnits("Contrast", MeasurementTypes.Snr),
				propertyBag.GetValueWithUnits("Strength", MeasurementTypes.Snr))
		{
		}

		/// <summary>Serializes the instance.</summary>
		public PropertyBag Serialize()
		{
			// The counts and BeamSetId are plain ints; the four measured values carry their
			// measurement type, which the loading constructor must use to read them back.
			var propertyBag = new PropertyBag();
			propertyBag.SetInt("PingCount", PingCount);
			propertyBag.SetInt("GoodPingCount", GoodPingCount);
			propertyBag.SetInt("BeamSetId", BeamSetId);
			propertyBag.SetValueWithUnits("Range", MeasurementTypes.Length, Range);
			propertyBag.SetValueWithUnits("RangeStdDev", MeasurementTypes.Length, RangeStdDev);
			propertyBag.SetValueWithUnits("Contrast", MeasurementTypes.Snr, Contrast);
			propertyBag.SetValueWithUnits("Strength", MeasurementTypes.Snr, Strength);

			return propertyBag;
		}

		/// <summary>Deserializes the instance.</summary>
		public static VbData Deserialize(PropertyBag propertyBag)
		{
			return new VbData(propertyBag);
		}

		#endregion IPropertyBagSerializable Members
	}
}
