/*
 * Holds the quality thresholds used in calculations: minimum beam SNR, maximum error velocity,
 * minimum correlation score, and flags for cell screening and composite tracks. Instances are
 * fixed once built. CloneWithChanges derives a new instance with selected values replaced.
 * Serialize and the PropertyBag constructor round-trip the values under keys equal to the property
 * names.
 */
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Reports;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using PBE = TalteVan.Framework.Common.PropertyBagExtensions;

namespace TalteVan.Framework.Data
{
    // NOTE: Class has to be immutable (no property setters) as it's exposed externally
    [Immutable]
    public class CalculationThresholds : IPropertyBagSerializable
    {
        #region Constructor

        public CalculationThresholds(double minBeamSnr, double maxErrorVelocity, double minCorrelationScore, bool enableCellScreening,
            bool useCompositeTracks)
        {
            MinBeamSnr = minBeamSnr;
            MaxErrorVelocity = maxErrorVelocity;
            MinCorrelationScore = minCorrelationScore;
            EnableCellScreening = enableCellScreening;
            UseCompositeTracks = useCompositeTracks;
        }

        #endregion

        #region Properties

        [PropertyBagSerialization("dB")]
        public double MinBeamSnr { get; }

        [PropertyBagSerialization("m/s")]
        public double MaxErrorVelocity { get; }

        [PropertyBagSerialization("")]
        public double MinCorrelationScore { get; }

        public bool EnableCellScreening { get; }
        public bool UseCompositeTracks { get; }

        #endregion

        #region Sample Results

        /// <summary>
        /// Base thresholds: minimum SNR 1, error velocity and correlation score NaN, cell screening
        /// on and composite tracks off.
        /// </summary>
        public static readonly CalculationThresholds Blank = new CalculationThresholds(1, double.NaN, double.NaN, true, false);
        /// <summary>
        /// Static fields initialize in text order, so Blank must stay declared above this line.
        /// Moved below, Blank would still be null here and CloneWithChanges would throw. The passed
        /// NaN values equal Blank's own, so the result holds the same values as Blank in a separate
        /// instance.
        /// </summary>
        public static readonly CalculationThresholds DefaultNewDataCollection = Blank.CloneWithChanges(maxErrorVelocity: double.NaN, minCorrelationScore: double.NaN);

        #endregion

        #region IPropertyBagSerializable

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnits("MinBeamSnr", MeasurementTypes.Snr, MinBeamSnr);
            propertyBag.SetValueWithUnits("MaxErrorVelocity", MeasurementTypes.Speed, MaxErrorVelocity);
            propertyBag.SetValueWithUnits("MinCorrelationScore", MeasurementTypes.Fraction, MinCorrelationScore);
            propertyBag.SetBool("EnableCellScreening", EnableCellScreening);
            propertyBag.SetBool("UseCompositeTracks", UseCompositeTracks);
            return propertyBag;
        }

        /// <summary>
        /// MaxErrorVelocity and MinCorrelationScore default to NaN when absent, so older bags
        /// without them still load. The other three keys are read without a default.
        /// </summary>
        public CalculationThresholds(PropertyBag propertyBag)
            : this(
                  propertyBag.GetValueWithUnits("MinBeamSnr", MeasurementTypes.Snr),
                  propertyBag.GetValueWithUnits("MaxErrorVelocity", MeasurementTypes.Speed, double.NaN),
                  propertyBag.GetValueWithUnits("MinCorrelationScore", MeasurementTypes.Fraction, double.NaN),
                  propertyBag.GetBool("EnableCellScreening"),
                  propertyBag.GetBool("UseCompositeTracks")
                  )
        {
        }

        public static CalculationThresholds Deserialize(PropertyBag propertyBag)
        {
            return new CalculationThresholds(propertyBag);
        }

        /// <summary>
        /// A null argument keeps the current value and a non-null one replaces it. For example,
        /// CloneWithChanges(useCompositeTracks: true) copies everything else unchanged. A threshold
        /// can be set to NaN explicitly, but never cleared by passing null.
        /// </summary>
        public CalculationThresholds CloneWithChanges(
            double? minBeamSnr = null,
            double? maxErrorVelocity = null,
            double? minCorrelationScore = null,
            bool? enableCellScreening = null,
            bool? useCompositeTracks = null)
        {
            return new CalculationThresholds(
                minBeamSnr ?? MinBeamSnr,
                maxErrorVelocity ?? MaxErrorVelocity,
                minCorrelationScore ?? MinCorrelationScore,
                enableCellScreening ?? EnableCellScreening,
                useCompositeTracks ?? UseCompositeTracks
                );
        }

        #endregion
    }
}
