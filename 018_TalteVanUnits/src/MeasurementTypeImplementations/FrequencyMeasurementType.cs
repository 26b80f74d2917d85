/*
 * Holds the one frequency measurement type, with hertz as the base unit and kilohertz, megahertz
 * and gigahertz as scaled units. Each factor is how many of that unit make one hertz, and Recreate
 * rebuilds the list with the current localized names.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class FrequencyMeasurementType : MeasurementTypeBase
    {
        public static readonly FrequencyMeasurementType Instance = new FrequencyMeasurementType();
        
        public static IBaseUnitOfMeasurement HertzUnit { get; private set; }
        public static IUnitOfMeasurement KilohertzUnit { get; private set; }
        public static IUnitOfMeasurement MegahertzUnit { get; private set; }
        public static IUnitOfMeasurement GigahertzUnit { get; private set; }

        private FrequencyMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            HertzUnit = new BaseUnit(this, Lang.Units_Frequency_Hertz, Lang.Units_Frequency_Hertz_Abbreviation, "Hz");
            AddUnit(HertzUnit);

            // One hertz is 0.001 kHz, so 2500 Hz corresponds to 2.5 kHz. The two units below each
            // step down by a further factor of 1000.
            KilohertzUnit = new ScaledUnit(this, Lang.Units_Frequency_Kilohertz, Lang.Units_Frequency_Kilohertz_Abbreviation, "KHz", 0.001);
            AddUnit(KilohertzUnit);

            MegahertzUnit = new ScaledUnit(this, Lang.Units_Frequency_Megahertz, Lang.Units_Frequency_Megahertz_Abbreviation, "MHz", 1e-06);
            AddUnit(MegahertzUnit);

            GigahertzUnit = new ScaledUnit(this, Lang.Units_Frequency_Gigahertz, Lang.Units_Frequency_Gigahertz_Abbreviation, "GHz", 1e-09);
            AddUnit(GigahertzUnit);
        }
    }
}
