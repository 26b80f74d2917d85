namespace TalteVan.Framework.Utilities
{
    /// <summary>
    /// This enumeration contains values for different modes of operation
    /// that the GPS unit can have.  Setting the mode to Disabled will cause
    /// the power to the GPS unit to be disabled.  This will cause the GPS to
    /// completely shut off and lose nay current GPS coordinates.  Manual mode
    /// indicates that the operator wants to manually control when the GPS data
    /// is recorded in QPower.  When in manual mode, power to the GPS unit 
    /// will be enabled but recording of GPS correctness will be controlled by 
    /// other components of QPower which are internal to QPower. AlwaysOn mode
    /// indicates that QPower should control the recording of GPS data when
    /// the GPS is in AlwaysOn mode.
    /// </summary>
    public enum GpsMode
    {
        /// <summary>
        /// Disabled is the first member and so the default value, meaning an unset GpsMode field
        /// leaves the GPS unpowered.
        /// </summary>
        Disabled,
        /// <summary>
        /// Manual keeps the unit powered, but recording is left to other components.
        /// </summary>
        Manual,
        AlwaysOn
    }
}
