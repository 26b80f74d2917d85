using System;

namespace TalteVan.Globals.Tools
{
    /// <summary>
    /// Marks a type whose instances never change after construction, so they may be shared
    /// between threads and cached without copying.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class ImmutableAttribute : Attribute
    {
    }
}
