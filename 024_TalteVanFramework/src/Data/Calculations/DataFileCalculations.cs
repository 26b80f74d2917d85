/*
 * Holds the computed results for a whole data file: warning flags, area, discharge, width, depth,
 * SNR, temperature, velocity and its standard error, rated discharge, gauge height, and two
 * DischargeUncertaintyCalculations objects, one for ISO and one for IVE. Unset values are NaN or
 * XyzData.UndefinedValue, and ClearValues restores them. Serialize and the PropertyBag constructor
 * use the same keys and measurement kinds, so a field added to one must be added to the other
 * under the same key. Clone returns a new instance whose uncertainty objects are cloned rather
 * than shared, so editing the copy's uncertainties leaves the source untouched.
 */
using System.Linq;
using TalteVan.Framework.Utilities;
using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Calculations
{
    public class DataFileCalculations : IPropertyBagSerializable
    {
        public DataFileCalculations()
        {
            // Both uncertainty objects must exist before ClearValues runs, because it calls
            // ClearValues on each of them; reversing these lines would throw a
            // NullReferenceException.
            UncertaintyIso = new DischargeUncertaintyCalculations();
            UncertaintyIve = new DischargeUncertaintyCalculations();
            ClearValues();
        }

        public DataFileCalculations(PropertyBag propertyBag)
        {
            // Warnings is stored as an array of enum values and folded back into a single flags
            // value here.
            Warnings = propertyBag.GetEnumArray<QualityControlWarnings>("Warnings").ToQualityControlWarnings();
            Area = propertyBag.GetValueWithUnits("Area", Measurements.Area);
            Discharge = propertyBag.GetValueWithUnits("Discharge", Measurements.Flow);
            Width = propertyBag.GetValueWithUnits("Width", Measurements.Distance);
            Velocity = propertyBag.GetXyzDataWithUnits("Velocity", Measurements.WaterSpeed);
            VelocityStandardError = propertyBag.GetXyzDataWithUnits("VelocityStandardError", Measurements.WaterSpeed);
            Depth = propertyBag.GetValueWithUnits("Depth", Measurements.Depth);
            Snr = propertyBag.GetValueWithUnits("Snr", Measurements.Snr);
            Temperature = propertyBag.GetValueWithUnits("Temperature", Measurements.Temperature);
            // Rated discharge and gauge height are stored as plain doubles with no measurement
            // kind attached, unlike the fields above.
            RatedDischarge = propertyBag.GetDouble("RatedDischarge");
            GaugeHeight = propertyBag.GetDouble("GaugeHeight");
            UncertaintyIso = propertyBag.GetSerializable("UncertaintyIso", pb=>DischargeUncertaintyCalculations.Deserialize(pb));
            UncertaintyIve = propertyBag.GetSerializable("UncertaintyIve", pb => DischargeUncertaintyCalculations.Deserialize(pb));
        }

        #region Public Members
        public QualityControlWarnings Warnings { get; set; }
        public double Area { get; set; }
        public double Discharge { get; set; }
        public double Width { get; set; }
        public XyzData Velocity { get; set; }
        public XyzData VelocityStandardError { get; set; }
        public double Depth { get; set; }
        public double Snr { get; set; }
        public double Temperature { get; set; }
        /// <summary>
        /// The volume of water, per second, when the river is at the StageUsedForRating (in m^3/s)
        /// </summary>
        public double RatedDischarge { get; set; }
        /// <summary>
        /// Height of flowing water, measured vertically from the rail down to a second reference point located at the level of the zero flow of the stream, gaged site specific. 
        /// </summary>
        public double GaugeHeight { get; set; }
        public DischargeUncertaintyCalculations UncertaintyIso { get; set; }
        public DischargeUncertaintyCalculations UncertaintyIve { get; set; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            // Each key here must match the key read in the PropertyBag constructor, or loading
            // will not find the value.
            propertyBag.SetEnumArray("Warnings", Warnings.ToEnumArrayCompatible());
            propertyBag.SetValueWithUnits("Area", Measurements.Area, Area);
            propertyBag.SetValueWithUnits("Discharge", Measurements.Flow, Discharge);
            propertyBag.SetValueWithUnits("Width", Measurements.Distance, Width);
            propertyBag.SetXyzDataWithUnits("Velocity", Measurements.WaterSpeed, Velocity);
            propertyBag.SetXyzDataWithUnits("VelocityStandardError", Measurements.WaterSpeed, VelocityStandardError);
            propertyBag.SetValueWithUnits("Depth", Measurements.Depth, Depth);
            propertyBag.SetValueWithUnits("Snr", Measurements.Snr, Snr);
            propertyBag.SetValueWithUnits("Temperature", Measurements.Temperature, Temperature);
            propertyBag.SetDouble("RatedDischarge", RatedDischarge);
            propertyBag.SetDouble("GaugeHeight", GaugeHeight);
            propertyBag.SetSerializable("UncertaintyIso", UncertaintyIso);
            propertyBag.SetSerializable("UncertaintyIve", UncertaintyIve);



            return propertyBag;
        }

        public void ClearValues()
        {
            Warnings = QualityControlWarnings.None;
            // NaN marks a value that has not been calculated yet.
            Area = double.NaN;
            Discharge = double.NaN;
            Width = double.NaN;
            Velocity = XyzData.UndefinedValue;
            VelocityStandardError = XyzData.UndefinedValue;
            Depth = double.NaN;
            Snr = double.NaN;
            Temperature = double.NaN;
            RatedDischarge = double.NaN;
            GaugeHeight = double.NaN;
            // The uncertainty objects are cleared in place, so any reference a caller already
            // holds to them also sees the NaN values.
            UncertaintyIso.ClearValues();
            UncertaintyIve.ClearValues();
        }

        public static DataFileCalculations Deserialize(PropertyBag propertyBag)
        {
            return new DataFileCalculations(propertyBag);
        }

        public DataFileCalculations Clone()
        {
            // The parameterless constructor first creates and clears fresh uncertainty objects;
            // the initializer then replaces them with clones of this instance's objects.
            return new DataFileCalculations
            {
                Warnings = Warnings,
                Area = Area,
                Discharge = Discharge,
                Width = Width,
                Velocity = Velocity,
                VelocityStandardError = VelocityStandardError,
                Depth = Depth,
                Snr = Snr,
                Temperature = Temperature,
                RatedDischarge = RatedDischarge,
                GaugeHeight = GaugeHeight,
                UncertaintyIso = UncertaintyIso.Clone(),
                UncertaintyIve = UncertaintyIve.Clone(),
            };
        }

        #endregion
    }
}
