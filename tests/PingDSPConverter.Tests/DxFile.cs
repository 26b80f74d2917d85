/*
 * Produces a binary file of synthetic pings with BinaryWriter, which writes each integer, float
 * and tick count in a fixed-size little-endian form. Each ping is written in a set order: a
 * four-byte ASCII tag, the ping time, sound velocity and two tilts. Then come the 2D, 3D and
 * bathymetry blocks for each of two sides, each led by its sample count, and last a count of
 * sentences, each stored with time, length and bytes.
 */
using System;
using System.IO;
using System.Text;

namespace PingDSPConverter.Tests
{
    /// <summary>
    /// Writes test pings in the .3dss-dx layout that stubs/PingDsp/Dx.cs documents: every ping
    /// has 2D and 3D sidescan, sonar bathymetry and $GPRMC, $GPHDT and TSS sentences.
    /// </summary>
    public static class DxFile
    {
        /// <summary>
        /// Ping times are derived from this instant: ping p is stamped 200·p ms later, so ping 3
        /// sits 600 ms after it.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2020, 5, 17, 13, 5, 7, 250, DateTimeKind.Utc);
        public const int SamplesBathy = 8;

        public static void Write(string path, int pings, int samples3D = 40, double lat = 45)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                for (int p = 0; p < pings; p++)
                {
                    DateTime t = Start.AddMilliseconds(200 * p);
                    w.Write(Encoding.ASCII.GetBytes("3DXR"));
                    w.Write(t.Ticks);
                    w.Write(1500f);             // sound velocity at the face
                    w.Write(20f); w.Write(20f); // transducer tilts, degrees
                    for (int side = 0; side < 2; side++)
                    {
                        w.Write(50);
                        for (int i = 0; i < 50; i++) { w.Write(0.1f * (i + 1)); w.Write((float)(i % 200)); }
                    }
                    // 3D samples from -0.6 to 0.6 rad: those below the 20 degree tilt (0.349 rad) are used
                    for (int side = 0; side < 2; side++)
                    {
                        w.Write(samples3D);
                        // With samples3D = 40, ranges step by 0.5 from 5 and angles by 0.03 from
                        // -0.6, so the last sample has range 24.5 and angle 0.57 and never reaches
                        // 25 or 0.6.
                        for (int i = 0; i < samples3D; i++) { w.Write(5f + 20f * i / samples3D); w.Write(-0.6f + 1.2f * i / samples3D); w.Write(100f + i % 100); }
                    }
                    for (int side = 0; side < 2; side++)
                    {
                        w.Write(SamplesBathy);
                        for (int i = 0; i < SamplesBathy; i++) { w.Write(10f + i); w.Write(-0.2f * i); }
                    }
                    string hhmmss = t.ToString("HHmmss.ff");
                    string[] sentences =
                    {
                        "$GPRMC," + hhmmss + ",A," + Nmea(lat, 2) + "," + (lat >= 0 ? "N" : "S") + "," + Nmea(-63, 3) + ",W" + ",5.2,87.5,170520,,*00",
                        "$GPHDT,88.25,T*00",
                        ":00A0C8 -0012U 0123  -0045",
                    };
                    w.Write(sentences.Length);
                    foreach (string s in sentences)
                    {
                        w.Write(t.Ticks);
                        // The length is a character count, and it equals the byte count that
                        // follows because the sentences are ASCII.
                        w.Write(s.Length);
                        w.Write(Encoding.ASCII.GetBytes(s));
                    }
                }
            }
        }

        // NMEA DDMM.mmmm / DDDMM.mmmm
        static string Nmea(double deg, int degDigits)
        {
            // The sign is dropped here because the caller adds the hemisphere letter. For 45 with
            // two degree digits this gives 4500.0000, and for -63 with three it gives 06300.0000.
            deg = Math.Abs(deg);
            int d = (int)deg;
            return d.ToString(new string('0', degDigits)) + ((deg - d) * 60).ToString("00.0000", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
