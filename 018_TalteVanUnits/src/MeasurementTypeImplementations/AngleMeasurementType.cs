/*
 * Defines the one shared angle measurement type, with degrees as its base unit and radians as a
 * scaled unit. The constructor fills the unit list once, and Recreate can rebuild it with fresh
 * localized names.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class AngleMeasurementType : MeasurementTypeBase
    {
        public static readonly AngleMeasurementType Instance = new AngleMeasurementType();
        
        public static IBaseUnitOfMeasurement DegreeUnit { get; private set; }
        public static IUnitOfMeasurement RadianUnit { get; private set; }

        private AngleMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            DegreeUnit = new BaseUnit(this, Lang.Units_Angle_Degree, Lang.Units_Angle_Degree_Abbreviation, "deg");
            AddUnit(DegreeUnit);

            // 57.2957795 is the number of degrees in a radian (180/π), so this factor is radians
            // per degree, about 0.01745.
            RadianUnit = new ScaledUnit(this, Lang.Units_Angle_Radian, Lang.Units_Angle_Radian_Abbreviation, "rad", 1 / 57.295779513082320);
            AddUnit(RadianUnit);
        }
    }
}
