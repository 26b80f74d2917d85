/*
 * Collects the base unit of each measurement type into static fields, so callers can reach them
 * without going through each type's Instance. The fields are filled when BaseUnits is first
 * initialized, which in turn initializes each referenced measurement type singleton. Each value is
 * captured once, after that type's constructor has set BaseUnit through AddUnit.
 */
namespace Talrarel.Framework.Units
{
	public static class BaseUnits
	{
        public static readonly IBaseUnitOfMeasurement Angle = AngleMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Area = AreaMeasurementType.Instance.BaseUnit;
		public static readonly IBaseUnitOfMeasurement CorrelationScore = CorrelationMeasurementType.Instance.BaseUnit;
		public static readonly IBaseUnitOfMeasurement Flow = FlowMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Length = LengthMeasurementType.Instance.BaseUnit;
        /// <summary>
        /// Fraction is the only field read from a named unit property, PercentUnit, instead of
        /// BaseUnit.
        /// </summary>
        public static readonly IBaseUnitOfMeasurement Fraction = FractionMeasurementType.Instance.PercentUnit;
		public static readonly IBaseUnitOfMeasurement Pressure = PressureMeasurementType.Instance.BaseUnit;
		public static readonly IBaseUnitOfMeasurement Snr = SnrMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Salinity = SalinityMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Temperature = TemperatureMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement SoundSpeed = SoundSpeedMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Time = TimeMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Velocity = VelocityMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Voltage = VoltageMeasurementType.Instance.BaseUnit;
        public static readonly IBaseUnitOfMeasurement Volume = VolumeMeasurementType.Instance.BaseUnit;
	}
}
