/*
 * Merges up to four velocity profiles of one ensemble into a single profile picked by coverage.
 * GetUnifiedProfile deep-copies and screens each input. GetNonInterpolatedUnifiedProfile then
 * unfolds the dynamic profile against the fixed one, drops or supplements profiles according to
 * the missing-data option, and ranks the candidates by good coverage down to the cutoff depth.
 * Unfolding works per beam: the reference beam's valid span is gap-filled, smoothed, and each
 * target cell is shifted by whole ambiguity intervals toward the matching reference value.
 * Supplementing resamples a source profile onto the destination's cell grid by coverage-weighted
 * averaging, then merges rows by sub-type strategies tried in settings order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SP5Resolver
{
    /// <summary>
    /// Holds no state of its own: GetUnifiedProfile is the only public method, and profiles and
    /// settings travel as arguments between the private static helpers.
    /// </summary>
    public class SP5Resolver
    {
        public static SP5Profile GetUnifiedProfile(SP5ResolverSettings resolverSettings, double[] beamDepth, double depth
            , SP5Profile profileFixed, SP5Profile profileDynamic, SP5Profile profileHiRes, SP5Profile profileShallow)
        {
            // The order is positional: indices 0 to 3 are handed to
            // GetNonInterpolatedUnifiedProfile as fixed, dynamic, high-res and shallow, so
            // reordering this array swaps their roles.
            var profiles = new SP5Profile[] { profileFixed, profileDynamic, profileHiRes, profileShallow };

            for (int i = 0; i < profiles.Length; ++i)
            {
                SP5Profile profile = profiles[i];
                // Deep copying means the screening and the later in-place edits, such as setting
                // ResolveLevel or invalidating beams, work on copies rather than the caller's
                // objects; a null input is replaced by the shared empty profile.
                profile = (profile == null) ? SP5Profile.emptyProfile : profile.DeepCopy();
                profiles[i] = profile;
                // Each profile is stamped with the same cutoff depth, per-beam cutoff and minimum
                // valid beam count before screening runs on it.
                profile.BeamCutofDepth = beamDepth;
                profile.CutofDepth = depth;
                profile.MinNumberOfValidBeamCells = resolverSettings.MinValidBeamCellsCount;

                ScreenRawProfile(resolverSettings, depth, profile);
            }

            // The result can be null when no candidate has positive good coverage down to depth.
            return GetNonInterpolatedUnifiedProfile(resolverSettings, depth, profiles[0], profiles[1], profiles[2], profiles[3]);
        }

        private static SP5Profile GetNonInterpolatedUnifiedProfile(SP5ResolverSettings resolverSettings, double depth
            , SP5Profile profileFixed, SP5Profile profileDynamic, SP5Profile profileHiRes, SP5Profile profileShallow)
        {
            // The fixed profile is the unfolding reference and is taken as resolved as it is; it
            // is edited in place, which GetUnifiedProfile allows because it passes copies.
            var fixedPR = profileFixed;
            fixedPR.ResolveLevel = ResolveLevel.Resolved;
            var dynamicBT = SP5Profile.emptyProfile;

            // A dynamic profile whose ambiguity already reaches the system ambiguity needs no
            // unfolding and is used directly.
            if (profileDynamic.VelocityAmbiguity >= resolverSettings.SystemVelocityAmbiguity)
            {
                dynamicBT = profileDynamic;
                dynamicBT.ResolveLevel = ResolveLevel.Resolved;
            }
            else
            {
                // Otherwise the dynamic velocities are unfolded against the fixed profile into a
                // new profile object, which is screened again; ResolveProfile returns the empty
                // profile when the beam counts do not pair up.
                dynamicBT = ResolveProfile(resolverSettings, fixedPR, profileDynamic);
                ScreenRawProfile(resolverSettings, depth, dynamicBT);
            }

            var shallowBB = profileShallow;
            shallowBB.ResolveLevel = ResolveLevel.Resolved;

            // Shallow filter to fixed and dynamic
            for (int i = 0; i < shallowBB.NumberOfBeams; ++i)
            {
                // Shallow beams with fewer valid cells than this threshold are passed to
                // InvalidateBeamVelocity before the shallow profile serves as a supplement source.
                if (shallowBB.BeamProfiles[i].NumberOfValidCells < resolverSettings.MinValidBeamCellCountToUseShallowVelocityToSupplement)
                {
                    shallowBB.InvalidateBeamVelocity(i);
                }
            }

            var hiResPD = profileHiRes ?? SP5Profile.emptyProfile;
            hiResPD.ResolveLevel = ResolveLevel.Resolved;

            // Missing-data handling for the high-res profile runs only when it has at least one
            // valid cell above bottom; Invalid and LeaveHoles leave it as it is.
            if (hiResPD.NumberOfValidCellsAboveBottom > 0)
            {
                switch (resolverSettings.MissingDataHandling)
                {
                    case MissingDataHandlingOptions.Invalid:
                    case MissingDataHandlingOptions.LeaveHoles:
                        break;

                    case MissingDataHandlingOptions.Drop:
                        // Drop rejects a profile with any interior hole: the valid count must
                        // equal the span from first to last valid cell. For example, first 2 and
                        // last 9 give a span of 8, so 7 valid cells means a gap and the profile is
                        // nulled. A null candidate later gets zero coverage.
                        if (hiResPD.NumberOfValidCellsAboveBottom != ((hiResPD.LastValidCellIndex - hiResPD.FirstValidCellIndex) + 1))
                        {
                            hiResPD = null; // drop profile
                        }
                        break;

                    case MissingDataHandlingOptions.Supplement:
                        // Supplementing needs a shallow profile with at least the configured
                        // number of valid cells above bottom; otherwise the high-res profile stays
                        // as it is.
                        if ((shallowBB != null) && (shallowBB.NumberOfValidCellsAboveBottom >= resolverSettings.MinValidCellCountForShallowToUseForSupplement))
                        {
                            hiResPD = SupplementProfile(resolverSettings, resolverSettings.HiResProfileSupplementTypes, shallowBB, hiResPD);
                            // The supplemented result is a new profile with added cells, so it
                            // goes through the same screening as the raw inputs.
                            ScreenRawProfile(resolverSettings, depth, hiResPD);
                        }
                        break;
                }
            }

            if (shallowBB.NumberOfValidCellsAboveBottom > 0)
            {
                switch (resolverSettings.MissingDataHandling)
                {
                    case MissingDataHandlingOptions.Invalid:
                    case MissingDataHandlingOptions.Supplement:
                    case MissingDataHandlingOptions.LeaveHoles:
                        break;

                    case MissingDataHandlingOptions.Drop:
                        // Same hole test as for the high-res profile; the shallow profile is never
                        // itself supplemented, so Supplement does nothing to it here.
                        if (shallowBB.NumberOfValidCellsAboveBottom != ((shallowBB.LastValidCellIndex - shallowBB.FirstValidCellIndex) + 1))
                        {
                            shallowBB = null; // drop profile
                        }
                        break;
                }
            }

            // The dynamic profile follows the high-res rules: Drop may null it, and Supplement
            // merges shallow data into it using the dynamic sub-type list.
            if (dynamicBT.NumberOfValidCellsAboveBottom > 0)
            {
                switch (resolverSettings.MissingDataHandling)
                {
                    case MissingDataHandlingOptions.Invalid:
                    case MissingDataHandlingOptions.LeaveHoles:
                        break;

                    case MissingDataHandlingOptions.Drop:
                        if (dynamicBT.NumberOfValidCellsAboveBottom != ((dynamicBT.LastValidCellIndex - dynamicBT.FirstValidCellIndex) + 1))
                        {
                            dynamicBT = null; // drop profile
                        }
                        break;

                    case MissingDataHandlingOptions.Supplement:
                        if ((shallowBB != null) && (shallowBB.NumberOfValidCellsAboveBottom >= resolverSettings.MinValidCellCountForShallowToUseForSupplement))
                        {
                            dynamicBT = SupplementProfile(resolverSettings, resolverSettings.DynamicProfileSupplementTypes, shallowBB, dynamicBT);
                            ScreenRawProfile(resolverSettings, depth, dynamicBT);
                        }
                        break;
                }
            }

            // This runs after both supplement steps, which copy shallow cell values into new
            // arrays. Whatever it changes on the shallow profile therefore affects only the
            // coverage ranking and the shallow profile if it is returned.
            shallowBB?.ValidateAllVelocities();

            // Find the profile that has the most coverage down to the given depth
            var profile_MaxCoverage = (SP5Profile)null;

            // Coverage is measured from depth 0 to the cutoff; a null or invalid candidate gets
            // the shared zero coverage, and a NaN depth lets coverage run to each profile's last
            // cell.
            CoverageInfo coverage_PC = ComputeCoverage(profileFixed, 0, depth);
            CoverageInfo coverage_PD = ComputeCoverage(dynamicBT, 0, depth);
            CoverageInfo coverage_BB = ComputeCoverage(shallowBB, 0, depth);
            CoverageInfo coverage_BR = ComputeCoverage(hiResPD, 0, depth);

            // Ranking uses goodCoverageInM, good cells times each profile's own cell size, so
            // profiles with different cell sizes are compared in meters.
            double nCoverageBestInCells__PC = coverage_PC.goodCoverageInM;
            double nCoverageBestInCells__PD = coverage_PD.goodCoverageInM;
            double nCoverageBestInCells__BB = coverage_BB.goodCoverageInM;
            double nCoverageBestInCells__BR = coverage_BR.goodCoverageInM;

            // The dynamic profile wins only with a clear margin over both shallow and high-res.
            // For example, with MaxPC2BBCoverageAdvantage 1.5, shallow at 10 m and high-res at 8
            // m, dynamic needs more than 15 m, so 16 m qualifies.
            if (nCoverageBestInCells__PD > 0 &&
                nCoverageBestInCells__PD > resolverSettings.MaxPC2BBCoverageAdvantage * nCoverageBestInCells__BB &&
                nCoverageBestInCells__PD > resolverSettings.MaxPC2BBCoverageAdvantage * nCoverageBestInCells__BR)
            {
                profile_MaxCoverage = dynamicBT;
            }

            // Fixed is de-emphasized; we prefer a good profile before using it
            if (profile_MaxCoverage == null)
            {
                // High-res is next, but only when it strictly beats shallow; a tie goes to
                // shallow.
                if (nCoverageBestInCells__BR > 0 && nCoverageBestInCells__BR > nCoverageBestInCells__BB)
                {
                    profile_MaxCoverage = hiResPD;
                }
                else if (nCoverageBestInCells__BB > 0)
                {
                    profile_MaxCoverage = shallowBB;
                }
            }

            if (profile_MaxCoverage == null)
            {
                // The fixed profile is the last resort; if it also has no good coverage, null is
                // returned.
                if (nCoverageBestInCells__PC > 0)
                {
                    profile_MaxCoverage = fixedPR;
                }
            }

            return profile_MaxCoverage;
        }


        /// <summary>
        /// Screens cell validity in place by SNR and correlation score thresholds from the
        /// settings; null, cell-less or beam-less profiles are left unchanged.
        /// </summary>
        private static void ScreenRawProfile(SP5ResolverSettings resolverSettings, double depth, SP5Profile profile)
        {
            int nNumberOfCells = (profile != null) ? profile.NumberOfCells : 0;
            int nNumberOfBeams = (profile != null) ? profile.NumberOfBeams : 0;

            if (nNumberOfCells <= 0 || nNumberOfBeams <= 0) return;

            // A NaN depth means no bottom is known, so every cell is in range; otherwise only the
            // cells above bottom are considered.
            int nCellsAboveBottom = double.IsNaN(depth) ? nNumberOfCells : profile.NumberOfCellsAboveBottom;

            if (nCellsAboveBottom < 1) return;

            if (resolverSettings.ScreenOnlyAtBottom)
            {
                // Bottom-only mode walks upward from the deepest in-range cell and stops at the
                // first cell still valid after both filters. For example, with 10 cells where
                // cells 9 and 8 fail and cell 7 passes, cells 0 to 6 are never tested.
                for (int i = nCellsAboveBottom; i > 0; --i)
                {
                    profile.FilterCellBySNR(i - 1, resolverSettings.MinProfileSnr, false);
                    profile.FilterCellByCorrelationScore(i - 1, resolverSettings.MinProfileCorrelationScore, false);

                    if (profile.IsCellValid(i - 1)) break;
                }
            }
            else
            {
                // Otherwise both thresholds are applied across the whole profile.
                profile.FilterBySNR(resolverSettings.MinProfileSnr, false);
                profile.FilterByCorrelationScore(resolverSettings.MinProfileCorrelationScore, false);
            }
        }

        /// <summary>
        /// Unfolds every beam of profileToResolve against the beam with the same index in
        /// profileResolved, and wraps the results in a new profile.
        /// </summary>
        private static SP5Profile ResolveProfile(
            SP5ResolverSettings resolverSettings, SP5Profile profileResolved, SP5Profile profileToResolve)
        {
            List<SP5Profile.BeamProfile> beams = new List<SP5Profile.BeamProfile>();

            // Beams are paired by index, so the reference needs at least as many beams as the
            // target; an empty target yields the empty profile too.
            if (profileToResolve.NumberOfBeams <= 0 || profileResolved.NumberOfBeams < profileToResolve.NumberOfBeams)
            {
                return SP5Profile.emptyProfile;
            }

            for (int i = 0; i < profileToResolve.NumberOfBeams; ++i)
            {
                beams.Add(ResolveBeamProfile(resolverSettings, profileResolved, profileToResolve, i));
            }

            // Metadata comes from the target, except the velocity ambiguity, which is taken from
            // the reference because the unfolded velocities now follow its range.
            return new SP5Profile(pingCount: profileToResolve.PingCount,
                                  beamSetId: profileToResolve.BeamSetId,
                                  codeLength: profileToResolve.CodeLength,
                                  codeSeparation: profileToResolve.CodeSeparation,
                                  codeRepetitions: profileToResolve.CodeRepetitions,
                                  blankingDistance: profileToResolve.BlankingDistance,
                                  pulseLength: profileToResolve.PulseLength,
                                  pulseLag: profileToResolve.PulseLag,
                                  processingLag: profileToResolve.ProcessingLag,
                                  correlationLag: profileToResolve.CorrelationLag,
                                  cellSize: profileToResolve.CellSize,
                                  cellStart: profileToResolve.CellStart,
                                  velocityAmbiguity: profileResolved.VelocityAmbiguity,
                                  cutoffDepth: profileToResolve.CutofDepth,
                                  beamCutofDepth: profileToResolve.BeamCutofDepth,
                                  minNumberOfValidBeamCells: profileToResolve.MinNumberOfValidBeamCells,
                                  profileType: profileToResolve.ProfileType,
                                  resolveLevel: ResolveLevel.Resolved,
                                  combineType: profileToResolve.CombineType,
                                  beamProfiles: beams.ToArray());
        }


        /// <summary>
        /// Smooths with a symmetric seven-tap kernel whose weights sum to 1, so a constant series
        /// passes unchanged; it returns a new array and leaves the input intact.
        /// </summary>
        private static double[] ApplyGaussFilter(double[] cells)
        {
            var resultArr = cells.ToArray();
            var masks = new double[] { 0.0044, 0.054, 0.2421, 0.399, 0.2421, 0.054, 0.0044 };

            var masksLen = masks.Length;
            // masksMid is 3, so tap j reads cell i + j - 3.
            var masksMid = masksLen / 2;
            var cellsCount = cells.Length;

            for (int i = 0; i < cellsCount; i++)
            {
                double sum = 0;

                for (int j = 0; j < masksLen; j++)
                {
                    // Taps falling outside the array reuse the nearest end value; for example, at
                    // i = 0 the taps j = 0 to 2 all read cells[0]. An empty input gives an empty
                    // result.
                    if (i + j - masksMid < 0)
                    {
                        sum += (masks[j] * cells[0]);
                    }
                    else if (i + j - masksMid > cellsCount - 1)
                    {
                        sum += (masks[j] * cells[cellsCount - 1]);
                    }
                    else
                    {
                        sum += (masks[j] * cells[i + j - masksMid]);
                    }
                }

                resultArr[i] = sum;
            }

            return resultArr;
        }

        /// <summary>
        /// Unfolds one beam. The reference's gap-filled valid span is checked and smoothed, each
        /// target cell is matched by depth to the nearest reference cell, and the target velocity
        /// is moved by whole ambiguity intervals to lie closest to that reference value.
        /// </summary>
        private static SP5Profile.BeamProfile ResolveBeamProfile(
            SP5ResolverSettings resolverSettings, SP5Profile profileResolved, SP5Profile profileToResolve, int beamIdx)
        {
            var resolvedBeamDataArr = InterpolateFilteredBeamVelocityProfile(profileResolved.BeamProfiles[beamIdx]);

            // A reference beam with no valid cells cannot guide unfolding, so the target beam
            // comes back with bad velocities.
            if (resolvedBeamDataArr.Length == 0)
            {
                return profileToResolve.BeamProfiles[beamIdx].CreateBadVelocityBeamProfile();
            }

            double avgFilteredResolvedVel = Math.Abs(resolvedBeamDataArr.Sum() / resolvedBeamDataArr.Length);
            double DAMVel = profileToResolve.VelocityAmbiguity / 2; // DAMVel - Dst Ambiguity/2

            // The reference mean speed must be reachable within MaxUnfoldCount wraps. For example,
            // ambiguity 2 gives DAMVel 1, and MaxUnfoldCount 2 sets the limit at 5, so a mean of
            // 5.5 yields a bad-velocity beam.
            if (avgFilteredResolvedVel > (2 * resolverSettings.MaxUnfoldCount + 1) * DAMVel)
            {
                return profileToResolve.BeamProfiles[beamIdx].CreateBadVelocityBeamProfile();
            }

            // overwrite velocity profile with resolved (unfolded) values
            if (profileToResolve.NumberOfCells <= 0)
            {
                // A target with no cells yields the shared empty beam; this test comes after the
                // two checks above, which can still return a bad-velocity beam first.
                return SP5Profile.BeamProfile.emptyBeamProfile;
            }

            var filteredResolvedBeamDataArr = ApplyGaussFilter(resolvedBeamDataArr);
            var srcFirstValidCellIdx = profileResolved.BeamProfiles[beamIdx].FirstValidCellIdx;
            // srcValidCount equals the length of the interpolated array, so indices clamped to it
            // below stay inside the filtered array.
            var srcValidCount = profileResolved.BeamProfiles[beamIdx].LastValidCellIdx - srcFirstValidCellIdx + 1;
            // The absolute depth of the center of the reference's first valid cell is the origin
            // for mapping target cells.
            double srcFirstValidCellCenterAbs = profileResolved.CellStart + profileResolved.CellSize * srcFirstValidCellIdx + profileResolved.CellSize / 2;
            var dstVelArr = profileToResolve.BeamProfiles[beamIdx].Velocity.ToArray();

            for (int i = 0, imax = profileToResolve.NumberOfCells; i < imax; ++i)
            {
                // Converts a target cell center into a fractional reference index from that
                // origin. For example, reference start 0.5, size 1 and first valid cell 2 give an
                // origin of 3.0; target start 1.0, size 0.5, cell 4 has center 3.25 and maps to
                // 0.25.
                double adjustedDstCellIdx = ((profileToResolve.CellStart + i * profileToResolve.CellSize + profileToResolve.CellSize / 2) - srcFirstValidCellCenterAbs)
                                            / profileResolved.CellSize;

                // Target cells above or below the reference span are clamped to its first or last
                // value rather than skipped, so every target cell is unfolded.
                if (adjustedDstCellIdx < 0)
                {
                    adjustedDstCellIdx = 0;
                }

                if (adjustedDstCellIdx > srcValidCount - 1)
                {
                    adjustedDstCellIdx = srcValidCount - 1;
                }

                // Math.Round rounds halves to even by default, so an exact midpoint goes to the
                // even index.
                int nearestAdjustedDstIdx = (int)Math.Round(adjustedDstCellIdx);

                double Vrb = filteredResolvedBeamDataArr[nearestAdjustedDstIdx] / DAMVel;
                double Vmy = profileToResolve.BeamProfiles[beamIdx].Velocity[i] / DAMVel;
                // In units of half the ambiguity, the wrap period is 2; subtracting
                // 2·round(diff/2) shifts by whole periods toward the reference. For example, Vrb
                // 2.6 and Vmy 0.7 give diff −1.9 and round(−0.95) = −1, so Vmy becomes 2.7.
                Vmy -= 2 * Math.Round((Vmy - Vrb) / 2);
                dstVelArr[i] = DAMVel * Vmy;
            }

            // Only the velocities change; every other per-cell array is copied from the target
            // beam.
            return new SP5Profile.BeamProfile(snr: profileToResolve.BeamProfiles[beamIdx].SNR.ToArray(),
                                              velocity: dstVelArr,
                                              velocityStdDev: profileToResolve.BeamProfiles[beamIdx].VelocityStdDev.ToArray(),
                                              correlationScore: profileToResolve.BeamProfiles[beamIdx].CorrelationScore.ToArray(),
                                              expectedVelocityStdDev: profileToResolve.BeamProfiles[beamIdx].ExpectedVelocityStdDev.ToArray(),
                                              expectedVelocityStdErr: profileToResolve.BeamProfiles[beamIdx].ExpectedVelocityStdErr.ToArray());
        }

        /// <summary>
        /// Returns the velocities from the first to the last valid cell, with each invalid run
        /// between two valid cells replaced by a straight line between them; a beam with no valid
        /// cells gives an empty array.
        /// </summary>
        private static double[] InterpolateFilteredBeamVelocityProfile(SP5Profile.BeamProfile beamProfile)
        {
            if (beamProfile.NumberOfValidCells <= 0)
            {
                return Array.Empty<double>();
            }

            int beginStart = beamProfile.FirstValidCellIdx;
            int srcFirstValidCellIdx = beginStart;
            int end = beamProfile.LastValidCellIdx;
            // Result index k holds cell srcFirstValidCellIdx + k.
            var result = new double[end - beginStart + 1];

            while (beginStart <= end)
            {
                // copy the run of valid points
                while (beginStart <= end && beamProfile.IsCellDataValid(beginStart))
                {
                    result[beginStart - srcFirstValidCellIdx] = beamProfile.Velocity[beginStart];
                    ++beginStart;
                }

                // beginEnd starts at the first invalid cell after the run, while beginStart steps
                // back to the last valid cell, which anchors the interpolation.
                int beginEnd = beginStart--;

                // search for the next valid point
                for (; beginEnd <= end && !beamProfile.IsCellDataValid(beginEnd); ++beginEnd)
                {
                }

                // interpolate if and only if we have a point on both side
                if (beginStart < end && beginEnd <= end)
                {
                    // Fills the gap along the line between its two bounding cells; for example,
                    // valid cells 2 (v 1) and 5 (v 4) give slope 1, so cells 3 and 4 become 2 and
                    // 3. Slots of a gap with no valid cell after it keep the default 0.
                    double dv = (beamProfile.Velocity[beginEnd] - beamProfile.Velocity[beginStart]) / (beginEnd - beginStart);

                    for (int i = beginStart + 1; i < beginEnd; ++i)
                    {
                        result[i - srcFirstValidCellIdx] = beamProfile.Velocity[beginStart] + dv * (i - beginStart);
                    }
                }

                // Resumes at the next valid cell; once past end, this ends the loop.
                beginStart = beginEnd;
            }

            return result;
        }

        /// <summary>
        /// Builds a copy of the profile in which each beam's valid span has its gaps filled as
        /// above. Cells outside that span and beams with no valid cells keep their velocities, and
        /// all other arrays and metadata are copied.
        /// </summary>
        private static SP5Profile InterpolateFilteredProfile(SP5Profile profile)
        {
            List<SP5Profile.BeamProfile> beams = new List<SP5Profile.BeamProfile>();

            for (int i = 0; i < profile.NumberOfBeams; ++i)
            {
                var resolvedBeamDataArr = InterpolateFilteredBeamVelocityProfile(profile.BeamProfiles[i]);
                var velArr = profile.BeamProfiles[i].Velocity.ToArray();

                if (resolvedBeamDataArr.Length != 0)
                {
                    // Writes the filled span back at its original offset in the copied velocity
                    // array.
                    Array.Copy(resolvedBeamDataArr, 0, velArr, profile.BeamProfiles[i].FirstValidCellIdx, resolvedBeamDataArr.Length);
                }

                beams.Add(new SP5Profile.BeamProfile(snr: profile.BeamProfiles[i].SNR.ToArray(),
                                                     velocity: velArr,
                                                     velocityStdDev: profile.BeamProfiles[i].VelocityStdDev.ToArray(),
                                                     correlationScore: profile.BeamProfiles[i].CorrelationScore.ToArray(),
                                                     expectedVelocityStdDev: profile.BeamProfiles[i].ExpectedVelocityStdDev.ToArray(),
                                                     expectedVelocityStdErr: profile.BeamProfiles[i].ExpectedVelocityStdErr.ToArray()));
            }

            return new SP5Profile(pingCount: profile.PingCount,
                                  beamSetId: profile.BeamSetId,
                                  codeLength: profile.CodeLength,
                                  codeSeparation: profile.CodeSeparation,
                                  codeRepetitions: profile.CodeRepetitions,
                                  blankingDistance: profile.BlankingDistance,
                                  pulseLength: profile.PulseLength,
                                  pulseLag: profile.PulseLag,
                                  processingLag: profile.ProcessingLag,
                                  correlationLag: profile.CorrelationLag,
                                  cellSize: profile.CellSize,
                                  cellStart: profile.CellStart,
                                  velocityAmbiguity: profile.VelocityAmbiguity,
                                  cutoffDepth: profile.CutofDepth,
                                  beamCutofDepth: profile.BeamCutofDepth,
                                  minNumberOfValidBeamCells: profile.MinNumberOfValidBeamCells,
                                  profileType: profile.ProfileType,
                                  resolveLevel: profile.ResolveLevel,
                                  combineType: profile.CombineType,
                                  beamProfiles: beams.ToArray());
        }

        /// <summary>
        /// Holds one beam's values for one output cell during resampling or merging, plus the
        /// coverage figures ResampleProfile uses to accept or reject it.
        /// </summary>
        private class SupplementCellData
        {
            /// <summary>
            /// A shared all-NaN, zero-coverage instance used as the rejected cell; it is stored by
            /// reference in many rows, and the shown code never writes to it.
            /// </summary>
            public static SupplementCellData badSuppCell = new SupplementCellData();

            public double SNR;
            public double velocity;
            public double velocityStdDev;
            public double correlationScore;
            public double expectedVSTD;
            public double expectedVSTE;

            /// <summary>
            /// The fraction of the output cell covered by valid source cells, between 0 and 1 when
            /// set by GetAverageBeamVelCell.
            /// </summary>
            public double coverage;

            /// <summary>
            /// These three figures are in source cells, not fractions; ResampleProfile multiplies
            /// the top and bottom figures by the source cell size to compare them with limits in
            /// meters.
            /// </summary>
            public double badTopCoverageInCells;
            public double badCellsCoverage;
            public double bottomMisalignmentInCells;

            /// <summary>
            /// NaN marks values as unset, and coverage starts at 0, so a default cell counts as
            /// uncovered.
            /// </summary>
            public SupplementCellData()
            {
                this.SNR = double.NaN; this.velocity = double.NaN;
                this.velocityStdDev = double.NaN; this.correlationScore = double.NaN;
                this.expectedVSTD = double.NaN; this.expectedVSTE = double.NaN;

                this.coverage = 0;
                this.badCellsCoverage = double.NaN;
                this.badTopCoverageInCells = double.NaN;
                this.badCellsCoverage = double.NaN;
                this.bottomMisalignmentInCells = double.NaN;
            }

            /// <summary>
            /// Copies one cell of a beam; with filterBadCellVelocity set, an invalid cell's
            /// velocity becomes NaN, while SNR and the other fields are still copied.
            /// </summary>
            public void FillFromBeamProfile(SP5Profile.BeamProfile beamProfile, int cellIdx, bool filterBadCellVelocity = false)
            {
                this.SNR = beamProfile.SNR[cellIdx];

                if (beamProfile.IsCellDataValid(cellIdx) || !filterBadCellVelocity)
                {
                    this.velocity = beamProfile.Velocity[cellIdx];
                }
                else
                {
                    this.velocity = double.NaN;
                }

                this.velocityStdDev = beamProfile.VelocityStdDev[cellIdx];
                this.correlationScore = beamProfile.CorrelationScore[cellIdx];
                this.expectedVSTD = beamProfile.ExpectedVelocityStdDev[cellIdx];
                this.expectedVSTE = beamProfile.ExpectedVelocityStdErr[cellIdx];
            }
        }

        /// <summary>
        /// Re-grids a profile onto cells of size cellSize starting at cellStart, averaging the
        /// source cells each new cell overlaps by coverage. It then keeps only the rows from the
        /// first to the last that have enough valid beams.
        /// </summary>
        private static SP5Profile ResampleProfile(SP5ResolverSettings settings,
                                                  SP5Profile profile, double cellStart, double cellSize,
                                                  bool skipBadCellsAtTop, IsCellValidDelegate cellCheckDelegate)
        {
            // tempCell is reused for every row, and ToList snapshots its references. This works
            // because each element is replaced every row by an object returned from
            // GetAverageBeamVelCell.
            var tempCell = new SupplementCellData[profile.NumberOfBeams];
            var resampledProfile = new List<List<SupplementCellData>>();

            double origProfileCellStart = profile.CellStart;

            int origNumberOfCells = profile.NumberOfCells;
            int firstValidCell = -1;
            int lastValidCell = -1;
            int numberOfCellsToCopy = 0;
            int i;

            for (i = 0; ; ++i) // loop and copy cell data until we stop finding valid data for bottom cell
            {
                // compute cells alignment (at bottom)
                int numberOfValidCellsAtBottom = 0;
                double idxCellTop = cellStart + i * cellSize;
                double idxCellBottom = idxCellTop + cellSize;

                // The top and bottom of the new cell, expressed as fractional source cell indices.
                double idxCellTopAdjusted = (idxCellTop - origProfileCellStart) / profile.CellSize;
                double idxCellBottomAdjusted = (idxCellBottom - origProfileCellStart) / profile.CellSize;

                // Ends the loop once a new cell's bottom passes the source bottom by more than the
                // allowed misalignment. For example, with 10 source cells of 0.5 m from 1.0 and
                // new 1 m cells from 1.0, cell 4 ends at index 10 and is kept, while cell 5 ends
                // at 12, which is 1 m over.
                if ((idxCellBottomAdjusted - profile.NumberOfCells) * profile.CellSize > settings.MaxSupplementCellBottomMisalignmentInMeters)
                {
                    break;
                }

                for (int beamIdx = 0; beamIdx < profile.NumberOfBeams; ++beamIdx) // gather avg cell (vertical bin average)
                {
                    var tmp = GetAverageBeamVelCell(settings,
                                                    beamIdx,
                                                    idxCellTopAdjusted,
                                                    idxCellBottomAdjusted,
                                                    profile,
                                                    cellCheckDelegate);

                    // Any failed test replaces the beam cell with the shared bad cell. Coverage is
                    // a fraction of the new cell and bad-cell coverage is in source cells, while
                    // the top and bottom gaps are converted to meters.
                    if (tmp.coverage < settings.MinSupplimentCellCoveragePercent ||
                        tmp.badCellsCoverage > settings.MaxNumberOfSupplementCellsMissing ||
                        tmp.badTopCoverageInCells*profile.CellSize > settings.MaxSupplementCellTopMissingDataInMeters ||
                        tmp.bottomMisalignmentInCells*profile.CellSize > settings.MaxSupplementCellBottomMisalignmentInMeters)
                    {
                        tmp = SupplementCellData.badSuppCell;
                    }
                    else
                    {
                        numberOfValidCellsAtBottom++;
                    }

                    tempCell[beamIdx] = tmp;
                }

                // A row is valid when enough beams passed; only valid rows set the first and last
                // indices, but every row is stored, so weak rows between them are kept.
                if (numberOfValidCellsAtBottom >= settings.MinValidBeamCellsCount)
                {
                    if (firstValidCell < 0)
                    {
                        firstValidCell = i;
                    }

                    lastValidCell = i;
                }

                resampledProfile.Add(tempCell.ToList());
            }

            // If no row is valid at all, the shared empty profile is returned.
            if (firstValidCell < 0)
            {
                return SP5Profile.emptyProfile;
            }

            numberOfCellsToCopy = lastValidCell - firstValidCell + 1;


            var newProfile = new List<SP5Profile.BeamProfile>();
            // resampledProfile has at least one row here, because firstValidCell was set.
            for (int beamIdx = 0; beamIdx < resampledProfile[0].Count; beamIdx++)
            {
                newProfile.Add(
                    new SP5Profile.BeamProfile(
                        snr: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].SNR).ToArray(),
                        velocity: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].velocity).ToArray(),
                        velocityStdDev: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].velocityStdDev).ToArray(),
                        correlationScore: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].correlationScore).ToArray(),
                        expectedVelocityStdDev: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].expectedVSTD).ToArray(),
                        expectedVelocityStdErr: resampledProfile.Skip(firstValidCell).Take(numberOfCellsToCopy).Select(pd => pd[beamIdx].expectedVSTE).ToArray()
                    )
                );
            }

            // distance is how far the original start lies below the first kept row, so the new
            // start equals cellStart + firstValidCell·cellSize. For example, with cellStart 0.5,
            // cellSize 0.5, firstValidCell 1 and original start 2.0, distance is 1.0, the new
            // start is 1.0, and blanking shrinks by 1.0.
            var distance = profile.CellStart - (cellStart + firstValidCell * cellSize);

            return new SP5Profile(pingCount: profile.PingCount,
                                  beamSetId: profile.BeamSetId,
                                  codeLength: profile.CodeLength,
                                  codeSeparation: profile.CodeSeparation,
                                  codeRepetitions: profile.CodeRepetitions,
                                  blankingDistance: profile.BlankingDistance - distance,
                                  pulseLength: profile.PulseLength,
                                  pulseLag: profile.PulseLag,
                                  processingLag: profile.ProcessingLag,
                                  correlationLag: profile.CorrelationLag,
                                  cellSize: cellSize,
                                  cellStart: profile.CellStart - distance,
                                  velocityAmbiguity: profile.VelocityAmbiguity,
                                  cutoffDepth: profile.CutofDepth,
                                  beamCutofDepth: profile.BeamCutofDepth,
                                  minNumberOfValidBeamCells: profile.MinNumberOfValidBeamCells,
                                  profileType: profile.ProfileType,
                                  resolveLevel: profile.ResolveLevel,
                                  combineType: profile.CombineType,
                                  beamProfiles: newProfile.ToArray());
        }

        /// <summary>
        /// Fills each beam's entry from cell cellIdx. The array needs an entry per profile beam,
        /// and the entries should be fresh objects, since earlier row lists may still reference the
        /// old ones.
        /// </summary>
        private static void FillSuppCellData(SP5Profile profile, int cellIdx, SupplementCellData[] suppCellData, bool filterBadCellVelocity = false)
        {
            for (int beamIdx = 0; beamIdx < profile.NumberOfBeams; ++beamIdx)
            {
                suppCellData[beamIdx].FillFromBeamProfile(profile.BeamProfiles[beamIdx], cellIdx, filterBadCellVelocity);
            }
        }

        /// <summary>
        /// The result of ComputeCoverage; every figure is in cells except goodCoverageInM.
        /// </summary>
        private class CoverageInfo
        {
            public double goodCoverageInCells;
            public double goodCoverageInM;
            public double badTopCoverageInCells;
            public double badCoverageInCells;
            public double bottomMisalignmentInCells;
            public double rangeInCellsCount;
            public CoverageInfo()
            {
                this.goodCoverageInCells = 0; this.goodCoverageInM = 0; this.badTopCoverageInCells = 0;
                this.badCoverageInCells = 0; this.bottomMisalignmentInCells = 0; this.rangeInCellsCount = 0;
            }

            /// <summary>
            /// A shared all-zero result for null or invalid profiles, which the shown callers only
            /// read.
            /// </summary>
            public static CoverageInfo zeroCoverageInfo = new CoverageInfo();
        }

        /// <summary>
        /// Walks the depth range in fractional cell positions and totals how much of it lies above
        /// the profile, in valid cells, in invalid cells, and below the last cell.
        /// </summary>
        private static CoverageInfo ComputeCoverage(SP5Profile profile, double startDepth, double endDepth)
        {
            if (profile == null || !profile.IsValid())
            {
                return CoverageInfo.zeroCoverageInfo;
            }

            // A NaN end means no cutoff, so the walk runs to the profile's last cell.
            if (double.IsNaN(endDepth))
            {
                endDepth = double.PositiveInfinity;
            }

            // For example, start 1.0, size 0.5 and a range of 0 to 3.0 give positions −2 to 4, a
            // range of 6 cells.
            double pos_begin = (startDepth - profile.CellStart) / profile.CellSize;
            double pos_end = (endDepth - profile.CellStart) / profile.CellSize;
            double pos_Current = pos_begin;
            int badCellState = 0;
            double goodCoverageCells = 0;
            double badTopCoverageCells = 0;
            double badCoverageCells = 0;
            double bottomMisalignmentCells = 0;
            double totalRangeCellsCount = pos_end - pos_begin;

            while (pos_Current < pos_end)
            {
                int cell_Current = (int)Math.Floor(pos_Current);

                // Positions above the first cell count as top gap; in the example, the first two
                // steps add 2.
                if (pos_Current < 0)
                {
                    badTopCoverageCells += cell_Current + 1 - pos_Current;
                    pos_Current = cell_Current + 1;
                    continue;
                }

                // Past the last cell, the rest of the range is recorded as bottom misalignment and
                // the walk stops; with an infinite end, this figure is infinite.
                if (pos_Current >= profile.NumberOfCells)
                {
                    bottomMisalignmentCells = pos_end - pos_Current;
                    break;
                }

                if (profile.IsCellValid(cell_Current))
                {
                    // A valid cell adds up to one whole cell, limited only by the distance to the
                    // end; in the example, valid cells 0 to 3 give 4 cells, which is 2.0 m.
                    double partialCoverage = Math.Min(1, pos_end - pos_Current);
                    goodCoverageCells += partialCoverage;
                    if (badCellState == 1)
                    {
                        goodCoverageCells++; // discontinuity
                        badCoverageCells--;
                    }
                    badCellState = 0;
                }
                else
                {
                    // An invalid cell adds only its overlap, which is shorter for a cell entered
                    // partway; until the first valid cell is seen, it also counts toward the top
                    // gap.
                    double partialCoverage = Math.Min(1 - (pos_Current - cell_Current), pos_end - pos_Current);
                    badCoverageCells += partialCoverage;
                    if (goodCoverageCells <= 0)
                    {
                        badTopCoverageCells += partialCoverage;
                    }
                }

                // After the first step, every step starts on a whole cell boundary.
                pos_Current = cell_Current + 1;
            }

            return new CoverageInfo
            {
                goodCoverageInCells = goodCoverageCells,
                goodCoverageInM = goodCoverageCells * profile.CellSize,
                badTopCoverageInCells = badTopCoverageCells,
                badCoverageInCells = badCoverageCells,
                bottomMisalignmentInCells = bottomMisalignmentCells,
                rangeInCellsCount = totalRangeCellsCount
            };
        }

        /// <summary>
        /// Tries each sub-type in order and returns the first result marked Supplemented. It
        /// returns the destination unchanged if none qualifies, if either profile is invalid, or if
        /// either has no valid cells above bottom.
        /// </summary>
        private static SP5Profile SupplementProfile(SP5ResolverSettings settings,
                                                    SupplementSubTypes[] supTypes,
                                                    SP5Profile profileSrc, SP5Profile profileDst)
        {
            if (!(profileSrc.IsValid() && profileDst.IsValid()) ||
                 profileSrc.NumberOfValidCellsAboveBottom == 0 ||
                 profileDst.NumberOfValidCellsAboveBottom == 0)
            {
                return profileDst;
            }

            for (int i = 0; i < supTypes.Length; ++i)
            {
                var resampledProfile = SupplementProfileBySupType(settings, supTypes[i], profileSrc, profileDst);

                if (resampledProfile.CombineType == CombineLevel.Supplemented)
                {
                    return resampledProfile;
                }
            }

            return profileDst;
        }

        /// <summary>
        /// Replaces every entry with a fresh cell in place and returns the same array; this is
        /// needed before each row because the previous row's list shares the old objects.
        /// </summary>
        private static SupplementCellData[] NewTempCell(SupplementCellData[] tempCell)
        {
            for (int i = 0; i < tempCell.Length; ++i)
            {
                tempCell[i] = new SupplementCellData();
            }

            return tempCell;
        }

        /// <summary>
        /// Merges source cells into the destination's grid by one sub-type and returns a new
        /// Supplemented profile. Whenever the sub-type does not apply or adds nothing, it returns
        /// the destination object itself.
        /// </summary>
        private static SP5Profile SupplementProfileBySupType(SP5ResolverSettings settings, SupplementSubTypes supType,
                                                             SP5Profile profileSrc, SP5Profile profileDst)
        {
            if (supType == SupplementSubTypes.None)
            {
                return profileDst;
            }

            // Except for the same-cell-size sub-type, the source is first resampled to the
            // destination's cell size, using only the cell-data validity check.
            if (supType != SupplementSubTypes.BeamExtendTopAndFillInIfCellSizeSame)
            {
                // The grid start lies a whole number of destination cells above the destination
                // start and no more than the allowed top gap above the source start. For example,
                // destination start 5.0, size 1.0, source start 1.2 and a 0.5 m limit give
                // floor(4.3) = 4, so the grid starts at 1.0.
                var doubleDstCell = profileDst.CellStart -
                                    Math.Floor((settings.MaxSupplementCellTopMissingDataInMeters + profileDst.CellStart - profileSrc.CellStart) / profileDst.CellSize) * profileDst.CellSize;
                profileSrc = ResampleProfile(settings, profileSrc, doubleDstCell, profileDst.CellSize, true, IsCellValidWithoutRangeCheck);

                // If nothing usable remains after resampling, there is nothing to add.
                if (profileSrc.NumberOfValidCellsAboveBottom <= 0)
                {
                    return profileDst;
                }
            }

            SupplementCellData[] tempCell = new SupplementCellData[profileDst.NumberOfBeams];
            var resampledProfile = new List<List<SupplementCellData>>();
            // All the index arithmetic below uses the destination cell size for both profiles.
            double spacing = profileDst.CellSize;
            double minimalProfileTop = Math.Min(profileSrc.CellStart, profileDst.CellStart);

            // Counts the rows spanning from the higher top to the lower bottom; for example, a
            // source at 1.0 with 6 cells and a destination at 5.0 with 10 cells, at spacing 1,
            // give 14 rows.
            int maxCellsCount = (int)Math.Round((Math.Max(profileSrc.CellStart + profileSrc.NumberOfCells * spacing,
                                                          profileDst.CellStart + profileDst.NumberOfCells * spacing) - minimalProfileTop) / spacing);
            // cellDelta is how many cells the source starts above the destination (4 in the
            // example). numberOfCellsToCopy caps it at the source length, and the two shifts, 0
            // and −4 here, turn a row number into each profile's cell index.
            int cellDelta = (int)Math.Round((profileDst.CellStart - profileSrc.CellStart) / spacing);
            int numberOfCellsToCopy = Math.Min(cellDelta, profileSrc.NumberOfCells);
            int cellShiftSrc = (int)Math.Round((minimalProfileTop - profileSrc.CellStart) / profileDst.CellSize);
            int cellShiftDst = (int)Math.Round((minimalProfileTop - profileDst.CellStart) / profileDst.CellSize);

            // This holds only when the source is shorter than the gap above the destination, so
            // the two would not join.
            if (cellDelta > numberOfCellsToCopy)
            {
                return profileDst;
            }

            switch (supType)
            {
                // Places the source's first numberOfCellsToCopy rows above all the destination
                // rows, which requires the source to start higher; in the example, that is 4
                // source rows followed by 10 destination rows.
                case SupplementSubTypes.CellAdjustAndExtendTop:
                    if (numberOfCellsToCopy <= 0)
                    {
                        return profileDst;
                    }
                    for (int i = 0; i < numberOfCellsToCopy; ++i)
                    {
                        tempCell = NewTempCell(tempCell);
                        // Source cells may get NaN velocity where invalid, depending on
                        // ScreenSourceSupplementProfileVelocityInPlace; destination cells are
                        // copied as they are.
                        FillSuppCellData(profileSrc, i, tempCell, settings.ScreenSourceSupplementProfileVelocityInPlace);
                        resampledProfile.Add(tempCell.ToList());
                    }
                    for (int i = 0; i < profileDst.NumberOfCells; ++i)
                    {
                        tempCell = NewTempCell(tempCell);
                        FillSuppCellData(profileDst, i, tempCell);
                        resampledProfile.Add(tempCell.ToList());
                    }
                    break;
                case SupplementSubTypes.CellAdjustExtendTopAndReplaceWithin:
                    {
                        double minimalBottom = Math.Min(profileSrc.CellStart + profileSrc.NumberOfCells * spacing,
                                                        profileDst.CellStart + profileDst.NumberOfCells * spacing);

                        CoverageInfo coverageSrc = ComputeCoverage(profileSrc, minimalProfileTop, minimalBottom);
                        // Compares good coverage over the overlap of the two ranges. If the source
                        // is not strictly better there, or starts deeper than the destination by
                        // more than the tolerance, control jumps to the gap-filling case.
                        CoverageInfo coverageDst = ComputeCoverage(profileDst, minimalProfileTop, minimalBottom);

                        // source does not cover better or is misaligned: fill in gaps instead
                        if (!(coverageSrc.goodCoverageInCells > coverageDst.goodCoverageInCells) || !(
                            profileSrc.CellStart <=
                            profileDst.CellStart + settings.MaxProfileMisalignmentForIdnticalProfilesInMeters)) goto case SupplementSubTypes.CellAdjustAndExtendTopAndFillInGaps;

                        // Otherwise, the whole source replaces the destination where they overlap,
                        // and destination rows resume after the source ends; with 6 source cells
                        // and cellDelta 4, they resume at index 2.
                        for (int i = 0; i < profileSrc.NumberOfCells; ++i)
                        {
                            tempCell = NewTempCell(tempCell);
                            FillSuppCellData(profileSrc, i, tempCell, settings.ScreenSourceSupplementProfileVelocityInPlace);
                            resampledProfile.Add(tempCell.ToList());
                        }
                        for (int i = (profileSrc.NumberOfCells - cellDelta); i < profileDst.NumberOfCells; ++i)
                        {
                            tempCell = NewTempCell(tempCell);
                            FillSuppCellData(profileDst, i, tempCell);
                            resampledProfile.Add(tempCell.ToList());
                        }
                    }
                    break;

                case SupplementSubTypes.CellAdjustAndExtendTopAndFillInGaps:
                    {
                        // NOTE: There is not test for Cell top missing data
                        int filledInValidCells = 0;

                        // Walks every row of the union. Where both profiles cover a row, the
                        // destination row is kept unless it is invalid and the source row is
                        // valid. The choice uses profile-level validity, so it applies to all
                        // beams of the row together.
                        for (int i = 0; i < maxCellsCount; ++i)
                        {
                            int srcCellIdx = i + cellShiftSrc;
                            int dstCellIdx = i + cellShiftDst;

                            tempCell = NewTempCell(tempCell);

                            if (srcCellIdx >= 0 && srcCellIdx < profileSrc.NumberOfCells)
                            {
                                if (dstCellIdx >= 0 && dstCellIdx < profileDst.NumberOfCells)
                                {
                                    if (profileDst.IsCellDataValid(dstCellIdx) || !profileSrc.IsCellDataValid(srcCellIdx))
                                    {
                                        FillSuppCellData(profileDst, dstCellIdx, tempCell);
                                    }
                                    else
                                    {
                                        FillSuppCellData(profileSrc, srcCellIdx, tempCell, settings.ScreenSourceSupplementProfileVelocityInPlace);
                                        ++filledInValidCells;
                                    }
                                }
                                else
                                {
                                    // Rows that only the source covers are taken from it and
                                    // counted as filled.
                                    FillSuppCellData(profileSrc, srcCellIdx, tempCell, settings.ScreenSourceSupplementProfileVelocityInPlace);
                                    ++filledInValidCells;
                                }
                            }
                            else
                            {
                                // Rows outside the source come from the destination.
                                FillSuppCellData(profileDst, dstCellIdx, tempCell);
                            }

                            resampledProfile.Add(tempCell.ToList());
                        }

                        // A merge that took nothing from the source leaves the destination
                        // unchanged.
                        if (filledInValidCells <= 0)
                        {
                            return profileDst;
                        }
                    }
                    break;

                case SupplementSubTypes.BeamExtendTopAndFillInIfCellSizeSame:
                    {
                        // NOTE: There is not test for Cell top missing data
                        int filledInValidCells = 0;

                        // The raw source is used here, so three alignment checks must each stay
                        // within tolerance: the fractional part of the start offset in destination
                        // cells, the cell size difference, and that difference summed over all
                        // source cells (for example, 0.01 over 50 cells gives 0.5).
                        double misalignment = Math.Abs(profileSrc.CellStart - profileDst.CellStart) / profileDst.CellSize;
                        misalignment = Math.Abs(misalignment - Math.Round(misalignment)); // fractional part only that needs adjusting

                        double totalMisalignment = Math.Abs(profileSrc.CellSize - profileDst.CellSize) * profileSrc.NumberOfCells;

                        if ((Math.Abs(profileSrc.CellSize - profileDst.CellSize) > settings.MaxCellSizeMisalignmentForIdnticalProfilesInMeters) ||
                             (misalignment > settings.MaxProfileMisalignmentForIdnticalProfilesInMeters) ||
                             (totalMisalignment > settings.MaxProfileMisalignmentForIdnticalProfilesInMeters))
                        {
                            return profileDst;
                        }

                        for (int i = 0; i < maxCellsCount; ++i)
                        {
                            int srcCellIdx = i + cellShiftSrc;
                            int dstCellIdx = i + cellShiftDst;

                            bool bValidCell = false;
                            tempCell = NewTempCell(tempCell);

                            // Applies the same rule as the gap fill, but per beam, so beams within
                            // one row may come from different profiles.
                            for (int beamIdx = 0; beamIdx < profileDst.NumberOfBeams; ++beamIdx)
                            {
                                if (srcCellIdx >= 0 && srcCellIdx < profileSrc.NumberOfCells)
                                {
                                    if (dstCellIdx >= 0 && dstCellIdx < profileDst.NumberOfCells)
                                    {
                                        if (profileDst.BeamProfiles[beamIdx].IsCellDataValid(dstCellIdx) ||
                                            !profileSrc.BeamProfiles[beamIdx].IsCellDataValid(srcCellIdx))
                                        {
                                            tempCell[beamIdx].FillFromBeamProfile(profileDst.BeamProfiles[beamIdx], dstCellIdx);
                                        }
                                        else
                                        {
                                            tempCell[beamIdx].FillFromBeamProfile(profileSrc.BeamProfiles[beamIdx], srcCellIdx,
                                                                                  settings.ScreenSourceSupplementProfileVelocityInPlace);

                                            bValidCell = true;
                                        }
                                    }
                                    else
                                    {
                                        tempCell[beamIdx].FillFromBeamProfile(profileSrc.BeamProfiles[beamIdx], srcCellIdx,
                                                                              settings.ScreenSourceSupplementProfileVelocityInPlace);
                                        // Where the destination has no cell, a source cell counts
                                        // toward filledInValidCells only if that beam's data is
                                        // valid.
                                        if (profileSrc.BeamProfiles[beamIdx].IsCellDataValid(srcCellIdx))
                                        {
                                            bValidCell = true;
                                        }
                                    }
                                }
                                else
                                {
                                    tempCell[beamIdx].FillFromBeamProfile(profileDst.BeamProfiles[beamIdx], dstCellIdx);
                                }
                            }

                            // A row counts once if any beam in it took valid source data.
                            if (bValidCell)
                            {
                                ++filledInValidCells;
                            }

                            resampledProfile.Add(tempCell.ToList());
                        }

                        if (filledInValidCells <= 0)
                        {
                            return profileDst;
                        }
                    }
                    break;

                // None and any unknown sub-type leave the destination unchanged.
                case SupplementSubTypes.None:
                default:
                    return profileDst;
            }

            // Every row list holds one entry per destination beam, so each beam's column is
            // gathered row by row.
            var newProfile = new List<SP5Profile.BeamProfile>();
            for (int beamIdx = 0; beamIdx < profileDst.NumberOfBeams; beamIdx++)
            {
                newProfile.Add(
                    new SP5Profile.BeamProfile(
                        snr: resampledProfile.Select(pd => pd[beamIdx].SNR).ToArray(),
                        velocity: resampledProfile.Select(pd => pd[beamIdx].velocity).ToArray(),
                        velocityStdDev: resampledProfile.Select(pd => pd[beamIdx].velocityStdDev).ToArray(),
                        correlationScore: resampledProfile.Select(pd => pd[beamIdx].correlationScore).ToArray(),
                        expectedVelocityStdDev: resampledProfile.Select(pd => pd[beamIdx].expectedVSTD).ToArray(),
                        expectedVelocityStdErr: resampledProfile.Select(pd => pd[beamIdx].expectedVSTE).ToArray()
                    )
                );
            }

            // The start and blanking distance are shifted by numberOfCellsToCopy destination
            // cells, and the profile type combines the destination type with the source ping type
            // as flags. The Supplemented combine type is what SupplementProfile checks for.
            return new SP5Profile(pingCount: profileDst.PingCount,
                                  beamSetId: profileDst.BeamSetId,
                                  codeLength: profileDst.CodeLength,
                                  codeSeparation: profileDst.CodeSeparation,
                                  codeRepetitions: profileDst.CodeRepetitions,
                                  blankingDistance: profileDst.BlankingDistance - numberOfCellsToCopy * profileDst.CellSize,
                                  pulseLength: profileDst.PulseLength,
                                  pulseLag: profileDst.PulseLag,
                                  processingLag: profileDst.ProcessingLag,
                                  correlationLag: profileDst.CorrelationLag,
                                  cellSize: profileDst.CellSize,
                                  cellStart: profileDst.CellStart - numberOfCellsToCopy * profileDst.CellSize,
                                  velocityAmbiguity: profileDst.VelocityAmbiguity,
                                  cutoffDepth: profileDst.CutofDepth,
                                  beamCutofDepth: profileDst.BeamCutofDepth,
                                  minNumberOfValidBeamCells: profileDst.MinNumberOfValidBeamCells,
                                  profileType: (ProfileType)((int)profileDst.ProfileType | (int)profileSrc.PingType),
                                  resolveLevel: profileDst.ResolveLevel,
                                  combineType: CombineLevel.Supplemented,
                                  beamProfiles: newProfile.ToArray());
        }

        /// <summary>
        /// Lets ResampleProfile choose the validity test; SupplementProfileBySupType passes
        /// IsCellValidWithoutRangeCheck.
        /// </summary>
        private delegate bool IsCellValidDelegate(SP5Profile.BeamProfile beamProfile, int cellIdx);

        private static bool IsCellValidWithRangeCheck(SP5Profile.BeamProfile beamProfile, int cellIdx)
        {
            return beamProfile.IsCellValid(cellIdx);
        }

        private static bool IsCellValidWithoutRangeCheck(SP5Profile.BeamProfile beamProfile, int cellIdx)
        {
            return beamProfile.IsCellDataValid(cellIdx);
        }


        /// <summary>
        /// Averages one beam over the fractional source range idxCellTop to idxCellBottom,
        /// weighting each valid source cell by the fraction of the output cell it covers. It also
        /// records the top gap, the invalid coverage and the bottom overrun in source cells.
        /// </summary>
        private static SupplementCellData GetAverageBeamVelCell(SP5ResolverSettings settings,
                                                                int beamIdx, double idxCellTop, double idxCellBottom,
                                                                SP5Profile profile, IsCellValidDelegate CellCheckDelegate)
        {
            double idxCellNear = idxCellTop;
            double cellsReq = (idxCellBottom - idxCellTop);
            List<SupplementCellData> validCells = new List<SupplementCellData>();
            bool goodCell = false;
            double badTopCoverage = 0;
            double badCoverage = 0;
            double bottomMisalignment = 0;

            // A beam index the profile lacks collects nothing, so the shared bad cell is returned.
            if (profile.NumberOfBeams > beamIdx)
            {
                while (idxCellNear < idxCellBottom)
                {
                    var idxCurrentCell = (int)Math.Floor(idxCellNear);

                    // The part above the first source cell counts only as top gap.
                    if (idxCellNear < 0)
                    {
                        badTopCoverage += (idxCurrentCell + 1 - idxCellNear);

                        idxCellNear = idxCurrentCell + 1; // Move to next cell.
                        continue;
                    }

                    // The part past the last source cell is bottom overrun, and the walk stops
                    // there.
                    if (idxCellNear >= profile.NumberOfCells)
                    {
                        bottomMisalignment = idxCellBottom - idxCellNear;
                        break;
                    }

                    if (CellCheckDelegate(profile.BeamProfiles[beamIdx], idxCurrentCell))
                    {
                        var tmp = new SupplementCellData();
                        tmp.velocity = profile.BeamProfiles[beamIdx].Velocity[idxCurrentCell];
                        tmp.velocityStdDev = profile.BeamProfiles[beamIdx].VelocityStdDev[idxCurrentCell];
                        tmp.SNR = profile.BeamProfiles[beamIdx].SNR[idxCurrentCell];
                        tmp.correlationScore = profile.BeamProfiles[beamIdx].CorrelationScore[idxCurrentCell];
                        tmp.expectedVSTD = profile.BeamProfiles[beamIdx].ExpectedVelocityStdDev[idxCurrentCell];
                        tmp.expectedVSTE = profile.BeamProfiles[beamIdx].ExpectedVelocityStdErr[idxCurrentCell];
                        // The overlap is stored as a fraction of the output range; for example, a
                        // range of 1.5 to 3.5 gives 0.25, 0.5 and 0.25 for cells 1, 2 and 3.
                        tmp.coverage = Math.Min(1 - (idxCellNear - idxCurrentCell), idxCellBottom - idxCellNear) / cellsReq;
                        validCells.Add(tmp);
                        goodCell = true;
                    }
                    else
                    {
                        // Invalid overlap is kept in source cells, and it also counts as top gap
                        // until the first valid cell.
                        double coverage = Math.Min(1 - (idxCellNear - idxCurrentCell), idxCellBottom - idxCellNear);
                        badCoverage += coverage;

                        if (!goodCell)
                        {
                            badTopCoverage += coverage;
                        }
                    }

                    idxCellNear = idxCurrentCell + 1; // Move to next cell.
                }
            }

            double covt = validCells.Sum(cm => cm.coverage);

            // No valid overlap returns the shared bad cell, which also avoids dividing by zero
            // below.
            if (covt <= 0)
            {
                return SupplementCellData.badSuppCell;
            }

            var suppCellData = new SupplementCellData(); // direct assignment to avg may thwart coverage computation

            // Each field is a coverage-weighted mean; for example, velocities 1, 2 and 4 with
            // weights 0.25, 0.5 and 0.25 give 2.25 over a total of 1.0.
            suppCellData.velocity = validCells.Sum(cm => cm.velocity * cm.coverage) / covt;
            suppCellData.velocityStdDev = validCells.Sum(cm => cm.velocityStdDev * cm.coverage) / covt;
            suppCellData.SNR = validCells.Sum(cm => cm.SNR * cm.coverage) / covt;
            suppCellData.correlationScore = validCells.Sum(cm => cm.correlationScore * cm.coverage) / covt;
            suppCellData.expectedVSTD = validCells.Sum(cm => cm.expectedVSTD * cm.coverage) / covt;
            suppCellData.expectedVSTE = validCells.Sum(cm => cm.expectedVSTE * cm.coverage) / covt;

            suppCellData.coverage = covt; // same as validCells.Sum(cm => cm.coverage);

            suppCellData.badTopCoverageInCells = badTopCoverage;
            suppCellData.badCellsCoverage = badCoverage;
            suppCellData.bottomMisalignmentInCells = bottomMisalignment;

            return suppCellData;
        }
    }
}
