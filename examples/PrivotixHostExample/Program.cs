/*
 * A single handle from CreateHelper is passed to every later call, and DestroyHelper runs whether
 * or not OpenFile succeeded. Each sample's bytes are fetched into a buffer sized by
 * GetRawSampleDataSize, then handed back for conversion into an M9Sample whose pointer fields aim
 * at arrays pinned here. The exit code is 1 for a wrong argument count, 2 if the file did not
 * open, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using CALDAREX.PRIVOTIX;

namespace PrivotixHostExample
{
    /// <summary>
    /// Plays the native host's part on the .ydff recording named on the command line: calls the
    /// HelperExports entry points in the host's order (create, open, beam angles, structure JSON,
    /// then each sample's raw bytes and its M9Sample record, destroy) and prints what they return.
    /// The JSON goes beside the recording, as FILE.json.
    /// </summary>
    static unsafe class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1) {
                Console.Error.WriteLine("usage: PrivotixHostExample FILE.ydff");
                return 1;
            }
            string filePath = args[0];
            // ChangeExtension replaces only the last extension, so data/run.ydff becomes
            // data/run.json.
            string jsonPath = Path.ChangeExtension(filePath, ".json");

            int h = HelperExports.CreateHelper();
            Console.WriteLine($"CreateHelper: {h}");
            bool opened = HelperExports.OpenFile(h, filePath);
            Console.WriteLine($"OpenFile: {opened}");
            if (opened) {
                // GetBeamAngles writes through the two pointers; each array has twelve slots, but
                // only the first four of each are printed.
                var elevation = new double[12];
                var azimuth = new double[12];
                fixed (double* e = elevation, a = azimuth)
                    HelperExports.GetBeamAngles(h, e, a);
                Console.WriteLine($"GetBeamAngles: elevation {string.Join(" ", elevation.Take(4))} rad, azimuth {string.Join(" ", azimuth.Take(4))} rad");
                Console.WriteLine($"StructureAsJSON: {HelperExports.StructureAsJSON(h, jsonPath)} ({jsonPath})");
                Console.WriteLine($"GetSampleCount: {HelperExports.GetSampleCount(h)}");

                // The host's buffers for one record: cells and GPS fixes behind the record's pointers.
                var vels = new ulong[Constants.N_CELLS];
                var amps = new ulong[Constants.N_CELLS];
                var gps = new GPSSample[16];
                // The count is queried again on every pass, and the loop exits only once a query
                // returns zero or less, so it keeps going as long as the calls inside leave
                // samples in the count.
                while (HelperExports.GetSampleCount(h) > 0) {
                    int size = HelperExports.GetRawSampleDataSize(h);
                    var raw = new byte[size];
                    bool read;
                    fixed (byte* p = raw)
                        read = HelperExports.GetRawSampleData(h, p, size);
                    Console.Write($"GetRawSampleDataSize: {size}, GetRawSampleData: {read}");

                    // maxCells and maxGPS give the converter the capacity of the arrays behind the
                    // pointers: N_CELLS entries each for vels and amps, and 16 for gps. The same
                    // arrays are reused for every sample, so each record overwrites the previous
                    // one.
                    var m9 = new M9Sample { maxCells = vels.Length, maxGPS = gps.Length };
                    bool converted;
                    // The addresses stored in m9 are valid only while these fixed blocks pin the
                    // arrays, so the conversion must run inside them; afterwards the values are
                    // read from vels and amps directly, never through m9's pointers.
                    fixed (ulong* v = vels, a = amps)
                    fixed (GPSSample* g = gps) {
                        m9.vels = v;
                        m9.amps = a;
                        m9.gps = g;
                        converted = HelperExports.ConvertRawToM9Sample(h, raw, size, &m9);
                    }
                    Console.WriteLine($", ConvertRawToM9Sample: {converted}");
                    if (converted) {
                        // heading is divided by 100 for display, so a stored 12345 prints as
                        // 123.45 deg.
                        Console.WriteLine($"  sample {m9.sample_no} time {m9.time} ms, beam set {m9.beam_set}, {m9.no_cells} cells of {m9.cell_len} mm, sos {m9.sos} m/s, heading {m9.heading / 100.0} deg");
                        Console.WriteLine($"  bottom track: range {m9.beam1Range} {m9.beam2Range} {m9.beam3Range} {m9.beam4Range} m, velocity {m9.beam1Vel} {m9.beam2Vel} {m9.beam3Vel} {m9.beam4Vel} mm/s");
                        if (m9.no_cells > 0)
                            Console.WriteLine($"  cell 0: velocities 0x{vels[0]:X16}, amplitudes 0x{amps[0]:X16}");
                        if (m9.gpsCnt > 0)
                            Console.WriteLine($"  {m9.gpsCnt} GPS fixes, position {m9.latitude} {m9.longitude}");
                    }
                }
            }
            HelperExports.DestroyHelper(h);
            Console.WriteLine("DestroyHelper");
            return opened ? 0 : 2;
        }
    }
}
