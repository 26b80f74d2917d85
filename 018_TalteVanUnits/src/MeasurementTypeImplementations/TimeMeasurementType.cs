/*
 * Builds the time display measurement type as one shared instance with UTC as its base unit and
 * two further units for local PC time and data collection time. Recreate clears and re-registers
 * them and reassigns their static properties.
 */
using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// TimeMeasurementType defines allowable time display format types
    /// TimeMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class TimeMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly TimeMeasurementType Instance = new TimeMeasurementType();

        public static IBaseUnitOfMeasurement Utc { get; private set; }
        public static IUnitOfMeasurement LocalPCTime { get; private set; }
        public static IUnitOfMeasurement DataCollectionTime { get; private set; }

        //--------------------
        // Constructors (private since TimeMeasurementType is implemented as a singleton)
        //--------------------
        private TimeMeasurementType()
        {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            Utc = new BaseUnit(this, Lang.Units_TimeDisplay_Utc, Lang.Units_TimeDisplay_Utc_Abbreviation, "UTC");
            AddUnit(Utc);

            // A scale factor of 1.0 leaves numbers unchanged when converting to or from UTC, so
            // these two units differ from the base only in their names and object identity; no
            // shift between time bases is made by these conversions.
            LocalPCTime = new ScaledUnit(this, Lang.Units_TimeDisplay_LocalPCTime, Lang.Units_TimeDisplay_LocalPCTime_Abbreviation, "PC Time", 1.0);
            AddUnit(LocalPCTime);

            DataCollectionTime = new ScaledUnit(this, Lang.Units_TimeDisplay_DataCollectionTime, Lang.Units_TimeDisplay_DataCollectionTime_Abbreviation, "DC Time", 1.0);
            AddUnit(DataCollectionTime);
        }
    }
}
