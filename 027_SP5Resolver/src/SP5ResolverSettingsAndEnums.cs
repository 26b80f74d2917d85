/*
 * Holds the tuning values for an SP5 resolver and the enums that describe ping, pulse and profile
 * kinds. SP5ResolverSettings stores thresholds passed to its constructor in settable properties,
 * and the static Default instance supplies one fixed set of them. PingType and SmartPulseType use
 * separate bit ranges, and ProfileType values are built by adding the two, so one number carries
 * both.
 */
using System;

namespace SP5Resolver
{
    public class SP5ResolverSettings
    {
        /// <summary>
        /// canSupplementProfileTop and canSupplementProfileWithin are accepted here but assigned to
        /// no property.
        /// </summary>
        public SP5ResolverSettings(
            double systemVelocityAmbiguity,
            double minProfileSnr,
            double minProfileCorrelationScore,
            int maxUnfoldCount,
            int minValidBeamCellsCount,
            double maxPC2BBCoverageAdvantage,
            double minSupplimentCellCoveragePercent,
            double maxSupplementCellTopMissingDataInMeters,
            double maxSupplementCellBottomMisalignmentInMeters,
            double maxCellSizeMisalignmentForIdnticalProfilesInMeters,
            double maxProfileMisalignmentForIdnticalProfilesInMeters,
            double minValidCellCountForShallowToUseForSupplement,
            double minValidBeamCellCountToUseShallowVelocityToSupplement,
            double maxNumberOfSupplementCellsMissing,
            MissingDataHandlingOptions missingDataHandling,
            bool screenOnlyAtBottom,
            bool screenSourceSupplementProfileVelocityInPlace,
            bool canSupplementProfileTop,
            bool canSupplementProfileWithin)
        {
            SystemVelocityAmbiguity = systemVelocityAmbiguity;
            MinProfileSnr = minProfileSnr;
            MinProfileCorrelationScore = minProfileCorrelationScore;
            MaxUnfoldCount = maxUnfoldCount;
            MissingDataHandling = missingDataHandling;
            ScreenOnlyAtBottom = screenOnlyAtBottom;
            ScreenSourceSupplementProfileVelocityInPlace = screenSourceSupplementProfileVelocityInPlace;
            MinValidBeamCellsCount = minValidBeamCellsCount;
            MinSupplimentCellCoveragePercent = minSupplimentCellCoveragePercent;
            MaxSupplementCellTopMissingDataInMeters = maxSupplementCellTopMissingDataInMeters;
            MaxSupplementCellBottomMisalignmentInMeters = maxSupplementCellBottomMisalignmentInMeters;
            MaxNumberOfSupplementCellsMissing = maxNumberOfSupplementCellsMissing;
            MaxPC2BBCoverageAdvantage = maxPC2BBCoverageAdvantage;
            MaxCellSizeMisalignmentForIdnticalProfilesInMeters = maxCellSizeMisalignmentForIdnticalProfilesInMeters;
            MaxProfileMisalignmentForIdnticalProfilesInMeters = maxProfileMisalignmentForIdnticalProfilesInMeters;
            MinValidCellCountForShallowToUseForSupplement = minValidCellCountForShallowToUseForSupplement;
            MinValidBeamCellCountToUseShallowVelocityToSupplement = minValidBeamCellCountToUseShallowVelocityToSupplement;

            // Both supplement-type arrays are set here whatever arguments are passed; each new
            // instance gets its own arrays, which callers can replace through the setters.
            DynamicProfileSupplementTypes = new SupplementSubTypes[] { SupplementSubTypes.CellAdjustExtendTopAndReplaceWithin };
            HiResProfileSupplementTypes = new SupplementSubTypes[] { SupplementSubTypes.BeamExtendTopAndFillInIfCellSizeSame, SupplementSubTypes.CellAdjustAndExtendTopAndFillInGaps };
        }

        public double SystemVelocityAmbiguity { get; set; }
        public double MinProfileSnr { get; set; }
        public double MinProfileCorrelationScore { get; set; }
        public int MaxUnfoldCount { get; set; }
        public int MinValidBeamCellsCount { get; set; }
        public MissingDataHandlingOptions MissingDataHandling { get; set; }

        public double MaxPC2BBCoverageAdvantage { get; set; }
        public double MinSupplimentCellCoveragePercent { get; set; }
        public double MaxSupplementCellTopMissingDataInMeters { get; set; }
        public double MaxSupplementCellBottomMisalignmentInMeters { get; set; }
        public double MaxNumberOfSupplementCellsMissing { get; set; }
        public double MaxCellSizeMisalignmentForIdnticalProfilesInMeters { get; set; }
        public double MaxProfileMisalignmentForIdnticalProfilesInMeters { get; set; }
        public double MinValidCellCountForShallowToUseForSupplement { get; set; }
        public double MinValidBeamCellCountToUseShallowVelocityToSupplement { get; set; }
        public bool ScreenOnlyAtBottom { get; set; }
        public bool ScreenSourceSupplementProfileVelocityInPlace { get; set; }

        public SupplementSubTypes[] DynamicProfileSupplementTypes { get; set; }
        public SupplementSubTypes[] HiResProfileSupplementTypes { get; set; }

        /// <summary>
        /// Default is one shared, mutable instance, so a change to any of its properties is seen by
        /// every caller that reads Default. Arguments are positional: unfold count 2, valid beam
        /// cells 3, coverage advantage 1.17, coverage percent 0.95, then 0.003, 0.01, 0.001 and
        /// 0.001 for the four ...InMeters values, 2 and 2 for the two shallow thresholds, and 0 for
        /// MaxNumberOfSupplementCellsMissing.
        /// </summary>
        public static SP5ResolverSettings Default = new SP5ResolverSettings(10 * Math.Sin(25 * Math.PI / 180), 1.0, 10, 2, 3, 1.17, .95, 3.0 / 1000, 1.0 / 100, 1.0 / 1000, 1.0 / 1000, 2, 2, 0, MissingDataHandlingOptions.Supplement, screenOnlyAtBottom: true, screenSourceSupplementProfileVelocityInPlace: true, canSupplementProfileTop: true, canSupplementProfileWithin: true);

        /// <summary>
        /// Both fields start as SupplementSubTypes.None, the zero value, until assigned.
        /// </summary>
        public struct SupplementInfo
        {
            public SupplementSubTypes firstTry;
            public SupplementSubTypes secondTry;
        }
    }

    public enum CombineLevel { Invalid, Original, Supplemented }
    /// <summary>
    /// Invalid is the zero value, so an unassigned MissingDataHandlingOptions field reads as
    /// Invalid rather than any handling mode.
    /// </summary>
    public enum MissingDataHandlingOptions { Invalid, Drop, Supplement, LeaveHoles }
    /// <summary>
    /// BB and PC take the low two bits, PCBB is their union (1 | 2 = 3), and PingTypeMask keeps
    /// only those bits; IC (4) lies outside the mask, so 4 &amp; 3 gives 0.
    /// </summary>
    public enum PingType { Invalid, BB = 0x01, PC = 0x02, IC = 0x04, PCBB = 0x03, PingTypeMask = 0x03 };
    /// <summary>
    /// Each value is a SmartPulseType plus low ping bits, e.g. HiRes = 12 + 2 = 14; 14 &amp;
    /// PingTypeMask gives 2 (PC) and 14 &amp; ~3 gives 12 (HiRes). The PCSupplemented values add 3,
    /// the PCBB bits.
    /// </summary>
    public enum ProfileType { Invalid, Fixed = (int)SmartPulseType.Fixed + 0x1, FixedPCSupplemented = (int)SmartPulseType.Fixed + 0x3, Dynamic = (int)SmartPulseType.Dynamic + 1, DynamicPCSupplemented = (int)SmartPulseType.Dynamic + 0x3, HiRes = (int)SmartPulseType.HiRes + 0x2, Shallow = (int)SmartPulseType.Shallow + 0x2 };
    public enum ResolveLevel { Invalid, RAW, Resolved };
    /// <summary>
    /// Every value is a multiple of 4, which leaves the two low bits free for the PingType bits
    /// added in ProfileType; a new value that is not a multiple of 4 would make that split
    /// ambiguous.
    /// </summary>
    public enum SmartPulseType { Invalid, Fixed = 4, Dynamic = 8, HiRes = 12, Shallow = 16 }
    public enum SupplementSubTypes { None, CellAdjustAndExtendTop, CellAdjustAndExtendTopAndFillInGaps, CellAdjustExtendTopAndReplaceWithin, BeamExtendTopAndFillInIfCellSizeSame }
}
