/*
 * Runs the data collection flow inside a test platform: starting, finishing and discarding
 * sessions, managing site templates, and saving settings. Each test holds the platform in a using
 * block, so the settings and folders it changes stay within that scope. The session files manager
 * holds one current session, and no new collection is allowed while it is open.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.Shared.Settings;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Globals.Tools;
using Xunit;

namespace TalteVan.AppLogic.Tests
{
    /// <summary>
    /// Sharing TestPlatform's collection keeps these tests from running in parallel with other
    /// tests that use the same platform.
    /// </summary>
    [Collection(TestPlatform.Collection)]
    public class DataCollectionTests
    {
        /// <summary>
        /// A finished data collection is packed into the recorded files folder, in a folder and
        /// file named after the site as the settings ask; a second one of the same site gets a
        /// free name, and a discarded one leaves nothing behind.
        /// </summary>
        [Fact]
        public void FinishedSessionsAreFiledBySiteAndDiscardedOnesRemoved()
        {
            using (var platform = TestPlatform.Use())
            {
                // With site-name naming and folders, both the file and its folder take the site
                // name set on the template below.
                AppLogicSettings.FileNamingConvention = FileNamingConvention.SiteName;
                AppLogicSettings.DataFoldersOrganization = DataFoldersOrganization.SiteName;
                var folder = Path.Combine(AppLogicUtilities.GetRecordedFilesStorageFolderForProcess(DataCollectionProcess.MovingBoat), "Bow River");

                // Starts a session, sets the site on its transect template, then finishes it and
                // returns the path it was packed to.
                string Collect()
                {
                    DataCollectionSessionFilesManager.NewDataCollectionSession(DataCollectionProcess.MovingBoat);
                    Assert.False(DataCollectionSessionFilesManager.IsDataCollectionAllowed);
                    var session = (MovingBoatDataSession)DataCollectionSessionFilesManager.DataSession;
                    session.SetTransectSetupTemplate(Crossings.Setup().CloneWithChanges(siteInformation: SiteInformation.Blank.CloneWithChanges(siteName: "Bow River")));
                    return DataCollectionSessionFilesManager.FinishDataCollectionSession();
                }

                Assert.Equal(Path.Combine(folder, "Bow River.rsqmb"), Collect());
                // A second finish with the same site name gets the next free name, Bow River_1, so
                // the first file is not overwritten.
                Assert.Equal(Path.Combine(folder, "Bow River_1.rsqmb"), Collect());
                // Finishing clears the current session.
                Assert.Null(DataCollectionSessionFilesManager.DataSession);
                // Reopening the packed file shows the site name was saved with the template.
                using (var saved = MovingBoatDataSession.OpenPostProcessingSession(Path.Combine(folder, "Bow River.rsqmb")))
                    Assert.Equal("Bow River", saved.GetTransectSetupTemplate().SiteInformation.SiteName);

                DataCollectionSessionFilesManager.NewDataCollectionSession(DataCollectionProcess.MovingBoat);
                var working = DataCollectionSessionFilesManager.DataSession.SessionPath;
                DataCollectionSessionFilesManager.DiscardDataCollectionSession();
                // Discarding deletes the working folder and allows a new collection, and the site
                // folder still holds only the two finished files.
                Assert.False(Directory.Exists(working));
                Assert.True(DataCollectionSessionFilesManager.IsDataCollectionAllowed);
                Assert.Equal(2, Directory.GetFiles(folder).Length);
            }
        }

        /// <summary>
        /// Site templates: a new template copies the built-in default, can be renamed and deleted;
        /// the default is offered only when starting a data collection and cannot be changed.
        /// </summary>
        [Fact]
        public void SiteTemplatesAreCreatedRenamedAndDeleted()
        {
            using (TestPlatform.Use())
            {
                var templates = new TemplatesScreenModel(DataCollectionProcess.MovingBoat, TemplatesScreensOperationMode.TemplateEditing);
                // In editing mode the built-in default is not listed, so a fresh platform shows no
                // templates.
                Assert.Empty(templates.Templates);
                templates.CreateTemplate("Site A", (string)null);
                // A template created with no source matches the blank transect setup when both are
                // compared in serialized form.
                Assert.Equal(TransectSetup.Blank.Serialize().ToCompactString(), SiteTemplatesManager.LoadMovingBoatTemplate("Site A").Serialize().ToCompactString());
                // Names are compared without regard to case, so "site a" clashes with "Site A".
                Assert.Throws<IOException>(() => templates.CreateTemplate("site a", (string)null));

                templates.RenameTemplate("Site A", "Site B");
                Assert.Equal(new[] { "Site B" }, templates.Templates);
                // Selection mode for a new collection lists the default first, ahead of the user's
                // templates.
                Assert.Equal(new[] { SiteTemplatesManager.GetDefaultTemplateName(), "Site B" },
                    new TemplatesScreenModel(DataCollectionProcess.MovingBoat, TemplatesScreensOperationMode.NewDataCollectionTemplateSelection).Templates);
                Assert.Throws<IOException>(() => SiteTemplatesManager.DeleteSiteTemplate(DataCollectionProcess.MovingBoat, SiteTemplatesManager.GetDefaultTemplateName()));

                templates.DeleteTemplate("Site B");
                Assert.Empty(SiteTemplatesManager.GetSiteTemplates(DataCollectionProcess.MovingBoat, false));
            }
        }

        /// <summary>
        /// The settings screen keeps at least one data collection process enabled and saves its
        /// values to the settings file, telling listeners.
        /// </summary>
        [Fact]
        public void SettingsAreSavedAndAProcessMustStayEnabled()
        {
            using (TestPlatform.Use())
            {
                var settings = new SettingsScreenModel();
                foreach (var process in settings.DataCollectionProcesses)
                    process.IsEnabled.SelectedNativeValue = false;
                // With every process switched off, ValidateAndSave returns false.
                Assert.False(settings.ValidateAndSave());

                settings.DataCollectionProcesses.First(p => p.Process == DataCollectionProcess.Stationary).IsEnabled.SelectedNativeValue = true;
                settings.FileNamingConvention.SelectedNativeValue = FileNamingConvention.DateTimeSiteName;
                var changed = 0;
                // Counts SettingsChanged events. The handler is removed in the finally block, so a
                // failed save does not leave it attached to the static event.
                EventHandler handler = (s, e) => changed++;
                AppLogicSettings.SettingsChanged += handler;
                try
                {
                    Assert.True(settings.ValidateAndSave());
                }
                finally
                {
                    AppLogicSettings.SettingsChanged -= handler;
                }
                // One successful save raises the event once.
                Assert.Equal(1, changed);
                Assert.Equal(new[] { DataCollectionProcess.Stationary }, AppLogicSettings.EnabledDataCollectionProcesses.ToArray());
                // Reads the settings file back to confirm the values were written there and not
                // only held in memory. The process list is stored by its enum names.
                var stored = SettingsManager.LoadSettings(nameof(AppLogicSettings));
                Assert.Equal(FileNamingConvention.DateTimeSiteName, stored.GetEnum<FileNamingConvention>(nameof(AppLogicSettings.FileNamingConvention)));
                Assert.Equal(new[] { "Stationary" }, stored.GetStringArray(nameof(AppLogicSettings.EnabledDataCollectionProcesses)));
            }
        }
    }
}
