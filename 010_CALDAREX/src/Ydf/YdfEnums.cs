namespace CALDAREX.Ydf
{
    /// <summary>
    /// Codes 200 to 210 are kept for S-frame headers; SpecialCodeStart and ChildTable are the same
    /// value.
    /// </summary>
    public enum YdfFrameCode
    {
        Invalid            = 0,
        // 200-210 reserved for future use for S-Frame headers. 
        SpecialCodeStart   = 200,
        ChildTable         = 200,
        ChildTableStart    = 201,
        ChildTableEnd      = 202,
        ComplexSampleStart = 203,
        ComplexSampleEnd   = 204,

        /// <summary>
        /// S-frame codes run inclusively from 211 to 219; a range test should use SFrameFirstCode
        /// and SFrameLastCode rather than the named codes between them.
        /// </summary>
        SFrameFirstCode    = 211, //< All codes above are S-frame codes.
        SFrameStart        = 211,
        SRootSample        = 212,
        SBurstDataRows     = 213,
        SFrameLastCode     = 219, //< All codes below are S-frame codes.
    }

    public enum YdfStructureRole
    {
        Master                          = 0,
        SubSample                       = 1, 
        BurstBeforeMaster               = 2,
        BurstAfterMaster                = 3,
        ExternalSubSampleBeforeMaster   = 4,
        ExternalSubSampleAfterMaster    = 5,
    }
}
