using System;

namespace TalteVan.Globals.HardwareLibraryMappings
{
    /// <summary>
    /// Enum to specify CPU power mode on main board
    /// </summary>
    public enum MainboardCpuPowerMode
    {
        /// <summary>
        /// Minimal power mode
        /// </summary>
        Minimum,
        /// <summary>
        /// Normal performance mode
        /// </summary>
        Normal,
        /// <summary>
        /// High performance mode
        /// </summary>
        High,
        /// <summary>
        /// Maximum performance mode
        /// </summary>
        Crazy
    }
}
