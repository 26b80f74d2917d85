/*
 * Holds the one GPS position measurement type, with decimal degrees as the base unit and two
 * further notations added as scaled units. Recreate clears and rebuilds them with the current
 * names.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class GpsPositionMeasurementType : MeasurementTypeBase
    {
        public static readonly GpsPositionMeasurementType Instance = new GpsPositionMeasurementType();
        
        public static IBaseUnitOfMeasurement DecimalDegrees { get; private set; }
        public static IUnitOfMeasurement DegreesDecimalMinutes { get; private set; }
        public static IUnitOfMeasurement DegreesMinutesDecimalSeconds { get; private set; }

        private GpsPositionMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            // Because it is added first, decimal degrees becomes this type's BaseUnit.
            DecimalDegrees = new BaseUnit(this, Lang.Units_GpsPosition_DecimalDegrees, Lang.Units_GpsPosition_DecimalDegrees_Abbreviation, "DD");
            AddUnit(DecimalDegrees);

            // A factor of 1 leaves the number equal to the decimal-degree value. Within this type,
            // this unit and the one below differ from the base unit only in name and abbreviation,
            // not in scale.
            DegreesDecimalMinutes = new ScaledUnit(this, Lang.Units_GpsPosition_DegreesDecimalMinutes, Lang.Units_GpsPosition_DegreesDecimalMinutes_Abbreviation, "DM", 1);
            AddUnit(DegreesDecimalMinutes);

            DegreesMinutesDecimalSeconds = new ScaledUnit(this, Lang.Units_GpsPosition_DegreesMinutesDecimalSeconds, Lang.Units_GpsPosition_DegreesMinutesDecimalSeconds_Abbreviation, "DMS", 1);
            AddUnit(DegreesMinutesDecimalSeconds);
        }
    }
}
