/*
 * Defines the volume measurement type, with the cubic meter as its base unit and eight scaled
 * units. Each factor is how many of that unit fill one cubic meter. FlowMeasurementType builds its
 * flow factors by asking these units to convert one base unit, so changing a factor here also
 * shifts the matching flow unit.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class VolumeMeasurementType : MeasurementTypeBase
    {
        public static readonly VolumeMeasurementType Instance = new VolumeMeasurementType();
        
        private VolumeMeasurementType()
        {
            IBaseUnitOfMeasurement unit = CubicMeterUnit = new UnitImplementations.BaseUnit(this, Lang.Units_Volume_CubicMeter, Lang.Units_Volume_CubicMeter_Abbreviation, "m3", 0, "m3", 2, 100);
            AddUnit(unit);
            IUnitOfMeasurement unit1 = LiterUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_Liter, Lang.Units_Volume_Liter_Abbreviation, "liter", 1000, 1);
            AddUnit(unit1);
            // The factor is 0.001 because one megaliter is 1000 cubic meters.
            IUnitOfMeasurement unit2 = MegaliterUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_Megaliter, Lang.Units_Volume_Megaliter_Abbreviation, "megaliter", 0.001, 2);
            AddUnit(unit2);
            // One acre-foot is about 1233.48 cubic meters, so one cubic meter is 0.000810713194
            // acre-feet.
            IUnitOfMeasurement unit3 = AcreFootUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_AcreFoot, Lang.Units_Volume_AcreFoot_Abbreviation, "acre-foot", 0.000810713194, 10);
            AddUnit(unit3);
            // One cubic foot is about 0.0283168 cubic meters, so one cubic meter is about 35.3147
            // cubic feet.
            IUnitOfMeasurement unit4 = CubicFootUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_CubicFoot, Lang.Units_Volume_CubicFoot_Abbreviation, "ft3", 35.3146667, 11);
            AddUnit(unit4);
            // One US gallon is 3.785411784 liters, giving 264.172 gallons per cubic meter; the UK
            // gallon of 4.54609 liters below gives 219.969.
            IUnitOfMeasurement unit5 = UsGallonUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_UsGallon, Lang.Units_Volume_UsGallon_Abbreviation, "gallon", 264.1720523581484, 12);
            AddUnit(unit5);
            IUnitOfMeasurement unit6 = UkGallonUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_UkGallon, Lang.Units_Volume_UkGallon_Abbreviation, "gallonUK", 219.9692482990878, 13);
            AddUnit(unit6);
            // The million-gallon factors are the single-gallon factors divided by one million,
            // e.g. 264.172 / 1000000 = 0.000264172.
            IUnitOfMeasurement unit7 = MillionUsGallonUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_MillionUsGallon, Lang.Units_Volume_MillionUsGallon_Abbreviation, "megagallon", 0.0002641720523581484, 14);
            AddUnit(unit7);
            IUnitOfMeasurement unit8 = MillionUkGallonUnit = new UnitImplementations.ScaledUnit(this, Lang.Units_Volume_MillionUkGallon, Lang.Units_Volume_MillionUkGallon_Abbreviation, "megagallonUK", 0.0002199692482990878, 15);
            AddUnit(unit8);
        }

        public IBaseUnitOfMeasurement CubicMeterUnit { get; private set; }

        public IUnitOfMeasurement LiterUnit { get; private set; }

        public IUnitOfMeasurement MegaliterUnit { get; private set; }

        public IUnitOfMeasurement AcreFootUnit { get; private set; }

        public IUnitOfMeasurement CubicFootUnit { get; private set; }

        public IUnitOfMeasurement UsGallonUnit { get; private set; }

        public IUnitOfMeasurement UkGallonUnit { get; private set; }

        public IUnitOfMeasurement MillionUsGallonUnit { get; private set; }

        public IUnitOfMeasurement MillionUkGallonUnit { get; private set; }
    }
}
