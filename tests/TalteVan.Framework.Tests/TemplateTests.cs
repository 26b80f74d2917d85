/*
 * Checks ConfigurationTemplatesManager on one handheld discharge file with a changed equation,
 * averaging time, SNR threshold, operator and comment. The file is saved as a template under a
 * unique name and listed only under the Discharge mode. When loaded, the template keeps the
 * settings and operator, drops the comment and stations, and gets a fresh start time. It is then
 * deleted. A second test loads the built-in default General template, which has no discharge
 * configuration and cannot be saved over or deleted.
 */
using System;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Utilities;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Initialize runs before every fact.
        /// </summary>
        public TemplateTests()
        {
            Initialize();
        }

        [Fact]
        public void TemplatesAreSavedListedLoadedAndDeleted()
        {
            var file = ComputedSection();
            file.Configuration.Discharge.DischargeEquation = DischargeEquation.MeanSection;
            file.Configuration.AveragingTime = TimeSpan.FromSeconds(60);
            file.Configuration.QualityControl.SnrThreshold = 12;
            file.Properties.Operator = "JD";
            file.Properties.Comment = "gauge read 1.2 m";
            // The Guid suffix keeps the name unique, so it cannot match a template left by an
            // earlier run.
            var name = "Wading " + Guid.NewGuid().ToString("N");
            ConfigurationTemplatesManager.Save(name, file);
            // Saving a template must not strip the comment from the file that is still open.
            Assert.Equal("gauge read 1.2 m", file.Properties.Comment); // the open file keeps its comment

            var names = ConfigurationTemplatesManager.GetExistingTemplates(DataCollectionMode.Discharge, true);
            // The default template is listed first.
            Assert.True(ConfigurationTemplatesManager.IsDefaultTemplate(names[0]));
            Assert.Contains(name, names);
            Assert.DoesNotContain(name, ConfigurationTemplatesManager.GetExistingTemplates(DataCollectionMode.General, true));

            // A template brings the settings and site, not the measurement or its notes.
            var loaded = ConfigurationTemplatesManager.Load(DataCollectionMode.Discharge, name);
            Assert.Equal(DischargeEquation.MeanSection, loaded.Configuration.Discharge.DischargeEquation);
            Assert.Equal(TimeSpan.FromSeconds(60), loaded.Configuration.AveragingTime);
            Assert.Equal(12, loaded.Configuration.QualityControl.SnrThreshold);
            Assert.Equal("JD", loaded.Properties.Operator);
            Assert.Null(loaded.Properties.Comment);
            Assert.Empty(loaded.Stations);
            // The start time is set when the template is loaded, not taken from the saved file.
            Assert.True(DateTime.UtcNow - loaded.Properties.StartTime < TimeSpan.FromMinutes(1));

            ConfigurationTemplatesManager.DeleteTemplate(DataCollectionMode.Discharge, name);
            Assert.DoesNotContain(name, ConfigurationTemplatesManager.GetExistingTemplates(DataCollectionMode.Discharge, false));
        }

        [Fact]
        public void TheDefaultTemplateIsBuiltIn()
        {
            var name = ConfigurationTemplatesManager.GetExistingTemplates(DataCollectionMode.General, true).First();
            var blank = ConfigurationTemplatesManager.Load(DataCollectionMode.General, name);
            Assert.Equal(DataCollectionMode.General, blank.Configuration.DataCollectionMode);
            Assert.Null(blank.Configuration.Discharge);
            // The built-in name is refused with ArgumentException for both saving and deleting.
            Assert.Throws<ArgumentException>(() => ConfigurationTemplatesManager.Save(name, blank));
            Assert.Throws<ArgumentException>(() => ConfigurationTemplatesManager.DeleteTemplate(DataCollectionMode.General, name));
        }
    }
}
