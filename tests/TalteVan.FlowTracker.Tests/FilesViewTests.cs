/*
 * Tests the files view model on .ft files the tests write to a temporary folder. Covered are
 * opening, editing stations and settings, computing again, saving edits to a side file and
 * reopening, first-engine files, general-mode files, per-station SNR and templates. Each test
 * starts from WriteFt and Open, with the input data from the HandheldData helpers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Tests;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Views.Files;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.FlowTracker.Tests
{
    /// <summary>
    /// The files view's model on .ft files the handheld writes: open, edit and compute again,
    /// save .ft.edited beside the file and read it back, templates. (The view, its report and
    /// charts are WPF and don't run here.)
    /// </summary>
    public class FilesViewTests : TempFolderTest
    {
        /// <summary>
        /// Each point's details come from DetailsOf and beam checks get no details; Folder is the
        /// base class's temporary folder.
        /// </summary>
        private string WriteFt(DataFile file, string name = "Creek.ft")
        {
            var path = Path.Combine(Folder, name);
            DataFileComplete.Create(path, file, pm => DetailsOf(pm), bc => null);
            return path;
        }

        private static FilesViewTabModel Open(string path)
        {
            // Each open makes a new model, so a reopened file carries no state from the model that
            // saved it.
            var model = new FilesViewTabModel();
            model.OpenFile(path);
            return model;
        }

        [Fact]
        public void EditedStationIsComputedAgainSavedAsFtEditedAndReadBack()
        {
            var file = ComputedSection();
            var path = WriteFt(file);
            var model = Open(path);
            Assert.Equal(5, model.StationsCount);
            Assert.Equal(file.Calculations.Discharge, model.TotalDischarge, 9);
            Assert.False(model.SomethingChangedShowOriginalData);

            // Station 4 twice as deep, station 2 left out.
            foreach (var row in model.EditedStationDataGridList.Where(r => r.StationNumber == 4))
                row.Depth = 1.2;
            model.EditedStationDataGridList.Single(r => r.StationNumber == 2).UseStation = false;
            // Recomputes the totals from the edited rows; the asserts below read them after this
            // call.
            model.UpdateStationInformation();

            var expected = ComputedSection();
            // The depth is set at index 3, which is station 4, before RemoveAt(1) drops station 2;
            // in the other order station 5 would have moved into index 3.
            expected.Stations[3].Depth = 1.2;
            expected.Stations.RemoveAt(1);
            CalculationsHelper.DataFileRecalculateAll(expected);
            Assert.Equal(expected.Calculations.Discharge, model.TotalDischarge, 9);
            Assert.Equal(4, model.StationsCount);
            Assert.True(model.SomethingChangedShowOriginalData);
            Assert.Contains("4: ", model.SummaryOfChanges);

            model.SaveEditedData();
            var reopened = Open(path);
            // The raw file is untouched; the edits come back from Creek.ft.edited, the left-out
            // station as an unused row in its place.
            Assert.Equal(file.Calculations.Discharge, reopened.FlowTrackerDataFile.Calculations.Discharge, 9);
            Assert.Equal(expected.Calculations.Discharge, reopened.TotalDischarge, 9);
            Assert.Equal(1.2, reopened.EditedStationDataGridList.First(r => r.StationNumber == 4).Depth, 9);
            // Station 3 has two rows, so five stations give six rows, and because the unused row
            // is kept the edited list matches the raw list's count.
            Assert.Equal(new[] { 1, 2, 3, 3, 4, 5 }, reopened.EditedStationDataGridList.Select(r => r.StationNumber));
            Assert.False(reopened.EditedStationDataGridList[1].UseStation);
            Assert.Equal(reopened.RawStationDataGridList.Count, reopened.EditedStationDataGridList.Count);
        }

        [Fact]
        public void ChangedSalinityCorrectsTheSoundSpeedOfEverySampleBeforeComputing()
        {
            var file = ComputedSection();
            var path = WriteFt(file);
            var model = Open(path);
            // The discharge must differ from the raw one after the recompute, which is checked to
            // 6 decimals below.
            model.EditedConfiguration.Salinity = 35;
            model.UpdateStationInformation();

            Assert.Contains(Localization.Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity, model.ConfigurationChanges);
            Assert.True(model.ShowConfigurationChangesPanel);
            Assert.NotEqual(file.Calculations.Discharge, model.TotalDischarge, 6);

            model.SaveEditedData();
            // The edited file is the raw path plus EditedFileExtension and reads as a complete
            // data file of its own.
            var edited = new DataFileComplete(path + FilesViewTabModel.EditedFileExtension);
            var point = edited.GetDataFile().Stations[1].PointMeasurements[0];
            var rawSample = DetailsOf(file.Stations[1].PointMeasurements[0]).Samples[0];
            var savedSample = edited.GetPointMeasurementDetails(point).Samples[0];
            Assert.NotEqual(rawSample.Sensors.SoundSpeed, savedSample.Sensors.SoundSpeed, 3);
            // The saved velocity is the raw one scaled by new over old sound speed: for example,
            // raw 0.5 m/s at 1480 m/s corrected to 1500 m/s gives 0.5 × 1500 / 1480 ≈ 0.507.
            Assert.Equal(rawSample.Adv.Velocity.X * savedSample.Sensors.SoundSpeed / rawSample.Sensors.SoundSpeed, savedSample.Adv.Velocity.X, 9);
        }

        [Fact]
        public void FlowTracker1ResultsAreShownAsRecordedAndAnUnreadableEditedFileIsPassedOver()
        {
            var file = ComputedSection();
            // After the first engine is set, the discharge is overwritten with 1.234, so finding
            // 1.234 on open shows the recorded total is kept rather than recomputed.
            file.Properties.CalculationsEngine = CalculationsEngine.FlowTracker1;
            file.Calculations.Discharge = 1.234;
            var path = WriteFt(file);
            // The side file holds text that is not a data file, yet opening must still succeed
            // with the five raw stations.
            File.WriteAllText(path + FilesViewTabModel.EditedFileExtension, "not a data file");

            var model = Open(path);
            Assert.True(model.IsFlowTracker1File);
            Assert.False(model.UseFlowTracker2Calculations);
            Assert.Equal(1.234, model.TotalDischarge, 9);
            Assert.Equal(5, model.StationsCount);
        }

        [Fact]
        public void GeneralModeFileOpensWithItsStationsAtTheirXyLocations()
        {
            var file = new DataFile(new DataFileProperties { StartTime = T0, EndTime = T0.AddHours(1), SiteName = "Creek" },
                new DataCollectionConfiguration(DataCollectionMode.General));
            file.Stations.Add(new Station { Location = 1, LocationY = 2, Depth = 0.5 });
            file.Stations.Add(new Station { Location = 3, LocationY = -1, Depth = 0.8 });
            file.Stations[0].PointMeasurements.Add(Point(0.4, Details(0.2)));
            file.Stations[1].PointMeasurements.Add(Point(0.5, Details(0.4, start: T0.AddMinutes(5))));
            file.Stations.Add(new Station { Location = 5, LocationY = 0, Depth = 0.6 }); // no point taken there
            CalculationsHelper.DataFileRecalculateAll(file, true);

            var model = Open(WriteFt(file));
            Assert.Equal(3, model.StationsCount);
            Assert.Equal(new[] { 1.0, 3.0, 5.0 }, model.EditedStationDataGridList.Select(r => r.LocationX));
            Assert.Equal(new[] { 2.0, -1.0, 0.0 }, model.EditedStationDataGridList.Select(r => r.LocationY));
            // 0.3 is the mean of the 0.2 and 0.4 passed to Details, so the station without a point
            // does not count toward the average.
            Assert.Equal(0.3, model.AverageVelocity, 9);
        }

        [Fact]
        public void TwoBeamStationSnrIsTheMeanOfItsTwoBeams()
        {
            // The points' samples have 30 and 31 dB on beams 0 and 1 and none on beam 2; the
            // banks have no points and so no SNR.
            var model = Open(WriteFt(ComputedSection()));
            // The keys are station numbers: banks 1 and 5 are absent, and station 3 appears twice,
            // as it does in the rows; 30.5 is (30 + 31) / 2, whereas counting beam 2 as zero would
            // give about 20.33.
            Assert.Equal(new[] { 2, 3, 3, 4 }, model.SnrChartData.Select(p => p.Key));
            Assert.All(model.SnrChartData, p => Assert.Equal(30.5, p.Value, 9));
        }

        [Fact]
        public void SettingsAreSavedAsTemplateAndAsTheTemplateMakersCsvRow()
        {
            var model = Open(WriteFt(ComputedSection()));
            model.EditedConfiguration.Salinity = 12;
            model.EditedConfiguration.AveragingTime = TimeSpan.FromSeconds(60);
            model.EditedProperties.Operator = "Kim";

            var template = Path.Combine(Folder, "Creek.ft_template");
            model.SaveTemplate(template);
            // Reads the template back as a property bag file, which holds properties and settings
            // but no stations.
            var saved = new DataFile(new PropertyBag(template));
            Assert.Empty(saved.Stations);
            Assert.Equal(12, saved.Configuration.Salinity);
            Assert.Equal("Kim", saved.Properties.Operator);
            Assert.Equal(DischargeEquation.MidSection, saved.Configuration.Discharge.DischargeEquation);

            // The columns the template maker reads by position: file, mode, site name, site
            // number, operator, comment, averaging (s), salinity, ..., then the discharge settings.
            var csv = Path.Combine(Folder, "Creek.csv");
            model.SaveTemplateAsCsv(csv);
            var lines = File.ReadAllLines(csv);
            Assert.Equal(2, lines.Length);
            // Header and row are split on the first character of the current culture's list
            // separator and must give equal column counts.
            var values = lines[1].Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
            Assert.Equal(lines[0].Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]).Length, values.Length);
            // Column 0 is the file name without extension, "Creek", and column 3 holds the site
            // number 42 from the input file.
            Assert.Equal(new[] { "Creek", DataCollectionMode.Discharge.Translate(), "Creek", "42", "Kim" }, values.Take(5));
            // Parsed with the current culture; averaging time (60 s) is column 6 and salinity (12)
            // is column 7.
            Assert.Equal(60, Convert.ToDouble(values[6]));
            Assert.Equal(12, Convert.ToDouble(values[7]));
            Assert.Equal(DischargeEquation.MidSection.Translate(), values[16]);
            Assert.Equal(28, values.Length);
        }
    }
}
