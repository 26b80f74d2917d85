using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;


namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// SnrMeasurementType defines allowable snr units and conversions.
    /// SnrMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class SnrMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly SnrMeasurementType Instance = new SnrMeasurementType();

        public static IBaseUnitOfMeasurement DecibelUnit { get; private set; }

        //--------------------
        // Constructors (private since SnrMeasurementType is implemented as a singleton)
        //--------------------
        private SnrMeasurementType()
        {
            // Called from the private constructor so DecibelUnit and the unit list exist as soon
            // as Instance is created.
            Recreate();
        }

        protected override void Recreate()
        {
            // Clearing first keeps a second Recreate from leaving two decibel units in the list.
            ClearUnits();

            // Decibels is the single SNR unit, so no scaled units are defined for this type.
            DecibelUnit = new BaseUnit(this, Lang.Units_Snr_Decibels, Lang.Units_Snr_Decibels_Abbreviation, "dB");
            AddUnit(DecibelUnit);
        }
    }
}
