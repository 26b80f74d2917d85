using System;

namespace TalteVan.Framework.Tools.SerializationAttributes
{
    /// <summary>
    /// Describes how a property is stored in a property bag: the invariant abbreviation of the
    /// unit its value is kept in (empty for a value without units), and whether it must be
    /// present, may be missing, or is never saved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyBagSerializationAttribute : Attribute
    {
        /// <summary>
        /// A required value stored in the given unit.
        /// </summary>
        public PropertyBagSerializationAttribute(string units)
        {
            Units = units;
            Persistence = PropertyPersistence.Required;
        }

        /// <summary>
        /// A value without units, persisted as given.
        /// </summary>
        public PropertyBagSerializationAttribute(PropertyPersistence persistence)
        {
            Units = string.Empty;
            Persistence = persistence;
        }

        public string Units { get; }

        public PropertyPersistence Persistence { get; }
    }
}
