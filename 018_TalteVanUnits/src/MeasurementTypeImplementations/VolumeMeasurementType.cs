/*
 * Builds the volume measurement type as one shared instance with the cubic meter as its base unit
 * and eight further units, each a ScaledUnit whose factor is how many of that unit make one cubic
 * meter. Recreate clears the registered units, rebuilds each unit, stores it in its static
 * property and registers it, and the private constructor runs it once. Every factor is a literal,
 * so no other measurement type is read.
 */
using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// VolumeMeasurementType defines allowable volume units and conversions.
    /// VolumeMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class VolumeMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly VolumeMeasurementType Instance = new VolumeMeasurementType();

        public static IBaseUnitOfMeasurement CubicMeterUnit { get; private set; }
        public static IUnitOfMeasurement LiterUnit { get; private set; }
        public static IUnitOfMeasurement MegaliterUnit { get; private set; }
        public static IUnitOfMeasurement AcreFootUnit { get; private set; }
        public static IUnitOfMeasurement CubicFootUnit { get; private set; }
        public static IUnitOfMeasurement USGallonUnit { get; private set; }
        public static IUnitOfMeasurement UKGallonUnit { get; private set; }
        public static IUnitOfMeasurement MillionUsGallonUnit { get; private set; }
        public static IUnitOfMeasurement MillionUkGallonUnit { get; private set; }

        //--------------------
        // Constructors (private since VolumeMeasurementType is implemented as a singleton)
        //--------------------
        private VolumeMeasurementType()
        {
            Recreate();
        }

        protected override void Recreate()
        {
            // Without clearing first, a second Recreate would register a second set of units
            // alongside the first.
            ClearUnits();

            CubicMeterUnit = new BaseUnit(this, Lang.Units_Volume_CubicMeter, Lang.Units_Volume_CubicMeter_Abbreviation, "m3");
            AddUnit(CubicMeterUnit);

            LiterUnit = new ScaledUnit(this, 
                                          Lang.Units_Volume_Liter,
                                          Lang.Units_Volume_Liter_Abbreviation,
                                          "L",
                                          1000.0);
            AddUnit(LiterUnit);

            // One megaliter is 1000 cubic meters, hence the factor 0.001; 5000 m³ gives 5 ML.
            MegaliterUnit = new ScaledUnit(this, 
                                              Lang.Units_Volume_Megaliter,
                                              Lang.Units_Volume_Megaliter_Abbreviation,
                                              "ML",
                                              0.001);
            AddUnit(MegaliterUnit);

            // One acre-foot is about 1233.48 m³, and 1 / 1233.48 ≈ 0.000810713, so 2466.96 m³
            // gives 2 acre ft.
            AcreFootUnit = new ScaledUnit(this, 
                                             Lang.Units_Volume_AcreFoot,
                                             Lang.Units_Volume_AcreFoot_Abbreviation,
                                             "acre ft",
                                            0.000810713194);
            AddUnit(AcreFootUnit);

            // The cubic foot factor carries fewer digits than the gallon factors, so 1 m³ gives
            // 35.3146667 ft³ against the fuller 35.31466672….
            CubicFootUnit = new ScaledUnit(this, 
                                              Lang.Units_Volume_CubicFoot,
                                              Lang.Units_Volume_CubicFoot_Abbreviation,
                                              "ft³",
                                              35.3146667);
            AddUnit(CubicFootUnit);

            // 1 m³ is 1000 L and a US gallon is 3.785411784 L, so the factor is 1000 /
            // 3.785411784; 2 m³ gives about 528.34 US gallons.
            USGallonUnit = new ScaledUnit(this, 
                                             Lang.Units_Volume_UsGallon,
                                             Lang.Units_Volume_UsGallon_Abbreviation,
                                             "US gallons",
                                             264.1720523581484);
            AddUnit(USGallonUnit);

            // A UK gallon is 4.54609 L, giving 1000 / 4.54609 ≈ 219.969 per cubic meter.
            UKGallonUnit = new ScaledUnit(this, 
                                             Lang.Units_Volume_UkGallon,
                                             Lang.Units_Volume_UkGallon_Abbreviation,
                                             "UK gallons",
                                             219.9692482990878);
            AddUnit(UKGallonUnit);

            // The million-gallon factors are the single-gallon factors divided by 1,000,000, so
            // 1000 m³ gives about 0.2642 million US gallons.
            MillionUsGallonUnit = new ScaledUnit(this, 
                                                    Lang.Units_Volume_MillionUsGallon, 
                                                    Lang.Units_Volume_MillionUsGallon_Abbreviation, 
                                                    "Million US gallons",
                                                    2.641720523581484E-4);
            AddUnit(MillionUsGallonUnit);

            MillionUkGallonUnit = new ScaledUnit(this, 
                                                    Lang.Units_Volume_MillionUkGallon,
                                                    Lang.Units_Volume_MillionUkGallon_Abbreviation, 
                                                    "Million UK gallons",
                                                    2.199692482990878E-4);
            AddUnit(MillionUkGallonUnit);
        }
    }
}
