namespace CALDAREX.SessionModel
{
    /// <summary>
    /// NamespaceDoc class provides documentation for the SessionModel namespace
    /// </summary>
    class NamespaceDoc
    {
    }
}
