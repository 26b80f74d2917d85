/*
 * Holds the tunable values for the resolver as settable properties: the velocity ambiguity, the
 * profile quality limits, the unfold limit, the supplement tolerances in meters, the missing-data
 * option and the supplement strategy lists. There are three ways to fill them. The parameterless
 * constructor sets fixed defaults. The full constructor takes most values as arguments. The
 * beam-angle constructor chains to the defaults and then overrides two values. The static Default
 * instance is built through the full constructor with the same numbers as the parameterless one,
 * so both start out equal in every property.
 */
using System;

namespace SP5Resolver
{
    /// <summary>
    ///     SP5ResolverSettings: Settings for the SP5 Resolving process
    /// </summary>
    [Serializable]
    public class SP5ResolverSettings
    {
        public SP5ResolverSettings()
        {
            // The result is 10 * sin(0.4363323129985824), about 4.226, which is the same formula
            // the beam-angle constructor applies to its argument.
            SystemVelocityAmbiguity = 10d * Math.Sin(0.4363323129985824);
            MinProfileSnr = 1;
            MinProfileCorrelationScore = 10;
            MaxUnfoldCount = 2;
            MinValidBeamCellsCount = 3;
            // This one is a ratio rather than a distance: 0.95 here, against the meter values on
            // the lines below (3 mm top, 1 cm bottom, 1 mm for identical-profile alignment).
            MinSupplimentCellCoveragePercent = 0.95;
            MaxSupplementCellTopMissingDataInMeters = 3.0e-3;
            MaxSupplementCellBottomMisalignmentInMeters = 1.0e-2;
            // Zero allows no supplement cells to be missing at the default setting.
            MaxNumberOfSupplementCellsMissing = 0;
            MaxCellSizeMisalignmentForIdnticalProfilesInMeters = 1.0e-3;
            MaxProfileMisalignmentForIdnticalProfilesInMeters = 1.0e-3;
            MinValidCellCountForShallowToUseForSupplement = 2;
            MinValidBeamCellCountToUseShallowVelocityToSupplement = 2;
            MaxPC2BBCoverageAdvantage = 1.17d;
            MissingDataHandling = MissingDataHandlingOptions.Supplement;
            ScreenOnlyAtBottom = true;
            ScreenSourceSupplementProfileVelocityInPlace = true;

            // Each constructor allocates a new array, so changing one instance's list never
            // touches another instance's list.
            DynamicProfileSupplementTypes = new SupplementSubTypes[]
            {
                SupplementSubTypes.CellAdjustExtendTopAndReplaceWithin
            };
            // The HiRes list starts with the beam-based subtype and has the cell-adjust subtype
            // second, in the order written here.
            HiResProfileSupplementTypes = new SupplementSubTypes[]
            {
                SupplementSubTypes.BeamExtendTopAndFillInIfCellSizeSame,
                SupplementSubTypes.CellAdjustAndExtendTopAndFillInGaps
            };
            FirstCellToSystemMinDistance = 0f;
            LastCellToBottomMinDistance = 0f;
            // All is Fixed + Dynamic + HiRes + Shallow, which is 1 + 2 + 4 + 8 = 15, so every raw
            // profile flag is set.
            RawProfilesEnabledForResolving = RawProfileTypes.All;
            InPlaceDataInvalidation = false;
        }

        /// <summary>
        /// Copies each quality, unfold and supplement argument into its property. The strategy
        /// lists, the two minimum distances, the raw profile mask and InPlaceDataInvalidation are
        /// not taken as arguments; they get the same fixed values as in the parameterless
        /// constructor.
        /// </summary>
        public SP5ResolverSettings(double systemVelocityAmbiguity, double minProfileSnr,
            double minProfileCorrelationScore, int maxUnfoldCount, int minValidBeamCellsCount,
            //  Supplment Controls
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

            MaxProfileMisalignmentForIdnticalProfilesInMeters =
                maxProfileMisalignmentForIdnticalProfilesInMeters;
            MinValidCellCountForShallowToUseForSupplement = minValidCellCountForShallowToUseForSupplement;

            MinValidBeamCellCountToUseShallowVelocityToSupplement =
                minValidBeamCellCountToUseShallowVelocityToSupplement;
            // These are the same two lists the parameterless constructor builds, so instances from
            // either constructor start with equal strategy lists.
            DynamicProfileSupplementTypes = new SupplementSubTypes[]
            {
                SupplementSubTypes.CellAdjustExtendTopAndReplaceWithin
            };
            HiResProfileSupplementTypes = new SupplementSubTypes[]
            {
                SupplementSubTypes.BeamExtendTopAndFillInIfCellSizeSame,
                SupplementSubTypes.CellAdjustAndExtendTopAndFillInGaps
            };
            FirstCellToSystemMinDistance = 0f;
            LastCellToBottomMinDistance = 0f;
            RawProfilesEnabledForResolving = RawProfileTypes.All;
            InPlaceDataInvalidation = false;
        }

        /// <summary>
        /// Starts from the parameterless defaults. The beam angle sets the system velocity
        /// ambiguity the way the defaults do for 25 degrees (10 * sin(beam angle)), and the missing
        /// data option sets MissingDataHandling. This resolver has no window, height, clipping,
        /// flow, Q/E threshold or step stages, so those values have nothing here to set.
        /// </summary>
        public SP5ResolverSettings(double beamAngle_rad, int windowSize, double heightMeters,
            double profileClippingLimit, double flowAngleThreshold,
            double flowSpeedThreshold, double flowSpeedThresholdCated,
            double qThreshold, double qThresholdCated,
            double eThreshold, double eThresholdCated,
            double rStepMmCat, double rStepPctCat, double nStepPctCat,
            MissingDataHandlingOptions missingDataHandlingOptions)
            : this()
        {
            // This runs after this() has set every default, so it replaces the default ambiguity;
            // for example, 0.5 rad gives 10 * sin(0.5), about 4.794.
            SystemVelocityAmbiguity = 10d * Math.Sin(beamAngle_rad);
            MissingDataHandling = missingDataHandlingOptions;
        }

        /// <summary>
        /// Every constructor sets this to 10 times the sine of an angle in radians, so a negative
        /// or larger-than-pi angle yields a value outside the default's sign and size.
        /// </summary>
        public double SystemVelocityAmbiguity { get; set; }

        //  Profile Quality Controls
        public double MinProfileSnr { get; set; }

        public double MinProfileCorrelationScore { get; set; }

        //  Unfolding Controls
        public int MaxUnfoldCount { get; set; }

        //  Error Velocity keeping Controls
        public int MinValidBeamCellsCount { get; set; }

        //  Pass Pass Inter-Ping Controls (POE)
        public MissingDataHandlingOptions MissingDataHandling { get; set; }

        // PC to BB Tradeoff for choosing pings
        public double MaxPC2BBCoverageAdvantage { get; set; }
        //  Supplmental Controls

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
        /// Both constructors set this and LastCellToBottomMinDistance to 0, which places no minimum
        /// distance at the system or at the bottom.
        /// </summary>
        public double FirstCellToSystemMinDistance { get; set; }
        public double LastCellToBottomMinDistance { get; set; }
        public RawProfileTypes RawProfilesEnabledForResolving { get; set; }

        /// <summary>
        /// False in every constructor, including the Default instance.
        /// </summary>
        public bool InPlaceDataInvalidation { get; set; }

        /// <summary>
        /// Default is one static instance created when the class is first used, and its properties
        /// have public setters, so any change made through Default is seen by every later reader of
        /// it. Use new SP5ResolverSettings() to get an instance that is not shared.
        /// </summary>
        public static SP5ResolverSettings Default = new SP5ResolverSettings(10d * Math.Sin(0.4363323129985824), 1, 10, 2,
            // Cell Validity Control
            3,
            // Supplmental Controls
            1.17d,
            0.95d,
            3.0e-3,
            1.0e-2,
            1.0e-3,
            1.0e-3,
            2,
            2,
            0,
            MissingDataHandlingOptions.Supplement,
            true,
            true,
            true,
            true);

        /// <summary>
        /// Pairs two supplement subtypes as a first and a second choice. The attribute makes it
        /// serializable along with the settings class.
        /// </summary>
        [Serializable]
        public struct SupplementInfo
        {
            public SupplementSubTypes firstTry;

            public SupplementSubTypes secondTry;
        }
    }
}
