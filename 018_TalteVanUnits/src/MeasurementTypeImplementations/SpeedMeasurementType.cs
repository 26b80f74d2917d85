/*
 * Builds the speed measurement type as one shared instance whose base unit is meters per second,
 * with nine more units, each set by a fixed factor against that base. The private constructor runs
 * Recreate, which clears the registered units, rebuilds every unit object, stores each in its
 * static property and registers it through AddUnit. Two factors are computed from the length
 * measurement type's mile and yard units rather than written as literals, so building this type
 * reads those units first.
 */
using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;


namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// SpeedMeasurementType defines allowable speed units and conversions.
    /// SpeedMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class SpeedMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly SpeedMeasurementType Instance = new SpeedMeasurementType();

        /// <summary>
        /// These static properties are reassigned on every Recreate, so a unit object read before a
        /// later Recreate is not the object the property holds afterwards.
        /// </summary>
        public static IBaseUnitOfMeasurement MetersPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement CentimetersPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement MillimetersPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement KilometersPerHourUnit { get; private set; }
        public static IUnitOfMeasurement FeetPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement InchesPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement YardsPerSecondUnit { get; private set; }
        public static IUnitOfMeasurement MilesPerHourUnit { get; private set; }
        public static IUnitOfMeasurement KnotUnit { get; private set; }

        public static IUnitOfMeasurement FurlongsPerFortnightUnit { get; private set; }

        //--------------------
        // Constructors (private since SpeedMeasurementType is implemented as a singleton)
        //--------------------
        private SpeedMeasurementType()
        {
            Recreate();
        }
        protected override void Recreate()
        {
            // Clearing first keeps a repeated Recreate from registering the new units beside those
            // from the previous call.
            ClearUnits();

            MetersPerSecondUnit = new BaseUnit(this, Lang.Units_Speed_MetersPerSecond, Lang.Units_Speed_MetersPerSecond_Abbreviation, "m/s");
            AddUnit(MetersPerSecondUnit);

            // Each ScaledUnit factor is how many of that unit make one meter per second, as the
            // literals show: 1 m/s is 100 cm/s, 1000 mm/s or 3.6 km/h.
            CentimetersPerSecondUnit = new ScaledUnit(this,
                                                        Lang.Units_Speed_CentimetersPerSecond,
                                                        Lang.Units_Speed_CentimetersPerSecond_Abbreviation,
                                                        "cm/s",
                                                        100.0d);
            AddUnit(CentimetersPerSecondUnit);

            MillimetersPerSecondUnit = new ScaledUnit(this,
                                                        Lang.Units_Speed_MillimetersPerSecond,
                                                        Lang.Units_Speed_MillimetersPerSecond_Abbreviation,
                                                        "mm/s",
                                                        1000.0d);
            AddUnit(MillimetersPerSecondUnit);

            KilometersPerHourUnit = new ScaledUnit(this,
                                                      Lang.Units_Speed_KilometersPerHour,
                                                      Lang.Units_Speed_KilometersPerHour_Abbreviation,
                                                      "km/h",
                                                      3.6d);
            AddUnit(KilometersPerHourUnit);

            // Feet, inches and yards per second use the reciprocals of 0.3048, 0.0254 and 0.9144
            // meters; for example 1 / 0.3048 = 3.280839895013123.
            FeetPerSecondUnit = new ScaledUnit(this,
                                                Lang.Units_Speed_FeetPerSecond,
                                                Lang.Units_Speed_FeetPerSecond_Abbreviation,
                                                "ft/s",
                                                3.280839895013123d);
            AddUnit(FeetPerSecondUnit);

            InchesPerSecondUnit = new ScaledUnit(this,
                                                  Lang.Units_Speed_InchesPerSecond,
                                                  Lang.Units_Speed_InchesPerSecond_Abbreviation,
                                                  "in/s",
                                                  39.37007874015748d);
            AddUnit(InchesPerSecondUnit);

            YardsPerSecondUnit = new ScaledUnit(this,
                                                  Lang.Units_Speed_YardsPerSecond,
                                                  Lang.Units_Speed_YardsPerSecond_Abbreviation,
                                                  "yd/s",
                                                  1.0936132983377078d);
            AddUnit(YardsPerSecondUnit);

            // The factor is 3600 seconds per hour times the number of miles in one length base
            // unit; the 1 goes through the float overload of ConvertFromBaseUnit. If that base is
            // the meter, this gives 3600 × 0.000621371… ≈ 2.23694 mph per m/s.
            MilesPerHourUnit = new ScaledUnit(this,
                                                Lang.Units_Speed_MilesPerHour,
                                                Lang.Units_Speed_MilesPerHour_Abbreviation,
                                                "mph",
                                                3600.0 * (double)LengthMeasurementType.MileUnit.ConvertFromBaseUnit(1f));
            AddUnit(MilesPerHourUnit);

            // One knot is 1852 meters per hour, or about 0.514444 m/s, and 1 / 0.514444… =
            // 1.9438444924406046.
            KnotUnit = new ScaledUnit(this,
                                       Lang.Units_Speed_Knots,
                                       Lang.Units_Speed_Knots_Abbreviation,
                                       "kt",
                                       1.9438444924406046d);
            AddUnit(KnotUnit);

            // A fortnight is 14 × 86400 = 1209600 seconds and a furlong is 220 yards, so the
            // factor is 1209600 divided by 220 yards in the length base unit; if that is 201.168
            // m, one m/s is about 6012.9 furlongs per fortnight.
            FurlongsPerFortnightUnit = new ScaledUnit(this,
                                                       Lang.Units_Speed_FurlongsPerFortnight,
                                                       Lang.Units_Speed_FurlongsPerFortnight_Abbreviation,
                                                       "furlongs/fortnight",
                                                       1209600.0d / LengthMeasurementType.YardUnit.ConvertToBaseUnit(220.0d));
            AddUnit(FurlongsPerFortnightUnit);
        }
    }

}
