namespace CALDAREX.Systems.River2 {
    /// <summary>
    /// Namespace for managing River2 Instruments
    /// </summary>
    class NamespaceDoc {
    }
}
