using System.Runtime.CompilerServices;

namespace CALDAREX.Collections
{
    /// <summary>
    /// Namespace documentation
    /// </summary>
    class NamespaceDoc
    {
    }
}
