/*
 * Runs the Talrarel UI program as its IoC container builds it. Each test instance gets a fresh
 * container, resolves the main window model and its app context, writes a plan or beam-check file
 * into a private temporary folder and opens it. It then drives the view model or dialog model
 * built on that file. Views and dialogs are created only after OpenFile, so they see the opened
 * file, and Dispose removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Persistence;
using Talrarel.UI.Dialogs.EstimateBatteryLife;
using Talrarel.UI.Dialogs.PlanDeploymentFileSelection;
using Talrarel.UI.Views.BeamCheck;
using Talrarel.UI.Views.SystemConfiguration;
using Talrarel.UI.Views.SystemConfiguration.Editors;
using Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape;
using Unity;
using Xunit;

namespace Talrarel.UI.Tests
{
    /// <summary>
    /// The program as App sets it up: the container of the Talrarel components, the main window's
    /// model from it, and the views of a deployment plan or a recorded beam check opened as files.
    /// </summary>
    public sealed class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this GUID-named folder belongs to one
        /// test only and can be deleted whole.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Talrarel.UI.Tests." + Guid.NewGuid().ToString("N"));
        private readonly MainWindowModel _main;

        public ProgramTests()
        {
            Directory.CreateDirectory(_folder);
            // This is set before the container is built, so any component that goes through the
            // global dispatcher gets the test thread's own.
            GlobalConstants.Dispatcher = Dispatcher.CurrentDispatcher;
            var container = new UnityContainer();
            container.RegisterAllApplicationComponents();
            _main = container.Resolve<MainWindowModel>();
            // Resolving twice yields the same object, which shows the main window model is a
            // container singleton and that its AppContext is the container's app context.
            Assert.Same(_main, container.Resolve<MainWindowModel>());
            Assert.Same(_main.AppContext, container.Resolve<AppContextModel>());
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the template plan, whose variant plus and pipe choose, to a fixed name in the
        /// test folder and opens it as the current file. It returns the configuration view the
        /// resolver then gives for it.
        /// </summary>
        private SystemConfigurationViewModel OpenPlan(bool plus, bool pipe)
        {
            var path = Path.Combine(_folder, "plan.taltevan_system_config");
            PlanDeploymentTemplate.CreatePlan(plus, pipe).SaveToFile(path);
            _main.AppContext.OpenFile(path);
            return _main.Resolver.Resolve<SystemConfigurationViewModel>();
        }

        [Fact]
        public void PlannedDeploymentIsEditedOfflineAndSavedToItsFile()
        {
            var view = OpenPlan(true, false);
            var configuration = view.DeviceInfoSnapshot.DeviceConfiguration;
            // A plan opened from a file shows as offline. With plus = true and pipe = false the
            // plan has the elite option and an irregular channel.
            Assert.True(view.SystemStatusDisplayControlModel.IsOffline);
            Assert.True(configuration.IsEliteOptionEnabled);
            Assert.Equal(ChannelType.Irregular, configuration.ChannelShapeConfiguration.ChannelType);

            var editor = new StandardSettingsEditorModel(view);
            editor.SampleDuration.Text = "1000";
            // A duration of 1000 fails against the default interval, and the error is placed on
            // the interval field, not on the duration.
            Assert.False(editor.CheckIsValid());
            Assert.Equal(Lang.ValidationError_SampleDurationSampleInterval, editor.SampleInterval.ErrorMessage);
            // An interval of 1200, above the 1000 duration, removes that error. The file name is
            // then checked on its own: the spaced, mixed-case name fails and WEIR3 passes.
            editor.SampleInterval.Text = "1200";
            editor.FileName.Text = "Weir 3";
            Assert.False(editor.FileName.IsValid);
            editor.FileName.Text = "WEIR3";
            Assert.True(editor.CheckIsValid());

            // The editor's parsed values are copied into the configuration by hand, SaveChanges
            // writes them to the opened file, and the file is read back from disk.
            configuration.SampleDuration = editor.SampleDuration.Value;
            configuration.FileName = editor.FileName.Value;
            view.SaveChanges();
            var saved = new DeviceConfiguration(_main.AppContext.FilePath);
            Assert.Equal(1000, saved.SampleDuration);
            Assert.Equal("WEIR3", saved.FileName);
        }

        [Fact]
        public void ChannelShapeIsCheckedAndWrittenToThePlan()
        {
            var view = OpenPlan(true, false);
            var editor = new ChannelShapeEditorModel(view, false);
            editor.ChannelType = ChannelType.TrapezoidOpen;
            editor.ChannelDepth.Text = "2";
            editor.ChannelTopWidth.Text = "4";
            editor.ChannelBottomWidth.Text = "2";
            editor.InstrumentY.Text = "0";
            editor.InstrumentZ.Text = "5";
            // With a depth of 2, an instrument at Z 5 lies outside the channel and Z carries the
            // error; at 0.1 it is inside and the editor validates.
            Assert.Equal(Lang.ValidationError_Instrumentnotinsidechannel, editor.InstrumentZ.ErrorMessage);
            editor.InstrumentZ.Text = "0.1";
            Assert.True(editor.CheckIsValid());
            // A flow setting in use must be valid too.
            editor.UseFlowThreshold = true;
            editor.FlowThreshold.Text = "";
            Assert.False(editor.CheckIsValid());
            editor.FlowThreshold.Text = "1";
            Assert.True(editor.CheckIsValid());

            var shape = view.DeviceInfoSnapshot.DeviceConfiguration;
            editor.TransferEditedValuesToDeviceConfiguration(shape, false);
            Assert.Equal(ChannelType.TrapezoidOpen, shape.ChannelShapeConfiguration.ChannelType);
            Assert.Equal(4, shape.ChannelShapeConfiguration.ChannelTopWidth, 6);
            Assert.Equal(0.1, shape.ChannelShapeConfiguration.ChannelInstrumentPosition.Z, 6);

            // A stage-area equation channel needs equations that join up.
            editor.ChannelType = ChannelType.Equation;
            // The type is set again after each list change so the check runs on the current list.
            // A quadratic over 0–2 and a power over 2.5–4 leave a gap and give a message; starting
            // the power at 2 joins them and clears it.
            Assert.Equal(Lang.DeviceConfiguration_Noequationsdefined, editor.EquationsErrorMessage);
            editor.AreaEquations.Add(new AreaEquation(AreaEquationType.Quadratic, 0, 2, 1, 1, 0));
            editor.AreaEquations.Add(new AreaEquation(AreaEquationType.Power, 2.5, 4, 1, 1, 1));
            editor.ChannelType = ChannelType.Equation;
            Assert.NotNull(editor.EquationsErrorMessage);
            editor.AreaEquations[1] = new AreaEquation(AreaEquationType.Power, 2, 4, 1, 1, 1);
            editor.ChannelType = ChannelType.Equation;
            Assert.Null(editor.EquationsErrorMessage);
        }

        [Fact]
        public void BatteryLifeIsEstimatedFromThePlannedSampling()
        {
            var view = OpenPlan(false, false);
            var estimate = new EstimateBatteryLifeDialogModel(view);
            // The capacity starts below its lower limit.
            Assert.False(estimate.CheckIsValid());
            estimate.BatteryCapacity.Text = "100";
            Assert.True(estimate.CheckIsValid());
            estimate.CalculateEstimatedBatteryLifeInDays();
            double days = estimate.EstimateBatteryLife.Value;
            Assert.True(days > 0);

            // A longer interval gives a longer life on recalculation, so the estimate reads the
            // configuration each time it calculates.
            view.DeviceInfoSnapshot.DeviceConfiguration.SampleInterval *= 2;
            estimate.CalculateEstimatedBatteryLifeInDays();
            Assert.True(estimate.EstimateBatteryLife.Value > days);
        }

        [Fact]
        public void RecordedBeamCheckReplaysTheLatestPingOrTheAverageOfARange()
        {
            var path = Path.Combine(_folder, "beams.bng");
            var file = new PropertyBag();
            // There are two samples with levels 10 and 30. On every beam the two cells hold level
            // and level + 100, and the noise is level / 10, that is 1 and 3.
            file.AddValue("Samples", new[] { 10.0, 30.0 }.Select(level => new BeamCheckSample(
                Enumerable.Range(0, BeamCheckSample.BeamCount).Select(b => new BeamCheckBeamData(new[] { level, level + 100 }, 0.4, 0.1, 0.05, 1, 0)).ToArray(),
                Enumerable.Repeat(level / 10, BeamCheckSample.BeamCount).ToArray()).Serialize()).ToList());
            file.SaveToFile(path);
            _main.AppContext.OpenFile(path);

            var beamCheck = new BeamCheckViewModel(_main.Resolver);
            // Without averaging, the latest ping is shown: cells 30 and 130, with 130 as the
            // largest amplitude.
            Assert.Equal(2u, beamCheck.SampleCount);
            Assert.Equal(new[] { 30.0, 130.0 }, beamCheck.BeamData[0].CellAmplitudes);
            Assert.Equal(130, beamCheck.MaxAmp);
            Assert.Equal(13, beamCheck.MaxSnr);

            // Averaging both samples gives (10 + 30) / 2 = 20 and (110 + 130) / 2 = 120, with
            // noise (1 + 3) / 2 = 2.
            beamCheck.Averaging = Averaging.Enabled;
            Assert.Equal(new[] { 20.0, 120.0 }, beamCheck.BeamData[4].CellAmplitudes);
            Assert.Equal(2, beamCheck.NoiseVb);

            // A range of sample 1 alone takes only the first sample, whose noise is 10 / 10 = 1.
            // UpdateChart is called so the new range takes effect.
            beamCheck.FirstAverageSample = 1;
            beamCheck.LastAverageSample = 1;
            beamCheck.UpdateChart();
            Assert.Equal(1, beamCheck.NoiseBeam1);
        }
    }
}
