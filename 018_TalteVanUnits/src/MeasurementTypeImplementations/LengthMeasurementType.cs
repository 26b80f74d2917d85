/*
 * Holds the one length measurement type, with the metre as base unit and eight scaled units; each
 * factor is how many of that unit make one metre. Recreate clears the list and adds the metre
 * first, because the base class rejects any other first unit. It then adds the scaled units in the
 * order that Units will list them. The static properties are reassigned on every Recreate, so
 * references taken before it still point to the earlier unit objects.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class LengthMeasurementType : MeasurementTypeBase
    {
        public static readonly LengthMeasurementType Instance = new LengthMeasurementType();
        
        public static IBaseUnitOfMeasurement MeterUnit { get; private set; }
        public static IUnitOfMeasurement CentimeterUnit { get; private set; }
        public static IUnitOfMeasurement MillimeterUnit { get; private set; }
        public static IUnitOfMeasurement FootUnit { get; private set; }
        public static IUnitOfMeasurement InchUnit { get; private set; }
        public static IUnitOfMeasurement YardUnit { get; private set; }
        public static IUnitOfMeasurement FathomUnit { get; private set; }
        public static IUnitOfMeasurement KilometerUnit { get; private set; }
        public static IUnitOfMeasurement MileUnit { get; private set; }

        private LengthMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            MeterUnit = new BaseUnit(this, Lang.Units_Length_Meter, Lang.Units_Length_Meter_Abbreviation, "m");
            AddUnit(MeterUnit);

            CentimeterUnit = new ScaledUnit(this, Lang.Units_Length_Centimeter, Lang.Units_Length_Centimeter_Abbreviation, "cm", 100);
            AddUnit(CentimeterUnit);

            MillimeterUnit = new ScaledUnit(this, Lang.Units_Length_Millimeter, Lang.Units_Length_Millimeter_Abbreviation, "mm", 1000);
            AddUnit(MillimeterUnit);

            // Each factor is 1 divided by the unit's exact length in metres. For example, 0.3048 m
            // per foot gives about 3.2808 ft per metre; the inch, yard, fathom and mile below
            // follow the same pattern.
            FootUnit = new ScaledUnit(this, Lang.Units_Length_Foot, Lang.Units_Length_Foot_Abbreviation, "ft", 1 / 0.3048);
            AddUnit(FootUnit);

            InchUnit = new ScaledUnit(this, Lang.Units_Length_Inch, Lang.Units_Length_Inch_Abbreviation, "in", 1 / 0.0254);
            AddUnit(InchUnit);

            YardUnit = new ScaledUnit(this, Lang.Units_Length_Yard, Lang.Units_Length_Yard_Abbreviation, "yd", 1 / 0.9144);
            AddUnit(YardUnit);

            FathomUnit = new ScaledUnit(this, Lang.Units_Length_Fathom, Lang.Units_Length_Fathom_Abbreviation, "fms", 1 / 1.8288);
            AddUnit(FathomUnit);

            // 1/1000d is 0.001 km per metre. The d suffix forces floating-point division, because
            // 1 / 1000 in integers is 0.
            KilometerUnit = new ScaledUnit(this, Lang.Units_Length_Kilometer, Lang.Units_Length_Kilometer_Abbreviation, "km", 1 / 1000d);
            AddUnit(KilometerUnit);

            MileUnit = new ScaledUnit(this, Lang.Units_Length_Mile, Lang.Units_Length_Mile_Abbreviation, "miles", 1 / 1609.344);
            AddUnit(MileUnit);
        }
    }
}
