/*
 * Empty class in the CALDAREX.Peldetro namespace; it holds no members.
 */
namespace CALDAREX.Peldetro
{
    class NamespaceDoc
    {
    }
}
