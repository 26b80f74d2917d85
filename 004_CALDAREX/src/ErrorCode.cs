namespace CALDAREX
{
    /// <summary>
    /// Codes are plain ints. Library codes are built as ErrorModule.TalrarelPlatform (0x200 = 512)
    /// plus an offset, so Ycp_ResponseTimeout = 512 + 0xF2 = 754. Several members share a value, so
    /// converting a number back to a name may return any one of them.
    /// </summary>
    public enum ErrorCode
    {
        // No error.
        NoError = 0,

        #region Common errors
        /// <summary>An input parameter is outside the valid range.</summary>
        ParameterOutOfRange     = 240,
        /// <summary>An input parameter is not valid.</summary>
        InvalidParameter        = 241,
        /// <summary>A response was not given within the given timeout.</summary>
        ResponseTimeout         = 242,
        /// <summary>There is not enough memory to complete the requested action.</summary>
        NotEnoughMemory         = 243,
        /// <summary>A file, directory, network connection, database or other resource couldn't be accessed due to permissions denied.</summary>
        AccessDenied            = 244,
        /// <summary>An operation or function call was made that is not supported by the current codebase, build or configuration.</summary>
        NotSupported            = 245,
        /// <summary>The end of the stream, file or data has been reached.</summary>
        EndOfStreamReached      = 246,
        /// <summary>An operation was canceled due to external reasons.</summary>
        Aborted                 = 247,
        #endregion

        #region YCP library errors (512-767)
        /// <summary>No error.</summary>
        Ycp_NoError = 0,
        /// <summary>Response timeout.</summary>
        Ycp_ResponseTimeout             = (int)ErrorModule.TalrarelPlatform + 0xF2,
        /// <summary>Invalid response.</summary>
        Ycp_InvalidResponse             = ((int)ErrorModule.TalrarelPlatform + 0x02),
        /// <summary>Sending a packet failed.</summary>
        Ycp_SendPacketFailed            = ((int)ErrorModule.TalrarelPlatform + 0x03),
        /// <summary>Invalid data format.</summary>
        Ycp_InvalidDataFormat           = ((int)ErrorModule.TalrarelPlatform + 0x04),
        /// <summary>Unknown command.</summary>
        Ycp_UnknownCommand              = ((int)ErrorModule.TalrarelPlatform + 0x05),

        /// <summary>Baud rate test failed.</summary>
        Ycp_BaudRateTestFailed          = ((int)ErrorModule.TalrarelPlatform + 0x06),
        /// <summary>Baud rate failed.</summary>
        Ycp_BaudRateFailed              = ((int)ErrorModule.TalrarelPlatform + 0x07),
        #endregion

        #region FLS library errors
        /// <summary>Target node did not respond</summary>
        Fls_TargetNotFound              = (int)ErrorModule.TalrarelPlatform + 0x21,
        #endregion

        #region VALVAZO library errors
        /// <summary>
        /// These Valvazo codes are literal numbers rather than module-plus-offset, so they do not move
        /// if ErrorModule values change.
        /// </summary>
        Valvazo_FailedToChangeFilePos = 561,
        Valvazo_FailedToWriteFile = 562,
        Valvazo_InvalidFilePos = 563,
        Valvazo_FailedToReadFile = 564,
        Valvazo_AbortFailed = 565,
        Valvazo_TransferCloseFailed = 566,
        Valvazo_FileWriteFailed = 567,
        Valvazo_VerifyFailed = 568,
        Valvazo_TransferTimeout = 569,
        #endregion

        #region YGS library errors
        /// <summary>The port number is not valid.</summary>
        Ygs_InvalidPort         = ((int)ErrorModule.TalrarelPlatform + 0x41),
        /// <summary>Port is already open.</summary>
        Ygs_PortAlreayOpen      = ((int)ErrorModule.TalrarelPlatform + 0x42),
        /// <summary>Invalid Handle.</summary>
        Ygs_InvalidHandle       = ((int)ErrorModule.TalrarelPlatform + 0x43),
        /// <summary>Failed to open port.</summary>
        Ygs_FailedToOpenPort    = ((int)ErrorModule.TalrarelPlatform + 0x44),
        #endregion

        #region PELDETRO library errors (593-639)
        /// <summary>A syntax error was detected.</summary>
        Peldetro_SyntaxError = (int)ErrorModule.TalrarelPlatform + 0x51,
        #endregion

        #region YDFF library errors (609-618)
        /// <summary>Failed to create file.</summary>
        /// <remarks>Value is used by both the YDFF and TALRAREL File System libraries!</remarks>
        Ydff_FailedToCreateFile = (512 + 0x60 + 0x01),

        /// <summary>Failed to read from the start of the section.</summary>
        Ydff_FailedToReadStartSection = (512 + 0x60 + 0x02),
        /// <summary>The YDFF file has an unsupported YDFF version</summary>
        Ydff_UnsupportedYdffVersion = (512 + 0x60 + 0x03),
        /// <summary>Cannot find data section</summary>
        Ydff_DataSectionNotFound = (512 + 0x60 + 0x04),
        /// <summary>Found unknown sections</summary>
        Ydff_UnknownSectionsDetected = (512 + 0x60 + 0x05),

        /// <summary>Item found in data section</summary>
        Ydff_HeaderItemInDataSection = (512 + 0x60 + 0x06),
        /// <summary>File read failed</summary>
        Ydff_FileReadFailed = (512 + 0x60 + 0x07),
        /// <summary>The sample info structure is invalid.</summary>
        Ydff_InvalidSampleInfoStructure = (512 + 0x60 + 0x08),
        /// <summary>A template or resource is invalid.</summary>
        Ydff_InvalidPeldetroResource = (512 + 0x60 + 0x09),
        /// <summary>Sample failed to load.</summary>
        Ydff_FailedToLoadSample = (512 + 0x60 + 0x0A),
        #endregion

        #region YDS library errors
        /// <summary>
        /// Literal values. Changing one changes what callers and stored logs read as this error.
        /// </summary>
        Buffer_OutOfBounds = 758,
        Buffer_StringTooLong = 624,
        Buffer_DataTypeNotSupported = 625,
        #endregion

        #region PELDETRO library errors (641-669)

        /// <summary>Buffer is read only.</summary>
        Peldetro_BufferIsReadOnly = (int)ErrorModule.TalrarelPlatform + 0x81,

        /// <summary>Name is too long.</summary>
        Peldetro_NameTooLong = (int)ErrorModule.TalrarelPlatform + 0x82,
        /// <summary>No element type specified.</summary>
        Peldetro_NoElementTypeDefined = (int)ErrorModule.TalrarelPlatform + 0x82,
        /// <summary>The specified data type does not fit in the data size.</summary>
        Peldetro_DataSizeMismatch = (int)ErrorModule.TalrarelPlatform + 0x83,

        /// <summary>Too many struct members.</summary>
        /// <remarks>The YDFF file format supports maximum 128 struct members so if you see this error code it means the PELDETRO structure you have created breaks the YDFF file format specification.</remarks>
        Peldetro_TooManyStructMembers = (int)ErrorModule.TalrarelPlatform + 0x84,
        /// <summary>Data type is not supported.</summary>
        /// <remarks>Custom data types are currently not supported.</remarks>
        Peldetro_DataTypeNotSupported = (int)ErrorModule.TalrarelPlatform + 0x85,

        /// <summary>Data not found</summary>
        Peldetro_DataNotFound = (int)ErrorModule.TalrarelPlatform + 0x86,
        /// <summary>Units are not related</summary>
        Peldetro_UnitsAreNotRelated = (int)ErrorModule.TalrarelPlatform + 0x87,
        /// <summary>Unit not found</summary>
        Peldetro_UnitNotFound = (int)ErrorModule.TalrarelPlatform + 0x88,
        /// <summary>Old buffer and new buffer data types doesn't fit in matches.</summary>
        Peldetro_TypesDontFit = (int)ErrorModule.TalrarelPlatform + 0x88 + 1,
        #endregion

        #region YSS library return codes
        /// <summary>An error has been detected before sampling is started.</summary>
        Yss_PrestartError = ((int)ErrorModule.TalrarelPlatform + 0x80) + 0x10,
        #endregion

        #region YDF liarby return codes
        /// <summary>
        /// Ydf codes start at 512 + 0xA0 = 672 and run to 677.
        /// </summary>
        Ydf_InvalidFormat = (int)ErrorModule.TalrarelPlatform + 0xA0,
        Ydf_ItemNotFound = (int)ErrorModule.TalrarelPlatform + 0xA1,
        Ydf_InvalidFrame = (int)ErrorModule.TalrarelPlatform + 0xA2,
        Ydf_IncompleteSample = (int)ErrorModule.TalrarelPlatform + 0xA3,
        Ydf_OutOfSequenceFrame = (int)ErrorModule.TalrarelPlatform + 0xA4,
        Ydf_InvalidSample = (int)ErrorModule.TalrarelPlatform + 0xA5,
        #endregion

        #region MiniPing
        /// <summary>
        /// SonPlatform is 0x100 + 0x400 = 0x500 (1280), so MiniPing_InvalidData = 1281 and
        /// MiniPing_UnsupportedVersion = 1282.
        /// </summary>
        MiniPing_InvalidData = ((int)ErrorModule.SonPlatform + 0x01),
        MiniPing_UnsupportedVersion = ((int)ErrorModule.SonPlatform + 0x02),
        #endregion
    }
}
