/*
 * Defines the single flow-rate measurement type, with cubic meters per second as its base unit and
 * nine scaled units. Their factors are not written as constants but derived at construction from
 * VolumeMeasurementType's units. Each factor is how many of that unit equal one base unit: a
 * volume factor times the seconds in the time span (60, 3600 or 86400). The private constructor
 * runs once, when the static Instance field is initialized. Each unit is both stored in its
 * property and registered through AddUnit.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class FlowMeasurementType : MeasurementTypeBase
    {
        /// <summary>
        /// Reading Instance first runs VolumeMeasurementType's static initialization, so that
        /// type's constructor must not refer back to FlowMeasurementType, or it would find this
        /// field still null.
        /// </summary>
        public static readonly FlowMeasurementType Instance = new FlowMeasurementType();

        private FlowMeasurementType()
        {
            IBaseUnitOfMeasurement unit = CubicMetersPerSecondUnit = new UnitImplementations.BaseUnit(this, Lang.Units_Flow_CubicMetersPerSecond, Lang.Units_Flow_CubicMetersPerSecond_Abbreviation, "m3/s", 0, "m3/s", 4, 0.5);
            AddUnit(unit);
            // VolumeMeasurementType holds 1000 liters per cubic meter, so one cubic meter per
            // second gives a factor of 1000 liters per second.
            IUnitOfMeasurement unit1 = LitersPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_LitersPerSecond, Lang.Units_Flow_LitersPerSecond_Abbreviation, "liter/s", VolumeMeasurementType.Instance.LiterUnit.ConvertFromBaseUnit(1), 1);
            AddUnit(unit1);
            // 0.001 megaliters per cubic meter times 86400 seconds per day gives 86.4 megaliters
            // per day for one cubic meter per second.
            IUnitOfMeasurement unit2 = MegalitersPerDayUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_MegalitersPerDay, Lang.Units_Flow_MegalitersPerDay_Abbreviation, "megaliter/day", 86400 * VolumeMeasurementType.Instance.MegaliterUnit.ConvertFromBaseUnit(1), 2);
            AddUnit(unit2);
            IUnitOfMeasurement unit4 = CubicFeetPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_CubicFeetPerSecond, Lang.Units_Flow_CubicFeetPerSecond_Abbreviation, "ft3/s", VolumeMeasurementType.Instance.CubicFootUnit.ConvertFromBaseUnit(1), 10);
            AddUnit(unit4);
            // 264.17 US gallons per cubic meter times 60 seconds gives about 15850 US gallons per
            // minute; the UK and million-gallon lines follow the same pattern, e.g. 86400 ×
            // 0.000264172 ≈ 22.82 for million US gallons per day.
            IUnitOfMeasurement unit5 = UsGallonsPerMinuteUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_UsGallonsPerMinute, Lang.Units_Flow_UsGallonsPerMinute_Abbreviation, "usgpm", 60 * VolumeMeasurementType.Instance.UsGallonUnit.ConvertFromBaseUnit(1), 11);
            AddUnit(unit5);
            IUnitOfMeasurement unit6 = UkGallonsPerMinuteUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_UkGallonsPerMinute, Lang.Units_Flow_UkGallonsPerMinute_Abbreviation, "ukgpm", 60 * VolumeMeasurementType.Instance.UkGallonUnit.ConvertFromBaseUnit(1), 12);
            AddUnit(unit6);
            IUnitOfMeasurement unit7 = MillionUsGallonsPerDayUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_MillionUsGallonsPerDay, Lang.Units_Flow_MillionUsGallonsPerDay_Abbreviation, "usmgd", 86400 * VolumeMeasurementType.Instance.MillionUsGallonUnit.ConvertFromBaseUnit(1), 13);
            AddUnit(unit7);
            IUnitOfMeasurement unit8 = MillionUkGallonsPerDayUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_MillionUkGallonsPerDay, Lang.Units_Flow_MillionUkGallonsPerDay_Abbreviation, "ukmgd", 86400 * VolumeMeasurementType.Instance.MillionUkGallonUnit.ConvertFromBaseUnit(1), 14);
            AddUnit(unit8);
            // 0.000810713194 acre-feet per cubic meter times 86400 gives about 70.05 acre-feet per
            // day; the hourly line below uses 3600 and gives about 2.92.
            IUnitOfMeasurement unit9 = AcreFeetPerDayUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_AcreFeetPerDay, Lang.Units_Flow_AcreFeetPerDay_Abbreviation, "acre-foot/day", 86400 * VolumeMeasurementType.Instance.AcreFootUnit.ConvertFromBaseUnit(1), 15);
            AddUnit(unit9);
            IUnitOfMeasurement unit10 = AcreFeetPerHourUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Flow_AcreFeetPerHour, Lang.Units_Flow_AcreFeetPerHour_Abbreviation, "acre-foot/hour", 3600 * VolumeMeasurementType.Instance.AcreFootUnit.ConvertFromBaseUnit(1), 16);
            AddUnit(unit10);
        }

        public IBaseUnitOfMeasurement CubicMetersPerSecondUnit { get; private set; }

        public IUnitOfMeasurement LitersPerSecondUnit { get; private set; }

        public IUnitOfMeasurement MegalitersPerDayUnit { get; private set; }

        public IUnitOfMeasurement CubicFeetPerSecondUnit { get; private set; }

        public IUnitOfMeasurement UsGallonsPerMinuteUnit { get; private set; }

        public IUnitOfMeasurement UkGallonsPerMinuteUnit { get; private set; }

        public IUnitOfMeasurement MillionUsGallonsPerDayUnit { get; private set; }

        public IUnitOfMeasurement MillionUkGallonsPerDayUnit { get; private set; }

        public IUnitOfMeasurement AcreFeetPerDayUnit { get; private set; }

        public IUnitOfMeasurement AcreFeetPerHourUnit { get; private set; }
    }
}
