using System;
using System.IO;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.UI.Core;
using TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings;
using Xunit;

namespace TalteVan.FlowTracker.Desktop.Tests
{
    public class HandheldTests
    {
        static HandheldTests()
        {
            // The handheld's desktop folders go to a temporary folder, removed when the tests end.
            var root = Path.Combine(Path.GetTempPath(), "FlowTrackerDesktopTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(root)) Directory.Delete(root, true); };
            Localization.LibraryInitializer.Initialize();
            Units.LibraryInitializer.Initialize();
        }

        [Fact]
        public void FinishingAMeasurementWritesTheDataFileAndEndsTheMeasurement()
        {
            var model = new DataCollectionModel();
            model.DataFile = new DataFile(new DataFileProperties { SiteName = "Creek", SiteNumber = "7" }, new DataCollectionConfiguration(DataCollectionMode.Discharge));
            model.DataFileAddOrUpdateStation(new Station { StationType = StationType.RightBank, Location = 4 });
            model.DataFileAddOrUpdateStation(new Station { StationType = StationType.LeftBank, Location = 0 });

            // A program started again continues the measurement in progress.
            Assert.Equal(new[] { 0.0, 4.0 }, new DataCollectionModel().DataFile.Stations.Select(s => s.Location).ToArray());

            model.DataFileMoveToCompleted(percent => { });

            var folder = DataFileManager.GetFolders().Single();
            var written = new DataFileComplete(DataFileManager.GetFullPath(folder, DataFileManager.GetFiles(folder).Single())).GetDataFile();
            Assert.Equal("Creek", written.Properties.SiteName);
            Assert.Equal(new[] { StationType.LeftBank, StationType.RightBank }, written.Stations.Select(s => s.StationType).ToArray());
            Assert.Null(model.DataFile);
            Assert.Null(new DataCollectionModel().DataFile);
        }

        [Fact]
        public void DataCollectionSettingsAcceptBlankTemperatureAndSoundSpeedAndRejectOutOfRange()
        {
            // Blank means measured temperature and calculated sound speed.
            var temperature = DataCollectionSettingsValidation.Temperature.Validate("");
            Assert.True(temperature.IsValid && double.IsNaN(temperature.Value));
            Assert.True(double.IsNaN(DataCollectionSettingsValidation.SoundSpeed.Validate(" ").Value));

            Assert.False(DataCollectionSettingsValidation.Temperature.Validate("51").IsValid);
            Assert.False(DataCollectionSettingsValidation.AveragingTime.Validate("9").IsValid);
            Assert.False(DataCollectionSettingsValidation.Salinity.Validate("abc").IsValid);
            Assert.Equal(40, DataCollectionSettingsValidation.AveragingTime.Validate("40").Value);
        }
    }
}
