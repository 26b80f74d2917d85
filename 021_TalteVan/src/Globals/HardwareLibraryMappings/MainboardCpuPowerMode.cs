namespace TalteVan.Globals.HardwareLibraryMappings
{
    /// <summary>
    /// Representation of available main board CPU power modes when mapping to Hydratchet
    /// The Hydratchet CPU power modes are represented as the zero based indexes of the
    /// values in this enumeration.
    /// </summary>
    public enum MainboardCpuPowerMode
    {
        /// <summary>
        /// The order matters, because Hydratchet reads each mode by its zero-based index: Minimum
        /// is 0 and Crazy is 3.
        /// </summary>
        Minimum,
        Normal,
        High,
        Crazy
    }
}
