/*
 * Defines the length measurement type, created once by its static initializer. It registers five
 * units in constructor order with meters as the base unit. The file also defines the yard unit,
 * which converts from meters by dividing.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Length
{
    public class LengthMeasurementType : BaseMeasurementType
    {
        public static LengthMeasurementType Instance { get { return _instance; } }
        static LengthMeasurementType _instance = new LengthMeasurementType();

        LengthMeasurementType()
        {
            // Centimeter is added first, so the first item in Units is not the base unit; use
            // BaseUnit to find it.
            AddUnit(CentimeterUnit = new CentimeterUnit(this));
            AddUnit(MeterUnit = new MeterUnit(this));
            AddUnit(FootUnit = new FootUnit(this));
            AddUnit(FathomUnit = new FathomUnit(this));
            AddUnit(YardUnit = new YardUnit(this));

            // Every length unit's ConvertFromBaseUnit expects a value in meters, the unit whose
            // conversion returns its input unchanged.
            BaseUnit = MeterUnit;
        }

        public MeterUnit MeterUnit { get; private set; }
        public CentimeterUnit CentimeterUnit { get; private set; }
        public FootUnit FootUnit { get; private set; }
        public FathomUnit FathomUnit { get; private set; }
        public YardUnit YardUnit { get; private set; }
    }

    public class YardUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 0.9144;

        internal YardUnit(IMeasurementType measurementType) :
            base(measurementType,
            Lang.Units_Length_Yard,
            Lang.Units_Length_Yard_Abbreviation) { }

        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 1.8288 base units divided by 0.9144 give 2.
            return baseUnitValue / CONVERSION_FACTOR;
        }
    }
}
