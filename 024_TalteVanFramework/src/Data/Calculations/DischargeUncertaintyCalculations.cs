/*
 * Holds the parts of a discharge uncertainty estimate: accuracy, depth, velocity, width, method,
 * number of stations and an overall figure. All are doubles stored with the fraction-percent
 * measurement kind. A new instance starts with every part NaN, meaning not calculated, and
 * ClearValues returns it to that state. Serialize and the PropertyBag constructor share the same
 * seven keys, and Clone copies all seven values into a new instance.
 */
using TalteVan.Globals.Persistence;
using TalteVan.Units;
using TalteVan.Framework.Common;

namespace TalteVan.Framework.Data.Calculations
{
    public class DischargeUncertaintyCalculations : IPropertyBagSerializable
    {

        public DischargeUncertaintyCalculations()
        {
            // Without this call the parts would start at 0.0, which would read as a calculated
            // zero uncertainty rather than as no value.
            ClearValues();
        }

        public DischargeUncertaintyCalculations(PropertyBag propertyBag)
        {
            Accuracy = propertyBag.GetValueWithUnits("Accuracy", Measurements.FractionPercent);
            Depth = propertyBag.GetValueWithUnits("Depth", Measurements.FractionPercent);
            Velocity = propertyBag.GetValueWithUnits("Velocity", Measurements.FractionPercent);
            Width = propertyBag.GetValueWithUnits("Width", Measurements.FractionPercent);
            Method = propertyBag.GetValueWithUnits("Method", Measurements.FractionPercent);
            // NumberOfStations is a double stored with the fraction-percent kind like the other
            // parts, not an integer count.
            NumberOfStations = propertyBag.GetValueWithUnits("NumberOfStations", Measurements.FractionPercent);
            Overall = propertyBag.GetValueWithUnits("Overall", Measurements.FractionPercent);
        }

        #region Properties

        public double Accuracy { get; set; }
        public double Depth { get; set; }
        public double Velocity { get; set; }
        public double Width { get; set; }
        public double Method { get; set; }
        public double NumberOfStations { get; set; }
        public double Overall { get; set; }

        #endregion

        #region Public Members
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();

            propertyBag.SetValueWithUnits("Accuracy", Measurements.FractionPercent, Accuracy);
            propertyBag.SetValueWithUnits("Depth", Measurements.FractionPercent, Depth);
            propertyBag.SetValueWithUnits("Velocity", Measurements.FractionPercent, Velocity);
            propertyBag.SetValueWithUnits("Width", Measurements.FractionPercent, Width);
            propertyBag.SetValueWithUnits("Method", Measurements.FractionPercent, Method);
            propertyBag.SetValueWithUnits("NumberOfStations", Measurements.FractionPercent, NumberOfStations);
            propertyBag.SetValueWithUnits("Overall", Measurements.FractionPercent, Overall);

            return propertyBag;
        }

        public void ClearValues()
        {
            Accuracy = double.NaN;
            Depth = double.NaN;
            Velocity = double.NaN;
            Width = double.NaN;
            Method = double.NaN;
            NumberOfStations = double.NaN;
            Overall = double.NaN;
        }

        public static DischargeUncertaintyCalculations Deserialize(PropertyBag propertyBag)
        {
            return new DischargeUncertaintyCalculations(propertyBag);
        }

        public DischargeUncertaintyCalculations Clone()
        {
            // The parameterless constructor first sets all seven values to NaN; the initializer
            // then overwrites each one, so the copy holds NaN only where the source did.
            return new DischargeUncertaintyCalculations
            {
                Accuracy = Accuracy,
                Depth = Depth,
                Velocity = Velocity,
                Width = Width,
                Method = Method,
                NumberOfStations = NumberOfStations,
                Overall = Overall,
            };
        }
        #endregion
    }
}
