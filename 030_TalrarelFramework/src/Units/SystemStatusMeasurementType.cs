/*
 * Defines the system-status measurement type as a singleton whose only unit is the localized
 * error-code base unit, so status values have no other unit to convert to.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class SystemStatusMeasurementType : MeasurementTypeBase
    {
        public static readonly SystemStatusMeasurementType Instance = new SystemStatusMeasurementType();
        
        private SystemStatusMeasurementType()
        {
            IBaseUnitOfMeasurement unit = ErrorCodeUnit = new UnitImplementations.BaseUnit(this, Lang.Units_SystemStatus_ErrorCodes, Lang.Units_SystemStatus_ErrorCodes_Abbreviation, "status codes", 0, "", 0, 1);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement ErrorCodeUnit { get; private set; }
    }
}
