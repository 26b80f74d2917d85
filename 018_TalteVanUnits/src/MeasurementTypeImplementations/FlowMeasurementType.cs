/*
 * Holds the one flow measurement type, with cubic metres per second as the base unit. Every other
 * unit is a scaled unit whose factor is a volume unit's factor multiplied by a number of seconds.
 * Recreate clears the list and adds the base unit first, as the base class requires, then the nine
 * scaled units in a fixed order that becomes the order of Units. Reading VolumeMeasurementType's
 * static properties here initializes that type if it has not been initialized yet, so its units
 * exist before their factors are read.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class FlowMeasurementType : MeasurementTypeBase
    {
        public static readonly FlowMeasurementType Instance = new FlowMeasurementType();
        
        public static IBaseUnitOfMeasurement CubicMetersPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement LitersPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement MegalitersPerDayUnit { get; private set; }
        public static IUnitOfMeasurement CubicFeetPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement UsGallonsPerMinuteUnit { get; private set; }
        public static IUnitOfMeasurement UkGallonsPerMinuteUnit { get; private set; }
        public static IUnitOfMeasurement MillionUSGallonsPerDayUnit { get; private set; }
        public static IUnitOfMeasurement MillionUKGallonsPerDayUnit { get; private set; }
        public static IUnitOfMeasurement AcreFeetPerDayUnit { get; private set; }
        public static IUnitOfMeasurement AcreFeetPerHourUnit { get; private set; }

        private FlowMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            CubicMetersPerSecondUnit = new BaseUnit(this, Lang.Units_Flow_CubicMetersPerSecond, Lang.Units_Flow_CubicMetersPerSecond_Abbreviation, "m3/s");
            AddUnit(CubicMetersPerSecondUnit);

            // Both units are per second, so the litre's volume factor, read as
            // ConvertFromBaseUnit(1), is used unchanged.
            LitersPerSecondUnit = new ScaledUnit(this, Lang.Units_Flow_LitersPerSecond, Lang.Units_Flow_LitersPerSecond_Abbreviation, "L/s", VolumeMeasurementType.LiterUnit.ConvertFromBaseUnit(1));
            AddUnit(LitersPerSecondUnit);

            // 86400 is the number of seconds in a day. For example, a volume factor of 0.001
            // becomes 86.4 per day for one base flow unit.
            MegalitersPerDayUnit = new ScaledUnit(this, Lang.Units_Flow_MegalitersPerDay, Lang.Units_Flow_MegalitersPerDay_Abbreviation, "ML/day", 86400d * VolumeMeasurementType.MegaliterUnit.ConvertFromBaseUnit(1));
            AddUnit(MegalitersPerDayUnit);

            CubicFeetPerSecondUnit = new ScaledUnit(this, Lang.Units_Flow_CubicFeetPerSecond, Lang.Units_Flow_CubicFeetPerSecond_Abbreviation, "ft³/s", VolumeMeasurementType.CubicFootUnit.ConvertFromBaseUnit(1));
            AddUnit(CubicFeetPerSecondUnit);

            // Per minute instead of per second, so the gallon factor is multiplied by 60.
            UsGallonsPerMinuteUnit = new ScaledUnit(this, Lang.Units_Flow_UsGallonsPerMinute, Lang.Units_Flow_UsGallonsPerMinute_Abbreviation, "US gallons/min", 60d * VolumeMeasurementType.USGallonUnit.ConvertFromBaseUnit(1));
            AddUnit(UsGallonsPerMinuteUnit);

            UkGallonsPerMinuteUnit = new ScaledUnit(this, Lang.Units_Flow_UkGallonsPerMinute, Lang.Units_Flow_UkGallonsPerMinute_Abbreviation, "UK gallons/min", 60d * VolumeMeasurementType.UKGallonUnit.ConvertFromBaseUnit(1));
            AddUnit(UkGallonsPerMinuteUnit);

            // The million-gallon volume units take the same per-day scale of 86400 as megalitres.
            MillionUSGallonsPerDayUnit = new ScaledUnit(this, Lang.Units_Flow_MillionUsGallonsPerDay, Lang.Units_Flow_MillionUsGallonsPerDay_Abbreviation, "Million US gallons/day", 86400d * VolumeMeasurementType.MillionUsGallonUnit.ConvertFromBaseUnit(1));
            AddUnit(MillionUSGallonsPerDayUnit);

            MillionUKGallonsPerDayUnit = new ScaledUnit(this, Lang.Units_Flow_MillionUkGallonsPerDay, Lang.Units_Flow_MillionUkGallonsPerDay_Abbreviation, "Million UK gallons/day", 86400d * VolumeMeasurementType.MillionUkGallonUnit.ConvertFromBaseUnit(1));
            AddUnit(MillionUKGallonsPerDayUnit);

            AcreFeetPerDayUnit = new ScaledUnit(this, Lang.Units_Flow_AcreFeetPerDay, Lang.Units_Flow_AcreFeetPerDay_Abbreviation, "acre ft/day", 86400d * VolumeMeasurementType.AcreFootUnit.ConvertFromBaseUnit(1));
            AddUnit(AcreFeetPerDayUnit);

            // Uses the same acre-foot factor as the per-day unit, but multiplied by 3600 seconds,
            // so this factor is exactly 1/24 of the one above.
            AcreFeetPerHourUnit = new ScaledUnit(this, Lang.Units_Flow_AcreFeetPerHour, Lang.Units_Flow_AcreFeetPerHour_Abbreviation, "acre ft/hour", 3600d * VolumeMeasurementType.AcreFootUnit.ConvertFromBaseUnit(1));
            AddUnit(AcreFeetPerHourUnit);
        }
    }
}
