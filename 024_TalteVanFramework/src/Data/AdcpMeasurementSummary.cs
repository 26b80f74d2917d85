/*
 * Carries the summary figures of one ADCP measurement: start time, duration, distances, width,
 * area, speeds, the discharge parts and totals, depths and gauge heights with their observation
 * times. Every value is fixed by the main constructor, which the other two constructors chain
 * into. Serialize writes each property into a PropertyBag under its own name with a measurement
 * type. The PropertyBag constructor reads those keys back in the same order, and Deserialize wraps
 * it. The start-time-only constructor fills everything else with NaN, a zero duration or the
 * current UTC time.
 */
using System;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data
{
    // NOTE: Class has to be immutable (no property setters) as it's exposed externally
    [Immutable]
    public class AdcpMeasurementSummary : IPropertyBagSerializable
    {
        #region Constructors

        /// <summary>
        /// Stores every argument unchanged, with no range or NaN checks. Callers decide what each
        /// value means, and the other constructors use NaN for "not known".
        /// </summary>
        public AdcpMeasurementSummary(DateTime startTime, TimeSpan duration, double leftDistance,
            double rightDistance, double trackDistance, double dmg, double width, double area,
            double meanSpeed, double boatSpeed, double leftDischarge, double rightDischarge,
            double topDischarge, double bottomDischarge, double middleDischarge, double totalDischarge,
            double totalDischargeCorrected, double fractionMeasured,
            double maxDepth, double meanDepth, double startGaugeHeight, DateTime startGaugeHeightObservationTime,
            double endGaugeHeight, DateTime endGaugeHeightObservationTime)
        {
            StartTime = startTime;
            Duration = duration;
            LeftDistance = leftDistance;
            RightDistance = rightDistance;
            TrackDistance = trackDistance;
            Dmg = dmg;
            Width = width;
            Area = area;
            MeanSpeed = meanSpeed;
            BoatSpeed = boatSpeed;
            LeftDischarge = leftDischarge;
            RightDischarge = rightDischarge;
            TopDischarge = topDischarge;
            BottomDischarge = bottomDischarge;
            MiddleDischarge = middleDischarge;
            TotalDischarge = totalDischarge;
            TotalDischargeCorrected = totalDischargeCorrected;
            FractionMeasured = fractionMeasured;
            MaxDepth = maxDepth;
            MeanDepth = meanDepth;
            StartGaugeHeight = startGaugeHeight;
            StartGaugeHeightObservationTime = startGaugeHeightObservationTime;
            EndGaugeHeight = endGaugeHeight;
            EndGaugeHeightObservationTime = endGaugeHeightObservationTime;
        }

        /// <summary>
        /// Builds a placeholder summary for a measurement that has only started: all doubles are
        /// NaN and Duration is zero. Both gauge observation times are taken from DateTime.UtcNow at
        /// the moment of construction. They are read by two separate calls, so they can differ by a
        /// few ticks, and two placeholders made at different moments never compare equal on these
        /// fields.
        /// </summary>
        public AdcpMeasurementSummary(DateTime startTime)
            : this(
                startTime, TimeSpan.Zero, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, DateTime.UtcNow, double.NaN,
                DateTime.UtcNow)
        {
        }

        #endregion

        #region Properties

        public DateTime StartTime { get; }

        /// <summary>
        /// Zero, not a NaN-like value, when built from the start-time constructor, because TimeSpan
        /// has no NaN.
        /// </summary>
        public TimeSpan Duration { get; }

        /// <summary>
        /// The unit label in this attribute follows the measurement type used for the same property
        /// in Serialize, for example "m" with Length, "m2" with Area, "m/s" with Speed and "m3/s"
        /// with Flow. Keep both in step when changing a property's kind.
        /// </summary>
        [PropertyBagSerialization("m")]
        public double LeftDistance { get; }

        [PropertyBagSerialization("m")]
        public double RightDistance { get; }

        [PropertyBagSerialization("m")]
        public double TrackDistance { get; }

        [PropertyBagSerialization("m")]
        public double Dmg { get; }

        [PropertyBagSerialization("m")]
        public double Width { get; }

        [PropertyBagSerialization("m2")]
        public double Area { get; }

        [PropertyBagSerialization("m/s")]
        public double MeanSpeed { get; }

        [PropertyBagSerialization("m/s")]
        public double BoatSpeed { get; }

        [PropertyBagSerialization("m3/s")]
        public double LeftDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double RightDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double TopDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double BottomDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double MiddleDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double TotalDischarge { get; }

        [PropertyBagSerialization("m3/s")]
        public double TotalDischargeCorrected { get; }

        /// <summary>
        /// The empty unit label matches the Fraction measurement type used for this value in
        /// Serialize and the PropertyBag constructor.
        /// </summary>
        [PropertyBagSerialization("")]
        public double FractionMeasured { get; }

        [PropertyBagSerialization("m")]
        public double MaxDepth { get; }

        [PropertyBagSerialization("m")]
        public double MeanDepth { get; }

        [PropertyBagSerialization("m")]
        public double StartGaugeHeight { get; }

        /// <summary>
        /// Has no unit attribute because it is a DateTime, written with SetDateTime rather than as
        /// a value with units.
        /// </summary>
        public DateTime StartGaugeHeightObservationTime { get; }

        [PropertyBagSerialization("m")]
        public double EndGaugeHeight { get; }

        public DateTime EndGaugeHeightObservationTime { get; }

        #endregion

        #region IPropertyBagSerializable

        /// <summary>
        /// Writes each property under a key equal to its property name. These keys must stay
        /// identical to the ones read in the PropertyBag constructor, because a renamed key would
        /// no longer be found in bags already stored.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDateTime("StartTime", StartTime);
            propertyBag.SetTimeSpan("Duration", Duration);
            propertyBag.SetValueWithUnits("LeftDistance", MeasurementTypes.Length, LeftDistance);
            propertyBag.SetValueWithUnits("RightDistance", MeasurementTypes.Length, RightDistance);
            propertyBag.SetValueWithUnits("TrackDistance", MeasurementTypes.Length, TrackDistance);
            propertyBag.SetValueWithUnits("Dmg", MeasurementTypes.Length, Dmg);
            propertyBag.SetValueWithUnits("Width", MeasurementTypes.Length, Width);
            propertyBag.SetValueWithUnits("Area", MeasurementTypes.Area, Area);
            propertyBag.SetValueWithUnits("MeanSpeed", MeasurementTypes.Speed, MeanSpeed);
            propertyBag.SetValueWithUnits("BoatSpeed", MeasurementTypes.Speed, BoatSpeed);
            propertyBag.SetValueWithUnits("LeftDischarge", MeasurementTypes.Flow, LeftDischarge);
            propertyBag.SetValueWithUnits("RightDischarge", MeasurementTypes.Flow, RightDischarge);
            propertyBag.SetValueWithUnits("TopDischarge", MeasurementTypes.Flow, TopDischarge);
            propertyBag.SetValueWithUnits("BottomDischarge", MeasurementTypes.Flow, BottomDischarge);
            propertyBag.SetValueWithUnits("MiddleDischarge", MeasurementTypes.Flow, MiddleDischarge);
            propertyBag.SetValueWithUnits("TotalDischarge", MeasurementTypes.Flow, TotalDischarge);
            // The corrected total is stored as its own key beside TotalDischarge, not derived from
            // it, so both survive a round trip independently.
            propertyBag.SetValueWithUnits("TotalDischargeCorrected", MeasurementTypes.Flow, TotalDischargeCorrected);
            propertyBag.SetValueWithUnits("FractionMeasured", MeasurementTypes.Fraction, FractionMeasured);
            propertyBag.SetValueWithUnits("MaxDepth", MeasurementTypes.Length, MaxDepth);
            propertyBag.SetValueWithUnits("MeanDepth", MeasurementTypes.Length, MeanDepth);
            propertyBag.SetValueWithUnits("StartGaugeHeight", MeasurementTypes.Length, StartGaugeHeight);
            propertyBag.SetDateTime("StartGaugeHeightObservationTime", StartGaugeHeightObservationTime);
            propertyBag.SetValueWithUnits("EndGaugeHeight", MeasurementTypes.Length, EndGaugeHeight);
            propertyBag.SetDateTime("EndGaugeHeightObservationTime", EndGaugeHeightObservationTime);
            return propertyBag;
        }

        /// <summary>
        /// Reads the same keys Serialize writes. Top, bottom and middle discharge, max and mean
        /// depth, and both gauge heights pass NaN as a default, and both gauge observation times
        /// default to DateTime.UtcNow, so a bag lacking those keys still loads. For example, a bag
        /// with no "MaxDepth" yields MaxDepth = NaN. The remaining keys are read without a default.
        /// </summary>
        public AdcpMeasurementSummary(PropertyBag propertyBag)
            : this(
                propertyBag.GetDateTime("StartTime"), propertyBag.GetTimeSpan("Duration"),
                propertyBag.GetValueWithUnits("LeftDistance", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("RightDistance", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("TrackDistance", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("Dmg", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("Width", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("Area", MeasurementTypes.Area),
                propertyBag.GetValueWithUnits("MeanSpeed", MeasurementTypes.Speed),
                propertyBag.GetValueWithUnits("BoatSpeed", MeasurementTypes.Speed),
                propertyBag.GetValueWithUnits("LeftDischarge", MeasurementTypes.Flow),
                propertyBag.GetValueWithUnits("RightDischarge", MeasurementTypes.Flow),
                propertyBag.GetValueWithUnits("TopDischarge", MeasurementTypes.Flow, double.NaN),
                propertyBag.GetValueWithUnits("BottomDischarge", MeasurementTypes.Flow, double.NaN),
                propertyBag.GetValueWithUnits("MiddleDischarge", MeasurementTypes.Flow, double.NaN),
                propertyBag.GetValueWithUnits("TotalDischarge", MeasurementTypes.Flow),
                propertyBag.GetValueWithUnits("TotalDischargeCorrected", MeasurementTypes.Flow),
                propertyBag.GetValueWithUnits("FractionMeasured", MeasurementTypes.Fraction),
                propertyBag.GetValueWithUnits("MaxDepth", MeasurementTypes.Length, double.NaN),
                propertyBag.GetValueWithUnits("MeanDepth", MeasurementTypes.Length, double.NaN),
                propertyBag.GetValueWithUnits("StartGaugeHeight", MeasurementTypes.Length, double.NaN),
                propertyBag.GetDateTime("StartGaugeHeightObservationTime", DateTime.UtcNow),
                propertyBag.GetValueWithUnits("EndGaugeHeight", MeasurementTypes.Length, double.NaN),
                propertyBag.GetDateTime("EndGaugeHeightObservationTime", DateTime.UtcNow))
        {
        }

        /// <summary>
        /// Static factory that only delegates to the PropertyBag constructor.
        /// </summary>
        public static AdcpMeasurementSummary Deserialize(PropertyBag propertyBag)
        {
            return new AdcpMeasurementSummary(propertyBag);
        }

        #endregion
    }
}
