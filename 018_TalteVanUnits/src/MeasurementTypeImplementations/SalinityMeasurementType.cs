using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;


namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// SalinityMeasurementType defines allowable salinity scale units and conversions.
    /// SalinityMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class SalinityMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly SalinityMeasurementType Instance = new SalinityMeasurementType();

        public static IBaseUnitOfMeasurement PracticalSalinityScaleUnit { get; private set; }

        //--------------------
        // Constructors (private since SalinityMeasurementType is implemented as a singleton)
        //--------------------
        private SalinityMeasurementType()
        {
            // Recreate runs from the private constructor so the static unit properties are set
            // before Instance is first used.
            Recreate();
        }

        protected override void Recreate()
        {
            // ClearUnits comes first so a repeated Recreate replaces the unit list instead of
            // adding duplicate salinity units.
            ClearUnits();

            // The practical salinity scale is the only unit, so every salinity value is already in
            // base units and no scaling applies.
            PracticalSalinityScaleUnit = new BaseUnit(this, Lang.Units_Salinity_PracticalSalinityScale, Lang.Units_Salinity_PracticalSalinityScale_Abbreviation, "PSS-78");
            AddUnit(PracticalSalinityScaleUnit);
        }
    }
}
