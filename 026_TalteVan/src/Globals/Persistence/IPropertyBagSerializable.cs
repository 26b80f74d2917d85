namespace TalteVan.Globals.Persistence
{
    /// <summary>
    /// Represents a serializable item
    /// </summary>
    public interface IPropertyBagSerializable
    {
        /// <summary>
        /// Serializes the item to a PropertyBag
        /// </summary>
        /// <returns>The serialized PropertyBag</returns>
        PropertyBag Serialize();
    }
}
