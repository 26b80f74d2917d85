using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Handheld;
using TalteVan.Globals.Persistence;
using Xunit;

// Handheld tests share static library state (units, desktop folders), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteVan.Framework.Tests
{
    /// <summary>
    /// Builds handheld discharge files the way the handheld does: samples at 1 Hz from a probe
    /// whose X velocity alternates by +-spread around the wanted mean (so the mean is exact and
    /// the standard error is known), optionally with the first samples 1 m/s off (spikes), level
    /// probe, boundary far away.
    /// </summary>
    internal static class HandheldData
    {
        public static readonly DateTime T0 = new DateTime(2021, 5, 4, 9, 0, 0, DateTimeKind.Utc);

        static HandheldData()
        {
            // The handheld's desktop folders (SD Card, FlashDisk) go to a temporary folder,
            // removed when the tests end.
            if (Environment.GetEnvironmentVariable("TALTEVAN_FT2_ROOT") == null)
            {
                var root = Path.Combine(Path.GetTempPath(), "TalteVanFrameworkTests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", root);
                EventHandler delete = (s, e) => { if (Directory.Exists(root)) Directory.Delete(root, true); };
                AppDomain.CurrentDomain.DomainUnload += delete;
                AppDomain.CurrentDomain.ProcessExit += delete;
            }
            Units.LibraryInitializer.Initialize();
        }

        /// <summary>Runs the static setup above.</summary>
        public static void Initialize()
        {
        }

        public static DataFile NewFile(DischargeEquation equation = DischargeEquation.MidSection)
        {
            var file = new DataFile(new DataFileProperties { StartTime = T0, EndTime = T0.AddHours(1), SiteName = "Creek", SiteNumber = "42" },
                new DataCollectionConfiguration(DataCollectionMode.Discharge));
            file.Configuration.Discharge.DischargeEquation = equation;
            return file;
        }

        public static PointMeasurementDetails Details(double vx, double spread = 0.01, int count = 20, double snr = 30, double tiltDegrees = 0,
            double ambiguity = 1.0, DateTime? start = null, double vy = 0.02, int spikes = 0)
        {
            var t = start ?? T0;
            var tilt = tiltDegrees * Math.PI / 180;
            var sensors = new SensorData(15, 1466, 1, 12, new XyzData(Math.Sin(tilt), 0, -Math.Cos(tilt)));
            var samples = Enumerable.Range(0, count).Select(i => new Sample(t.AddSeconds(i),
                new AdvData(new XyzData(vx + (i < spikes ? 1 : 0) + (i % 2 == 0 ? spread : -spread), vy, 0), new BeamData(snr, snr + 1, double.NaN), BeamData.UndefinedValue),
                sensors)).ToList();
            var diagnostics = new DiagnosticsSample(t, samples[0].Adv, sensors, new BoundaryData(1.0, ambiguity, 0.005), new double[0],
                new[] { new DiagnosticsBeamData(new BeamStatistics(10, 0.3, 60), new double[0]) });
            var details = new PointMeasurementDetails(Guid.NewGuid(), 1, samples, diagnostics, Handheld, Probe, null, double.NaN, null);
            AllDetails[details.Id] = details;
            return details;
        }

        public static readonly HandheldInfo Handheld = new HandheldInfo("FT2H1234", "CPU-77", "Mainboard 3", "1.7", "WinCE 6", null);

        public static readonly ProbeInfo Probe = new ProbeInfo("FlowTracker2 ADV", "P2045", "2.1", 2,
            new[] { new BeamStatistics(32, 0.1, 180), new BeamStatistics(33, 0.1, 181) }, false, new XyzData(0, 0, 0), 0, 0, ProbeConfiguration(10e6));

        private static PropertyBag ProbeConfiguration(double systemFrequency)
        {
            var adv = new PropertyBag();
            adv.SetDouble("systemFrequency (Hz)", systemFrequency);
            var info = new PropertyBag();
            info.SetPropertyBag("advInfo", adv);
            var configuration = new PropertyBag();
            configuration.SetPropertyBag("Info", info);
            return configuration;
        }

        /// <summary>Every point's details, as the handheld keeps them beside the data file.</summary>
        public static readonly Dictionary<Guid, PointMeasurementDetails> AllDetails = new Dictionary<Guid, PointMeasurementDetails>();

        public static PointMeasurementDetails DetailsOf(PointMeasurement point) => AllDetails[point.Id];

        public static PointMeasurement Point(double fractionalDepth, PointMeasurementDetails details, UnitType units = UnitType.Metric)
        {
            var start = details.Samples[0].Time;
            return new PointMeasurement(fractionalDepth, 0.1, start, details.Samples.Last().Time, details,
                new HandheldInfoSummary("1.0", WadingRod.TopSetting, units));
        }

        public static Station Station(StationType type, double location, double depth, VelocityMethod method = VelocityMethod.None,
            params PointMeasurement[] points)
        {
            var station = new Station { StationType = type, Location = location, Depth = depth, VelocityMethod = method };
            station.PointMeasurements.AddRange(points);
            return station;
        }

        /// <summary>Open water station measured at 0.6 of the depth.</summary>
        public static Station SixTenths(double location, double depth, double velocity, double spread = 0.01) =>
            Station(StationType.OpenWater, location, depth, VelocityMethod.SixTenths, Point(0.6, Details(velocity, spread)));

        /// <summary>
        /// A computed section: banks at 0 and 4 m, a long 0.6 point at 1 m, a 0.2/0.8 vertical at
        /// 2 m and a 0.6 point at 3 m.
        /// </summary>
        public static DataFile ComputedSection()
        {
            var file = NewFile();
            file.Stations.Add(Station(StationType.LeftBank, 0, 0.2));
            file.Stations.Add(Station(StationType.OpenWater, 1, 0.5, VelocityMethod.SixTenths, Point(0.6, Details(0.4, count: 600, start: T0.AddMinutes(2)))));
            file.Stations.Add(Station(StationType.OpenWater, 2, 0.8, VelocityMethod.TwoTenthsEightTenths,
                Point(0.2, Details(0.6, start: T0.AddMinutes(15))), Point(0.8, Details(0.4, spread: 0.02, start: T0.AddMinutes(16)))));
            file.Stations.Add(Station(StationType.OpenWater, 3, 0.6, VelocityMethod.SixTenths, Point(0.6, Details(0.3, start: T0.AddMinutes(20)))));
            file.Stations.Add(Station(StationType.RightBank, 4, 0.2));
            CalculationsHelper.DataFileRecalculateAll(file, true);
            return file;
        }

        /// <summary>Standard error of the mean of the alternating samples built by <see cref="Details"/>.</summary>
        public static double StandardError(double spread, int count) =>
            Math.Sqrt(count * spread * spread / (count - 1)) / Math.Sqrt(count);
    }

    /// <summary>A folder of its own for a test, deleted afterwards.</summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "TalteVanHandheldTests-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            HandheldData.Initialize();
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
