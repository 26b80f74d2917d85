/*
 * Declares an empty internal class whose only member is a public parameterless constructor.
 */
using System.Runtime.CompilerServices;
using CALDAREX.SessionModel;

namespace CALDAREX.Systems.Rs2
{
    class NamespaceDoc
    {
        public NamespaceDoc() { }
    }
}
