/*
 * Checks cast processing, cast-type rules, file filtering, export and map clustering against casts
 * generated by CtdTestContext, whose known profile lets each expected value be worked out by hand.
 * Each test builds a fresh context, so its files and database live in their own temporary folder
 * and are removed on dispose. Some tests read generated files directly through CtdDiskFileInfo.
 * Others import them with AddCast, change them through CtdFileManager, and then check both the
 * database record (Record) and the stored processed file (Stored).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Dialogs.Export;
using Talrarel.Ctd.Export;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Ctd.UserControls.Map.Points;
using Xunit;

namespace Talrarel.Ctd.Tests
{
    public class CastsTests
    {
        /// <summary>
        /// A fixed UTC cast time keeps generated file names and summary rows predictable; later
        /// casts are offsets from it.
        /// </summary>
        private static readonly DateTime Time1 = new DateTime(2024, 3, 7, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void CastIsSplitIntoDownAndUpCastsWithDepth()
        {
            using (var context = new CtdTestContext())
            {
                // Sample 41 lost its conductivity; the filter fills it from its neighbour. Sample 21 reads 0
                // (a bubble): the filter takes this spike out.
                var path = context.WriteRawCast("CC1001", Time1);
                // Rewrites the generated file in place. Column 4 is conductivity, so sample 41
                // (index 40, 5 m down) gets NaN and sample 21 (index 20, 2.5 m down) gets 0, and
                // every other line stays unchanged. Matching on the line prefix works because the
                // sample number leads each data row.
                File.WriteAllLines(path, File.ReadAllLines(path).Select(l => l.StartsWith("41,") || l.StartsWith("21,")
                    ? string.Join(",", l.Split(',').Select((v, i) => i == 4 ? (l.StartsWith("41,") ? "NaN" : "0") : v)) : l));
                var info = new CtdDiskFileInfo(path);

                Assert.Equal(CtdFileHeaderCastType.Cast, info.CastType);
                // With maxDepth 10 the generator writes (int)(10 * 8) = 80 steps down and 80 back,
                // plus the first row: 2 * 80 + 1 = 161 raw samples, counting the altered ones.
                Assert.Equal(161, info.RawSamples.Length);
                Assert.NotEmpty(info.DownSamples);
                Assert.NotEmpty(info.UpSamples);
                var depths = info.ProcessedSamples.Select(s => s.Depth).ToArray();
                // Processed samples must come out ordered by rising depth, not in the time order
                // of the down and up legs.
                Assert.Equal(depths.OrderBy(d => d), depths);
                // The deepest raw pressure is 20.13 dbar, 10 dbar above the surface reading of
                // 10.13. Through seawater density that gives a depth near 9.9 m, inside 9.5 to
                // 10.5.
                Assert.InRange(depths.Last(), 9.5, 10.5);
                var middle = info.ProcessedSamples[info.ProcessedSamples.Length / 2];
                // Processed pressure is measured from the surface, so it equals the generator's
                // depth term: temperature 20 - depth / 2 becomes 20 - Pressure / 2, compared after
                // rounding both to one decimal.
                Assert.Equal(20 - middle.Pressure / 2, CtdTemperatureMeasurement.Instance.CalculateFromSample(middle, info.CastProperties), 1);
                Assert.InRange(CtdSalinityMeasurement.Instance.CalculateFromSample(middle, info.CastProperties), 20, 40);
                Assert.DoesNotContain(info.ProcessedSamples, s => double.IsNaN(s.Conductivity));
                // The generated conductivity is 50000 - 100 * depth. Allowing 50 either side shows
                // that the filled NaN and the removed zero left no outlier, and again that
                // processed pressure has the 10.13 dbar offset removed.
                Assert.All(info.ProcessedSamples, s => Assert.InRange(s.Conductivity, 49950 - 100 * s.Pressure, 50050 - 100 * s.Pressure));
                // The charts select raw samples by depth: sample 55 (16.88 dbar) is 6.75 dbar below the surface reading,
                // where the down cast has a bin; its water (16.6 C, 49325 uS/cm: S 39.3, 1029 kg/m3) gives 67500 / (1029 * 9.806) = 6.69 m.
                var bin = info.DownSamples.Single(s => Math.Abs(s.Pressure - 6.75) < 1e-9);
                // Index 54 is sample 55: i = 54 gives 54 / 8 = 6.75 m down the profile, at a raw
                // pressure of 16.88.
                Assert.Equal(6.69, info.RawSamples[54].Depth, 2);
                // Raw sample depths must agree, to within 2 cm, with the down cast bin at the same
                // sea pressure.
                Assert.InRange(info.RawSamples[54].Depth, bin.Depth - 0.02, bin.Depth + 0.02);

                // Fewer than 5 samples left (surface, bottom twice, surface) are not processed.
                info.SetSamplesDiscarded(info.RawSamples.Select(s => s.SampleNumber).Except(new[] { 1, 81, 82, 161 }), true);
                // SetSamplesDiscarded reprocesses the loaded info, so the cast type drops back to
                // Header instead of staying Cast.
                Assert.Equal(CtdFileHeaderCastType.Header, info.CastType);
                Assert.Empty(info.ProcessedSamples);
            }
        }

        [Fact]
        public void SpotShortAndRetypedCasts()
        {
            using (var context = new CtdTestContext())
            {
                // maxDepth 1 gives (int)(1 * 8) = 8 steps each way and 17 raw samples, with the
                // header marking the cast as a spot.
                var spot = new CtdDiskFileInfo(context.WriteRawCast("CC1001", Time1, 1, "Spot"));
                Assert.Equal(CtdFileHeaderCastType.Spot, spot.CastType);
                // The spot sample is the plain mean of the raw temperatures, compared to six
                // decimals.
                Assert.Equal(spot.RawSamples.Average(s => s.Temperature), spot.SpotSample.Temperature, 6);

                // A cast that never gets deep enough cannot be processed and counts as invalid.
                var shallow = new CtdDiskFileInfo(context.WriteRawCast("CC1001", Time1.AddHours(1), 0.25));
                // maxDepth 0.25 gives 2 steps each way and 5 raw samples, reaching only 0.25 dbar
                // below the surface reading, and the type becomes Header.
                Assert.Equal(CtdFileHeaderCastType.Header, shallow.CastType);
                Assert.Empty(shallow.ProcessedSamples);

                // The user's cast type and manual location are kept in the processed file.
                var id = context.AddCast("CC1001", Time1.AddHours(2));
                // The change is checked both in the stored processed file and in the database
                // record, so it has to reach both.
                context.CtdFileManager.UpdateFileCastType(id, 2);
                // Longitude comes before latitude: 14.5 shows up as UserLongitude and 44.5 as the
                // cast latitude.
                context.CtdFileManager.UpdateFileUserSpecifiedLocation(id, 14.5, 44.5, 3f);
                Assert.Equal(CtdFileHeaderCastType.Spot, context.Stored(id).CastType);
                Assert.Equal(44.5, context.Stored(id).CastProperties.Latitude);
                Assert.Equal((int)CastTypes.Spot, context.Record(id).CastType);
                Assert.Equal(14.5, context.Record(id).UserLongitude);
                // Passing null for all three values clears the manual location again.
                context.CtdFileManager.UpdateFileUserSpecifiedLocation(id, null, null, null);
                Assert.Null(context.Stored(id).UserLatitude);

                // A read error stands as an empty file.
                Assert.Empty(Constants.ReadErrorFileInfo.RawSamples);
            }
        }

        [Fact]
        public void FilterSelectsByProjectDeviceDateCastTypeAndDeletedFlag()
        {
            using (var context = new CtdTestContext())
            {
                // a is a CC1001 cast at the base time. b is a shallow spot cast on another device
                // two days later. c is a cast on that same device four days later, marked as
                // deleted. Only a is added to project P.
                var a = context.AddCast("CC1001", Time1);
                var b = context.AddCast("CC2002", Time1.AddDays(2), 1, "Spot");
                var c = context.AddCast("CC2002", Time1.AddDays(4));
                context.CtdFileManager.UpdateFileIsMarkedAsDeleted(c, true);
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    context.CtdFileManager.AddFileToProject(a, context.ProjectManager.GetExistingOrAddNewProject(db, "P").Id, db);

                var filter = new DataFilter();
                // Each call opens its own database model and applies the filter's current
                // predicate, ordering by cast time so the results can be compared with fixed
                // arrays.
                Func<Guid[]> shown = () =>
                    {
                        using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                            return db.CtdFiles.Where(filter.FilterPredicate).OrderBy(f => f.CastTime).Select(f => f.Id).ToArray();
                    };
                int changes = 0;
                filter.FilterChanged += (s, e) => changes++;

                // By default files marked as deleted are hidden, so c is missing.
                Assert.Equal(new[] { a, b }, shown());
                // (true, false) shows only the deleted files and (true, true) shows both kinds, as
                // the following asserts check.
                filter.SetIncludeMarkedAsDeleted(true, false);
                Assert.Equal(new[] { c }, shown());
                filter.SetIncludeMarkedAsDeleted(true, true);
                Assert.Equal(new[] { a, b, c }, shown());

                Guid projectId;
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    projectId = db.Projects.Single().Id;
                filter.SetProjectId(projectId);
                Assert.Equal(new[] { a }, shown());
                filter.SetProjectId(DataFilter.ProjectFilterFilesNotAssignedToProject);
                // The unassigned files include c because deleted files are still being shown.
                Assert.Equal(new[] { b, c }, shown());
                filter.SetProjectId(DataFilter.ProjectFilterAllFiles);

                filter.SetDeviceFilter(new List<Guid> { context.Record(b).DeviceId });
                // b and c share a device, so the device filter alone keeps both.
                Assert.Equal(new[] { b, c }, shown());
                filter.SetCastTypesFilter(new List<int> { (int)CastTypes.Spot });
                Assert.Equal(new[] { b }, shown());
                // An empty list, like null, lets every value through.
                filter.SetCastTypesFilter(new List<int>());
                filter.SetDeviceFilter(new List<Guid>());
                // The empty cast-type list is stored as null rather than as an empty list.
                Assert.Null(filter.CastTypesList);
                Assert.Equal(3, shown().Length);

                // The filter takes local calendar days, so b's day is worked out in the machine's
                // time zone from its UTC time.
                var day = Time1.AddDays(2).ToLocalTime().Date;
                filter.SetFromToDates(day, day);
                Assert.Equal(new[] { b }, shown());
                filter.SetFromToDates(day, DateTime.MaxValue);
                // An open end date also admits c, two days after b.
                Assert.Equal(new[] { b, c }, shown());
                // Every setter call raises FilterChanged once: two deleted-flag calls, three
                // project calls, two device calls, two cast-type calls and two date calls make 11.
                Assert.Equal(11, changes);
            }
        }

        [Fact]
        public void CastsAndSummaryAreExported()
        {
            using (var context = new CtdTestContext())
            {
                // Two raw casts an hour apart, each keyed by its file name without extension; the
                // exporter uses these keys for entry names and summary rows.
                var casts = new[] { Time1, Time1.AddHours(1) }
                    .Select(t => context.WriteRawCast("CC1001", t))
                    .Select(p => new KeyValuePair<string, CtdDiskFileInfo>(Path.GetFileNameWithoutExtension(p), new CtdDiskFileInfo(p))).ToList();
                var fields = new List<ICtdMeasurement> { CtdDepthMeasurement.Instance, CtdTemperatureMeasurement.Instance, CtdTimeMeasurement.Instance };

                string zip = Path.Combine(context.Folder, "export.zip");
                int progress = 0;
                // The cancel callback returns false, so the export runs to the end and reports 100
                // percent.
                CtdExporter.ExportCasts(zip, casts, fields, SampleListType.Processed, ExportFormat.CommaSeparated, ExportPackaging.ZipFile, () => false, p => progress = p);
                Assert.Equal(100, progress);
                using (var file = new ZipFile(zip))
                {
                    // The zip holds one entry per cast, named after the cast's file name with a
                    // .csv extension.
                    Assert.Equal(2, file.Count);
                    string text = new StreamReader(file.GetInputStream(file.GetEntry("cc1001_20240307100000.csv"))).ReadToEnd();
                    var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // Five header lines come before the column titles. The degree sign is removed
                    // before comparing, so the check does not depend on how the unit is written.
                    Assert.Equal("Depth (m),Temperature (C),Time (s)", lines[5].Replace("°", ""));
                    // Five header lines, the title line and one line per processed sample give
                    // ProcessedSamples.Length + 6.
                    Assert.Equal(casts[0].Value.ProcessedSamples.Length + 6, lines.Length);
                    // Time exists for raw samples only, so the column stays empty.
                    Assert.EndsWith(",", lines[6]);
                }

                string folder = Path.Combine(context.Folder, "folder");
                // Folder packaging writes one tab-separated .txt file per cast instead of a zip.
                CtdExporter.ExportCasts(folder, casts, fields, SampleListType.Raw, ExportFormat.TabSeparated, ExportPackaging.Folder, () => false, p => { });
                Assert.Equal(2, Directory.GetFiles(folder, "*.txt").Length);
                // A cancel callback that returns true makes ExportCasts throw
                // OperationCanceledException instead of returning.
                Assert.Throws<OperationCanceledException>(() => CtdExporter.ExportCasts(Path.Combine(context.Folder, "x.csv"), casts, fields,
                    SampleListType.Raw, ExportFormat.CommaSeparated, ExportPackaging.SingleFile, () => true, p => { }));

                var summary = new StringWriter();
                CtdExporter.ExportSummary(summary, casts, ExportFormat.CommaSeparated);
                var rows = summary.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // One title row and one row per cast.
                Assert.Equal(3, rows.Length);
                // The second cast's row holds its name, serial number and UTC time, then latitude
                // 45 and longitude 13 from WriteRawCast's defaults, the Cast type and its 161 raw
                // samples.
                Assert.StartsWith("cc1001_20240307110000,CC1001,2024-03-07 11:00:00,45,13,Cast,161,", rows[2]);
            }
        }

        [Fact]
        public void NearbyCastsAreClusteredOnTheMap()
        {
            using (var context = new CtdTestContext())
            {
                // Two casts from one device at the default position, with the second moved by a
                // thousandth of a degree on each axis.
                var ids = new[] { context.AddCast("CC1001", Time1), context.AddCast("CC1001", Time1.AddHours(1)) };
                context.CtdFileManager.UpdateFileUserSpecifiedLocation(ids[1], 13.001, 45.001, 0f);
                var far = context.AddCast("CC2002", Time1);
                // Moves the third cast to longitude -60, latitude -30, far from the others at
                // world zoom.
                context.CtdFileManager.UpdateFileUserSpecifiedLocation(far, -60, -30, 0f);
                List<FileModel> files;
                // ToList runs the query before the model is disposed; the FileModels are then
                // built from the loaded records.
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    files = db.CtdFiles.ToList().Select(f => new FileModel(null, f)).ToList();
                // A cast with a recorded position cannot be moved by hand; one without can.
                Assert.False(files[0].CanUserAssignCoordinate);

                // The whole map, 360 degrees wide and 170 high starting at -180, -85, drawn on a
                // 1000 by 500 pixel area.
                var world = new DataRect(-180, -85, 360, 170);
                Assert.True(Clusterer.IsZoomOkForClusterDrawing(world.Width, 1000));
                // Only root clusters are kept, ordered by size, so the single far cast comes
                // first.
                var roots = Clusterer.BuildClusters(new ReadOnlyCollection<FileModel>(files), world, new Rect(0, 0, 1000, 500))
                                     .Cast<Cluster>().Where(c => c != null && c.Parent == null).OrderBy(c => c.NumberOfPoints).ToList();
                // The two nearby casts merge into one root of 2 points, and the far cast forms a
                // root of 1.
                Assert.Equal(new[] { 1, 2 }, roots.Select(c => c.NumberOfPoints));
                Assert.Equal(far, roots[0].File.Id);
                // A cluster of several points refers to no single file.
                Assert.Null(roots[1].File);
                // At a width of 0.01 degrees over 1000 pixels, the zoom is too close for cluster
                // drawing.
                Assert.False(Clusterer.IsZoomOkForClusterDrawing(0.01, 1000));
            }
        }
    }
}
