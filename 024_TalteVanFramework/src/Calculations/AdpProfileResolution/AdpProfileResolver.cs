/*
 * Turns one raw ADP sample, which carries four differently configured velocity profiles, into a
 * single unified profile. The merging itself is done by the external SP5Resolver library. The
 * constructor loads resolver settings (writing `_Sample` files of the built-in values first), then
 * reads the four beam-set system frequencies, the PC and BB frequency dividers and the beam-set-0
 * beam geometry from the session's raw configuration. `ResolveProfile` goes through
 * `ProcessAndMergeAdpProfiles`, which first estimates depth with `FindProfileDepth`, then wraps
 * each raw profile with expected velocity errors from an `SP5PerformanceModel` and passes all four
 * to `GetUnifiedProfile`. `FindProfileDepth` keeps state between calls, so results depend on the
 * order in which samples are passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using SP5Resolver;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Framework.Data.RawSample.River;
using Newtonsoft.Json;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Data;
using TalteVan.Framework.Calculations.AdpProfileResolution.Adp;
using TalteVan.Framework.Tools;
using TalteVan.Globals;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using ProfileType = TalteVan.Framework.Data.RawSample.River.ProfileType;

namespace TalteVan.Framework.Calculations.AdpProfileResolution
{
    public class AdpProfileResolver
    {
        private readonly AdpProfileResolverSettings _settings;
        /// <summary>
        /// System frequency in Hz of beam sets 0 to 3, indexed by `BeamSetId` when a performance
        /// model is built.
        /// </summary>
        private readonly int[] _f0;
        /// <summary>
        /// Frequency divider used for profiles with a positive pulse lag; `_f0DivBb` is used for
        /// all others.
        /// </summary>
        private readonly int _f0DivPc;
        private readonly int _f0DivBb;
        /// <summary>
        /// Built from the azimuths and elevations of beam set 0 only, whichever beam set a sample
        /// was measured with.
        /// </summary>
        private readonly PitchRollRangeCorrections _pitchRollRangeCorrections;

        /// <summary>
        /// Starts from `SP5ResolverSettings.Default`, is adjusted in the constructor, and is
        /// replaced as a whole if a user JSON file is read.
        /// </summary>
        private readonly SP5Resolver.SP5ResolverSettings _externalResolverSettings = SP5Resolver.SP5ResolverSettings.Default;

        /// <summary>
        /// Proofing counter, kept between 0 and `MaxDepthProofing`: it rises by one for each sample
        /// with a depth and falls by one for each sample without one.
        /// </summary>
        private int _depthProofingSampleCount;
        /// <summary>
        /// Last depth accepted by `FindProfileDepth`; it stays NaN until the first sample with a
        /// valid depth.
        /// </summary>
        private double _lastDepth = double.NaN;

        public AdpProfileResolver(AdcpSessionInfo sessionInfo)
        {
            // Divides the threshold by 100, so a value of 50 becomes 0.5.
            _externalResolverSettings.MinProfileCorrelationScore /= 100;
            _externalResolverSettings.MinSupplimentCellCoveragePercent = 0.7;
            _externalResolverSettings.MaxPC2BBCoverageAdvantage = 1.13;
            _externalResolverSettings.MaxSupplementCellBottomMisalignmentInMeters = 0.01;
            _externalResolverSettings.MaxSupplementCellTopMissingDataInMeters = 0.01;
            _externalResolverSettings.MaxNumberOfSupplementCellsMissing = 1;

            //Save currently applied settings (if file was missing we will generate a _Sample file)
            PortableIO.CreateDirectoryIfMissing(SettingsManager.SettingsFolderPath);
            var settingsPath = PortableIO.PathCombine(SettingsManager.SettingsFolderPath, "SP5ResolverSettings");
            // The `_Sample` file is rewritten on every construction with the values set above,
            // before any user file is read, so it never shows the loaded values.
            File.WriteAllText(settingsPath + "_Sample.json", JsonConvert.SerializeObject(_externalResolverSettings, Formatting.Indented));
            // A user file replaces the whole settings object, so the adjustments above do not
            // apply when it exists. A common exception while reading or parsing is swallowed, and
            // the adjusted defaults stay in use.
            if (File.Exists(settingsPath + ".json"))
            {
                try
                {
                    _externalResolverSettings = JsonConvert.DeserializeObject<SP5Resolver.SP5ResolverSettings>(
                        File.ReadAllText(settingsPath + ".json"));
                    GlobalEventLogger.AddLog("Custom SP5ResolverSettings applied from settings file");
                }
                catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
                {
                }
            }

            //Save currently applied settings (if file was missing we will generate a _Sample file)
            SettingsManager.SaveSettings(nameof(AdpProfileResolver) + "_Sample", AdpProfileResolverSettings.Default.Serialize());

            //Load settings
            var propertyBag = SettingsManager.LoadSettings(nameof(AdpProfileResolver));
            // An empty bag means no user settings and the defaults are used; an unreadable bag
            // throws `IOException`, unlike the SP5 file above, whose errors are ignored.
            if (propertyBag.IsEmpty)
            {
                _settings = AdpProfileResolverSettings.Default;
            }
            else
            {
                try
                {
                    _settings = AdpProfileResolverSettings.Deserialize(propertyBag);
                    GlobalEventLogger.AddLog("Custom AdpProfileResolverSettings applied from settings file");
                }
                catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
                {
                    throw new System.IO.IOException("Invalid settings - AdpProfileResolver", ex);
                }
            }

            SessionInfo = sessionInfo;
            var beamSetInfo = SessionInfo.RawData.GetPropertyBag("SensorConfiguration")
                .GetPropertyBag("Info").GetPropertyBag("beamSetInfo");
            // Keys "0" to "3" are formatted with the invariant culture so the lookup does not
            // depend on the current locale.
            _f0 = Enumerable.Range(0, 4).Select(ix => beamSetInfo.GetPropertyBag(ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo))
                .GetInt("systemFrequency (Hz)")).ToArray();
            var profilerCfg = SessionInfo.RawData.GetPropertyBag("SensorConfiguration").GetPropertyBag("Cfg").GetPropertyBag("profilerCfg");
            _f0DivPc = profilerCfg.GetInt("f0divPc");
            _f0DivBb = profilerCfg.GetInt("f0divBb");
            var beamSet0 = beamSetInfo.GetPropertyBag("0");
            var beamSet0BeamAzimuth = beamSet0.GetPropertyBag("beamAzimuth");
            // Four azimuths and four elevations in radians; `PitchRollRangeCorrections` throws
            // unless it gets exactly four of each.
            var beamSetInfo0Azimuths = Enumerable.Range(0, 4)
                .Select(ix => beamSet0BeamAzimuth.GetDouble(ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + " (rad)"))
                .ToArray();
            var beamSet0BeamElevation = beamSet0.GetPropertyBag("beamElevation");
            var beamSetInfo0Elevations = Enumerable.Range(0, 4)
                .Select(ix => beamSet0BeamElevation.GetDouble(ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + " (rad)"))
                .ToArray();
            _pitchRollRangeCorrections = new PitchRollRangeCorrections(beamSetInfo0Azimuths, beamSetInfo0Elevations);
        }

        public AdcpSessionInfo SessionInfo { get; }

        /// <summary>
        /// `stationaryProfileTypeLock` leaves out one input profile: PC drops the PC profile at
        /// index 1, and BB drops the BB 3-beam profile at index 3. When no unified profile results,
        /// callers still get an `AdpData` of type Invalid and four empty beams.
        /// </summary>
        public void ResolveProfile(AdpSample adpSample, out AdpData adpData, out ReadOnlyCollection<AdpProfileBeam> profileBeams, ProfileType stationaryProfileTypeLock)
        {
            var profile = ProcessAndMergeAdpProfiles(adpSample, stationaryProfileTypeLock);
            if (profile != null)
            {
                adpData = new AdpData(profile.PingCount, profile.BeamSetId, profile.CodeLength, profile.CodeSeparation,
                    profile.CodeRepetitions, profile.BlankingDistance, profile.PulseLength, profile.PulseLag,
                    profile.CorrelationLag, profile.CellSize, profile.CellStart, profile.VelocityAmbiguity,
                    ProfileTypeExtensions.FromResolverPingType(profile.PingType));
                profileBeams = new ReadOnlyCollection<AdpProfileBeam>(profile.BeamProfiles.Select(profileBeam =>
                {
                    return new AdpProfileBeam(new ReadOnlyCollection<double>(profileBeam.SNR),
                        new ReadOnlyCollection<double>(profileBeam.Velocity),
                        new ReadOnlyCollection<double>(profileBeam.VelocityStdDev),
                        new ReadOnlyCollection<double>(profileBeam.ExpectedVelocityStdErr.Select(v => double.IsInfinity(v) ? double.NaN : v).ToArray()),
                        new ReadOnlyCollection<double>(profileBeam.CorrelationScore));
                }).ToArray());
            }
            else
            {
                // Counts are zero and every physical quantity is NaN.
                adpData = new AdpData(0, 0, 0, 0, 0, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                    double.NaN, double.NaN, ProfileType.Invalid);
                profileBeams = new ReadOnlyCollection<AdpProfileBeam>(Enumerable.Range(0, 4)
                    .Select(ix => AdpProfileBeam.Empty).ToArray());
            }
        }

        /// <summary>
        /// Depth comes from the first bottom track with at least three non-NaN beam ranges, or else
        /// from the vertical beam if it had good pings. `beamDepths` is that track's full range
        /// array, NaNs included, or four NaNs when no track qualifies.
        /// </summary>
        private void FindProfileDepth(AdpSample adpSample, out double depth, out double[] beamDepths)
        {
            var bottomTrack = adpSample.BottomTracks.FirstOrDefault(bt => 3 <= bt.Range.Count(r => !double.IsNaN(r)));
            double sampleDepth = double.NaN;
            var sampleBeamDepths = Enumerable.Range(0, 4).Select(ix => double.NaN).ToArray();
            if (bottomTrack != null)
            {
                sampleBeamDepths = bottomTrack.Range.ToArray();
                var ranges = sampleBeamDepths.Where(r => !double.IsNaN(r)).ToArray();
                // With four valid ranges the second smallest is used, e.g. 4.9, 5.2, 5.3, 5.4
                // gives 5.2. With three valid ranges the smallest is used.
                if (ranges.Length >= 4)
                {
                    //Possible bug on firmware - smallest bottom track range could be wrong... So report the second smallest which we think is a better estimate
                    sampleDepth = ranges.OrderBy(v => v).Skip(1).First();
                }
                else
                {
                    sampleDepth = ranges.Min();
                }
            }
            else if (adpSample.VerticalBeam.GoodPings > 0)
            {
                sampleDepth = adpSample.VerticalBeam.Range;
            }

            //Best effort to depth proof sampleDepth
            if (double.IsNaN(sampleDepth))
            {
                _depthProofingSampleCount = Math.Max(0, _depthProofingSampleCount - 1);
                sampleDepth = _lastDepth;
            }
            else
            {
                _depthProofingSampleCount = Math.Min(_settings.MaxDepthProofing, _depthProofingSampleCount + 1);
                if (_depthProofingSampleCount < _settings.MaxDepthProofing && !double.IsNaN(_lastDepth))
                {
                    sampleDepth = _lastDepth;
                }
                else
                {
                    _lastDepth = sampleDepth;
                }
            }

            depth = sampleDepth;
            beamDepths = sampleBeamDepths;
        }

        /// <summary>
        /// Returns null unless the sample has exactly four profiles and the bottom-track range
        /// array has four entries. Profile indexes 0 to 3 map to PC 3-beam, PC, BB 4-beam and BB
        /// 3-beam in that order.
        /// </summary>
        private SP5Resolver.SP5Profile ProcessAndMergeAdpProfiles(AdpSample adpSample, ProfileType stationaryProfileTypeLock)
        {
            FindProfileDepth(adpSample, out var adpSampleDepth, out var adpSampleBeamDepths);

            if (adpSample.AdpProfiles.Count != 4 || adpSampleBeamDepths.Length != 4)
            {
                return null;
            }

            var pc3BeamSolutionProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 0,
                SP5Resolver.ProfileType.Pc3BeamSolution);
            var pc4BeamSolutionProfile = stationaryProfileTypeLock == ProfileType.PC ? null : ConstructExternalResolverProfileFromAdpProfile(adpSample, 1,
               SP5Resolver.ProfileType.PC);
            var bb4BeamSolutionProfile = ConstructExternalResolverProfileFromAdpProfile(adpSample, 2,
               SP5Resolver.ProfileType.BB4BeamSolution);
            var bb3BeamSolutionProfile = stationaryProfileTypeLock == ProfileType.BB ? null : ConstructExternalResolverProfileFromAdpProfile(adpSample, 3,
                SP5Resolver.ProfileType.BB3BeamSolution);

            // Every call passes the same settings instance that the constructor prepared.
            var sp5ResolverSettings = _externalResolverSettings;
            return SP5Resolver.SP5Resolver.GetUnifiedProfile(sp5ResolverSettings,
                adpSampleBeamDepths,
                adpSampleDepth,
                pc3BeamSolutionProfile,
                pc4BeamSolutionProfile,
                bb3BeamSolutionProfile,
                bb4BeamSolutionProfile);
        }

        /// <summary>
        /// Returns 0 for a positive pulse lag. Otherwise it returns the correlation lag, doubled
        /// when the code length is above 1 and the pulse lag is negative: pulse lag -1, code length
        /// 2 and correlation lag 0.5 give 1.0. A zero pulse lag returns the correlation lag
        /// unchanged.
        /// </summary>
        public static double GetProcessingLag(double pulseLag, double codeLength, double correlationLag)
        {
            if (pulseLag > 0) return 0;
            if (codeLength > 1)
            {
                if (pulseLag < 0)
                {
                    return 2 * correlationLag;
                }

                return correlationLag;
            }
            return correlationLag;
        }

        /// <summary>
        /// Wraps one raw profile as an `SP5Profile` at resolve level RAW and combine level
        /// Original. Each beam gets expected velocity standard deviation and standard error per
        /// cell from a performance model built with this profile's ping and code parameters.
        /// </summary>
        private SP5Resolver.SP5Profile ConstructExternalResolverProfileFromAdpProfile(AdpSample adpSample, int profileIndex, SP5Resolver.ProfileType profileType)
        {
            var adpProfile = adpSample.AdpProfiles[profileIndex];
            var processLag = GetProcessingLag(adpProfile.PulseLag, adpProfile.CodeLength, adpProfile.CorrelationLag);
            // Default frequency used when `BeamSetId` is outside 0 to 3 and `_f0` cannot be
            // indexed.
            var f0 = 3000000;
            if (0 <= adpProfile.BeamSetId && adpProfile.BeamSetId < 4)
            {
                f0 = _f0[adpProfile.BeamSetId];
            }
            var f0Div = adpProfile.PulseLag > 0 ? _f0DivPc : _f0DivBb;
            // The model always uses a fixed 25° tilt, not the elevations read from the
            // configuration.
            var cosTilt = Math.Cos(Math.PI / 180 * 25);
            var sensor = new SP5PerformanceModel(f0, f0Div, adpSample.SoundSpeed, cosTilt,
                adpProfile.Pings, adpProfile.CodeLength, adpProfile.CodeSeparation,
                adpProfile.CodeRepetitions,
                adpProfile.BlankingDistance, adpProfile.PulseLength, adpProfile.CorrelationLag,
                adpProfile.PulseLag, adpProfile.CellSize, adpProfile.CellStart, adpProfile.VelocityAmbiguity);
            return new SP5Resolver.SP5Profile(adpProfile.Pings, adpProfile.BeamSetId, adpProfile.CodeLength,
                adpProfile.CodeSeparation, adpProfile.CodeRepetitions, adpProfile.BlankingDistance, adpProfile.PulseLength,
                adpProfile.PulseLag, processLag, adpProfile.CorrelationLag, adpProfile.CellSize, adpProfile.CellStart,
                adpProfile.VelocityAmbiguity, profileType, ResolveLevel.RAW, CombineLevel.Original,
                adpProfile.Beams.Select(b =>
                {
                    // Correlation scores are converted from the base fraction unit to percent
                    // before the model call; both arrays have one entry per cell of the beam's
                    // correlation score list.
                    var velocityStdDev = b.CellCorrelationScore.Select(cs => sensor.ComputeExpectedBeamVelocitySTD(FractionMeasurementType.PercentUnit.ConvertFromBaseUnit(cs))).ToArray();
                    var velocityStdErr = b.CellCorrelationScore.Select(cs => sensor.ComputeExpectedBeamVelocitySTE(FractionMeasurementType.PercentUnit.ConvertFromBaseUnit(cs))).ToArray();
                    return new SP5Profile.BeamProfile(b.CellSnr.ToArray(), b.CellVelocity.ToArray(), b.CellVelocityStdDev.ToArray(),
                        b.CellCorrelationScore.ToArray(), velocityStdDev, velocityStdErr);
                }).ToArray());
        }

        /// <summary>
        /// Delegates to the corrections built in the constructor from the beam-set-0 geometry.
        /// </summary>
        public void ComputePitchRollCorrectedRanges(double pitchDegrees, double rollDegrees, double verticalBeamRange, IList<double> sideBeamRanges, out double correctedVerticalBeamRange, out double[] correctedSideBeamRanges)
        {
            _pitchRollRangeCorrections.ComputePitchRollCorrectedRanges(pitchDegrees, rollDegrees, verticalBeamRange, sideBeamRanges, out correctedVerticalBeamRange, out correctedSideBeamRanges);
        }
    }

    /// <summary>
    /// Settings class for ProfileResolver
    /// </summary>
    [Immutable]
    public class AdpProfileResolverSettings : IPropertyBagSerializable
    {
        #region Default

        /// <summary>
        /// With `MaxDepthProofing` 3, `FindProfileDepth` needs three samples with a valid depth in
        /// a row before it accepts a new depth.
        /// </summary>
        public static AdpProfileResolverSettings Default = new AdpProfileResolverSettings(3, 5,  1, 0.1, 2, 0.7, true, true, true, true, false);

        #endregion

        public AdpProfileResolverSettings(int maxDepthProofing, double systemVelocityAmbiguity, double minProfileSnr,
            double minProfileCorrelationScore, int maxUnfoldCount, double minProfileCoverage, bool useDataWithHoles,
            bool use3BeamSolution, bool screenProfilesFirst, bool screenOnlyAtBottom, bool interpolateUnifiedProfile)
        {
            MaxDepthProofing = maxDepthProofing;
            SystemVelocityAmbiguity = systemVelocityAmbiguity;
            MinProfileSnr = minProfileSnr;
            MinProfileCorrelationScore = minProfileCorrelationScore;
            MaxUnfoldCount = maxUnfoldCount;
            MinProfileCoverage = minProfileCoverage;
            UseDataWithHoles = useDataWithHoles;
            Use3BeamSolution = use3BeamSolution;
            ScreenProfilesFirst = screenProfilesFirst;
            ScreenOnlyAtBottom = screenOnlyAtBottom;
            InterpolateUnifiedProfile = interpolateUnifiedProfile;
        }

        /// <summary>
        /// Reads each value under the property's own name; values with units are converted through
        /// the given measurement type.
        /// </summary>
        public AdpProfileResolverSettings(PropertyBag propertyBag) : this(
            propertyBag.GetInt(nameof(MaxDepthProofing)),
            propertyBag.GetValueWithUnits(nameof(SystemVelocityAmbiguity), MeasurementTypes.Speed),
            propertyBag.GetValueWithUnits(nameof(MinProfileSnr), MeasurementTypes.Snr),
            propertyBag.GetValueWithUnits(nameof(MinProfileCorrelationScore), MeasurementTypes.Fraction),
            propertyBag.GetInt(nameof(MaxUnfoldCount)),
            propertyBag.GetValueWithUnits(nameof(MinProfileCoverage), MeasurementTypes.Fraction),
            propertyBag.GetBool(nameof(UseDataWithHoles)),
            propertyBag.GetBool(nameof(Use3BeamSolution)),
            propertyBag.GetBool(nameof(ScreenProfilesFirst)),
            propertyBag.GetBool(nameof(ScreenOnlyAtBottom)),
            propertyBag.GetBool(nameof(InterpolateUnifiedProfile)))
        {
        }

        public int MaxDepthProofing { get; }

        [Tools.SerializationAttributes.PropertyBagSerialization("m3/s")]
        public double SystemVelocityAmbiguity { get; }

        [Tools.SerializationAttributes.PropertyBagSerialization("dB")]
        public double MinProfileSnr { get; }

        [Tools.SerializationAttributes.PropertyBagSerialization("")]
        public double MinProfileCorrelationScore { get; }

        public int MaxUnfoldCount { get; }

        [Tools.SerializationAttributes.PropertyBagSerialization("")]
        public double MinProfileCoverage { get; }

        public bool UseDataWithHoles { get; }

        public bool Use3BeamSolution { get; }

        public bool ScreenProfilesFirst { get; }

        public bool ScreenOnlyAtBottom { get; }

        public bool InterpolateUnifiedProfile { get; }

        /// <summary>
        /// Writes the same keys and measurement types that the PropertyBag constructor reads, so
        /// its output can be passed back to `Deserialize`.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetInt(nameof(MaxDepthProofing), MaxDepthProofing);
            propertyBag.SetValueWithUnits(nameof(SystemVelocityAmbiguity), MeasurementTypes.Speed,
                SystemVelocityAmbiguity);
            propertyBag.SetValueWithUnits(nameof(MinProfileSnr), MeasurementTypes.Snr, MinProfileSnr);
            propertyBag.SetValueWithUnits(nameof(MinProfileCorrelationScore), MeasurementTypes.Fraction,
                MinProfileCorrelationScore);
            propertyBag.SetInt(nameof(MaxUnfoldCount), MaxUnfoldCount);
            propertyBag.SetValueWithUnits(nameof(MinProfileCoverage), MeasurementTypes.Fraction, MinProfileCoverage);
            propertyBag.SetBool(nameof(UseDataWithHoles), UseDataWithHoles);
            propertyBag.SetBool(nameof(Use3BeamSolution), Use3BeamSolution);
            propertyBag.SetBool(nameof(ScreenProfilesFirst), ScreenProfilesFirst);
            propertyBag.SetBool(nameof(ScreenOnlyAtBottom), ScreenOnlyAtBottom);
            propertyBag.SetBool(nameof(InterpolateUnifiedProfile), InterpolateUnifiedProfile);
            return propertyBag;
        }

        /// <summary>
        /// In the resolver constructor, a common exception thrown here is turned into an
        /// `IOException`.
        /// </summary>
        public static AdpProfileResolverSettings Deserialize(PropertyBag propertyBag)
        {
            return new AdpProfileResolverSettings(propertyBag);
        }
    }
}
