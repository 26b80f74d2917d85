/*
 * Exercises SP5Resolver.GetUnifiedProfile, which merges up to four velocity profiles (fixed,
 * dynamic, high-resolution and shallow) into one. Profile builds an SP5Profile whose beams all
 * carry the same per-cell velocities with uniform SNR and correlation. Cells makes a
 * constant-velocity array, and Resolve passes the same bottom depth for every beam. Each test then
 * edits single cells or changes the settings to steer which profile is chosen and how it is
 * unfolded, screened or supplemented.
 */
using System;
using System.Linq;
using SP5Resolver;
using Xunit;

namespace SP5Resolver.Tests
{
    public class SP5ResolverTests
    {
        private const int Beams = 4;

        private static SP5Profile Profile(ProfileType type, double cellStart, double cellSize, double ambiguity,
            double[] velocity, double snr = 20, double correlation = 80, int beamCount = Beams)
        {
            // Every beam gets its own arrays, so a test can blank a cell in one beam only. The
            // first array is filled with snr and the fourth with correlation, and the screening
            // tests alter those cells.
            var beams = Enumerable.Range(0, beamCount).Select(b => new SP5Profile.BeamProfile(
                velocity.Select(v => snr).ToArray(), velocity.ToArray(), velocity.Select(v => 0.01).ToArray(),
                velocity.Select(v => correlation).ToArray(), velocity.Select(v => 0.02).ToArray(),
                velocity.Select(v => 0.005).ToArray())).ToArray();
            return new SP5Profile(10, 0, 1, 0, 1, cellStart, cellSize, 0, 0, 0.1, cellSize, cellStart, ambiguity,
                type, ResolveLevel.RAW, CombineLevel.Original, beams);
        }

        private static double[] Cells(int count, double velocity) => Enumerable.Repeat(velocity, count).ToArray();

        private static SP5Profile Resolve(SP5ResolverSettings settings, SP5Profile fixedP, SP5Profile dynamic,
            SP5Profile hiRes, SP5Profile shallow, double depth = double.NaN)
        {
            // The default depth is NaN, and then no cells are cut off as lying below the bottom.
            return SP5Resolver.GetUnifiedProfile(settings, Cells(Beams, depth), depth, fixedP, dynamic, hiRes, shallow);
        }

        [Fact]
        public void DynamicProfileIsUnfoldedAgainstFixedAndWinsOnCoverage()
        {
            // 1.4 m/s seen by a pulse with 1.0 m/s ambiguity aliases to 0.4 m/s.
            var fixedP = Profile(ProfileType.Fixed, 0.5, 0.5, 5.0, Cells(20, 1.4));
            // The dynamic profile holds 30 cells against the fixed profile's 20, which is the
            // coverage it wins on. Its 0.4 plus one 1.0 ambiguity recovers the 1.4 reference.
            var dynamic = Profile(ProfileType.Dynamic, 0.5, 0.5, 1.0, Cells(30, 0.4));

            var result = Resolve(new SP5ResolverSettings(), fixedP, dynamic, null, null);

            Assert.Equal(ProfileType.Dynamic, result.ProfileType);
            Assert.Equal(ResolveLevel.Resolved, result.ResolveLevel);
            Assert.Equal(5.0, result.VelocityAmbiguity);
            Assert.All(result.BeamProfiles.SelectMany(b => b.Velocity), v => Assert.Equal(1.4, v, 6));
            Assert.Equal(0.4, dynamic.BeamProfiles[0].Velocity[0]); // the caller's profile is not touched

            // A fixed profile with a beam more than the dynamic one unfolds it just the same.
            var fiveBeams = Profile(ProfileType.Fixed, 0.5, 0.5, 5.0, Cells(20, 1.4), beamCount: Beams + 1);
            // The result has the dynamic profile's four beams, not the five of the reference.
            Assert.Equal(Beams, Resolve(new SP5ResolverSettings(), fiveBeams, dynamic, null, null).BeamProfiles.Length);
        }

        [Fact]
        public void ReferenceBeyondMaxUnfoldCountLeavesFixedProfile()
        {
            // Mean reference 3.0 m/s exceeds (2 * 2 + 1) * 0.5: the dynamic beams become bad.
            var fixedP = Profile(ProfileType.Fixed, 0.5, 0.5, 8.0, Cells(20, 3.0));
            var dynamic = Profile(ProfileType.Dynamic, 0.5, 0.5, 1.0, Cells(30, 0.0));

            var result = Resolve(new SP5ResolverSettings(), fixedP, dynamic, null, null);

            Assert.Equal(ProfileType.Fixed, result.ProfileType);
            // With no input profile at all the resolver returns null rather than an empty profile.
            Assert.Null(Resolve(new SP5ResolverSettings(), null, null, null, null));
        }

        [Fact]
        public void ScreeningRejectsLowSnrAndLowCorrelationCells()
        {
            var velocity = Cells(10, 0.3);
            var fixedP = Profile(ProfileType.Fixed, 0.5, 0.5, 5.0, velocity);
            foreach (var beam in fixedP.BeamProfiles)
            {
                beam.SNR[4] = 0;                 // inside the profile
                beam.CorrelationScore[8] = 5;    // at the bottom
                beam.SNR[9] = double.NaN;
            }

            // Screening upward from the bottom drops cell 9 (NaN SNR) and cell 8 (correlation 5),
            // then stops at cell 7, so the zero SNR at cell 4 survives.
            var atBottom = Resolve(new SP5ResolverSettings(), fixedP, null, null, null);
            Assert.Equal(7, atBottom.LastValidCellIndex);
            Assert.True(atBottom.IsCellValid(4));   // screening stopped at the first good cell

            // Screening every cell also removes cell 4, which leaves 10 − 3 = 7 valid cells. The
            // depth is NaN, so all ten cells count as above the bottom.
            var everywhere = Resolve(new SP5ResolverSettings { ScreenOnlyAtBottom = false }, fixedP, null, null, null);
            Assert.False(everywhere.IsCellValid(4));
            Assert.Equal(7, everywhere.NumberOfValidCellsAboveBottom);
        }

        [Fact]
        public void CellNeedsEnoughValidBeamsAndMustLieAboveTheBottom()
        {
            var fixedP = Profile(ProfileType.Fixed, 0.5, 0.5, 5.0, Cells(10, 0.3));
            fixedP.BeamProfiles[0].Velocity[2] = double.NaN;
            fixedP.BeamProfiles[1].Velocity[2] = double.NaN; // 2 of 4 beams left, 3 needed
            fixedP.BeamProfiles[0].Velocity[3] = double.NaN; // 3 of 4 beams left

            // Bottom at 4.0 m: cells ending below it (from cell 7 on) are cut off.
            var result = Resolve(new SP5ResolverSettings(), fixedP, null, null, null, 4.0);

            Assert.False(result.IsCellValid(2));
            Assert.True(result.IsCellValid(3));
            // With 0.5 m cells starting at 0.5 m, cells 0 to 6 lie above the 4.0 m bottom. Of
            // those only cell 2 fails, which gives 6 valid cells.
            Assert.Equal(7, result.NumberOfCellsAboveBottom);
            Assert.Equal(6, result.NumberOfValidCellsAboveBottom);
        }

        [Fact]
        public void DynamicNeedsCoverageAdvantageOverShallow()
        {
            var dynamic = Profile(ProfileType.Dynamic, 0.5, 0.5, 5.0, Cells(10, 0.3));
            var shallow9 = Profile(ProfileType.Shallow, 0.5, 0.5, 5.0, Cells(9, 0.3));
            var shallow8 = Profile(ProfileType.Shallow, 0.5, 0.5, 5.0, Cells(8, 0.3));
            var settings = new SP5ResolverSettings { MissingDataHandling = MissingDataHandlingOptions.LeaveHoles };

            // The profiles differ only in cell count, so coverage alone decides. A dynamic lead of
            // one cell (10 against 9) loses to shallow, while a lead of two (10 against 8) wins.
            Assert.Equal(ProfileType.Shallow, Resolve(settings, null, dynamic, null, shallow9).ProfileType);
            Assert.Equal(ProfileType.Dynamic, Resolve(settings, null, dynamic, null, shallow8).ProfileType);
        }

        [Fact]
        public void HiResIsSupplementedAtTheTopFromShallow()
        {
            var hiRes = Profile(ProfileType.HiRes, 1.0, 0.5, 5.0, Cells(10, 0.3));
            var shallow = Profile(ProfileType.Shallow, 0.5, 0.5, 5.0, Cells(6, 0.2));

            // HiRes starts one 0.5 m cell deeper than shallow, so the result starts at 0.5 m with
            // 1 + 10 = 11 cells. The first cell carries the shallow 0.2 and the rest carry the
            // hiRes 0.3.
            var result = Resolve(new SP5ResolverSettings(), null, null, hiRes, shallow);

            Assert.Equal(CombineLevel.Supplemented, result.CombineType);
            Assert.Equal(ProfileType.HiRes, result.ProfileType);
            Assert.Equal(0.5, result.CellStart, 6);
            Assert.Equal(11, result.NumberOfCells);
            Assert.Equal(0.2, result.BeamProfiles[0].Velocity[0], 6);
            Assert.Equal(0.3, result.BeamProfiles[0].Velocity[1], 6);
        }

        [Fact]
        public void DropDiscardsProfileWithHolesWhileLeaveHolesKeepsIt()
        {
            var hiRes = Profile(ProfileType.HiRes, 0.5, 0.5, 5.0, Cells(10, 0.3));
            // The same cell is blanked in every beam, so cell 4 has no valid beam at all and the
            // profile has a hole there.
            foreach (var beam in hiRes.BeamProfiles) beam.Velocity[4] = double.NaN;
            var shallow = Profile(ProfileType.Shallow, 0.5, 0.5, 5.0, Cells(6, 0.2));

            var drop = new SP5ResolverSettings { MissingDataHandling = MissingDataHandlingOptions.Drop };
            var leave = new SP5ResolverSettings { MissingDataHandling = MissingDataHandlingOptions.LeaveHoles };

            // Drop discards the hiRes profile because of its hole and falls back to shallow, while
            // LeaveHoles keeps hiRes with the hole in place.
            Assert.Equal(ProfileType.Shallow, Resolve(drop, null, null, hiRes, shallow).ProfileType);
            var kept = Resolve(leave, null, null, hiRes, shallow);
            Assert.Equal(ProfileType.HiRes, kept.ProfileType);
            Assert.Equal(CombineLevel.Original, kept.CombineType);
        }
    }
}
