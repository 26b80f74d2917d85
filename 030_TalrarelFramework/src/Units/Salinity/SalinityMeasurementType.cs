/*
 * Salinity measurement type, created once by its static initializer. It has one unit, which is
 * also BaseUnit, so Units holds exactly one item.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Salinity
{
    public class SalinityMeasurementType : BaseMeasurementType
    {
        public static SalinityMeasurementType Instance { get { return _instance; } }
        static SalinityMeasurementType _instance = new SalinityMeasurementType();

        SalinityMeasurementType()
        {
            AddUnit(PracticalSalinityScaleUnit = new PracticalSalinityScaleUnit(this));
            BaseUnit = PracticalSalinityScaleUnit;
        }

        public PracticalSalinityScaleUnit PracticalSalinityScaleUnit { get; private set; }
    }
}
