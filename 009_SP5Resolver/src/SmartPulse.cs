namespace SP5Resolver
{
    public enum PingType
    {
        Invalid = 0,
        BB = 1,
        PC = 2,
        IC = 4,
        /// <summary>
        /// PingTypeMask and PCBB are both 3, the two low bits shared by BB and PC.
        /// </summary>
        PingTypeMask = PC | BB,
        PCBB = PC | BB
    }

    public enum RawProfileTypes
    {
        None = 0,
        Fixed = 1,
        Dynamic = 2,
        HiRes = 4,
        Shallow = 8,
        /// <summary>
        /// All is 15, the union of the four single-bit flags.
        /// </summary>
        All = Fixed + Dynamic + HiRes + Shallow
    }
    public enum ResolveLevel
    {
        Invalid = 0,
        RAW = 1,
        Resolved = 2
    }

    public enum CombineLevel
    {
        Invalid = 0,
        Original = 1,
        Supplemented = 2,
        Velocity = 3
    }

    /// <summary>
    /// Each value puts a pulse type, which is 4 or higher, over a ping type in bits 0 to 1, so the
    /// two parts never overlap. For example, Fixed is 4|1 = 5 and FixedPCSupplemented is 4|3 = 7.
    /// </summary>
    public enum ProfileType
    {
        Invalid = 0,
        Fixed = (int)SmartPulseType.Fixed | (int)PingType.BB,
        FixedPCSupplemented = (int)SmartPulseType.Fixed | (int)PingType.PCBB,
        Dynamic = (int)SmartPulseType.Dynamic | (int)PingType.BB,
        DynamicPCSupplemented = (int)SmartPulseType.Dynamic | (int)PingType.PCBB,
        HiRes = (int)SmartPulseType.HiRes | (int)PingType.PC,
        Shallow = (int)SmartPulseType.Shallow | (int)PingType.PC,

        // The four beam solutions of a four-beam (RS2) ADP sample, in the order TalteVan.Framework's
        // profile resolver hands them over: 3- and 4-beam pulse coherent, 4- and 3-beam
        // broadband. The pulse part (0x20 and up) stays clear of the SmartPulse types.
        Pc3BeamSolution = 0x20 | (int)PingType.PC,
        PC = 0x24 | (int)PingType.PC,
        BB4BeamSolution = 0x28 | (int)PingType.BB,
        BB3BeamSolution = 0x2C | (int)PingType.BB
    }

    public enum SmartPulseType
    {
        Invalid = 0,
        /// <summary>
        /// HiRes at 0x0C has the same bits as Fixed|Dynamic, so compare whole values, not single
        /// bits.
        /// </summary>
        Fixed = 0x04,
        Dynamic = 0x08,
        HiRes = 0x0C,
        Shallow = 0x10,
    }

    /// <summary>
    /// The numeric values are ordinal codes, not flags.
    /// </summary>
    public enum SupplementSubTypes
    {
        None = 0,
        CellAdjustAndExtendTop = 1,
        CellAdjustAndExtendTopAndFillInGaps = 2,
        CellAdjustExtendTopAndReplaceWithin = 3,
        BeamExtendTopAndFillInIfCellSizeSame = 4
    }

    public enum MissingDataHandlingOptions
    {
        /// <summary>
        /// Zero is Invalid, so a default-initialized field never selects a real option.
        /// </summary>
        Invalid = 0,
        Drop,           //  Don't write POE and do not  include
        Supplement,     //  Self-Supplment or Over-Look-Supplment when Ping Pair otherwise
        LeaveHoles,     //  Write POE but it will have 0,0 cells with low SNR
        InterpolateAndLogOthers
    }
}
