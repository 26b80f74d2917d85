/*
 * Holds five on/off flags for velocity methods and round-trips them through a PropertyBag, using
 * keys that match the property names. Clone copies the flags field by field, and
 * DischargeConfiguration owns and clones the instance.
 */
namespace TalteVan.Framework.Configuration
{
    using Globals.Persistence;

    public class VelocityMethodsConfiguration : IPropertyBagSerializable
    {
        #region Constructors

        public VelocityMethodsConfiguration()
        {
            // Only this flag defaults to true; the other four keep bool's default of false.
            TwoTenthsSixTenthsEightTenths = true;
        }
        public VelocityMethodsConfiguration(PropertyBag propertyBag)
        {
            // No defaults are passed here, so all five flags come from the bag rather than from
            // the parameterless constructor's values.
            TwoTenthsSixTenthsEightTenths = propertyBag.GetBool("TwoTenthsSixTenthsEightTenths");
            Kreps = propertyBag.GetBool("Kreps");
            FivePoint = propertyBag.GetBool("FivePoint");
            SixPoint = propertyBag.GetBool("SixPoint");
            VerticalVelocityCurve = propertyBag.GetBool("VerticalVelocityCurve");
        }

        #endregion

        #region Properties

        public bool TwoTenthsSixTenthsEightTenths { get; set; }

        public bool Kreps { get; set; }

        public bool FivePoint { get; set; }

        public bool SixPoint { get; set; }

        public bool VerticalVelocityCurve { get; set; }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            PropertyBag pb = new PropertyBag();
            pb.SetBool("TwoTenthsSixTenthsEightTenths", TwoTenthsSixTenthsEightTenths);
            pb.SetBool("Kreps", Kreps);
            pb.SetBool("FivePoint", FivePoint);
            pb.SetBool("SixPoint", SixPoint);
            pb.SetBool("VerticalVelocityCurve", VerticalVelocityCurve);
            return pb;
        }

        public VelocityMethodsConfiguration Clone()
        {
            return new VelocityMethodsConfiguration()
            {
                TwoTenthsSixTenthsEightTenths = this.TwoTenthsSixTenthsEightTenths,
                Kreps = this.Kreps,
                FivePoint = this.FivePoint,
                SixPoint = this.SixPoint,
                VerticalVelocityCurve = this.VerticalVelocityCurve
            };
        }

        #endregion
    }
}
