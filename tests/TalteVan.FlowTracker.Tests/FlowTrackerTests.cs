/*
 * Tests four parts of the desktop program against a fresh temporary folder: the FlowTracker1
 * import dialog, the axis tick provider, the lab configuration dialog and the lab licence check.
 * The constructor creates the folder and gives the UI context a dispatcher before any test body
 * runs. Dispose removes the folder and everything left in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.Charts;
using TalteVan.Framework.Tests;
using TalteVan.Localization;
using TalteVan.UI.Controls.D3Charting.Ticks;
using AppContext = TalteVan.UI.AppContext;
using TalteVan.UI.Views.FlowTracker1Import;
using TalteVan.UI.Views.LabAdv.ConfigurationDialog;
using TalteVan.UI.Views.LabAdv.Tools;
using Xunit;

namespace TalteVan.FlowTracker.Tests
{
    public class FlowTrackerTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix gives each test instance a folder of its own, so files written by one
        /// test never show up in another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FlowTrackerTests_" + Guid.NewGuid().ToString("N"));

        public FlowTrackerTests()
        {
            Directory.CreateDirectory(_folder);
            // Dispatcher.CurrentDispatcher creates a dispatcher for the test thread if it has
            // none, so the UI context always has one before a dialog model is built.
            AppContext.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FlowTracker1ImportKeepsExistingFilesAndLogsFilesItCannotRead()
        {
            var wad = Path.Combine(_folder, "CREEK.WAD");
            // The .wad is empty, and no .dis, .sum, .ctl or .dat export sits beside it, so neither
            // engine has anything to read.
            File.WriteAllText(wad, "");
            var existing = Path.Combine(_folder, "CREEK_FT1.ft");
            File.WriteAllText(existing, "kept");

            var model = new FlowTracker1ImportDialogModel { UseFlowTracker1Engine = true, UseFlowTracker2Engine = true };
            model.ProcessFile(wad);

            // The FlowTracker1 engine's file exists and is kept; the FlowTracker2 engine finds no
            // exported files beside the .wad and reports it, newest first.
            Assert.Equal("kept", File.ReadAllText(existing));
            Assert.False(File.Exists(Path.Combine(_folder, "CREEK_FT2.ft")));
            Assert.Equal(2, model.Log.Count);
            Assert.StartsWith("CREEK.WAD: ", model.Log[0]);
            Assert.StartsWith("CREEK_FT1.ft: ", model.Log[1]);
        }

        [Fact]
        public void AxisOfAFlatSeriesGetsOneTickAtItsValue()
        {
            // The range has zero width (2.5 to 2.5) and allows up to 10 ticks; the provider must
            // still give exactly one tick, at the value itself.
            var ticks = new SensibleMajorTicksProvider().GetTicks(new Range<double>(2.5, 2.5), 10);

            Assert.Equal(new[] { 2.5 }, ticks.Ticks);
        }

        [Fact]
        public void LabSettingsAnsweredYesAreSavedOn()
        {
            // Runs HandheldData's static setup, which sets the temporary handheld root and the
            // unit library, before the dialog model is built.
            HandheldData.Initialize();
            var model = new LabAdvConfigurationDialogModel();

            // Each yes/no field is set through its displayed text, using the localized "Yes"
            // string, and must then report true as its native value.
            foreach (var field in new[] { model.RunAutomatedBeamCheckOnStart, model.UsePressureSensor, model.FileLoggingIntervalSnapping })
            {
                field.Text = Lang.SS_Common_Yes;
                Assert.True(field.SelectedNativeValue);
            }
        }

        [Fact]
        public void LabModeRefusesAProbeWithoutLicence()
        {
            Assert.False(LabAdvLicenseManager.CheckLicense("P77"));
        }
    }
}
