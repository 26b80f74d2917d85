namespace CALDAREX
{
    /// <summary>
    /// This list contains all big error which are placed in the upper 8 bits of a 16 bit error code.
    ///
    /// "YS_" is not used on this list to follow the TALRAREL coding conventions which says we should not prefix global
    /// definitions with YS_ but only with the module name, i.e. "PELDETRO" for the File System library.
    /// </summary>
    [System.Flags]
    public enum ErrorModule
    {
        #region Library modules
        /// <summary>Start of "library" errors.</summary>
        /// <remarks>Every new library adds a error offset to this number.</remarks>
        FirstLib = 0x100,

        /// <summary>Common errors, shared by all libraries.</summary>
        Common = FirstLib,
        /// <summary>TALRAREL Platform errors.</summary>
        TalrarelPlatform = FirstLib + 0x100,
        /// <summary>File System library errors.</summary>
        FileSystem = FirstLib + 0x200,
        /// <summary>Platform library errors.</summary>
        Platform = FirstLib + 0x300,
        /// <summary>SON Platform errors.</summary>
        SonPlatform = FirstLib + 0x400,
        /// <summary>Sensors library errors.</summary>
        Sensors = FirstLib + 0x500,

        /// <summary>End of library errors.</summary>
        LastLib = 0x7F00,

        #region Application modules (0x8000 - 0xEFFF)
        /// <summary>Start of special "application" errors.</summary>
        FirstApp = 0x8000,

        /// <summary>
        /// Application module bases fill the range from FirstApp (0x8000) up to this value. Special
        /// application codes start at FirstSpecialApp (0xF000).
        /// </summary>
        LastApp = 0xEF00,
        #endregion

        #region Special Application modules (0xF000 - 0xFF00)
        /// <summary>Start of special "application" errors.</summary>
        FirstSpecialApp = 0xF000,
        #endregion
        #endregion
    }
}
