namespace Talrarel.Globals.Persistence
{
    /// <summary>
    /// An object that saves its state into a PropertyBag. It is rebuilt from that bag by a
    /// constructor taking a PropertyBag parameter named serializationInfo.
    /// </summary>
    public interface IPropertyBagSerializable
    {
        PropertyBag Serialize();
    }
}
