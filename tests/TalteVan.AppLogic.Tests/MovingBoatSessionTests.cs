/*
 * Drives the moving-boat session screen models the way the program does. Real-time tests point the
 * shared connection at a SimulatedConnection replaying a recording and move through collection
 * steps. Each step runs on the platform thread through Invoke, and WaitUntil polls until the
 * replayed samples have moved the measurement on. Post-processing tests open sessions that
 * Crossings.SavedSession builds from simulated samples. They then check edge edits and saving, QC
 * warnings, extrapolation fits, and loop and SMBA moving-bed corrections, whose results are
 * written back into the transects' setups.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.LoopMethodResults;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaMethodResults;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Calculations.ExtrapMethod;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Framework.Tests.Rsq;
using Xunit;

namespace TalteVan.AppLogic.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another. The tests here set the shared
    /// AppLogicContext connection and saved settings, so they must not overlap.
    /// </summary>
    [Collection(TestPlatform.Collection)]
    public class MovingBoatSessionTests
    {
        /// <summary>
        /// A transect is collected from the program's simulated connection, which replays the
        /// recording shipped with it (a 30-sample crossing from the right bank at 0.5 m/s), as the
        /// program starts it: a new moving-boat collection with its transect, then the go-to-next-step
        /// command: start sampling, start edge (ended after its three profiles), crossing, end edge
        /// (which commits the transect after its three profiles). Finishing saves the session, and
        /// reopened for post processing it shows the same transect.
        /// </summary>
        [Fact]
        public void TransectIsCollectedStepByStepSavedAndReopened()
        {
            using (var platform = TestPlatform.Use())
            {
                // These are declared outside the collection block so the reopened session below
                // can be compared with what was collected.
                MovingBoatAdcpMeasurementModel measurement = null;
                AdcpMeasurementSummary summary = null;
                string file = null;
                // The session is created inside Invoke so it is built on the platform thread that
                // later runs the step commands.
                using (var session = platform.Invoke(() =>
                       {
                           // The driver is set before the session exists so collection reads the
                           // shipped recording. The factory opens a fresh stream each time it is
                           // called.
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(Crossings.ShippedRecording));
                           DataCollectionSessionFilesManager.NewDataCollectionSession(DataCollectionProcess.MovingBoat);
                           var s = new MovingBoatDataSessionModel((MovingBoatDataSession)DataCollectionSessionFilesManager.DataSession);
                           var setup = Crossings.Setup();
                           // The start edge is switched to the right bank so the template matches
                           // the recording, which starts from the right bank.
                           s.RawSession.SetTransectSetupTemplate(setup.CloneWithChanges(edgeConfiguration: setup.EdgeConfiguration.CloneWithChanges(startEdge: EdgeType.RightBank)));
                           measurement = s.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect);
                           return s;
                       }))
                {
                    // The first command starts sampling in Preview. Waiting for one sample ensures
                    // data is flowing before the start edge begins.
                    GoToNextStep(platform, session, MovingBoatSampleType.Preview);
                    platform.WaitUntil(() => measurement.RealTimeCurrentStepSampleCount > 0);
                    GoToNextStep(platform, session, MovingBoatSampleType.StartEdge);
                    // The start edge ends itself after three profiles and the step becomes
                    // TransectSection. Waiting for ten crossing samples gives the discharge check
                    // below enough data.
                    platform.WaitUntil(() => measurement.RealTimeCurrentStep == MovingBoatSampleType.TransectSection && measurement.RealTimeCurrentStepSampleCount >= 10);
                    GoToNextStep(platform, session, MovingBoatSampleType.EndEdge);
                    // The end edge commits the transect after its three profiles. When the
                    // real-time measurement is cleared, the transect has been committed.
                    platform.WaitUntil(() => session.RealTimeAdcpMeasurement == null);

                    platform.Invoke(() =>
                    {
                        Assert.Same(measurement, session.SelectedAdcpMeasurement);
                        Assert.False(measurement.IsRealTime);
                        var types = measurement.Samples.Select(s => s.SampleType).ToArray();
                        Assert.Equal(3, types.Count(t => t == MovingBoatSampleType.StartEdge));
                        Assert.Equal(3, types.Count(t => t == MovingBoatSampleType.EndEdge));
                        Assert.True(types.Count(t => t == MovingBoatSampleType.TransectSection) >= 10);
                        // Comparing with the sorted list requires the sample types to appear in
                        // their enum order, so the start edge, the crossing and the end edge each
                        // form one block.
                        Assert.Equal(types.OrderBy(t => t).ToArray(), types);
                        // Sample numbers keep rising from the start edge on.
                        Assert.Equal(measurement.Samples.Select(s => s.SampleNumber).OrderBy(n => n).ToArray(), measurement.Samples.Select(s => s.SampleNumber).ToArray());
                        summary = measurement.Summary;
                        // The measured and extrapolated parts: per crossing sample, the flow of the
                        // 1/6 power law over the depth times the 0.5 m the boat moves.
                        var crossing = measurement.Samples.Where(s => s.SampleType == MovingBoatSampleType.TransectSection)
                            .Sum(s => 0.5 * SimulatedAdcp.PowerLaw(0.9)(s.GetRiverSample().Bt.Range.Average() + SimulatedAdcp.TransducerDepth));
                        Assert.Equal(crossing, summary.TopDischarge + summary.MiddleDischarge + summary.BottomDischarge, 3);
                        Assert.True(summary.LeftDischarge > 0 && summary.RightDischarge > 0);
                        Assert.Equal(1, session.SessionSummary.SessionSummaryItems.Count(i => i.Measurement == measurement));
                        // Finishing returns the path of the saved session file, which is reopened
                        // below for post processing.
                        file = DataCollectionSessionFilesManager.FinishDataCollectionSession();
                    });
                }

                using (var reopened = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var transect = Assert.Single(reopened.AdcpMeasurements);
                    Assert.Same(transect, reopened.SelectedAdcpMeasurement);
                    Assert.True(transect.SamplesLoaded);
                    Assert.Equal(measurement.Samples.Select(s => s.SampleNumber), transect.Samples.Select(s => s.SampleNumber));
                    // The reopened transect is recomputed from the saved samples and setup, and it
                    // must match the collected total to six decimals.
                    Assert.Equal(summary.TotalDischarge, transect.Summary.TotalDischarge, 6);

                    // The extrapolation dialog's screen model, as the dialog builds it: OK unchanged
                    // gives back the same fits and discharge; a constant top and no-slip bottom give
                    // the discharge the Framework computes for them (top cell, bottom 20 %, 0.1667).
                    var setup = transect.TransectSetup;
                    // This mirrors the dialog: build it from the current configuration, apply the
                    // edit, require Validate to pass and return GetResult.
                    ExtrapolationConfiguration Ok(Action<ExtrapolationConfigurationScreenModel> edit)
                    {
                        var dialog = new ExtrapolationConfigurationScreenModel(setup.ExtrapolationConfiguration);
                        edit(dialog);
                        Assert.True(dialog.Validate());
                        return dialog.GetResult();
                    }
                    var unchanged = Ok(d => { });
                    // The fits are compared through their compact serialized form, which covers
                    // every saved field of each fit at once.
                    Assert.Equal(setup.ExtrapolationConfiguration.TopExtrapolation.Serialize().ToCompactString(), unchanged.TopExtrapolation.Serialize().ToCompactString());
                    Assert.Equal(setup.ExtrapolationConfiguration.BottomExtrapolation.Serialize().ToCompactString(), unchanged.BottomExtrapolation.Serialize().ToCompactString());
                    // Assigning TransectSetup recomputes the summary, so an unchanged
                    // configuration must leave the total discharge the same.
                    transect.TransectSetup = setup.CloneWithChanges(extrapolationConfiguration: unchanged);
                    Assert.Equal(summary.TotalDischarge, transect.Summary.TotalDischarge, 6);
                    transect.TransectSetup = setup.CloneWithChanges(extrapolationConfiguration: Ok(d =>
                    {
                        d.TopExtrapolation.Method.SelectedNativeValue = ExtrapolationMethod.Constant;
                        d.BottomExtrapolation.Method.SelectedNativeValue = ExtrapolationMethod.NoSlip;
                    }));
                    // The expected value is the Framework's own calculation with the methods and
                    // profile parts passed explicitly. The NotEqual check below shows the edit
                    // really changed the result.
                    Assert.Equal(new MovingBoatExtrapMethod().CalculateExtrapQ(transect.Samples.Select(s => s.RiverData), setup, transect.GetRiverSystem(),
                        ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip, ProfilePartType.NumberOfCells, ProfilePartType.Fraction, 0.1667), transect.Summary.TotalDischarge, 6);
                    Assert.NotEqual(summary.TotalDischarge, transect.Summary.TotalDischarge, 3);
                }
            }
        }

        /// <summary>
        /// Post processing: a longer left edge raises the transect's left discharge and marks the
        /// session changed; saving keeps the edit (and writes the session summary), and resetting
        /// to the field settings restores the recorded discharge.
        /// </summary>
        [Fact]
        public void EditedTransectIsSavedAndResetToFieldSettings()
        {
            using (var platform = TestPlatform.Use())
            {
                // This is a 26-sample transect; the first and last three samples are its edges,
                // with the left bank at 3 m.
                var file = Crossings.SavedSession(platform.InternalDataFolder, Crossings.Samples(26));
                double recordedLeft, editedLeft;
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var transect = session.SelectedAdcpMeasurement;
                    recordedLeft = transect.Summary.LeftDischarge;
                    var setup = transect.TransectSetup;
                    // The left-bank distance moves from 3 m to 6 m. With a sloped edge the
                    // asserted left discharge doubles, as 6 is twice 3.
                    transect.TransectSetup = setup.CloneWithChanges(edgeConfiguration: setup.EdgeConfiguration.CloneWithChanges(
                        leftBank: setup.EdgeConfiguration.LeftBank.CloneWithChanges(distanceToBank: 6)));
                    editedLeft = transect.Summary.LeftDischarge;
                    Assert.Equal(2 * recordedLeft, editedLeft, 6);
                    Assert.True(session.HasUnsavedChanges);
                    session.Save(false);
                    Assert.False(session.HasUnsavedChanges);
                    // Saving writes the session summary as /Summary.json inside the session file
                    // as well as the edited setup.
                    Assert.True(session.RawSession.FileExists("/Summary.json"));
                }

                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var transect = session.SelectedAdcpMeasurement;
                    // The second open shows the saved 6 m edge and its discharge, so the edit
                    // reached the file.
                    Assert.Equal(6, transect.TransectSetup.EdgeConfiguration.LeftBank.DistanceToBank);
                    Assert.Equal(editedLeft, transect.Summary.LeftDischarge, 6);

                    // The reset measurement is read from the session again rather than through the
                    // old variable. It must be the only measurement, the selected one and the one
                    // the session summary refers to.
                    session.ResetSelectedMeasurementToOriginalSettings();
                    var reset = Assert.Single(session.AdcpMeasurements);
                    Assert.Same(reset, session.SelectedAdcpMeasurement);
                    // The field settings are those from collection: the 3 m edge, which gives the
                    // recorded discharge again.
                    Assert.Equal(3, reset.TransectSetup.EdgeConfiguration.LeftBank.DistanceToBank);
                    Assert.Equal(recordedLeft, reset.Summary.LeftDischarge, 6);
                    Assert.Same(reset, session.SessionSummary.SessionSummaryItems.First().Measurement);
                }
            }
        }

        /// <summary>
        /// QC warnings: samples without bottom track (the track reference) are errors, a gap in the
        /// sample numbers is a warning; the samples carry the level of their visible warnings.
        /// </summary>
        [Fact]
        public void QCWarningsMarkSamplesWithoutBottomTrackAndMissingSamples()
        {
            using (var platform = TestPlatform.Use())
            {
                // Samples 10 and 11 lose bottom track, and sample 15 is removed, so numbering
                // jumps from 14 to 16.
                var samples = Crossings.Samples(26, 1000, 10, 11).Where(s => s.SampleNumber != 15).ToArray();
                var file = Crossings.SavedSession(platform.InternalDataFolder, samples);
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var transect = session.SelectedAdcpMeasurement;
                    // Warnings must be created before they are read from DisplayData. The gap is
                    // reported at 16, the first sample after it.
                    transect.QCWarnings.CreateQCWarnings();
                    var warnings = transect.DisplayData.QCWarningsItems;
                    Assert.Equal(new int?[] { 10, 11 }, warnings.Where(w => w.QCWarningsType == MovingBoatQCWarningsType.BottomTrack).Select(w => w.SampleNumber).ToArray());
                    Assert.All(warnings.Where(w => w.QCWarningsType == MovingBoatQCWarningsType.BottomTrack), w => Assert.True(w.InvalidBottomTrackOrGps));
                    Assert.Equal(16, Assert.Single(warnings, w => w.QCWarningsType == MovingBoatQCWarningsType.MissingSamples).SampleNumber);

                    // Applying copies each sample's highest visible warning level onto it: an
                    // error for 10, a warning for 16, and none for an untouched sample such as 12.
                    transect.ApplyQCWarningsToSamples();
                    MovingBoatQCWarningsLevel Level(int number) => transect.Samples.Single(s => s.SampleNumber == number).QCWarningsLevel;
                    Assert.Equal(MovingBoatQCWarningsLevel.Error, Level(10));
                    Assert.Equal(MovingBoatQCWarningsLevel.Warning, Level(16));
                    Assert.Equal(MovingBoatQCWarningsLevel.None, Level(12));

                    // Hiding the bottom-track warnings and applying again drops sample 10 to None,
                    // so only visible warnings count.
                    foreach (var warning in warnings.Where(w => w.QCWarningsType == MovingBoatQCWarningsType.BottomTrack))
                        warning.IsWarningVisible = false;
                    transect.ApplyQCWarningsToSamples();
                    Assert.Equal(MovingBoatQCWarningsLevel.None, Level(10));
                }
            }
        }

        /// <summary>
        /// Extrapolation fit: the profile of a 1/6 power-law channel is fitted with an exponent of
        /// about 1/6, and the power/power fit with that exponent is the reference.
        /// </summary>
        [Fact]
        public void ExtrapolationFitFindsThePowerLawExponent()
        {
            using (var platform = TestPlatform.Use())
            {
                var file = Crossings.SavedSession(platform.InternalDataFolder, Crossings.Samples(26));
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var fit = new MovingBoatExtrapMethodModel(new[] { new MovingBoatExtrapMethodDataItemModel(session.SelectedAdcpMeasurement) }, true);
                    // The exponent text is parsed in the current culture, as the model formats it
                    // that way. It must equal 1/6 to two decimals.
                    Assert.Equal(1.0 / 6, double.Parse(fit.Exponent.Text, System.Globalization.CultureInfo.CurrentCulture), 2);
                    var reference = Assert.Single(fit.ExtrapQSensitivityMethods, m => m.IsReferenceMethod);
                    Assert.Equal(ExtrapolationMethod.PowerFit, reference.TopExtrapolationMethod);
                    Assert.Equal(ExtrapolationMethod.PowerFit, reference.BottomExtrapolationMethod);
                }
            }
        }

        /// <summary>
        /// The advanced data collection settings give no settings while a field is invalid.
        /// </summary>
        [Fact]
        public void AdvancedSettingsWithAnInvalidFieldGiveNoResult()
        {
            using (TestPlatform.Use())
            {
                // A blank settings model validates with one manual-mode cell. Setting the count to
                // 0 makes it invalid, and GetResult then returns null instead of partial settings.
                var settings = new AdvancedDataCollectionSettingsScreenModel(AdvancedDataCollectionSettings.Blank);
                Assert.True(settings.Validate());
                Assert.Equal(1, settings.GetResult().ManualModeCellCount);
                settings.ManualModeCellCount.Text = "0";
                Assert.False(settings.Validate());
                Assert.Null(settings.GetResult());
            }
        }

        /// <summary>
        /// Loop method: a loop over a bed moving at 0.2 m/s gives its moving-bed velocity, and
        /// applying it corrects the transects, whose corrected discharge then exceeds the measured one.
        /// </summary>
        [Fact]
        public void LoopMovingBedVelocityCorrectsTheTransects()
        {
            using (var platform = TestPlatform.Use())
            {
                // The session holds a transect and a loop over a bed moving downstream at 0.2 m/s.
                var file = Crossings.SavedSession(platform.InternalDataFolder,
                    (AdcpMeasurementType.Transect, Crossings.Samples(26)), (AdcpMeasurementType.Loop, Crossings.Loop(1, 0.2)));
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var loop = new MovingBoatLoopMethodResultsModel(session);
                    // The loop's 20 samples drift 4 m over 19 sample intervals.
                    Assert.Equal(4.0 / 19, loop.MovingBedVelocity, 3);
                    Assert.True(loop.LoopCorrectionRecommended);

                    // The loop's moving-bed velocity is written into the transect's setup as a
                    // Loop correction. The samples are loaded before the corrected total is read.
                    loop.UpdateMovingBedCorrectionParameters();
                    var transect = session.AdcpMeasurements.Single(m => m.AdcpMeasurementType == AdcpMeasurementType.Transect);
                    Assert.Equal(MovingBedCorrectionType.Loop, transect.TransectSetup.SystemConfiguration.MovingBedCorrection.CorrectionType);
                    transect.LoadSamples();
                    Assert.True(transect.Summary.TotalDischargeCorrected > transect.Summary.TotalDischarge);
                }
            }
        }

        /// <summary>
        /// Loop method: choosing a loop over a still bed after one over a moving bed no longer
        /// recommends the correction.
        /// </summary>
        [Fact]
        public void LoopCorrectionIsRecommendedForTheChosenLoopOnly()
        {
            using (var platform = TestPlatform.Use())
            {
                // Both loops are numbered from 1. The first crosses a bed moving at 0.2 m/s and
                // the second a still bed.
                var file = Crossings.SavedSession(platform.InternalDataFolder,
                    (AdcpMeasurementType.Loop, Crossings.Loop(1, 0.2)), (AdcpMeasurementType.Loop, Crossings.Loop(1, 0)));
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var loop = new MovingBoatLoopMethodResultsModel(session);
                    // After the selected loop changes, the statistics are created again; the
                    // velocity and recommendation then follow the newly chosen loop.
                    loop.SelectedLoopFileIndex = 0;
                    loop.CreateLoopMethodStatisticalParametersAndWarnings();
                    Assert.True(loop.LoopCorrectionRecommended);
                    loop.SelectedLoopFileIndex = 1;
                    loop.CreateLoopMethodStatisticalParametersAndWarnings();
                    Assert.Equal(0, loop.MovingBedVelocity, 3);
                    Assert.False(loop.LoopCorrectionRecommended);
                }
            }
        }

        /// <summary>
        /// SMBA: the correction applied to the transects is the mean moving-bed velocity of the
        /// included tests only; with one of two tests left out it is that one test's velocity.
        /// </summary>
        [Fact]
        public void SmbaCorrectionAveragesTheIncludedTestsOnly()
        {
            using (var platform = TestPlatform.Use())
            {
                // This builds a stationary test: 26 samples with no boat motion across the flow,
                // weaving by ±1 cm/s over a bed moving at the given velocity.
                RiverSample[] Test(int first, double bed) => Enumerable.Range(first, 26)
                    .Select(n => SimulatedAdcp.Sample(n, Crossings.Depth, SimulatedAdcp.PowerLaw(0.9), n % 2 == 0 ? 0.01 : -0.01, 0, bed)).ToArray();
                var file = Crossings.SavedSession(platform.InternalDataFolder,
                    (AdcpMeasurementType.Transect, Crossings.Samples(26)), (AdcpMeasurementType.Smba, Test(1, 0.1)), (AdcpMeasurementType.Smba, Test(1, 0.3)));
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    var smba = new MovingBoatSmbaMethodResultsModel(session);
                    Assert.Equal(2, smba.SmbaMethodFiles.Count);
                    Assert.Equal(0.1, smba.SmbaMethodFiles[0].MeanMovingBedVelocity, 2);
                    // Excluding the 0.3 m/s test before updating leaves only the 0.1 m/s one. The
                    // applied velocity is then that test's mean, not the 0.2 average of both.
                    smba.SmbaMethodFiles[1].IsIncluded = false;
                    smba.UpdateMovingBedCorrectionParameters();
                    var transect = session.AdcpMeasurements.Single(m => m.AdcpMeasurementType == AdcpMeasurementType.Transect);
                    var correction = transect.TransectSetup.SystemConfiguration.MovingBedCorrection;
                    Assert.Equal(MovingBedCorrectionType.Smba, correction.CorrectionType);
                    Assert.Equal(smba.SmbaMethodFiles[0].MeanMovingBedVelocity, correction.MovingBedVelocity, 6);
                }
            }
        }

        /// <summary>
        /// SMBA: a stationary moving-bed test is recorded station by station with the saved SMBA
        /// settings; a station ends by itself after its samples, and the results move on to the
        /// next station.
        /// </summary>
        [Fact]
        public void SmbaStationEndsAfterItsSamples()
        {
            using (var platform = TestPlatform.Use())
            {
                // These settings are saved before the session starts, so the new SMBA measurement
                // picks them up: five samples per station.
                var settings = new PropertyBag();
                settings.SetInt("NumberOfMeasurements", 2);
                settings.SetInt("NumberOfSamplesPerMeasurement", 5);
                SettingsManager.SaveSettings("SmbaDataCollectionSettings", settings);
                using (var session = platform.Invoke(() =>
                       {
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(Crossings.ShippedRecording));
                           var s = new MovingBoatDataSessionModel(MovingBoatDataSession.CreateRealTimeSession(Path.Combine(platform.InternalDataFolder, "Collecting")));
                           s.RawSession.SetTransectSetupTemplate(Crossings.Setup());
                           s.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Smba);
                           return s;
                       }))
                {
                    Assert.Equal(5, session.ActiveSmbaDataCollectionSettings.NumberOfSamplesPerStation);
                    GoToNextStep(platform, session, MovingBoatSampleType.Preview);
                    platform.WaitUntil(() => session.RealTimeAdcpMeasurement.RealTimeCurrentStepSampleCount > 0);
                    // Moving into the Smba step starts the first station. It ends on its own after
                    // five samples, which clears the real-time measurement.
                    GoToNextStep(platform, session, MovingBoatSampleType.Smba);
                    platform.WaitUntil(() => session.RealTimeAdcpMeasurement == null);
                    platform.Invoke(() =>
                    {
                        var station = Assert.Single(session.AdcpMeasurements);
                        Assert.Equal(5, station.Samples.Count);
                        Assert.All(station.Samples, s => Assert.Equal(MovingBoatSampleType.Smba, s.SampleType));
                        var results = new MovingBoatSmbaMethodResultsModel(session);
                        Assert.Single(results.SmbaMethodFiles);
                        // The station count has advanced to 2, so the next station is ready to
                        // record.
                        Assert.Equal(2, session.ActiveSmbaDataCollectionSettings.CurrentStationNumber);
                    });
                }
            }
        }

        /// <summary>
        /// Runs the go-to-next-step command on the platform thread. It requires that no follow-up
        /// operation is requested and that the real-time measurement has reached the expected step.
        /// </summary>
        private static void GoToNextStep(TestPlatform platform, MovingBoatDataSessionModel session, MovingBoatSampleType expectedStep)
        {
            platform.Invoke(() =>
            {
                var next = session.ProcessGoToNextRealtimeStepCommand();
                Assert.Equal(GoToNextStepPostCommandOperation.None, next);
                Assert.Equal(expectedStep, session.RealTimeAdcpMeasurement.RealTimeCurrentStep);
            });
        }
    }
}
