namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Framework.Tools.SerializationAttributes;
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using System;

    /// <summary>
    /// Represents settings for measuring segments of
    /// the cross-section closest to a bank.
    /// </summary>
    [Immutable]
    public class EdgeConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="EdgeConfiguration"/> class.
        /// </summary>
        /// <param name="startEdge">Edge to measure first when realizing the cross-section.</param>
        /// <param name="leftBank">Settings for measuring segments of the cross section closest to the left bank.</param>
        /// <param name="rightBank">Settings for measuring segments of the cross section closest to the right bank.</param>
        public EdgeConfiguration(EdgeType startEdge, Edge leftBank, Edge rightBank)
        {
            // A null bank is not rejected here; Serialize and the indexer pass the null on.
            this.StartEdge = startEdge;
            this.LeftBank = leftBank;
            this.RightBank = rightBank;
        }

        /// <summary>
        /// Gets the edge to measure first when realizing the cross-section.
        /// </summary>
        public EdgeType StartEdge { get; }

        /// <summary>
        /// Gets the settings for measuring segments of the cross section closest to the left bank.
        /// </summary>
        public Edge LeftBank { get; }

        /// <summary>
        /// Gets the settings for measuring segments of the cross section closest to the right bank.
        /// </summary>
        public Edge RightBank { get; }

        /// <summary>
        /// Gets the edge for the specified type.
        /// </summary>
        /// <param name="edgeType">Type of edge to return.</param>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public Edge this[EdgeType edgeType] => edgeType == EdgeType.LeftBank ? this.LeftBank : this.RightBank;

        /// <summary>
        /// Gets the property bag.
        /// </summary>
        /// <returns>Returns a property bag containing the object's state information.</returns>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetEnum(nameof(this.StartEdge), this.StartEdge);
            // Each bank is nested as its own bag, using Edge.Serialize.
            propertyBag.SetSerializable(nameof(this.LeftBank), this.LeftBank);
            propertyBag.SetSerializable(nameof(this.RightBank), this.RightBank);

            return propertyBag;
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public EdgeConfiguration(PropertyBag propertyBag)
            : this(
            propertyBag.GetEnum<EdgeType>(nameof(EdgeConfiguration.StartEdge)),
            propertyBag.GetSerializable(nameof(EdgeConfiguration.LeftBank), Edge.Deserialize),
            propertyBag.GetSerializable(nameof(EdgeConfiguration.RightBank), Edge.Deserialize))
        {
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public static EdgeConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new EdgeConfiguration(propertyBag);
        }

        /// <summary>
        /// Gets a clone with the specified parameters changed.
        /// </summary>
        public EdgeConfiguration CloneWithChanges(
            EdgeType? startEdge = null,
            Edge leftBank = null,
            Edge rightBank = null)
        {
            // A null bank argument keeps the existing bank, so this method cannot clear a bank.
            return new EdgeConfiguration(
                startEdge ?? this.StartEdge,
                leftBank ?? this.LeftBank,
                rightBank ?? this.RightBank);
        }

        /// <summary>
        /// Both banks share the same Edge.Blank instance, which is only correct because Edge is
        /// immutable.
        /// </summary>
        public static readonly EdgeConfiguration Blank = new EdgeConfiguration(EdgeType.LeftBank, Edge.Blank, Edge.Blank);
    }
}
