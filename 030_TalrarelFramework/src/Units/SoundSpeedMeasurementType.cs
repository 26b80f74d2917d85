/*
 * Defines the sound-speed measurement type, with meters per second as its base unit and nine
 * scaled units. Each factor is how many of that unit make one meter per second. The units and
 * factors match VelocityMeasurementType's, and only one BaseUnit argument differs, but every unit
 * object here is built with this type as its owner, so the two types hold separate units. The mph
 * and furlong factors are derived from LengthMeasurementType, so reading Instance initializes that
 * type first.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class SoundSpeedMeasurementType : MeasurementTypeBase
    {
        public static readonly SoundSpeedMeasurementType Instance = new SoundSpeedMeasurementType();

        private SoundSpeedMeasurementType()
        {
            IBaseUnitOfMeasurement unit = MetersPerSecondUnit = new UnitImplementations.BaseUnit(this, Lang.Units_Velocity_MetersPerSecond, Lang.Units_Velocity_MetersPerSecond_Abbreviation, "m/s", 0, "m/s", 1, 0.3);
            AddUnit(unit);
            IUnitOfMeasurement unit1 = CentimetersPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_CentimetersPerSecond, Lang.Units_Velocity_CentimetersPerSecond_Abbreviation, "cm/s", 100, 1);
            AddUnit(unit1);
            IUnitOfMeasurement unit2 = MillimetersPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_MillimetersPerSecond, Lang.Units_Velocity_MillimetersPerSecond_Abbreviation, "mm/s", 1000, 2);
            AddUnit(unit2);
            IUnitOfMeasurement unit3 = KilometersPerHourUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_KilometersPerHour, Lang.Units_Velocity_KilometersPerHour_Abbreviation, "km/hr", 3.6, 3);
            AddUnit(unit3);
            // 3.2808398950131234 is 1 / 0.3048, the feet in one meter; the inch and yard factors
            // below are likewise 1 / 0.0254 and 1 / 0.9144.
            IUnitOfMeasurement unit4 = FeetPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_FeetPerSecond, Lang.Units_Velocity_FeetPerSecond_Abbreviation, "ft/s", 3.2808398950131234, 10);
            AddUnit(unit4);
            IUnitOfMeasurement unit5 = InchesPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_InchesPerSecond, Lang.Units_Velocity_InchesPerSecond_Abbreviation, "inch/s", 39.370078740157481, 11);
            AddUnit(unit5);
            IUnitOfMeasurement unit6 = YardsPerSecondUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_YardsPerSecond, Lang.Units_Velocity_YardsPerSecond_Abbreviation, "yard/s", 1.0936132983377078, 12);
            AddUnit(unit6);
            // Miles per meter times 3600 seconds per hour gives about 2.237 mph for one meter per
            // second.
            IUnitOfMeasurement unit7 = MilesPerHourUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_MilesPerHour, Lang.Units_Velocity_MilesPerHour_Abbreviation, "mph", 3600 * LengthMeasurementType.Instance.MileUnit.ConvertFromBaseUnit(1), 13);
            AddUnit(unit7);
            // 1.9438444924406046 is 3600 / 1852, the knots in one meter per second, because a
            // nautical mile is 1852 meters.
            IUnitOfMeasurement unit8 = KnotUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Velocity_Knots, Lang.Units_Velocity_Knots_Abbreviation, "knots", 1.9438444924406046, 14);
            AddUnit(unit8);
            // 1209600 is the seconds in a fortnight, and 220 yards, one furlong, is 201.168
            // meters, so the factor is about 6012.9 furlongs per fortnight.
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
