/*
 * Turns NTRIP source table STR lines into NtripDataStream objects and holds the resulting lists.
 * ParseFromString splits one line on ';' and maps fields 1 to 18 in order through
 * GetValueOrDefault. A missing or malformed field gets the default value of its type instead of an
 * error.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TalteVan.AppLogic.Ntrip
{
    public class NtripDataStream
    {
        public string MountPoint { get; set; }

        public string Identifier { get; set; }

        public string Format { get; set; }

        public string FormatDetails { get; set; }

        public int Carrier { get; set; }

        public string NavSystem { get; set; }

        public string Network { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int NMEA { get; set; }

        public int Solution { get; set; }

        public string Generator { get; set; }

        public string CompressionEncryption { get; set; }

        public string Authentication { get; set; }

        public string Fee { get; set; }

        public int BitRate { get; set; }

        public string Miscellaneous { get; set; }

        /// <summary>
        /// This is not part of the table line; ParseFromString sets it to NaN, and nothing here
        /// computes it.
        /// </summary>
        public double DistanceFromCurrentLocation { get; set; }
    }

    public class SourceTable
    {
        public List<NtripDataStream> DataStreams { get; set; }

        /// <summary>
        /// GetSourceTableAsync skips CAS lines, so this list stays empty in the tables it returns.
        /// </summary>
        public List<NtripCaster> Casters { get; set; }

        /// <summary>
        /// Both lists start empty and are never null.
        /// </summary>
        public SourceTable()
        {
            DataStreams = new List<NtripDataStream>();
            Casters = new List<NtripCaster>();
        }

        public static NtripDataStream ParseFromString(string line)
        {
            // Trim removes the '\r' left over from splitting on '\n'. Index 0 holds the 'STR' tag
            // and is not stored. For example, 'STR;MP1;Id;RTCM 3' gives MountPoint 'MP1',
            // Identifier 'Id' and Format 'RTCM 3'; every later string is null and every later
            // number is 0.
            var strArray = line.Trim().Split(';');

            return new NtripDataStream
            {
                MountPoint = GetValueOrDefault<string>(strArray, 1),
                Identifier = GetValueOrDefault<string>(strArray, 2),
                Format = GetValueOrDefault<string>(strArray, 3),
                FormatDetails = GetValueOrDefault<string>(strArray, 4),
                Carrier = GetValueOrDefault<int>(strArray, 5),
                NavSystem = GetValueOrDefault<string>(strArray, 6),
                Network = GetValueOrDefault<string>(strArray, 7),
                Country = GetValueOrDefault<string>(strArray, 8),
                Latitude = GetValueOrDefault<double>(strArray, 9),
                Longitude = GetValueOrDefault<double>(strArray, 10),
                NMEA = GetValueOrDefault<int>(strArray, 11),
                Solution = GetValueOrDefault<int>(strArray, 12),
                Generator = GetValueOrDefault<string>(strArray, 13),
                CompressionEncryption = GetValueOrDefault<string>(strArray, 14),
                Authentication = GetValueOrDefault<string>(strArray, 15),
                Fee = GetValueOrDefault<string>(strArray, 16),
                BitRate = GetValueOrDefault<int>(strArray, 17),
                Miscellaneous = GetValueOrDefault<string>(strArray, 18),
                DistanceFromCurrentLocation = double.NaN
            };
        }

        /// <summary>
        /// Returns default(T) when the index is past the end, when an int or double field does not
        /// parse, or when T is not int, double or string. Doubles use the invariant culture, so
        /// '52.1' gives 52.1 in any locale, while ints use the current culture. An empty Carrier
        /// field gives 0, and a missing Miscellaneous field gives null.
        /// </summary>
        private static T GetValueOrDefault<T>(string[] data, int index)
        {
            if (index < data.Length)
            {
                if (typeof(T) == typeof(int))
                {
                    if (int.TryParse(data[index], out int i))
                        return (T)(object)i;
                }
                else if (typeof(T) == typeof(double))
                {
                    if (double.TryParse(data[index], NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                        return (T)(object)d;
                }
                else if (typeof(T) == typeof(string))
                {
                    return (T)(object)data[index];
                }
            }
            return default(T);
        }
    }
}
