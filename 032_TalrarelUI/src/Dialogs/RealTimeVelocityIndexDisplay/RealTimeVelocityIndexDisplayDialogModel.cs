/*
 * Drives velocity indexing on the connected instrument. StartIndexing copies the device's sampling
 * settings into its Original fields. It then writes the indexing duration, interval, output type
 * and file name, and starts acquisition. StopIndexing copies the Original fields back and may
 * restart acquisition. While indexing, a one-second timer reads results at the sample interval and
 * refreshes the countdown. When the span ends it either raises Finished or reports that the
 * instrument may be disconnected. The device configuration's IsIndexing flag and Original fields
 * carry the indexing state, so an instrument found indexing is followed rather than configured
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Threading;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Dialogs.RealTimeVelocityIndexDisplay
{
    /// <summary>
    /// Velocity indexing: the instrument samples for a set time span with the indexing sample
    /// duration and interval, its results are shown as they come, and afterwards its original
    /// settings are restored (and sampling restarted when AutoRestart is set).
    /// </summary>
    public sealed class RealTimeVelocityIndexDisplayDialogModel : ControlModelBase, IDisposable
    {
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// The clock time when the indexing span ends. StartIndexing sets it, and TimeRemaining and
        /// Tick read it.
        /// </summary>
        private DateTime _endTime;
        /// <summary>
        /// The clock time of the next results read. It is first set one device sample interval
        /// after start.
        /// </summary>
        private DateTime _nextReadTime;
        private string _instrumentStatus = Lang.VelocityIndexingDisplay_IdleNotSampline;
        private bool _isIndexing;

        public RealTimeVelocityIndexDisplayDialogModel(IResolver resolver)
            : base(resolver)
        {
            AppContext = Resolver.Resolve<AppContextModel>();
            // Duration and interval accept 1 to 3600, and Tick uses the interval as seconds. The
            // time span accepts 1 to 1440 minutes, which is up to one day.
            IndexSampleDuration = new ValidatedInt32(1, 3600);
            IndexSampleInterval = new ValidatedInt32(1, 3600);
            IndexTimeSpan = new ValidatedInt32(1, 1440);
            // The defaults are 30 and 30 for duration and interval and a 10-minute indexing span.
            IndexSampleDuration.Value = 30;
            IndexSampleInterval.Value = 30;
            IndexTimeSpan.Value = 10;
            Results = new ObservableCollection<RealTimeData>();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, e) => Tick();
        }

        public AppContextModel AppContext { get; private set; }

        public bool AutoRestart { get; set; }

        public bool AutoCancel { get; set; }

        public bool RestartSdi12 { get; set; }

        /// <summary>
        /// The real-time output used while indexing when the original one (SDI-12) cannot run.
        /// </summary>
        public RealTimeOutputType VelocityIndexingOutputType { get; set; }

        public ValidatedInt32 IndexSampleDuration { get; private set; }
        public ValidatedInt32 IndexSampleInterval { get; private set; }

        /// <summary>
        /// How long indexing runs, in minutes.
        /// </summary>
        public ValidatedInt32 IndexTimeSpan { get; private set; }

        public ObservableCollection<RealTimeData> Results { get; private set; }

        public bool IsIndexing
        {
            get { return _isIndexing; }
            private set
            {
                // Unchanged values raise nothing. CanEditSettings is derived from IsIndexing, so
                // both notifications are raised together.
                if (_isIndexing == value) return;
                _isIndexing = value;
                NotifyPropertyChanged("IsIndexing");
                NotifyPropertyChanged("CanEditSettings");
            }
        }

        public bool CanEditSettings
        {
            get { return !IsIndexing; }
        }

        public string InstrumentStatus
        {
            get { return _instrumentStatus; }
            private set
            {
                if (_instrumentStatus == value) return;
                _instrumentStatus = value;
                NotifyPropertyChanged("InstrumentStatus");
            }
        }

        public TimeSpan TimeRemaining
        {
            // This is zero when not indexing or once the end time has passed. It is computed from
            // the clock on every read, so the screen only updates when Tick raises the change
            // notification.
            get { return IsIndexing && _endTime > DateTime.Now ? _endTime - DateTime.Now : TimeSpan.Zero; }
        }

        public int SamplesRemaining
        {
            // For example, with 95 seconds left and a 30-second interval, the result is ceiling(95
            // / 30) = 4 samples. The Max keeps the divisor at least 1.
            get { return IsIndexing ? (int)Math.Ceiling(TimeRemaining.TotalSeconds / Math.Max(1, IndexSampleInterval.Value)) : 0; }
        }

        /// <summary>
        /// Raised when indexing has ended and the display closes by itself (AutoCancel).
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Puts the instrument in indexing mode: keeps its settings as the original ones, samples
        /// with the indexing duration and interval into a file named with a "Qm" suffix, and
        /// starts sampling. An instrument already indexing is only followed.
        /// </summary>
        public bool StartIndexing(OperationStatusHandler statusHandler)
        {
            var config = AppContext.Connection.DeviceInfo.DeviceConfiguration;
            // An instrument already indexing holds indexing values in its current settings. Saving
            // them again would overwrite the real originals, so the whole setup is skipped.
            if (!config.IsIndexing)
            {
                InstrumentStatus = Lang.VelocityIndexingDisplay_SavingConfiguration;
                // The originals are saved before anything changes. StopIndexing restores exactly
                // these four settings.
                config.OriginalSampleDuration = config.SampleDuration;
                config.OriginalSampleInterval = config.SampleInterval;
                config.OriginalRealTimeOutputType = config.RealTimeOutputType;
                config.OriginalAlignSampleToHour = config.AlignSampleToHour;

                InstrumentStatus = Lang.VelocityIndexingDisplay_IndexingConfiguration;
                config.SampleDuration = IndexSampleDuration.Value;
                config.SampleInterval = IndexSampleInterval.Value;
                // The output type changes only when RestartSdi12 is set. Otherwise the instrument
                // keeps its current output type while indexing.
                if (RestartSdi12)
                {
                    config.RealTimeOutputType = VelocityIndexingOutputType;
                }
                config.AlignSampleToHour = AlignSampleToHour.DoNotAlign;
                // For example, "Site1" becomes "Site1Qm". StopIndexing removes the suffix again.
                config.FileName = config.FileName + "Qm";
                config.IsIndexing = true;
                // The indexing configuration is written before acquisition starts. If StartDaq
                // fails, the method returns before the timer starts and IsIndexing is set, but the
                // written configuration stays on the instrument.
                AppContext.Connection.ReplaceDeviceConfiguration(config);
                if (!AppContext.StartDaq(statusHandler))
                {
                    InstrumentStatus = Lang.VelocityIndexingDisplay_VelocityIndexingDidNotStart;
                    return false;
                }
            }

            // The span is counted from now, also when following an instrument that is already
            // indexing. With the default 10, the end is 10 minutes from this call.
            _endTime = DateTime.Now.AddMinutes(IndexTimeSpan.Value);
            // The first read uses the device's interval. That is the indexing interval written
            // above, or the instrument's own value when following.
            _nextReadTime = DateTime.Now.AddSeconds(config.SampleInterval);
            IsIndexing = true;
            InstrumentStatus = Lang.VelocityIndexingDisplay_Sampling;
            _timer.Start();
            return true;
        }

        /// <summary>
        /// Stops sampling and puts the original settings back; restarts sampling with them when
        /// AutoRestart is set.
        /// </summary>
        public void StopIndexing(OperationStatusHandler statusHandler)
        {
            // The timer stops first, so no tick reads results while acquisition stops and the
            // settings are restored.
            _timer.Stop();
            IsIndexing = false;
            InstrumentStatus = Lang.VelocityIndexingDisplay_RestoreConfiguration;
            AppContext.StopDaq();

            var config = AppContext.Connection.DeviceInfo.DeviceConfiguration;
            config.SampleDuration = config.OriginalSampleDuration;
            config.SampleInterval = config.OriginalSampleInterval;
            config.RealTimeOutputType = config.OriginalRealTimeOutputType;
            config.AlignSampleToHour = config.OriginalAlignSampleToHour;
            config.IsIndexing = false;
            // Only the suffix StartIndexing adds is removed, and the ordinal check keeps the
            // culture out of the comparison. For example, "Site1Qm" becomes "Site1", and a name
            // without the suffix is left unchanged.
            if (config.FileName.EndsWith("Qm", StringComparison.Ordinal))
            {
                config.FileName = config.FileName.Substring(0, config.FileName.Length - 2);
            }
            AppContext.Connection.ReplaceDeviceConfiguration(config);

            // With AutoRestart, acquisition starts again on the restored settings. The status then
            // reports either success or a warning.
            if (AutoRestart)
            {
                InstrumentStatus = Lang.VelocityIndexingDisplay_Restarting;
                InstrumentStatus = AppContext.StartDaq(statusHandler)
                    ? Lang.VelocityIndexingDisplay_SystemRestartedSuccessfully
                    : Lang.VelocityIndexingDisplay_SystemDidNotRestartWarning;
            }
            else
            {
                InstrumentStatus = Lang.VelocityIndexingDisplay_OriginalSettingsSuccessfullyRestored;
            }
        }

        public void Dispose()
        {
            _timer.Stop();
        }

        /// <summary>
        /// IsIndexing stays true after the span ends, so closing the window still stops indexing
        /// and restores the settings.
        /// </summary>
        private void Tick()
        {
            if (DateTime.Now >= _nextReadTime)
            {
                // The next read is counted from this tick, not from the previous due time. With a
                // 30-second interval and one-second ticks, reads come about every 30 to 31
                // seconds.
                _nextReadTime = DateTime.Now.AddSeconds(Math.Max(1, IndexSampleInterval.Value));
                Results.Add(AppContext.Connection.GetRealTimeResults());
            }

            NotifyPropertyChanged("TimeRemaining");
            NotifyPropertyChanged("SamplesRemaining");
            if (DateTime.Now >= _endTime)
            {
                _timer.Stop();
                // The Finished handler closes the dialog, and its Closing handler then stops
                // indexing. The handler is copied to a local before the null check is made.
                if (AutoCancel)
                {
                    var handler = Finished;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
                else
                {
                    InstrumentStatus = Lang.VelocityIndexingDisplay_OkToDisconnect;
                }
            }
        }
    }
}
