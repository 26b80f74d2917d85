/*
 * Gathers the singleton measurement types behind one static class, so callers can reach each type
 * without naming its class. Reading a property ensures that type's static Instance exists, which
 * also adds it to the base class registry used by RecreateAllMeasurementTypes.
 */
namespace TalteVan.Units.MeasurementTypeImplementations
{
    public static class MeasurementTypes
    {
        /// <summary>
        /// These properties are expression-bodied, so nothing is cached here; each one returns
        /// whatever the type's static readonly Instance field holds.
        /// </summary>
        public static AngleMeasurementType Angle => AngleMeasurementType.Instance;
        public static AreaMeasurementType Area => AreaMeasurementType.Instance;
        public static CountsMeasurementType Counts => CountsMeasurementType.Instance;
        public static FlowMeasurementType Flow => FlowMeasurementType.Instance;
        public static FractionMeasurementType Fraction => FractionMeasurementType.Instance;
        public static FrequencyMeasurementType Frequency => FrequencyMeasurementType.Instance;
        public static LengthMeasurementType Length => LengthMeasurementType.Instance;
        public static PressureMeasurementType Pressure => PressureMeasurementType.Instance;
        public static SalinityMeasurementType Salinity => SalinityMeasurementType.Instance;
        public static SnrMeasurementType Snr => SnrMeasurementType.Instance;
        public static SpeedMeasurementType Speed => SpeedMeasurementType.Instance;
        public static TemperatureMeasurementType Temperature => TemperatureMeasurementType.Instance;
        public static TimeSpanMeasurementType TimeSpan => TimeSpanMeasurementType.Instance;
        public static VoltageMeasurementType Voltage => VoltageMeasurementType.Instance;
        public static VolumeMeasurementType Volume => VolumeMeasurementType.Instance;
    }
}
