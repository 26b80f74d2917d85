/*
 * Shared conductivity type, created once by a static initializer through its private constructor.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Conductivity
{
    public class ConductivityMeasurementType : BaseMeasurementType
    {
        public static ConductivityMeasurementType Instance { get { return _instance; } }
        static ConductivityMeasurementType _instance = new ConductivityMeasurementType();

        ConductivityMeasurementType()
        {
            // Units lists units in AddUnit order, and each unit gets this instance as its
            // MeasurementType.
            AddUnit(MicroSiemensPerCentimeterUnit = new MicroSiemensPerCentimeterUnit(this));
            AddUnit(SiemensPerMeterUnit = new SiemensPerMeterUnit(this));

            // The base unit is the one whose ConvertFromBaseUnit returns its input unchanged.
            BaseUnit = MicroSiemensPerCentimeterUnit;
        }

        public MicroSiemensPerCentimeterUnit MicroSiemensPerCentimeterUnit { get; private set; }
        public SiemensPerMeterUnit SiemensPerMeterUnit { get; private set; }
    }
}
