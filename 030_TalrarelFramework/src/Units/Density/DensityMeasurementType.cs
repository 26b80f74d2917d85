/*
 * Density measurement type, created once by its static initializer. It registers four units in a
 * fixed order and uses kilograms per cubic meter as the base unit.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Density
{
    public class DensityMeasurementType : BaseMeasurementType
    {
        public static DensityMeasurementType Instance { get { return _instance; } }
        static DensityMeasurementType _instance = new DensityMeasurementType();

        DensityMeasurementType()
        {
            // Each unit is stored in its typed property and also added to Units, so callers can
            // pick one unit directly or go through all of them.
            AddUnit(KilogramsPerCubicMeterUnit = new KilogramsPerCubicMeterUnit(this));
            AddUnit(GramsPerCubicCentimeterUnit = new GramsPerCubicCentimeterUnit(this));
            AddUnit(PoundsPerCubicFootUnit = new PoundsPerCubicFootUnit(this));
            AddUnit(PoundsPerCubicInchUnit = new PoundsPerCubicInchUnit(this));

            // The base unit's conversion returns its input unchanged, so every other density unit
            // receives its input in this unit.
            BaseUnit = KilogramsPerCubicMeterUnit;
        }

        public KilogramsPerCubicMeterUnit KilogramsPerCubicMeterUnit { get; private set; }
        public GramsPerCubicCentimeterUnit GramsPerCubicCentimeterUnit { get; private set; }
        public PoundsPerCubicFootUnit PoundsPerCubicFootUnit { get; private set; }
        public PoundsPerCubicInchUnit PoundsPerCubicInchUnit { get; private set; }
    }
}
