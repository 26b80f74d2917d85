/*
 * Defines the general velocity measurement type, with meters per second as its base unit plus nine
 * scaled units. Each factor gives how many of that unit equal one meter per second. The mph and
 * furlong-per-fortnight factors are computed at construction from LengthMeasurementType's mile and
 * yard units. So that type's static Instance is initialized first, and its construction must not
 * depend on this one.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class VelocityMeasurementType : MeasurementTypeBase
    {
        public static readonly VelocityMeasurementType Instance = new VelocityMeasurementType();

        private VelocityMeasurementType()
        {
            IBaseUnitOfMeasurement unit = MetersPerSecondUnit = new UnitImplementations.BaseUnit(this, Lang.Units_Velocity_MetersPerSecond, Lang.Units_Velocity_MetersPerSecond_Abbreviation, "m/s", 0, "m/s", 3, 0.3);
            AddUnit(unit);
            // Factors such as 100 here, and 1000 and 3.6 below, count the unit per meter per
            // second: 1 m/s is 100 cm/s, 1000 mm/s or 3.6 km/h.
            IUnitOfMeasurement unit1 = CentimetersPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_CentimetersPerSecond, Lang.Units_Velocity_CentimetersPerSecond_Abbreviation, "cm/s", 100, 1);
            AddUnit(unit1);
            IUnitOfMeasurement unit2 = MillimetersPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_MillimetersPerSecond, Lang.Units_Velocity_MillimetersPerSecond_Abbreviation, "mm/s", 1000, 2);
            AddUnit(unit2);
            IUnitOfMeasurement unit3 = KilometersPerHourUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_KilometersPerHour, Lang.Units_Velocity_KilometersPerHour_Abbreviation, "km/hr", 3.6, 3);
            AddUnit(unit3);
            // 3.2808398950131234 equals 1 / 0.3048, since one foot is exactly 0.3048 meters; the
            // inch (0.0254 m) and yard (0.9144 m) factors follow the same way.
            IUnitOfMeasurement unit4 = FeetPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_FeetPerSecond, Lang.Units_Velocity_FeetPerSecond_Abbreviation, "ft/s", 3.2808398950131234, 10);
            AddUnit(unit4);
            IUnitOfMeasurement unit5 = InchesPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_InchesPerSecond, Lang.Units_Velocity_InchesPerSecond_Abbreviation, "inch/s", 39.370078740157481, 11);
            AddUnit(unit5);
            IUnitOfMeasurement unit6 = YardsPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_YardsPerSecond, Lang.Units_Velocity_YardsPerSecond_Abbreviation, "yard/s", 1.0936132983377078, 12);
            AddUnit(unit6);
            // One mile is 1609.344 meters, so the miles in one meter times 3600 gives about 2.237
            // mph per meter per second.
            IUnitOfMeasurement unit7 = MilesPerHourUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_MilesPerHour, Lang.Units_Velocity_MilesPerHour_Abbreviation, "mph", 3600 * LengthMeasurementType.Instance.MileUnit.ConvertFromBaseUnit(1), 13);
            AddUnit(unit7);
            // A knot is 1852 meters per hour, so one meter per second is 3600 / 1852, about 1.944
            // knots.
            IUnitOfMeasurement unit8 = KnotUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_Knots, Lang.Units_Velocity_Knots_Abbreviation, "knots", 1.9438444924406046, 14);
            AddUnit(unit8);
            // A fortnight holds 14 × 86400 = 1209600 seconds and a furlong is 220 yards, 201.168
            // meters, so the factor works out to about 6012.9.
            IUnitOfMeasurement unit9 = FurlongsPerFortnightUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_FurlongsPerFortnight, Lang.Units_Velocity_FurlongsPerFortnight_Abbreviation, "furlong/fortnight", 1209600 / LengthMeasurementType.Instance.YardUnit.ConvertToBaseUnit(220), 15);
            AddUnit(unit9);
        }

        public IBaseUnitOfMeasurement MetersPerSecondUnit { get; private set; }

        public IUnitOfMeasurement CentimetersPerSecondUnit { get; private set; }

        public IUnitOfMeasurement MillimetersPerSecondUnit { get; private set; }

        public IUnitOfMeasurement KilometersPerHourUnit { get; private set; }

        public IUnitOfMeasurement FeetPerSecondUnit { get; private set; }

        public IUnitOfMeasurement InchesPerSecondUnit { get; private set; }

        public IUnitOfMeasurement YardsPerSecondUnit { get; private set; }

        public IUnitOfMeasurement MilesPerHourUnit { get; private set; }

        public IUnitOfMeasurement KnotUnit { get; private set; }

        public IUnitOfMeasurement FurlongsPerFortnightUnit { get; private set; }
    }
}
