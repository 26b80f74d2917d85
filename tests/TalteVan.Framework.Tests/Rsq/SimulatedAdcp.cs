using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.Framework.Calculations.AdpProfileResolution.Adp;
using TalteVan.Framework.Common;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals.Persistence;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Tests.Rsq
{
    /// <summary>
    /// A four-beam instrument (Janus, 25 degrees; beams 1/2 in the x plane, 3/4 in the y plane)
    /// mounted 0.2 m deep, with or without compass (no tilt). Its raw samples are generated from a
    /// known flow: the water moves along +x (east) with speed u(z) at height z above the bed,
    /// given as the integral F(z) of u from the bed, so each cell reports the exact mean over its
    /// depth. Without compass the instrument axes are x and y; with compass x points to the
    /// heading.
    /// </summary>
    internal static class SimulatedAdcp
    {
        public const double TransducerDepth = 0.2, Blanking = 0.2, Pulse = 0.1, CellSize = 0.25;
        public const int CellCount = 30;
        public static readonly DateTime Start = new DateTime(2020, 6, 1, 10, 0, 0, DateTimeKind.Utc);
        private static readonly double S = Math.Sin(25 * Math.PI / 180), C = Math.Cos(25 * Math.PI / 180);

        static SimulatedAdcp()
        {
            if (Environment.GetEnvironmentVariable("TALTEVAN_FT2_ROOT") == null)
                Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Path.Combine(Path.GetTempPath(), "TalteVanFrameworkTests-" + Guid.NewGuid().ToString("N")));
            Units.LibraryInitializer.Initialize();
        }

        /// <summary>The raw session information the instrument reports when it connects.</summary>
        public static PropertyBag SessionInfo(bool compass = false)
        {
            // Beam to x, y, z, error velocity; beam sets 1 and 2 (vertical beams) are unused.
            var matrix = new double[48];
            new[]
            {
                1 / (2 * S), -1 / (2 * S), 0, 0,
                0, 0, -1 / (2 * S), 1 / (2 * S),
                1 / (4 * C), 1 / (4 * C), 1 / (4 * C), 1 / (4 * C),
                1 / (4 * S), 1 / (4 * S), -1 / (4 * S), -1 / (4 * S),
            }.CopyTo(matrix, 0);
            var options = new PropertyBag();
            options.SetInt("compass", compass ? 1 : 0);
            options.SetInt("accelerometer", 0);
            var info = new PropertyBag();
            info.SetDoubleArray("InstrumentMatrixFromRivrFile", matrix);
            info.SetValueWithUnitsArray("BeamSetFrequenciesFromRivrFile", MeasurementTypes.Frequency, new[] { 3e6, 1e6, 1e6 });
            info.SetPropertyBag("instrumentOptions", options);
            var sensorConfiguration = new PropertyBag();
            sensorConfiguration.SetPropertyBag("Info", info);
            var sessionInfo = new PropertyBag();
            sessionInfo.SetSerializable("InstrumentInfo", new SystemInformation("ADCP", "RS2", "", "RS2 simulated", 1, "SIM-1", compass));
            sessionInfo.SetPropertyBag("SensorConfiguration", sensorConfiguration);
            return sessionInfo;
        }

        public static AdcpSessionInfo Session(bool compass = false) => new AdcpSessionInfo(SessionInfo(compass));

        /// <summary>Mean of u over the part of cell <paramref name="cell"/> above the bed.</summary>
        public static double CellMean(Func<double, double> flowIntegral, double depth, int cell)
        {
            var top = depth - TransducerDepth - Blanking - Pulse - cell * CellSize;
            return (flowIntegral(top) - flowIntegral(Math.Max(0, top - CellSize))) / CellSize;
        }

        /// <summary>
        /// One second-long sample at <paramref name="depth"/> (from the surface): the boat moves
        /// over ground with (boatX, boatY) m/s, the bed with (bedX, bedY); a compass reads
        /// <paramref name="heading"/> (degrees).
        /// </summary>
        public static RiverSample Sample(int number, double depth, Func<double, double> flowIntegral,
            double boatX, double boatY, double bedX = 0, double bedY = 0, double? heading = null)
        {
            var turn = Math.PI / 2 - (heading ?? 90) * Math.PI / 180;
            double[] Beams(double east, double north)
            {
                var x = Math.Cos(turn) * east + Math.Sin(turn) * north;
                var y = -Math.Sin(turn) * east + Math.Cos(turn) * north;
                return new[] { S * x, -S * x, -S * y, S * y };
            }
            ReadOnlyCollection<double> Four(double v) => new ReadOnlyCollection<double>(new[] { v, v, v, v });
            ReadOnlyCollection<double> Cells(double v) => new ReadOnlyCollection<double>(Enumerable.Repeat(v, CellCount).ToArray());

            var range = depth - TransducerDepth;
            // Cells reaching into the bed see the bed (side lobes); the screening removes them.
            var cellBeams = Enumerable.Range(0, CellCount).Select(cell => cell * CellSize + Blanking + Pulse + CellSize <= range
                ? Beams(CellMean(flowIntegral, depth, cell) - boatX, -boatY)
                : Beams(bedX - boatX, bedY - boatY)).ToArray();
            var profileBeams = Enumerable.Range(0, 4).Select(beam => new AdpProfileBeam(Cells(30),
                new ReadOnlyCollection<double>(cellBeams.Select(b => b[beam]).ToArray()), Cells(0.01), Cells(0.01), Cells(0.9))).ToArray();
            var time = Start.AddSeconds(number);
            return new RiverSample(number, time, time,
                new AdpData(10, 0, 0, 0, 0, Blanking, Pulse, 0.05, 0, CellSize, Blanking + Pulse, 5, ProfileType.PC),
                new BtData(10, 10, 0, Four(range), new ReadOnlyCollection<double>(Beams(bedX - boatX, bedY - boatY)), Four(0.01), Four(40), Four(60), Four(1), BtPingType.PC),
                new GpsSampleSummary(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, double.NaN, double.NaN, double.NaN, double.NaN, 0, double.NaN, double.NaN),
                null, null,
                new SensorData(20, 0, 12, 1481.4),
                new VbData(10, 10, 2, range, double.NaN, 40, 60),
                new CompassData(heading ?? 0, 0, 0, 0, 0, 0, 0, 20, XyzData.UndefinedValue, XyzData.UndefinedValue, 0),
                null,
                new ReadOnlyCollection<AdpProfileBeam>(profileBeams),
                new ReadOnlyCollection<GpsCombinedDataRecord>(new GpsCombinedDataRecord[0]),
                null);
        }

        /// <summary>The 1/6 power law u = a z^(1/6), integrated.</summary>
        public static Func<double, double> PowerLaw(double a) => z => a * Math.Pow(z, 7.0 / 6) * 6 / 7;
    }
}
