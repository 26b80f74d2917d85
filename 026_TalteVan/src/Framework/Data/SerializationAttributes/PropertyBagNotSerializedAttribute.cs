using System;

namespace TalteVan.Framework.Data.SerializationAttributes
{
    /// <summary>
    /// Use the <see cref="PropertyBagNotSerializedAttribute"/> to mark any properties that should not be serialzed
    /// We should not rely entirely on this attribute, <see cref="NonSerializedAttribute"/> , 
    /// because this attribute only affects <see cref="TalteVan.Globals.Persistence.Serializer"/>, where a field might not be serialized with other serializers like <see cref="System.Runtime.Serialization.DataContractSerializer"/>
    /// Instead, it is better to use both attributes to mark data that is not serializable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyBagNotSerializedAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyBagNotSerializedAttribute() : base() { }
    }
}
