using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Components3;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Persistence;

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// The beam check: live pings from the connected instrument, optionally recorded to a .bng
    /// file, or the pings of a .bng file opened for replay. The chart shows the latest ping, or
    /// with averaging on, the mean of the selected range of pings.
    /// </summary>
    public sealed class BeamCheckViewModel : ControlModelBase, IDisposable
    {
        private const int ReadIntervalMilliseconds = 500;

        private readonly List<BeamCheckSample> _samples = new List<BeamCheckSample>();
        private List<BeamCheckSample> _recordedSamples;
        private string _recordPath;
        private BeamCheckClass _beamCheck;
        private DispatcherTimer _timer;
        private BeamCheckSample _shownSample;
        private BeamCheckXAxis _xAxis = BeamCheckXAxis.SNR;
        private Averaging _averaging = Averaging.Disabled;
        private uint _firstAverageSample = 1;
        private uint _lastAverageSample = 1;

        public BeamCheckViewModel(IResolver resolver)
            : base(resolver)
        {
            AppContext = Resolver.Resolve<AppContextModel>();
            if (AppContext.FilePath != null)
            {
                // A recorded file replays: all its pings are there at once.
                var file = PropertyBag.OpenExisting(AppContext.FilePath);
                _samples.AddRange(file.GetPropertyBagList("Samples").Select(s => new BeamCheckSample(s)));
                _lastAverageSample = SampleCount;
                UpdateChart();
            }
        }

        public AppContextModel AppContext { get; private set; }

        public bool IsReplay
        {
            get { return AppContext.FilePath != null; }
        }

        public BeamCheckXAxis XAxis
        {
            get { return _xAxis; }
            set
            {
                if (_xAxis == value) return;
                _xAxis = value;
                NotifyPropertyChanged("XAxis");
            }
        }

        public Averaging Averaging
        {
            get { return _averaging; }
            set
            {
                if (_averaging == value) return;
                _averaging = value;
                NotifyPropertyChanged("Averaging");
                UpdateChart();
            }
        }

        /// <summary>
        /// The pings received (live) or read (replay).
        /// </summary>
        public uint SampleCount
        {
            get { return (uint)_samples.Count; }
        }

        public int RecordingCount
        {
            get { return _recordedSamples == null ? 0 : _recordedSamples.Count; }
        }

        public bool IsRecording
        {
            get { return _recordedSamples != null; }
        }

        /// <summary>
        /// First ping (1-based) of the averaged range.
        /// </summary>
        public uint FirstAverageSample
        {
            get { return _firstAverageSample; }
            set
            {
                _firstAverageSample = value;
                NotifyPropertyChanged("FirstAverageSample");
            }
        }

        /// <summary>
        /// Last ping (1-based) of the averaged range.
        /// </summary>
        public uint LastAverageSample
        {
            get { return _lastAverageSample; }
            set
            {
                _lastAverageSample = value;
                NotifyPropertyChanged("LastAverageSample");
            }
        }

        public BeamCheckBeamData[] BeamData
        {
            get { return _shownSample == null ? null : _shownSample.Beams; }
        }

        public double NoiseBeam1 { get { return Noise(0); } }
        public double NoiseBeam2 { get { return Noise(1); } }
        public double NoiseBeam3 { get { return Noise(2); } }
        public double NoiseBeam4 { get { return Noise(3); } }
        public double NoiseVb { get { return Noise(4); } }

        public double MinSnr
        {
            get { return 0; }
        }

        /// <summary>
        /// The largest SNR (dB) of the shown ping, or 1000 when nothing is shown.
        /// </summary>
        public double MaxSnr
        {
            get { return MaxOf(b => b.CellAmplitudes.Select(a => (a + b.CountsToDbOffset) * b.CountsToDbScale / 10)); }
        }

        public double MinAmp
        {
            get { return 0; }
        }

        /// <summary>
        /// The largest amplitude (counts) of the shown ping, or 1000 when nothing is shown.
        /// </summary>
        public double MaxAmp
        {
            get { return MaxOf(b => b.CellAmplitudes); }
        }

        public bool IsRunning
        {
            get { return _timer != null && _timer.IsEnabled; }
        }

        /// <summary>
        /// Starts (or resumes) reading pings from the instrument.
        /// </summary>
        public void Start()
        {
            if (IsReplay || AppContext.Connection == null)
            {
                return;
            }

            if (_beamCheck == null)
            {
                _beamCheck = new BeamCheckClass();
                _beamCheck.Init(AppContext.Connection.RealTimeSession.ycp);
                if (!_beamCheck.Start())
                {
                    _beamCheck = null;
                    return;
                }
            }

            if (_timer == null)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ReadIntervalMilliseconds) };
                _timer.Tick += (sender, e) => ReadSample();
            }

            _timer.Start();
            NotifyPropertyChanged("IsRunning");
        }

        /// <summary>
        /// Stops showing new pings; the instrument keeps its beam check running.
        /// </summary>
        public void Pause()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            NotifyPropertyChanged("IsRunning");
        }

        /// <summary>
        /// Ends the beam check on the instrument.
        /// </summary>
        public void Stop()
        {
            Pause();
            if (_beamCheck != null)
            {
                _beamCheck.Stop();
                _beamCheck = null;
            }
        }

        /// <summary>
        /// Starts keeping the pings for the .bng file at path. False when the file cannot be
        /// written.
        /// </summary>
        public bool StartRecording(string path)
        {
            try
            {
                new PropertyBag().SaveToFile(path);
            }
            catch (Exception exception)
            {
                if (!Globals.GlobalUtilities.IsCommonException(exception)) throw;
                return false;
            }

            _recordPath = path;
            _recordedSamples = new List<BeamCheckSample>();
            NotifyPropertyChanged("IsRecording");
            NotifyPropertyChanged("RecordingCount");
            return true;
        }

        /// <summary>
        /// Writes the recorded pings to the .bng file and ends the recording.
        /// </summary>
        public void StopRecording()
        {
            if (_recordedSamples == null)
            {
                return;
            }

            var file = new PropertyBag();
            file.AddValue("Samples", _recordedSamples.Select(s => s.Serialize()).ToList());
            file.SaveToFile(_recordPath);
            _recordedSamples = null;
            _recordPath = null;
            NotifyPropertyChanged("IsRecording");
            NotifyPropertyChanged("RecordingCount");
        }

        /// <summary>
        /// Shows the latest ping, or the mean of the selected range when averaging.
        /// </summary>
        public void UpdateChart()
        {
            if (_samples.Count == 0)
            {
                _shownSample = null;
            }
            else if (_averaging == Averaging.Enabled)
            {
                int first = (int)Math.Max(1, Math.Min(_firstAverageSample, SampleCount));
                int last = (int)Math.Max(first, Math.Min(_lastAverageSample, SampleCount));
                _shownSample = BeamCheckSample.Average(_samples.Skip(first - 1).Take(last - first + 1).ToList());
            }
            else
            {
                _shownSample = _samples[_samples.Count - 1];
            }

            NotifyPropertyChanged("BeamData");
        }

        public void Dispose()
        {
            Stop();
            StopRecording();
        }

        private void ReadSample()
        {
            var value = _beamCheck == null ? null : _beamCheck.ReadSample();
            if (value == null)
            {
                return;
            }

            var sample = new BeamCheckSample(value);
            _samples.Add(sample);
            if (_recordedSamples != null)
            {
                _recordedSamples.Add(sample);
                NotifyPropertyChanged("RecordingCount");
            }

            NotifyPropertyChanged("SampleCount");
            UpdateChart();
        }

        private double Noise(int beam)
        {
            return _shownSample == null ? double.NaN : _shownSample.Noise[beam];
        }

        private double MaxOf(Func<BeamCheckBeamData, IEnumerable<double>> values)
        {
            var all = BeamData == null ? new double[0] : BeamData.Where(b => b != null).SelectMany(values).Where(v => !double.IsNaN(v)).ToArray();
            return all.Length == 0 ? 1000 : Math.Ceiling(all.Max());
        }
    }
}
