namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Framework.Tools;
    using TalteVan.Framework.Tools.SerializationAttributes;
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using TalteVan.Units.MeasurementTypeImplementations;
    using System;

    /// <summary>
    /// Represents settings for measuring segments of
    /// the cross-section closest to a bank.
    /// </summary>
    [Immutable]
    public class Edge : IPropertyBagSerializable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="Edge"/> class.
        /// </summary>
        /// <param name="distanceToBank">Distance to edge (m)</param>
        /// <param name="edgeMethod">Edge estimate method</param>
        /// <param name="estimatedFlow">Estimated edge flow (m3/s)</param>
        /// <param name="numberOfEdgeProfiles">Number of profiles that make
        /// up one edge measurement</param>
        /// <param name="showEdgeDialog">Whether to show the edge dialog.</param>
        /// <param name="gaugeHeight">The water surface gauge height (m)</param>
        /// <param name="gaugeHeightObservationTime"> The observation time of water surface gauge height</param>
        /// <param name="userEdgeCoefficient"> User-provided edge alpha coefficient</param>
        public Edge(double distanceToBank, EdgeMethod edgeMethod, double estimatedFlow, int numberOfEdgeProfiles, bool showEdgeDialog, double gaugeHeight, DateTime gaugeHeightObservationTime, double userEdgeCoefficient)
        {
            // The constructor only stores its arguments and does no range checks, so NaN or
            // negative values pass through unchanged.
            this.DistanceToBank = distanceToBank;
            this.EdgeMethod = edgeMethod;
            this.EstimatedFlow = estimatedFlow;
            this.NumberOfEdgeProfiles = numberOfEdgeProfiles;
            this.ShowEdgeDialog = showEdgeDialog;
            this.GaugeHeight = gaugeHeight;
            this.GaugeHeightObservationTime = gaugeHeightObservationTime;
            this.UserEdgeCoefficient = userEdgeCoefficient;
        }

        /// <summary>
        /// Gets the distance to edge (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double DistanceToBank { get; }

        /// <summary>
        /// Gets the method used to estimate the edge
        /// </summary>
        public EdgeMethod EdgeMethod { get; }

        /// <summary>
        /// Gets the estimated edge flow (m3/s)
        /// </summary>
        [PropertyBagSerialization("m3/s")]
        public double EstimatedFlow { get; }

        /// <summary>
        /// Number of profiles that make up one edge measurement
        /// </summary>
        public int NumberOfEdgeProfiles { get; }

        /// <summary>
        /// Whether to show the edge dialog.
        /// </summary>
        public bool ShowEdgeDialog { get; }

        /// <summary>
        /// The water surface gauge height (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double GaugeHeight { get; }

        /// <summary>
        /// Time at observation.
        /// </summary>
        public DateTime GaugeHeightObservationTime { get; }

        /// <summary>
        /// User-provided edge alpha coefficient
        /// </summary>
        public double UserEdgeCoefficient { get; }

        /// <summary>
        /// Gets the property bag.
        /// </summary>
        /// <returns>Returns a property bag containing the object's state information.</returns>
        public PropertyBag Serialize()
        {
            // Lengths and flows are written with their measurement type so that the stored units
            // can be converted back when reading.
            var propertyBag = new PropertyBag();

            propertyBag.SetValueWithUnits(nameof(this.DistanceToBank), MeasurementTypes.Length, this.DistanceToBank);
            propertyBag.SetEnum(nameof(this.EdgeMethod), this.EdgeMethod);
            propertyBag.SetValueWithUnits(nameof(this.EstimatedFlow), MeasurementTypes.Flow, this.EstimatedFlow);
            propertyBag.SetInt(nameof(this.NumberOfEdgeProfiles), this.NumberOfEdgeProfiles);
            propertyBag.SetBool(nameof(this.ShowEdgeDialog), this.ShowEdgeDialog);
            propertyBag.SetValueWithUnits(nameof(this.GaugeHeight), MeasurementTypes.Length, this.GaugeHeight);
            propertyBag.SetDateTime(nameof(this.GaugeHeightObservationTime), this.GaugeHeightObservationTime);
            // The coefficient has no unit and is stored as a plain double.
            propertyBag.SetDouble(nameof(this.UserEdgeCoefficient), this.UserEdgeCoefficient);

            return propertyBag;
        }

        /// <summary>
        /// Blank is a mutable static field and is initialised with the time at which the type is
        /// first loaded, not the time of use; its NaN flow stands for a flow that has not been
        /// estimated.
        /// </summary>
        public static Edge Blank = new Edge(0, EdgeMethod.Slope, double.NaN, 10, true, 0, DateTime.UtcNow, FrameworkConstants.DefaultUserEdgeCoefficient);
        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public Edge(PropertyBag propertyBag)
            : this(
            propertyBag.GetValueWithUnits(nameof(Edge.DistanceToBank), MeasurementTypes.Length),
            propertyBag.GetEnum<EdgeMethod>(nameof(Edge.EdgeMethod)),
            propertyBag.GetValueWithUnits(nameof(Edge.EstimatedFlow), MeasurementTypes.Flow),
            propertyBag.GetInt(nameof(Edge.NumberOfEdgeProfiles)),
            propertyBag.GetBool(nameof(Edge.ShowEdgeDialog)),
            propertyBag.GetValueWithUnits(nameof(Edge.GaugeHeight), MeasurementTypes.Length, 0),
            propertyBag.GetDateTime(nameof(Edge.GaugeHeightObservationTime), DateTime.UtcNow),
            propertyBag.GetDouble(nameof(Edge.UserEdgeCoefficient), FrameworkConstants.DefaultUserEdgeCoefficient))
        {
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public static Edge Deserialize(PropertyBag propertyBag)
        {
            return new Edge(propertyBag);
        }

        /// <summary>
        /// Gets a clone with the specified parameters changed.
        /// </summary>
        public Edge CloneWithChanges(
            double? distanceToBank = null,
            EdgeMethod? edgeMethod = null,
            double? estimatedFlow = null,
            int? numberOfEdgeProfiles = null,
            bool? showEdgeDialog = null,
            double? gaugeHeight = null,
            DateTime? gaugeHeightObservationTime = null,
            double? userEdgeCoefficient = null)
        {
            // A null argument keeps the current value, so this method cannot be used to set a
            // property to null.
            return new Edge(
                distanceToBank ?? this.DistanceToBank,
                edgeMethod ?? this.EdgeMethod,
                estimatedFlow ?? this.EstimatedFlow,
                numberOfEdgeProfiles ?? this.NumberOfEdgeProfiles,
                showEdgeDialog ?? this.ShowEdgeDialog,
                gaugeHeight ?? this.GaugeHeight,
                gaugeHeightObservationTime ?? this.GaugeHeightObservationTime,
                userEdgeCoefficient ?? this.UserEdgeCoefficient);
        }
    }
}
