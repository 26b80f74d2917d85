using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Talrarel.Ctd.Settings;
using Talrarel.Globals.Processing;

namespace Talrarel.Ctd.CtdFiles
{
    /// <summary>
    /// A CTD file on disk. The raw part is what the device wrote: "% Key,Value" header lines, one
    /// column header line and one line per sample (sample number, time in s, pressure in dbar,
    /// temperature in C, conductivity in uS/cm, housing temperature in C). A processed file is the
    /// raw part followed by a "[Processed]" line and the user's edits as "Key,Value" lines (cast
    /// type, deleted flag, manual location, projects and discarded samples). The samples are
    /// split into down and up casts and binned when the file is read.
    /// </summary>
    public sealed class CtdDiskFileInfo
    {
        /// <summary>
        /// SplitText looks for this marker only at the start of a line, so the same text inside a
        /// line does not split the file.
        /// </summary>
        private const string ProcessedSectionMarker = "[Processed]";
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Kept as read, minus trailing line breaks, so SaveProcessedFileAs writes the device's
        /// part back unchanged. It stays empty when the path is null.
        /// </summary>
        private readonly string _rawText = "";
        private readonly Dictionary<string, string> _header = new Dictionary<string, string>();
        private readonly List<string[]> _rows = new List<string[]>();
        private readonly HashSet<int> _discardedSamples = new HashSet<int>();
        private List<string> _projects = new List<string>();
        private int? _userCastType;

        /// <summary>
        /// Reads the file. A null path gives an empty file info holding no samples, which stands
        /// for a file that could not be read.
        /// </summary>
        public CtdDiskFileInfo(string filePath)
        {
            FilePath = filePath;
            DeviceSerialNumber = "";
            // NaN means the header had no usable value. The positions stay NaN when the path is
            // null.
            StartLatitude = StartLongitude = EndLatitude = EndLongitude = double.NaN;
            if (filePath != null)
            {
                string text = File.ReadAllText(filePath, Encoding.UTF8);
                string processedText;
                // The split has to come first. Otherwise ParseRaw would take the processed lines
                // as sample lines, and a line such as "Cast type,1" has too few values and throws.
                SplitText(text, out _rawText, out processedText);
                ParseRaw(_rawText);
                ParseProcessed(processedText);
            }
            // Runs even for a null path, so the sample arrays are empty rather than null and the
            // recorded cast type is Header.
            Process();
        }

        #region Properties

        public string FilePath { get; private set; }
        public string DeviceSerialNumber { get; private set; }
        public DateTime CastTime { get; private set; }
        public double SamplesPerSecond { get; private set; }
        public double StartLatitude { get; private set; }
        public double StartLongitude { get; private set; }
        public double EndLatitude { get; private set; }
        public double EndLongitude { get; private set; }
        public bool IsMarkedAsDeleted { get; private set; }
        public double? UserLatitude { get; private set; }
        public double? UserLongitude { get; private set; }
        public float? UserAltitude { get; private set; }

        /// <summary>Cast type the device recorded, or the one the user has set instead.</summary>
        public CtdFileHeaderCastType CastType { get; private set; }

        /// <summary>
        /// A read-only view; the list is only replaced through SetNewProjectsList.
        /// </summary>
        public IList<string> ProjectNames { get { return _projects.AsReadOnly(); } }
        public CastProperties CastProperties { get; private set; }
        public CtdSample[] RawSamples { get; private set; }
        public CtdSample[] DownSamples { get; private set; }
        public CtdSample[] UpSamples { get; private set; }
        public CtdSample[] ProcessedSamples { get; private set; }
        public CtdSample SpotSample { get; private set; }

        #endregion

        #region Raw data

        /// <summary>The raw part of a raw or processed file's bytes.</summary>
        public static byte[] GetRawFileData(byte[] fileData)
        {
            string raw, processed;
            SplitText(Encoding.UTF8.GetString(fileData), out raw, out processed);
            return Encoding.UTF8.GetBytes(raw);
        }

        public static byte[] GetRawFileData(string filePath)
        {
            return GetRawFileData(File.ReadAllBytes(filePath));
        }

        private static void SplitText(string text, out string raw, out string processed)
        {
            // The match index points at the '\n'. For "...\r\n[Processed]\r\nCast type,1", raw
            // ends before that '\n' and its leftover '\r' is trimmed. Processed starts right after
            // the 11-character marker, with a line break that ParseProcessed skips.
            int index = text.IndexOf("\n" + ProcessedSectionMarker, StringComparison.Ordinal);
            // Trailing line breaks are trimmed so each save adds exactly one "\r\n" before the
            // marker, and repeated saves do not pile up blank lines.
            raw = (index < 0 ? text : text.Substring(0, index)).TrimEnd('\r', '\n');
            processed = index < 0 ? "" : text.Substring(index + 1 + ProcessedSectionMarker.Length);
        }

        private void ParseRaw(string raw)
        {
            bool columnsRead = false;
            // Splitting on '\n' and trimming '\r' reads both LF and CRLF files; empty lines are
            // skipped.
            foreach (string line in raw.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0))
            {
                if (line.StartsWith("%", StringComparison.Ordinal))
                {
                    // The key is the text between '%' and the first comma; the value is everything
                    // after it, commas included. A repeated key keeps its last value.
                    int comma = line.IndexOf(',');
                    if (comma > 0)
                        _header[line.Substring(1, comma - 1).Trim()] = line.Substring(comma + 1).Trim();
                }
                else if (!columnsRead)
                {
                    // The first line without '%' is the column header and is skipped.
                    columnsRead = true;
                }
                else
                {
                    string[] row = line.Split(',');
                    // The five required values are number, time, pressure, temperature and
                    // conductivity. The housing temperature column is optional: ProcessCast falls
                    // back to column 3.
                    if (row.Length < 5)
                        throw new InvalidDataException("A sample line must have 5 or more values: " + line);
                    _rows.Add(row);
                }
            }

            DeviceSerialNumber = GetHeader("Device") ?? "";
            DateTime castTime;
            // A time without a zone is taken as UTC, and one with an offset is converted. If
            // parsing fails, CastTime keeps default(DateTime).
            if (DateTime.TryParse(GetHeader("Cast time (UTC)"), Invariant, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out castTime))
                CastTime = DateTime.SpecifyKind(castTime, DateTimeKind.Utc);
            StartLatitude = GetHeaderNumber("Start latitude");
            StartLongitude = GetHeaderNumber("Start longitude");
            EndLatitude = GetHeaderNumber("End latitude");
            EndLongitude = GetHeaderNumber("End longitude");
            SamplesPerSecond = GetHeaderNumber("Samples per second");
            // Missing, unparsable, zero and negative rates all become 1, so the rate passed to
            // SampleProcessing is always positive.
            if (double.IsNaN(SamplesPerSecond) || SamplesPerSecond <= 0)
                SamplesPerSecond = 1;
        }

        private string GetHeader(string key)
        {
            string value;
            return _header.TryGetValue(key, out value) ? value : null;
        }

        private double GetHeaderNumber(string key)
        {
            double value;
            // TryParse fails on a missing (null) header, which gives NaN.
            return double.TryParse(GetHeader(key), NumberStyles.Float, Invariant, out value) ? value : double.NaN;
        }

        #endregion

        #region User edits (processed section)

        private void ParseProcessed(string processed)
        {
            foreach (string line in processed.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0))
            {
                int comma = line.IndexOf(',');
                // Lines without a comma, or starting with one, are ignored. Unknown keys fall
                // through the switch.
                if (comma <= 0)
                    continue;
                // Unlike the raw header, the key is not trimmed. Only the first comma splits, so
                // Location keeps its inner commas.
                string key = line.Substring(0, comma);
                string value = line.Substring(comma + 1);
                switch (key)
                {
                    case "Cast type":
                        // A malformed number throws out of the constructor.
                        _userCastType = int.Parse(value, Invariant);
                        break;
                    case "Marked as deleted":
                        // Only "1" marks the file as deleted; any other value clears the flag.
                        IsMarkedAsDeleted = value == "1";
                        break;
                    case "Location":
                        // The stored order is latitude, longitude, altitude.
                        // SetUserSpecifiedLocation takes longitude first.
                        string[] parts = value.Split(',');
                        UserLatitude = double.Parse(parts[0], Invariant);
                        UserLongitude = double.Parse(parts[1], Invariant);
                        UserAltitude = float.Parse(parts[2], Invariant);
                        break;
                    case "Project":
                        // Duplicates are kept here; only SetNewProjectsList removes them.
                        _projects.Add(value);
                        break;
                    case "Discarded samples":
                        // Numbers are separated by spaces, and RemoveEmptyEntries allows runs of
                        // spaces. The set drops repeated numbers.
                        foreach (string number in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                            _discardedSamples.Add(int.Parse(number, Invariant));
                        break;
                }
            }
        }

        /// <summary>Replaces the projects the file belongs to.</summary>
        public void SetNewProjectsList(IEnumerable<string> projectNames)
        {
            // Distinct keeps the first occurrence of each name in order and compares
            // case-sensitively. No Process call is needed because projects do not affect the
            // samples.
            _projects = projectNames.Distinct().ToList();
        }

        public void SetCastType(int castType)
        {
            _userCastType = castType;
            // Processed again because CastType is derived from _userCastType.
            Process();
        }

        public void SetIsMarkedAsDeleted(bool isMarkedAsDeleted)
        {
            // No Process call is needed because the flag does not affect the samples.
            IsMarkedAsDeleted = isMarkedAsDeleted;
        }

        /// <summary>Sets the manual location; null removes it.</summary>
        public void SetUserSpecifiedLocation(double? longitude, double? latitude, float? altitude)
        {
            UserLongitude = longitude;
            UserLatitude = latitude;
            UserAltitude = altitude;
            // Processed again because latitude and altitude feed the depth calculation.
            Process();
        }

        /// <summary>Discards (or takes back) raw samples by number; the cast is processed again.</summary>
        public void SetSamplesDiscarded(IEnumerable<int> sampleNumbers, bool isDiscarded)
        {
            foreach (int sampleNumber in sampleNumbers)
            {
                if (isDiscarded)
                    _discardedSamples.Add(sampleNumber);
                else
                    _discardedSamples.Remove(sampleNumber);
            }
            // Processed once, after every number has been applied.
            Process();
        }

        public void SaveProcessedFileAs(string filePath)
        {
            // Rebuilt from the raw part, so any earlier processed section is replaced as a whole.
            var text = new StringBuilder(_rawText);
            text.Append("\r\n").Append(ProcessedSectionMarker).Append("\r\n");
            if (_userCastType.HasValue)
                text.Append("Cast type,").Append(_userCastType.Value.ToString(Invariant)).Append("\r\n");
            text.Append("Marked as deleted,").Append(IsMarkedAsDeleted ? "1" : "0").Append("\r\n");
            if (UserLatitude.HasValue && UserLongitude.HasValue)
                text.Append(string.Format(Invariant, "Location,{0:R},{1:R},{2:R}\r\n", UserLatitude.Value, UserLongitude.Value, UserAltitude ?? 0f));
            foreach (string project in _projects)
                text.Append("Project,").Append(project).Append("\r\n");
            if (_discardedSamples.Count > 0)
                text.Append("Discarded samples,").Append(string.Join(" ", _discardedSamples.OrderBy(n => n).Select(n => n.ToString(Invariant)))).Append("\r\n");

            Globals.CommonUtilities.CreateFolderForFileIfNeeded(filePath);
            // The existing file is deleted only after the new text has been fully written to the
            // temporary file.
            string temporaryPath = filePath + ".tmp";
            // Written as UTF-8 without a byte-order mark.
            File.WriteAllText(temporaryPath, text.ToString(), new UTF8Encoding(false));
            if (File.Exists(filePath))
                File.Delete(filePath);
            File.Move(temporaryPath, filePath);
            // Later saves through info.FilePath go to the new path.
            FilePath = filePath;
        }

        #endregion

        #region Processing

        private void Process()
        {
            // Latitude comes from the user first, then the header start latitude, then the default
            // constant.
            double latitude = UserLatitude ?? (double.IsNaN(StartLatitude) ? Constants.DefaultDepthCalculationLatitudeWhenUndefined : StartLatitude);
            double altitude = UserAltitude ?? AppSettings.GeneralDepthCalculationAltitudeWhenUndefined;
            CastProperties = new CastProperties(latitude, altitude);

            // Rows are parsed again on every call, so discard changes take effect. Unparsable
            // values become NaN, but a bad sample number throws.
            RawSamples = _rows.Select(r => new CtdSample(int.Parse(r[0], Invariant), Number(r[1]), Number(r[2]), Number(r[3]), Number(r[4]), double.NaN,
                                                         _discardedSamples.Contains(int.Parse(r[0], Invariant)))).ToArray();
            // Raw depths are on the down and up casts' reference: below the first kept (surface) sample's pressure.
            double surface = RawSamples.Where(s => !s.IsDiscardedByUser).Select(s => s.Pressure).FirstOrDefault();
            RawSamples = RawSamples.Select(s => new CtdSample(s.SampleNumber, s.Time, s.Pressure, s.Temperature, s.Conductivity, Wgs84PressureToDepthWithDensity.PerformCalculation(
                new[] { s.Conductivity }, new[] { s.Temperature }, new[] { s.Pressure - surface }, latitude, altitude)[0], s.IsDiscardedByUser)).ToArray();
            // Cleared first, so a failed cast or an empty spot leaves empty arrays and no stale
            // results.
            DownSamples = UpSamples = ProcessedSamples = new CtdSample[0];
            SpotSample = null;

            CtdFileHeaderCastType recordedCastType;
            var kept = RawSamples.Where(s => !s.IsDiscardedByUser).ToArray();
            // A file with no samples, including an unreadable one, is recorded as Header.
            if (RawSamples.Length == 0)
            {
                recordedCastType = CtdFileHeaderCastType.Header;
            }
            else if (string.Equals(GetHeader("Cast type"), "Spot", StringComparison.OrdinalIgnoreCase))
            {
                recordedCastType = CtdFileHeaderCastType.Spot;
                if (kept.Length > 0)
                    SpotSample = new CtdSample(kept[0].SampleNumber, kept.Average(s => s.Time), kept.Average(s => s.Pressure),
                                               kept.Average(s => s.Temperature), kept.Average(s => s.Conductivity), double.NaN, false);
            }
            else
            {
                recordedCastType = ProcessCast(kept, latitude, altitude) ? CtdFileHeaderCastType.Cast : CtdFileHeaderCastType.Header;
            }

            // The user's value overrides the recorded type but does not change what was processed.
            // The enum cast does not check the range.
            CastType = _userCastType.HasValue ? (CtdFileHeaderCastType)_userCastType.Value : recordedCastType;
        }

        private bool ProcessCast(CtdSample[] samples, double latitude, double altitude)
        {
            double[] downC, downT, downP, upC, upT, upP, c, t, p;
            // Filtered with the same discard set as the samples, so the values line up one to one.
            // Rows without a housing column use the water temperature.
            double[] housing = _rows.Where(r => !_discardedSamples.Contains(int.Parse(r[0], Invariant)))
                                    .Select(r => r.Length > 5 ? Number(r[5]) : Number(r[3])).ToArray();
            if (!SampleProcessing.ProcessSamples(latitude, altitude, SamplesPerSecond, samples.Select(s => s.SampleNumber).ToArray(),
                                                 samples.Select(s => s.Conductivity).ToArray(), samples.Select(s => s.Temperature).ToArray(),
                                                 samples.Select(s => s.Pressure).ToArray(), housing,
                                                 out downC, out downT, out downP, out upC, out upT, out upP, out c, out t, out p))
            {
                return false;
            }

            // Assigned only when processing succeeds; on failure the arrays stay empty.
            DownSamples = ToSamples(downC, downT, downP, latitude, altitude);
            UpSamples = ToSamples(upC, upT, upP, latitude, altitude);
            ProcessedSamples = ToSamples(c, t, p, latitude, altitude);
            return true;
        }

        private static CtdSample[] ToSamples(double[] c, double[] t, double[] p, double latitude, double altitude)
        {
            // A null or empty result gives no samples.
            if (c == null || c.Length == 0)
                return new CtdSample[0];
            double[] depth = Wgs84PressureToDepthWithDensity.PerformCalculation(c, t, p, latitude, altitude);
            // Binned samples are numbered from 1 and have no time.
            return Enumerable.Range(0, c.Length).Select(i => new CtdSample(i + 1, double.NaN, p[i], t[i], c[i], depth[i], false)).ToArray();
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, Invariant, out value) ? value : double.NaN;
        }

        #endregion
    }
}
