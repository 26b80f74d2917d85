/*
 * Turns one raw instrument record of type Rs2.AdpSample into an immutable AdpSample, with every
 * value converted to the framework's base units. ParseSample is the only public entry point. It
 * builds one VerticalBeam, exactly two BottomTrack entries from bt_0 and bt_1, and exactly four
 * AdpProfile entries from adp_0 to adp_3 with their cell arrays. Each profile gets exactly four
 * beams, made by taking one beam index out of every per-cell record. The helpers keep no state, so
 * they can be called in any order and from any thread.
 */
namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp {
    using System.Collections.ObjectModel;
    using CALDAREX.Systems;
    using Rs2 = CALDAREX.Systems.Rs2;
    using CALDAREX.Ydf;
    using TalteVan.Globals;
    using TalteVan.Globals.Tools;
    using TalteVan.Units;
    using TalteVan.Units.MeasurementTypeImplementations;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents an ADP sample with one profile measurement.
    /// </summary>
    [Immutable]
    public class AdpSample {
        /// <summary>
        /// Stores the already converted values without checking them; the parser below passes two
        /// bottom tracks and four profiles.
        /// </summary>
        public AdpSample(int sampleNumber, double soundSpeed, VerticalBeam verticalBeam, 
            ReadOnlyCollection<BottomTrack> bottomTracks, ReadOnlyCollection<AdpProfile> adpProfiles) {

            this.SampleNumber = sampleNumber;
            this.SoundSpeed = soundSpeed;
            this.VerticalBeam = verticalBeam;
            this.BottomTracks = bottomTracks;
            this.AdpProfiles = adpProfiles;
        }

        /// <summary>
        /// Taken from the raw record's sampleNumber through an int cast in ParseSample.
        /// </summary>
        public int SampleNumber { get; }

        /// <summary> Specific sound speed of each sample (m/s) </summary>
        public double SoundSpeed { get; }

        /// <summary> Vertical beam returns. Contain surface location information. </summary>
        public VerticalBeam VerticalBeam { get; }

        /// <summary> Bottom track for all the beams </summary>
        public ReadOnlyCollection<BottomTrack> BottomTracks { get; }

        /// <summary> Profiles for all the beam sets </summary>
        public ReadOnlyCollection<AdpProfile> AdpProfiles { get; }
    }

    /// <summary>
    /// Before conversion, decibel values are rounded to 3 decimals, velocities to 6 and percentages
    /// to 2, so 12.34567 dB becomes 12.346.
    /// </summary>
    public static class AdpSampleProfilesParser {
        /// <summary>
        /// The order of the arrays matters: index 0 of AdpProfiles comes from adp_0/adpProfile_0,
        /// and so on up to 3. Index 0 of BottomTracks comes from bt_0.
        /// </summary>
        public static AdpSample ParseSample(Rs2.AdpSample c4Sample) {
            return new AdpSample(
                (int)c4Sample.sampleNumber,
                c4Sample.sensors.soundSpeed_mps,
                CreateVerticalBeamFromC4VerticalBeam(c4Sample.vb, c4Sample.vbProfile),
                new ReadOnlyCollection<BottomTrack>(new BottomTrack[] {
                    CreateBottomTrackFromC4BottomTrack(c4Sample.bt_0),
                    CreateBottomTrackFromC4BottomTrack(c4Sample.bt_1)
                }),
                new ReadOnlyCollection<AdpProfile>(new AdpProfile[] {
                    CreateAdpProfileC4AdpProfile(c4Sample.adp_0, c4Sample.adpProfile_0),
                    CreateAdpProfileC4AdpProfile(c4Sample.adp_1, c4Sample.adpProfile_1),
                    CreateAdpProfileC4AdpProfile(c4Sample.adp_2, c4Sample.adpProfile_2),
                    CreateAdpProfileC4AdpProfile(c4Sample.adp_3, c4Sample.adpProfile_3)
                })
            );
        }

        /// <summary>
        /// Scalar lengths go through GlobalUtilities.ToCleanDouble and then the meter unit's
        /// ConvertToBaseUnit. The contrast, strength and per-cell SNR values are rounded to 3
        /// decimals and then converted from decibels.
        /// </summary>
        private static VerticalBeam CreateVerticalBeamFromC4VerticalBeam(Rs2.AdpSample.VB c4VerticalBeam, Rs2.AdpSample.VbProfile[] c4VerticalBeamCells) {
            // The per-cell SNR collection has one entry per element of c4VerticalBeamCells, in the
            // same order.
            return new VerticalBeam(
                                (int)c4VerticalBeam.pings,
                     (int)c4VerticalBeam.goodPings,
                                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4VerticalBeam.range_m)),
                     ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(Math.Round(c4VerticalBeam.contrast_dB, 3)),
                     ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(Math.Round(c4VerticalBeam.strength_dB, 3)),
                                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4VerticalBeam.blankingDistance_m)),
                                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4VerticalBeam.pulseLength_m)),
                                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4VerticalBeam.cellSize_m)),
                     new ReadOnlyCollection<double>(
                         c4VerticalBeamCells.Select(v => ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(Math.Round(v.snr_dB, 3))).ToArray())
            );
        }

        /// <summary>
        /// The raw bottom track holds arrays, so the array overloads of ToCleanDouble and
        /// ConvertToBaseUnit are used. Each resulting collection keeps the raw per-beam order.
        /// </summary>
        private static BottomTrack CreateBottomTrackFromC4BottomTrack(Rs2.AdpSample.BT c4BottomTrack) {
            // Recovered width is rounded to 2 decimals as a percentage and then converted by the
            // percent unit, so the stored value is on the base fraction scale.
            return new BottomTrack(
                (int)c4BottomTrack.pings,
                new ReadOnlyCollection<int>(c4BottomTrack.goodPings.Select(v => (int)v).ToArray()),
                new ReadOnlyCollection<double>(((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4BottomTrack.range_m))),
                new ReadOnlyCollection<double>(((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4BottomTrack.vel_mps))),
                new ReadOnlyCollection<double>(((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4BottomTrack.velStd_mps))),
                new ReadOnlyCollection<double>(((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(c4BottomTrack.contrast_dB.Select(v => Math.Round(v, 3)).ToArray())),
                new ReadOnlyCollection<double>(((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(c4BottomTrack.strength_dB.Select(v => Math.Round(v, 3)).ToArray())),
                new ReadOnlyCollection<double>(FractionMeasurementType.PercentUnit.ConvertToBaseUnit(c4BottomTrack.recoveredWidth_pct.Select(v => Math.Round(v, 2)).ToArray()))
            );
        }

        /// <summary>
        /// Builds one profile from its header record and the cell records of the same beam set.
        /// </summary>
        private static AdpProfile CreateAdpProfileC4AdpProfile(Rs2.AdpSample.ADP c4AdpProfile, Rs2.AdpSample.AdpProfile[] c4AdpProfileCells) {
            ushort pings = c4AdpProfile.pings;
            int beamSetId;
            // A beamSetId flagged by BadValue.IsBad is replaced with -1, so later code can tell
            // that the beam set is unknown without checking the raw sentinel.
            if (!BadValue.IsBad(c4AdpProfile.beamSetId)) {
                beamSetId = c4AdpProfile.beamSetId;
            } else {
                beamSetId = -1;
            }
            // The lengths and the velocity ambiguity are cleaned and converted in the same way as
            // in the vertical beam. The beams list always has four entries, one for each index
            // from 0 to 3.
            return new AdpProfile(
                (int)pings,
                beamSetId,
                (int)c4AdpProfile.codeLength,
                (int)c4AdpProfile.codeSeparation,
                (int)c4AdpProfile.codeRepetitions,
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.blankingDistance_m)),
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.pulseLength_m)),
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.pulseLag_m)),
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.correlationLag_m)),
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.cellSize_m)),
                ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.cellStart_m)),
                ((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(GlobalUtilities.ToCleanDouble(c4AdpProfile.velAmbiguity_mps)),
                new ReadOnlyCollection<AdpProfileBeam>(
                    Enumerable.Range(0, 4).Select((ix) => CreateProfileBeamFromC4Profile(c4AdpProfileCells, ix)).ToArray())
            );
        }

        /// <summary>
        /// Reads the raw cells by beam: the raw array is indexed by cell, and each cell holds one
        /// value per beam. For beamIndex 2 with three cells, CellSnr becomes the converted
        /// c[0].snr_db[2], c[1].snr_db[2] and c[2].snr_db[2]. As a result, every beam of a profile
        /// has the same CellCount as the length of c4AdpProfileCells.
        /// </summary>
        private static AdpProfileBeam CreateProfileBeamFromC4Profile(Rs2.AdpSample.AdpProfile[] c4AdpProfileCells, int beamIndex) {
            // Each cell's snr_db, vel_mps, velStd_mps and corScore_pct must have more than
            // beamIndex entries, otherwise the array indexing throws. The correlation score is
            // rounded to 2 decimals as a percent before it is converted.
            return new AdpProfileBeam(
                new ReadOnlyCollection<double>(
                    c4AdpProfileCells.Select(c => ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(Math.Round(c.snr_db[beamIndex], 3))).ToArray()),
                
                new ReadOnlyCollection<double>(
                    c4AdpProfileCells.Select(c => ((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(Math.Round(c.vel_mps[beamIndex], 6))).ToArray()),

                new ReadOnlyCollection<double>(
                    c4AdpProfileCells.Select(c => ((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(Math.Round(c.velStd_mps[beamIndex], 6))).ToArray()),

                null,

                new ReadOnlyCollection<double>(
                    c4AdpProfileCells.Select(c => FractionMeasurementType.PercentUnit.ConvertToBaseUnit(Math.Round(c.corScore_pct[beamIndex], 2))).ToArray())
            );
        }
    }
}
