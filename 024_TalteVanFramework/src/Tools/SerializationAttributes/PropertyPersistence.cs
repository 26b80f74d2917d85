/*
 * Whether a property must be persisted, may be, or never is.
 */
namespace TalteVan.Framework.Tools.SerializationAttributes
{
    public enum PropertyPersistence { Required, Optional, NotPersisted }
}
