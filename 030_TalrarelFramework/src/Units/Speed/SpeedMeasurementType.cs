/*
 * Speed measurement type, created once by its static initializer. It registers four units in
 * constructor order and uses meters per second as the base unit.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Speed
{
    public class SpeedMeasurementType : BaseMeasurementType
    {
        public static SpeedMeasurementType Instance { get { return _instance; } }
        static SpeedMeasurementType _instance = new SpeedMeasurementType();

        SpeedMeasurementType()
        {
            // Feet per second is added first, so the first item in Units is not the base unit; use
            // BaseUnit to find it.
            AddUnit(FeetPerSecondUnit = new FeetPerSecondUnit(this));
            AddUnit(MetersPerSecondUnit = new MetersPerSecondUnit(this));
            AddUnit(KilometersPerHourUnit = new KilometersPerHourUnit(this));
            AddUnit(MilesPerHourUnit = new MilesPerHourUnit(this));
            
            BaseUnit = MetersPerSecondUnit;
        }

        public FeetPerSecondUnit FeetPerSecondUnit { get; private set; }
        public MetersPerSecondUnit MetersPerSecondUnit { get; private set; }
        public KilometersPerHourUnit KilometersPerHourUnit { get; private set; }
        public MilesPerHourUnit MilesPerHourUnit { get; private set; }
    }
}
