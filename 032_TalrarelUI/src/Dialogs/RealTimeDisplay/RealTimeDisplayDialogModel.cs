/*
 * Shows the connected instrument's real-time results. It reads them when Start is called and again
 * on each one-second timer tick. Each read rebuilds a list of name and text rows that the window
 * binds to. Start and Dispose start and stop the timer. The timer also stops itself when there is
 * no connection, and the rows then keep their last values. A DispatcherTimer ticks on the
 * dispatcher thread, so Refresh changes the bound collection on the thread the view reads it from.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Threading;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Framework.Units;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;

namespace Talrarel.UI.Dialogs.RealTimeDisplay
{
    /// <summary>
    /// The latest results of the connected instrument, read once a second and shown in the
    /// display units.
    /// </summary>
    public sealed class RealTimeDisplayDialogModel : ControlModelBase, IDisposable
    {
        /// <summary>
        /// Runs until Dispose is called or Refresh finds no connection. After that, only another
        /// Start call starts it again.
        /// </summary>
        private readonly DispatcherTimer _timer;

        public RealTimeDisplayDialogModel(IResolver resolver)
            : base(resolver)
        {
            AppContext = Resolver.Resolve<AppContextModel>();
            Values = new ObservableCollection<RealTimeValue>();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, e) => Refresh();
        }

        public AppContextModel AppContext { get; private set; }

        public ObservableCollection<RealTimeValue> Values { get; private set; }

        public void Start()
        {
            // Reading before starting the timer fills the list immediately, instead of leaving it
            // empty for the first one-second interval.
            Refresh();
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Reads the instrument's results and shows them.
        /// </summary>
        public void Refresh()
        {
            // Without a connection there is nothing to read. The timer stops, and the rows from
            // the last successful read stay on screen.
            if (AppContext.Connection == null)
            {
                _timer.Stop();
                return;
            }

            RealTimeData data = AppContext.Connection.GetRealTimeResults();
            var units = PresentationConstants.DisplayUnits;
            // The list is cleared and refilled so it holds exactly one reading at a time. The
            // order of the Add calls below is the order of the rows on screen.
            Values.Clear();
            Values.Add(new RealTimeValue(Lang.Parameter_SampleNumber, data.SampleNumber.ToString("F0", CultureInfo.CurrentCulture)));
            Values.Add(new RealTimeValue(Lang.Parameter_SampleTime, data.Time.ToString("G", CultureInfo.CurrentCulture)));
            Add(Lang.Parameter_Flow, data.Flow, units.FlowUnits);
            Add(Lang.Parameter_Stage, data.Stage, units.DepthUnits);
            Add(Lang.Parameter_Depth, data.Depth, units.DepthUnits);
            Add(Lang.Parameter_Velocitymean, data.MeanVelocity, units.VelocityUnits);
            Add(Lang.Parameter_Temperature, data.Temperature, units.TemperatureUnits);
            Add(Lang.Parameter_SoundSpeed, data.SoundSpeed, units.SoundSpeedUnits);
            Add(Lang.Parameter_Pressureuncorrected, data.Pressure, units.PressureUnits);
            Add(Lang.Parameter_BatteryVoltage, data.BatteryVoltage, BaseUnits.Voltage);
            Add(Lang.Parameter_Pitch, data.Pitch, BaseUnits.Angle);
            Add(Lang.Parameter_Roll, data.Roll, BaseUnits.Angle);
        }

        private void Add(string name, double baseValue, IUnitOfMeasurement unit)
        {
            // A NaN result shows as empty text with no unit. Any other value is converted from the
            // base unit, formatted with the unit's display format in the current culture, and
            // followed by a space and the unit's abbreviation.
            string text = double.IsNaN(baseValue) ? "" : unit.ConvertFromBaseUnit(baseValue).ToString(unit.GetDisplayStringFormat(), CultureInfo.CurrentCulture) + " " + unit.Abbreviation;
            Values.Add(new RealTimeValue(name, text));
        }
    }

    /// <summary>
    /// One display row whose value is already formatted text. It cannot be changed after
    /// construction, so a refresh replaces rows instead of editing them.
    /// </summary>
    public sealed class RealTimeValue
    {
        public RealTimeValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
