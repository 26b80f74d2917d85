/*
 * Error numbering for the library. ErrorModule holds module bases and range limits, each a
 * multiple of 0x100, which leaves the low byte free for a number within a module. ErrorCode lists
 * the concrete codes as plain integers. The C4 codes follow this scheme: C4_IO_FailedToOpenPort is
 * 0x7000 + 1 = 28673, up to ComPortOpenError at 0x7000 + 7 = 28679.
 */
using System;

namespace CALDAREX
{
    /// <summary>
    /// Library modules run from 0x100 to LastLib 0x7F00, application codes from FirstApp 0x8000 to
    /// LastApp 0xEF00, and special application codes start at FirstSpecialApp 0xF000.
    /// </summary>
    [Flags]
    internal enum ErrorModule
    {
        /// <summary>
        /// FirstLib and Common share 0x100, so turning that value back into a name can give either
        /// member.
        /// </summary>
        FirstLib = 0x100,
        Common = 0x100,
        TalrarelPlatform = 0x200,
        FileSystem = 0x300,
        Platform = 0x400,
        SonPlatform = 0x500,
        Sensors = 0x600,
        /// <summary>
        /// C4 sits at 0x7000, well above the 0x100 to 0x600 run of the other library modules but
        /// still below LastLib 0x7F00.
        /// </summary>
        C4 = 0x7000,
        LastLib = 0x7F00,
        FirstApp = 0x8000,
        LastApp = 0xEF00,
        FirstSpecialApp = 0xF000,
    }

    /// <summary>
    /// Codes are grouped by module in blocks of about 16 (for example Valvazo 561 to 569, Ygs 577 to
    /// 580); a number can be looked up by its block.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// NoError is 0, which is also the value of default(ErrorCode).
        /// </summary>
        NoError = 0,
        /// <summary>
        /// The generic codes 240 to 247 lie below Common's base of 0x100.
        /// </summary>
        ParameterOutOfRange = 240,
        InvalidParameter = 241,
        ResponseTimeout = 242,
        NotEnoughMemory = 243,
        AccessDenied = 244,
        NotSupported = 245,
        EndOfStreamReached = 246,
        Aborted = 247,
        /// <summary>
        /// Ycp_ResponseTimeout is 754, outside the 514 to 519 run of the other Ycp codes, so a
        /// range test on that run does not include it.
        /// </summary>
        Ycp_ResponseTimeout = 754,
        Ycp_InvalidResponse = 514,
        Ycp_SendPacketFailed = 515,
        Ycp_InvalidDataFormat = 516,
        Ycp_UnknownCommand = 517,
        Ycp_BaudRateTestFailed = 518,
        Ycp_BaudRateFailed = 519,
        Fls_TargetNotFound = 545,
        Fls_TargetNotSupported = 546,
        Valvazo_FailedToChangeFilePos = 561,
        Valvazo_FailedToWriteFile = 562,
        Valvazo_InvalidFilePos = 563,
        Valvazo_FailedToReadFile = 564,
        Valvazo_AbortFailed = 565,
        Valvazo_TransferCloseFailed = 566,
        Valvazo_FileWriteFailed = 567,
        Valvazo_VerifyFailed = 568,
        Valvazo_TransferTimeout = 569,
        Ygs_InvalidPort = 577,
        Ygs_PortAlreayOpen = 578,
        Ygs_InvalidHandle = 579,
        Ygs_FailedToOpenPort = 580,
        Peldetro_SyntaxError = 593,
        Ydff_FailedToCreateFile = 609,
        Ydff_FailedToReadStartSection = 610,
        Ydff_UnsupportedYdffVersion = 611,
        Ydff_DataSectionNotFound = 612,
        Ydff_UnknownSectionsDetected = 613,
        Ydff_HeaderItemInDataSection = 614,
        Ydff_FileReadFailed = 615,
        Ydff_InvalidSampleInfoStructure = 616,
        Ydff_InvalidPeldetroResource = 617,
        Ydff_FailedToLoadSample = 618,
        Ydff_ItemTooBig = 619,
        Ydff_HeaderStructureMissingDefinition = 620,
        /// <summary>
        /// Buffer_OutOfBounds is 758, outside the 624 to 625 run of the other Buffer codes.
        /// </summary>
        Buffer_OutOfBounds = 758,
        Buffer_StringTooLong = 624,
        Buffer_DataTypeNotSupported = 625,
        Peldetro_BufferIsReadOnly = 641,
        /// <summary>
        /// Peldetro_NameTooLong and Peldetro_NoElementTypeDefined share 642 and cannot be told apart.
        /// </summary>
        Peldetro_NameTooLong = 642,
        Peldetro_NoElementTypeDefined = 642,
        Peldetro_DataSizeMismatch = 643,
        Peldetro_TooManyStructMembers = 644,
        Peldetro_DataTypeNotSupported = 645,
        Peldetro_DataNotFound = 646,
        Peldetro_UnitsAreNotRelated = 647,
        Peldetro_UnitNotFound = 648,
        Peldetro_TypesDontFit = 649,
        Peldetro_InvalidResourceBuffer = 650,
        Peldetro_V6NotSupported = 651,
        Yss_PrestartError = 656,
        Yss_SamplerNotReady = 657,
        Ydf_InvalidFormat = 672,
        Ydf_ItemNotFound = 673,
        Ydf_InvalidFrame = 674,
        Ydf_IncompleteSample = 675,
        Ydf_OutOfSequenceFrame = 676,
        Ydf_InvalidSample = 677,
        Ydf_InvalidEncoding = 678,
        Ydf_UnsupportedVersion = 679,
        Ydf_DecodingError = 680,
        Ydf_DecodingError_MissingPrevSample = 681,
        Ydf_InvalidDataConversion = 682,
        Ydf_FieldAlreadyOwned = 683,
        Ydf_FieldNotYdf6Compatible = 684,
        Ydf_SFrameIndexError = 685,
        Yfs_IncompleteResponse = 688,
        MiniPing_InvalidData = 1281,
        MiniPing_UnsupportedVersion = 1282,
        C4_IO_FailedToOpenPort = 28673,
        C4_YCP_PacketFilterRequiresBackgroundReader = 28674,
        C4_Connect_Timeout = 28675,
        C4_Ycp_Reader_Blocked = 28676,
        C4_NotConnected = 28677,
        C4_PortNotFound = 28678,
        ComPortOpenError = 28679,
    }
}
