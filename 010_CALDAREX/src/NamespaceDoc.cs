namespace CALDAREX
{
    /// <summary>
    /// <para>Root namespace of the C4 libraries</para>
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
