/*
 * Runs the handheld's data collection code on a desktop, with its folders under a temporary root.
 * One test takes a discharge file from in progress to completed: a second model instance must pick
 * up the same measurement from disk, and completion must write one file and clear the one in
 * progress. Another measures two points from a probe emulator process over a pseudo-terminal pair
 * and checks the computed velocities. A third checks the settings validators on blank and
 * out-of-range text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Device;
using TalteVan.Framework.Handheld;
using TalteVan.UI.Core;
using TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings;
using Xunit;

namespace TalteVan.FlowTracker.Desktop.Tests
{
    public class HandheldTests
    {
        /// <summary>
        /// Sets the root and initializes localization and units once, before any test in the class
        /// runs.
        /// </summary>
        static HandheldTests()
        {
            // The handheld's desktop folders go to a temporary folder, removed when the tests end.
            var root = Path.Combine(Path.GetTempPath(), "FlowTrackerDesktopTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", root);
            // Only process exit removes the folder, so files one test writes stay in place for
            // later tests in the same run.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(root)) Directory.Delete(root, true); };
            Localization.LibraryInitializer.Initialize();
            Units.LibraryInitializer.Initialize();
        }

        [Fact]
        public void FinishingAMeasurementWritesTheDataFileAndEndsTheMeasurement()
        {
            var model = new DataCollectionModel();
            model.DataFile = new DataFile(new DataFileProperties { SiteName = "Creek", SiteNumber = "7" }, new DataCollectionConfiguration(DataCollectionMode.Discharge));
            // A beam check at the start of the file, stored and listed as the beam check screen does.
            var sample = new DiagnosticsSample(DateTime.UtcNow, new AdvData(new XyzData(0, 0, 0), new BeamData(30, 31, double.NaN), BeamData.UndefinedValue),
                new SensorData(15, 1466, 1, 12, new XyzData(0, 0, -1)), new BoundaryData(1, 1, 0.005), new double[0], new DiagnosticsBeamData[0]);
            var beamCheck = new BeamCheck(Guid.NewGuid(), FrameworkSettings.GetHandheldInfo(),
                new ProbeInfo("ADV", "P1", "2.1", 2, new BeamStatistics[0], false, new XyzData(0, 0, 0), 0, 0, null), new[] { sample }, QualityControlWarnings.None);
            model.BeamChecksSaveData(beamCheck);
            model.DataFile.BeamChecks.Add(new BeamCheckSummary(beamCheck));
            model.DataFileSave();
            // The right bank is added first at 4, then the left bank at 0, yet reading back gives
            // 0 then 4, so stations are kept in location order rather than in the order they were
            // added.
            model.DataFileAddOrUpdateStation(new Station { StationType = StationType.RightBank, Location = 4 });
            model.DataFileAddOrUpdateStation(new Station { StationType = StationType.LeftBank, Location = 0 });

            // A program started again continues the measurement in progress.
            Assert.Equal(new[] { 0.0, 4.0 }, new DataCollectionModel().DataFile.Stations.Select(s => s.Location).ToArray());
            Assert.Equal(beamCheck.Id, new DataCollectionModel().DataFile.BeamChecks.Single().Id);

            model.DataFileMoveToCompleted(percent => { });

            // Single throws if there is more than one folder or file, so this also checks that
            // nothing else was written there.
            var folder = DataFileManager.GetFolders().Single();
            var written = new DataFileComplete(DataFileManager.GetFullPath(folder, DataFileManager.GetFiles(folder).Single())).GetDataFile();
            Assert.Equal("Creek", written.Properties.SiteName);
            Assert.Equal(new[] { StationType.LeftBank, StationType.RightBank }, written.Stations.Select(s => s.StationType).ToArray());
            Assert.Equal(beamCheck.Id, written.BeamChecks.Single().Id);
            // Completion clears the model's file, and a new model finds no measurement in progress
            // to resume.
            Assert.Null(model.DataFile);
            Assert.Null(new DataCollectionModel().DataFile);
        }

        [Fact]
        public void TwoPointMeasurementsFromTheProbeGiveTheVelocitiesInTheWater()
        {
            // The probe stand-in at 0.5 m/s on one end of a pty pair, the handheld's probe port on
            // the other (the test host preloads the serial-cable stand-in, see the project file).
            var lines = Path.Combine(Path.GetTempPath(), "ProbeLine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lines);
            // Two linked raw pseudo-terminals without echo: bytes written to one link are read
            // from the other.
            var socat = Process.Start("socat", "pty,raw,echo=0,link=" + lines + "/probe pty,raw,echo=0,link=" + lines + "/handheld");
            Process emulator = null;
            ProbeCommunicator probe = null;
            try
            {
                while (!File.Exists(lines + "/probe") || !File.Exists(lines + "/handheld")) Thread.Sleep(50);
                // Standard input is redirected so the test can send the emulator a new velocity
                // between measurements.
                var start = new ProcessStartInfo("mono", "ProbeEmulator.exe " + lines + "/probe --velocity 0.5") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
                start.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libserialcable.so");
                emulator = Process.Start(start);
                Environment.SetEnvironmentVariable("TALTEVAN_PROBE_PORT", lines + "/handheld");

                var dataFile = new DataFile(new DataFileProperties(), new DataCollectionConfiguration(DataCollectionMode.Discharge));
                probe = new ProbeCommunicator(new ProbeCommunicatorPlatformDependencies(new CpuSpeedDriver()));
                // One 90 s deadline covers both measurements; once it passes, the loops stop and
                // the sample-count assert fails, reporting the count reached.
                var deadline = DateTime.UtcNow.AddSeconds(90);
                // As the point measurement screen does: diagnostics until the probe is known, then
                // samples for the point, then the probe off.
                Func<double, PointMeasurement> measure = fractionalDepth =>
                {
                    probe.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(dataFile);
                    probe.Mode = ProbeOperationMode.Diagnostics;
                    DiagnosticsSample diagnostics = null;
                    while ((diagnostics = probe.GetQueuedDiagnosticsData().LastOrDefault()) == null && DateTime.UtcNow < deadline) Thread.Sleep(250);
                    probe.Mode = ProbeOperationMode.DataCollection;
                    var samples = new List<Sample>();
                    // The queue is drained every 250 ms, so the count can pass 10 by up to one
                    // batch.
                    while (samples.Count < 10 && DateTime.UtcNow < deadline)
                    {
                        Thread.Sleep(250);
                        samples.AddRange(probe.GetQueuedDataCollectionData());
                    }
                    // The probe is switched off before the assert, so a failed count does not
                    // leave it collecting.
                    probe.Mode = ProbeOperationMode.Off;
                    Assert.True(samples.Count >= 10, "samples from the probe: " + samples.Count);

                    var details = new PointMeasurementDetails(Guid.NewGuid(), probe.SamplingRate, samples, diagnostics, null, probe.GetProbeInfo(),
                        dataFile.Configuration, double.NaN, null);
                    // The point's start and end times come from its first and last samples.
                    var point = new PointMeasurement(fractionalDepth, 0.2, samples.First().Time, samples.Last().Time, details, new HandheldInfoSummary("2.0", WadingRod.Handheld, UnitType.Metric));
                    CalculationsHelper.PointMeasurementCalculate(dataFile, point);
                    return point;
                };

                var first = measure(0.2);
                // Sent between the two measurements, so the second point must show a different
                // speed from the first.
                emulator.StandardInput.WriteLine("velocity 0.8");
                var second = measure(0.8);

                Assert.Equal("EMU0019", first.ProbeInfo.SerialNumber);
                // The probe's turbulence is +-1 cm/s.
                Assert.InRange(first.Calculations.Velocity.X, 0.49, 0.51);
                Assert.InRange(second.Calculations.Velocity.X, 0.79, 0.81);
            }
            finally
            {
                // Runs even after a failure: the probe is disposed before its line goes away, then
                // the emulator and the pty processes are killed and the link folder is removed.
                probe?.Dispose();
                if (emulator != null && !emulator.HasExited) emulator.Kill();
                if (!socat.HasExited) socat.Kill();
                Directory.Delete(lines, true);
            }
        }

        [Fact]
        public void DataCollectionSettingsAcceptBlankTemperatureAndSoundSpeedAndRejectOutOfRange()
        {
            // Blank means measured temperature and calculated sound speed.
            var temperature = DataCollectionSettingsValidation.Temperature.Validate("");
            Assert.True(temperature.IsValid && double.IsNaN(temperature.Value));
            Assert.True(double.IsNaN(DataCollectionSettingsValidation.SoundSpeed.Validate(" ").Value));

            Assert.False(DataCollectionSettingsValidation.Temperature.Validate("51").IsValid);
            // "9" is rejected while "40" is accepted with the value 40, so the lower bound for
            // averaging time lies above 9 and no higher than 40.
            Assert.False(DataCollectionSettingsValidation.AveragingTime.Validate("9").IsValid);
            Assert.False(DataCollectionSettingsValidation.Salinity.Validate("abc").IsValid);
            Assert.Equal(40, DataCollectionSettingsValidation.AveragingTime.Validate("40").Value);
        }
    }
}
