using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Common;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Tests.Rsq;
using TalteVan.Globals.Persistence;
using TalteVan.Units.MeasurementTypeImplementations;
using CoordinateSystem = TalteVan.Framework.Data.CoordinateSystem;
using DepthReference = TalteVan.Framework.Data.DepthReference;
using HeadingSource = TalteVan.Framework.Data.HeadingSource;
using TrackReference = TalteVan.Framework.Data.TrackReference;

namespace TalteVan.AppLogic.Tests
{
    /// <summary>
    /// Crossings of a 4.2 m deep channel (1/6 power-law flow along +x, boat moving along -y) by the
    /// simulated instrument, and the transect setup they are measured with.
    /// </summary>
    internal static class Crossings
    {
        public const double Depth = 4.2;

        /// <summary>Bottom-track reference, sloped edges 3 m (left) and 2 m (right), three edge profiles each.</summary>
        public static TransectSetup Setup(int edgeProfiles = 3)
        {
            var system = new SystemConfiguration(SimulatedAdcp.TransducerDepth, 0, 0, double.NaN, double.NaN, 0, 0, 0, 0, 0,
                CoordinateSystem.Xyz, DepthReference.BottomTrack, TrackReference.BottomTrack, HeadingSource.InternalCompass, MovingBedCorrection.None);
            var edges = new EdgeConfiguration(EdgeType.LeftBank,
                new Edge(3, EdgeMethod.Slope, double.NaN, edgeProfiles, false, 0, SimulatedAdcp.Start, 0.3535),
                new Edge(2, EdgeMethod.Slope, double.NaN, edgeProfiles, false, 0, SimulatedAdcp.Start, 0.3535));
            return TransectSetup.Blank.CloneWithChanges(systemConfiguration: system, edgeConfiguration: edges);
        }

        /// <summary>
        /// Samples numbered from 1, <paramref name="spacingMs"/> apart, the boat moving at 1 m/s; the
        /// samples listed in <paramref name="lostBottom"/> have no bottom track.
        /// </summary>
        public static RiverSample[] Samples(int count, int spacingMs = 1000, params int[] lostBottom) =>
            Enumerable.Range(1, count).Select(n =>
            {
                var sample = SimulatedAdcp.Sample(n, Depth, SimulatedAdcp.PowerLaw(0.9), 0, -1);
                if (lostBottom.Contains(n))
                    sample = new RiverSample(n, sample.SampleTime, sample.ActualSampleTime, sample.Adp,
                        new BtData(10, 0, 0, new[] { double.NaN, double.NaN, double.NaN, double.NaN }.ToList().AsReadOnly(),
                            new[] { double.NaN, double.NaN, double.NaN, double.NaN }.ToList().AsReadOnly(), sample.Bt.VelocityStdDev,
                            sample.Bt.Contrast, sample.Bt.Strength, sample.Bt.RecoveredFraction, sample.Bt.PingType),
                        sample.Gps, sample.Gga, sample.Vtg, sample.Sensors, sample.Vb, sample.Compass, sample.SystemStatus, sample.ProfileBeams, sample.GpsRecords, sample.RawGpsData);
                return sample.CloneWithNewNumberAndTime(n, SimulatedAdcp.Start.AddMilliseconds(n * spacingMs));
            }).ToArray();

        /// <summary>The recording the program's simulated connection replays, shipped beside it.</summary>
        public static readonly string ShippedRecording = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportFiles", "SimulatedData.jsonlog");

        /// <summary>What the simulated instrument reports on connecting, as the shipped recording holds it.</summary>
        public static AdcpSessionInfo Instrument()
        {
            using (var stream = File.OpenRead(ShippedRecording))
                return AdcpDataReader.LoadFromJsonLog(stream, false).AdcpSessionInfo;
        }

        /// <summary>
        /// A loop: 10 s out across the flow at 1 m/s and 10 s back, weaving by 1 cm/s (a bottom track
        /// repeating itself counts as bad), over a bed moving downstream (+x)
        /// at <paramref name="bedVelocity"/>, numbered from <paramref name="firstNumber"/>.
        /// </summary>
        public static RiverSample[] Loop(int firstNumber, double bedVelocity) =>
            Enumerable.Range(0, 20).Select(i => SimulatedAdcp.Sample(firstNumber + i, Depth, SimulatedAdcp.PowerLaw(0.9), i % 2 == 0 ? 0.01 : -0.01, i < 10 ? -1 : 1, bedVelocity)).ToArray();

        /// <summary>
        /// A saved session holding one transect per sample list: the first and last three samples
        /// of each are its edges.
        /// </summary>
        public static string SavedSession(string folder, params RiverSample[][] transects) =>
            SavedSession(folder, transects.Select(t => (AdcpMeasurementType.Transect, t)).ToArray());

        /// <summary>
        /// A saved session with the given measurements; a loop's samples are all loop samples.
        /// </summary>
        public static string SavedSession(string folder, params (AdcpMeasurementType Type, RiverSample[] Samples)[] measurements)
        {
            var file = Path.Combine(folder, "Transects.rsqmb");
            var instrument = Instrument();
            using (var session = MovingBoatDataSession.CreateRealTimeSession(Path.Combine(folder, "Recording")))
            {
                session.SetTransectSetupTemplate(Setup());
                for (var t = 0; t < measurements.Length; t++)
                {
                    var samples = measurements[t].Samples;
                    var types = samples.Select((s, ix) => measurements[t].Type == AdcpMeasurementType.Loop ? MovingBoatSampleType.Loop
                        : ix < 3 ? MovingBoatSampleType.StartEdge : ix >= samples.Length - 3 ? MovingBoatSampleType.EndEdge : MovingBoatSampleType.TransectSection).ToArray();
                    var helper = new MovingBoatCalculationsHelper(Setup(), instrument.RiverSystem);
                    helper.AddSamples(samples.Select((s, ix) => new RiverData(s, types[ix].ToMovingBoatStepType())));
                    var paths = AdcpDataPaths.CreateInTemporaryStorage(false, true);
                    using (var writer = new AdcpJsonLogDataWriter(paths.JsonLogDataPath))
                        writer.WriteSamples(samples.Select(s => new SampleDetails(instrument, s)));
                    var id = session.GenerateNewAdcpMeasurementId(measurements[t].Type, SimulatedAdcp.Start.AddMinutes(t), "");
                    session.AddNewMovingBoatAdcpMeasurement(id, new MovingBoatAdcpMeasurementConfiguration(id, Setup(), true, helper.TransectSummary,
                        samples.Select((s, ix) => new MovingBoatSampleConfiguration(s.SampleNumber, types[ix], true, new int[0])), false), paths);
                }
                session.SaveAs(file);
            }
            return file;
        }

        /// <summary>A recording the simulated connection replays as the instrument.</summary>
        public static string Recording(string folder, RiverSample[] samples)
        {
            var path = Path.Combine(folder, "Instrument.jsonlog");
            var instrument = Instrument();
            using (var writer = new AdcpJsonLogDataWriter(path))
                writer.WriteSamples(samples.Select(s => new SampleDetails(instrument, s)));
            return path;
        }
    }
}
