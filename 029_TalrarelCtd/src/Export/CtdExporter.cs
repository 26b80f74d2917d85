/*
 * Writes CTD casts as text, either comma-separated with quoted fields or tab-separated. GetSamples
 * picks the samples for the chosen sample list, and ExportCast writes one cast's header lines,
 * column line and rows through Join. ExportCasts sends each cast into one file, a zip file or a
 * folder, checking for cancel and reporting progress per cast. ExportSummary writes one line per
 * cast instead. Numbers use the invariant culture and the round-trip format, so files read the
 * same whatever the machine's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Globals;

namespace Talrarel.Ctd.Export
{
    public enum ExportFormat
    {
        CommaSeparated,
        TabSeparated
    }

    public static class ExportFormatTranslator
    {
        /// <summary>
        /// The display text comes from the enum member's name, so renaming a member changes what
        /// users see.
        /// </summary>
        public static string Translate(this ExportFormat enumValue)
        {
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }
    }

    /// <summary>
    /// Writes casts as text tables: one table per cast with the chosen measurements in their
    /// display units, or one summary line per cast.
    /// </summary>
    public static class CtdExporter
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string GetExtension(ExportFormat format)
        {
            return format == ExportFormat.TabSeparated ? ".txt" : ".csv";
        }

        private static string Join(ExportFormat format, IEnumerable<string> values)
        {
            // Only comma-separated values pass through CommonUtilities.Quote; tab-separated fields
            // are joined as they are.
            return format == ExportFormat.TabSeparated ? string.Join("\t", values) : string.Join(",", values.Select(CommonUtilities.Quote));
        }

        public static IEnumerable<CtdSample> GetSamples(CtdDiskFileInfo info, SampleListType sampleListType)
        {
            switch (sampleListType)
            {
                case SampleListType.Raw:
                    return info.RawSamples.Where(s => !s.IsDiscardedByUser);
                case SampleListType.DownOnly:
                    return info.DownSamples;
                case SampleListType.UpOnly:
                    return info.UpSamples;
                case SampleListType.DownAndUp:
                    return info.DownSamples.Concat(info.UpSamples);
                default:
                    // Any other list type yields the processed samples, except a spot cast that
                    // has a spot sample, which yields just that one sample.
                    return info.CastType == CtdFileHeaderCastType.Spot && info.SpotSample != null ? new[] { info.SpotSample } : info.ProcessedSamples;
            }
        }

        /// <summary>Writes one cast: "% name,value" header lines, a column line and one line per sample.</summary>
        public static void ExportCast(TextWriter writer, string fileName, CtdDiskFileInfo info, IList<ICtdMeasurement> fields,
                                      SampleListType sampleListType, ExportFormat format)
        {
            writer.WriteLine(Join(format, new[] { "% File name", fileName }));
            writer.WriteLine(Join(format, new[] { "% Device", info.DeviceSerialNumber }));
            writer.WriteLine(Join(format, new[] { "% Cast time (UTC)", info.CastTime.ToString("yyyy-MM-dd HH:mm:ss", Invariant) }));
            writer.WriteLine(Join(format, new[] { "% Latitude", info.CastProperties.Latitude.ToString("R", Invariant) }));
            writer.WriteLine(Join(format, new[] { "% Samples", sampleListType.ToString() }));
            // Each column header is the measurement's name followed by its display unit
            // abbreviation in brackets, for example "Depth (m)".
            writer.WriteLine(Join(format, fields.Select(f => f.Name + " (" + f.DisplayUnit.Abbreviation + ")")));
            // Validity is worked out once per field before the loop. A field not valid for the
            // chosen sample list writes an empty cell in every row, which keeps the columns
            // aligned with the header.
            var validFields = fields.Select(f => BusinessLogicUtilities.CheckIsValidMeasurementForSampleListType(f, sampleListType)).ToArray();
            foreach (var sample in GetSamples(info, sampleListType))
            {
                // Each value is computed from the sample and the cast properties in base units,
                // then converted to the display unit named in the header.
                writer.WriteLine(Join(format, fields.Select((f, i) => validFields[i]
                    ? f.DisplayUnit.ConvertFromBaseUnit(f.CalculateFromSample(sample, info.CastProperties)).ToString("R", Invariant)
                    : "")));
            }
        }

        /// <summary>
        /// Exports the casts: all into one file, one file each into a zip file, or one file each
        /// into a folder.
        /// </summary>
        public static void ExportCasts(string outputPath, IList<KeyValuePair<string, CtdDiskFileInfo>> casts, IList<ICtdMeasurement> fields,
                                       SampleListType sampleListType, ExportFormat format, Dialogs.Export.ExportPackaging packaging,
                                       Func<bool> isCanceled, Action<int> reportProgress)
        {
            // At most one of zip and singleFile is opened, depending on the packaging; any other
            // packaging writes one file per cast into a folder it creates.
            ZipOutputStream zip = null;
            StreamWriter singleFile = null;
            try
            {
                if (packaging == Dialogs.Export.ExportPackaging.ZipFile)
                    zip = new ZipOutputStream(File.Create(outputPath));
                else if (packaging == Dialogs.Export.ExportPackaging.SingleFile)
                    singleFile = new StreamWriter(outputPath);
                else
                    Directory.CreateDirectory(outputPath);

                for (int i = 0; i < casts.Count; i++)
                {
                    // Cancel is checked before each cast, so a cast being written always finishes,
                    // and casts already written stay in the output.
                    if (isCanceled())
                        throw new OperationCanceledException();
                    string name = casts[i].Key + GetExtension(format);
                    if (singleFile != null)
                    {
                        ExportCast(singleFile, casts[i].Key, casts[i].Value, fields, sampleListType, format);
                        singleFile.WriteLine();
                    }
                    else
                    {
                        // Each cast is first built in memory, so its UTF-8 byte count is known
                        // before the zip entry is opened with that Size.
                        var text = new StringWriter();
                        ExportCast(text, casts[i].Key, casts[i].Value, fields, sampleListType, format);
                        if (zip != null)
                        {
                            byte[] data = System.Text.Encoding.UTF8.GetBytes(text.ToString());
                            zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now, Size = data.Length });
                            zip.Write(data, 0, data.Length);
                            zip.CloseEntry();
                        }
                        else
                        {
                            File.WriteAllText(Path.Combine(outputPath, name), text.ToString());
                        }
                    }
                    // Gives the percent done after each cast: with 3 casts this is 33, 66, then
                    // 100. The count cannot be 0 here because the loop only runs while i < Count.
                    reportProgress((int)(100.0 * (i + 1) / casts.Count));
                }
            }
            finally
            {
                // Disposing the zip stream finishes the archive and closes its file, and this also
                // happens when a cast throws or cancel is signalled.
                if (zip != null)
                    zip.Dispose();
                if (singleFile != null)
                    singleFile.Dispose();
            }
        }

        /// <summary>
        /// Writes one line per cast: file, device, time, position, cast type, number of samples,
        /// and the greatest depth and pressure of the processed samples.
        /// </summary>
        public static void ExportSummary(TextWriter writer, IEnumerable<KeyValuePair<string, CtdDiskFileInfo>> casts, ExportFormat format)
        {
            // The depth and pressure headers carry the display units that the maximum values below
            // are converted to.
            writer.WriteLine(Join(format, new[]
                {
                    "File name", "Device", "Cast time (UTC)", "Latitude", "Longitude", "Cast type", "Samples",
                    "Max depth (" + CtdDepthMeasurement.Instance.DisplayUnit.Abbreviation + ")",
                    "Max pressure (" + CtdPressureMeasurement.Instance.DisplayUnit.Abbreviation + ")"
                }));
            foreach (var cast in casts)
            {
                var info = cast.Value;
                var processed = info.ProcessedSamples;
                // Position uses the user's latitude and longitude when given and otherwise the
                // start position, and a NaN gives an empty cell. The sample count includes raw
                // samples the user discarded. The maxima come from the processed samples and stay
                // empty when there are none.
                writer.WriteLine(Join(format, new[]
                    {
                        cast.Key, info.DeviceSerialNumber, info.CastTime.ToString("yyyy-MM-dd HH:mm:ss", Invariant),
                        Number(info.UserLatitude ?? info.StartLatitude), Number(info.UserLongitude ?? info.StartLongitude),
                        info.CastType.ToString(), info.RawSamples.Length.ToString(Invariant),
                        processed.Length == 0 ? "" : Number(CtdDepthMeasurement.Instance.DisplayUnit.ConvertFromBaseUnit(processed.Max(s => s.Depth))),
                        processed.Length == 0 ? "" : Number(CtdPressureMeasurement.Instance.DisplayUnit.ConvertFromBaseUnit(processed.Max(s => s.Pressure)))
                    }));
            }
        }

        private static string Number(double value)
        {
            return double.IsNaN(value) ? "" : value.ToString("R", Invariant);
        }
    }
}
