namespace TalteVan.Framework.Data.Calculations
{
    /// <summary>
    /// Each probe board has one of the following engines loaded
    /// The flow tracker1 engine supports legacy probe boards,
    /// the flow tracker2 engine supports the new noise-hardened
    /// probe boards
    /// </summary>
    public enum CalculationsEngine
    {
        /// <summary>
        /// Engine selection per probe board. The member order sets the underlying values.
        /// </summary>
        FlowTracker1,
        FlowTracker2
    }
}
