/*
 * Records a simulated moving-boat crossing and computes its discharge as a reference, then writes
 * its raw samples to a .jsonlog. A real-time session is built from a template and one measurement
 * configuration, saved to a file and reopened twice as a post-processing session. The first
 * reopening checks the stored template, the measurement, its summary and serial number, and
 * recomputes the discharge from the stored raw stream before editing and saving. The second
 * reopening checks that the edit was kept and that saving onto a read-only file throws.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using Xunit;

namespace TalteVan.Framework.Tests.Rsq
{
    [Collection(DesktopPlatform.Collection)]
    public class SessionTests
    {
        /// <summary>
        /// A moving-boat session is recorded (template, one crossing with its raw .jsonlog),
        /// saved as a file, reopened, edited and saved again; each reopening gives back what was
        /// stored and the crossing's discharge.
        /// </summary>
        [Fact]
        public void SessionIsSavedReopenedEditedAndSavedAgain()
        {
            // The session file and the collecting folder both sit under this platform's
            // InternalDataFolder, so all the files stay inside the platform scope.
            using (var platform = DesktopPlatform.Use())
            {
                var file = Path.Combine(platform.InternalDataFolder, "Crossing.rsqmb");
                // Without a compass, SimulatedAdcp reports serial number "SIM-1", which the
                // reopened setup must still carry.
                var instrument = SimulatedAdcp.Session();
                // The water speed follows u = 0.9 z^(1/6), and PowerLaw gives it as the integral
                // from the bed.
                var crossing = MovingBoatTests.Crossing(SimulatedAdcp.PowerLaw(0.9));
                var helper = new MovingBoatCalculationsHelper(MovingBoatTests.Setup(), instrument.RiverSystem);
                // The helper's TransectSummary is the reference discharge, compared with the
                // stored summary and with a recalculation from the raw data.
                helper.AddSamples(crossing);

                // The using block closes the writer before the paths are handed to the session, so
                // the .jsonlog is complete when the session takes it.
                var paths = AdcpDataPaths.CreateInTemporaryStorage(false, true);
                using (var writer = new AdcpJsonLogDataWriter(paths.JsonLogDataPath))
                    writer.WriteSamples(crossing.Select(s => new SampleDetails(instrument, s.RawDataSample)));
                string id;
                using (var session = MovingBoatDataSession.CreateRealTimeSession(Path.Combine(platform.InternalDataFolder, "Collecting")))
                {
                    session.SetTransectSetupTemplate(MovingBoatTests.Setup());
                    // The generated id is kept, because every later lookup of this measurement
                    // goes through it.
                    id = session.GenerateNewAdcpMeasurementId(AdcpMeasurementType.Transect, SimulatedAdcp.Start, "");
                    // A start-edge step maps to StartEdge and an end-edge step to EndEdge; every
                    // other step becomes TransectSection. The list keeps the order of the samples
                    // in the .jsonlog, because the recalculation below pairs them by index.
                    var sampleConfigurations = crossing.Select(s => new MovingBoatSampleConfiguration(s.RawDataSample.SampleNumber,
                        s.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatStartEdge ? MovingBoatSampleType.StartEdge
                        : s.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatEndEdge ? MovingBoatSampleType.EndEdge : MovingBoatSampleType.TransectSection,
                        true, new int[0]));
                    session.AddNewMovingBoatAdcpMeasurement(id, new MovingBoatAdcpMeasurementConfiguration(id, MovingBoatTests.Setup(), true,
                        helper.TransectSummary, sampleConfigurations, false), paths);
                    session.SaveAs(file);
                }

                using (var session = MovingBoatDataSession.OpenPostProcessingSession(file))
                {
                    // An original recording is always locked.
                    Assert.True(session.Properties.IsOriginalDataCollectionSession);
                    Assert.True(session.Properties.IsLocked);
                    // MovingBoatTests.Setup() gives a left-bank distance of 3; the edit below
                    // replaces it with 5.
                    Assert.Equal(3, session.GetTransectSetupTemplate().EdgeConfiguration.LeftBank.DistanceToBank);
                    Assert.Equal(id, session.ListAdcpMeasurements().Single().MeasurementId);
                    var configuration = session.GetAdcpMeasurementConfiguration(id);
                    // The summary is stored as given, so the check uses exact equality.
                    Assert.Equal(helper.TransectSummary.TotalDischarge, configuration.Summary.TotalDischarge);
                    Assert.Equal("SIM-1", configuration.Setup.SystemInformation.SerialNumber);

                    // The raw data gives the same discharge again.
                    AdcpData data;
                    // The stream is disposed once LoadFromJsonLog has read it.
                    using (var stream = session.GetAdcpMeasurementJsonLogDataStream(id))
                        data = AdcpDataReader.LoadFromJsonLog(stream, true);
                    var recalculated = new MovingBoatCalculationsHelper(configuration.Setup, data.AdcpSessionInfo.RiverSystem);
                    // The Select index pairs each raw sample with the stored configuration at the
                    // same position, and ToMovingBoatStepType turns the sample type back into a
                    // step type.
                    recalculated.AddSamples(data.Samples.Select((s, ix) => new RiverData(s, configuration.SampleConfigurations[ix].SampleType.ToMovingBoatStepType())));
                    // The recalculation works from the stored raw samples, so the discharge is
                    // compared to 9 decimal places rather than exactly.
                    Assert.Equal(helper.TransectSummary.TotalDischarge, recalculated.TransectSummary.TotalDischarge, 9);

                    // Edit and save.
                    session.SetTransectSetupTemplate(MovingBoatTests.Setup(null, 5));
                    // Changing the template alone is enough to mark the session as changed.
                    Assert.True(session.HasUnsavedChanges);
                    session.Save(true);
                }

                using (var session = MovingBoatDataSession.OpenPostProcessingSession(file))
                {
                    // The value 5 comes from Setup(null, 5), so the edited template came back from
                    // the file.
                    Assert.Equal(5, session.GetTransectSetupTemplate().EdgeConfiguration.LeftBank.DistanceToBank);
                    Assert.NotNull(session.GetAdcpMeasurementConfiguration(id));

                    // A read-only file is not overwritten.
                    new FileInfo(file).IsReadOnly = true;
                    session.SetTransectSetupTemplate(MovingBoatTests.Setup());
                    // The read-only attribute is cleared right after this check, which leaves the
                    // file writable.
                    Assert.Throws<IOException>(() => session.Save(false));
                    new FileInfo(file).IsReadOnly = false;
                }
            }
        }
    }
}
