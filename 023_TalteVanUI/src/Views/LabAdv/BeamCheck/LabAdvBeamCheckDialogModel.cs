/*
 * View model for the beam-check dialog. Its constructor starts a background thread that switches
 * the probe driver to diagnostics mode, polls queued diagnostics samples every 250 ms and checks
 * the probe's license once. It turns the newest sample's beam profiles into chart points, either
 * raw or as a running average on a fixed grid, and publishes them with a bounding frame through
 * the dispatcher. While IsRecording is on, every polled sample is appended to RecordedData. In
 * manual mode, turning recording off saves these samples. In automated mode, reaching the target
 * count saves them, reports the result and disposes the model, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Units;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.UI.Views.LabAdv.Tools;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Handheld;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.UI.Views.LabAdv.BeamCheck
{
    public class LabAdvBeamCheckDialogModel : ModelBase, IDisposable
    {
        private readonly LabAdvConfiguration _configuration;

        /// <summary>
        /// Written only on the dispatcher through Data. The worker reads it as the previous frame
        /// when it builds an average.
        /// </summary>
        private BeamCheckData _data;
        private bool _isRecording;
        /// <summary>
        /// Fetched lazily by the worker and later passed to the analysis and the saved file.
        /// </summary>
        private Framework.Data.Probe.ProbeInfo _probeInfo;
        private bool _isAveraging;
        /// <summary>
        /// Counts the samples already folded into the average. Zero means the next sample starts a
        /// new average and resets the grid length.
        /// </summary>
        private int _averagingNumberOfSamples;
        /// <summary>
        /// Sets the grid length for averaging, in display units: the last profile range of the
        /// sample seen while the count was zero.
        /// </summary>
        private double _averagingRange;
        /// <summary>
        /// Chosen when recording starts and used by both the manual and the automated save.
        /// </summary>
        private string _recordingFileName;
        private bool _isAutomatedBeamCheckDone;

        /// <summary>
        /// The worker loop runs until this is set.
        /// </summary>
        private bool _isDisposed;

        public LabAdvBeamCheckDialogModel(LabAdvConfiguration configuration, bool isAutomatedBeamCheck, bool automatedBeamCheckStartLoggingWhenDone)
        {
            _configuration = configuration;

            IsAutomatedBeamCheck = isAutomatedBeamCheck;

            AutomatedBeamCheckStatus = new LabAdvOperationStatusPanelModel();

            if (IsAutomatedBeamCheck)
            {
                AutomatedBeamCheckStatus.Message = Lang.HH_AutomatedBeamCheck_Instructions;
                // The automated check completes after 20 recorded samples.
                AutomatedBeamCheckNumberOfSamplesToCollect = 20;
                AutomatedBeamCheckStartLoggingWhenDone = automatedBeamCheckStartLoggingWhenDone;
            }

            Title = IsAutomatedBeamCheck ? Lang.PC_LabAdv_BeamCheck_AutomatedBeamCheck : Lang.PC_LabAdv_BeamCheck_ManualBeamCheck;
            RecordedData = new ObservableCollection<DiagnosticsSample>();

            // Only the automated check reacts to samples being added; the manual check saves when
            // recording is turned off.
            if (IsAutomatedBeamCheck)
                RecordedData.CollectionChanged += AutomatedBeamCheckRecordedDataOnCollectionChanged;

            ProbeCommunicator = new LabAdvProbeCommunicatorModel(_configuration);

            // The worker runs until Dispose sets _isDisposed or the dispatcher it hands the data to
            // shuts down; as a background thread it does not keep the process alive. The finally
            // block puts the driver back to Off on every exit, including exceptions.
            new Thread(() =>
            {
                try
                {
                    // These extents are declared outside the loop and are never reset, so the
                    // published frame grows to cover every sample seen and never shrinks.
                    double min = double.MaxValue;
                    double max = double.MinValue;
                    double minValue = double.MaxValue;
                    double maxValue = double.MinValue;
                    bool hasLicense = false;

                    while (!_isDisposed)
                    {
                        // The driver mode is set again on every poll.
                        ProbeCommunicator.Driver.Mode = ProbeOperationMode.Diagnostics;
                        Thread.Sleep(250);

                        DiagnosticsSample[] queuedRecords = ProbeCommunicator.Driver.GetQueuedDiagnosticsData();

                        if (!queuedRecords.Any())
                            continue;

                        // The probe info is fetched once. A null result is retried on the next
                        // poll that has data, and the license is checked only after a successful
                        // fetch.
                        if (_probeInfo == null)
                        {
                            _probeInfo = ProbeCommunicator.Driver.GetProbeInfo();
                            if (_probeInfo == null)
                                continue;

                            hasLicense = LabAdvLicenseManager.CheckLicense(_probeInfo.SerialNumber);
                        }

                        if (!hasLicense)
                        {
                            // The notification is sent again on every poll that returns data,
                            // because the license result is cached and stays false.
                            ProbeCommunicator.Driver.PlatformDependencies.SendSystemNotification(Lang.PC_LabAdv_NoLicenseForAdv + " " + _probeInfo.SerialNumber);
                            continue;
                        }

                        // Only the newest queued sample is drawn, while all queued samples are
                        // recorded further down.
                        DiagnosticsSample record = queuedRecords.Last();

                        if (!record.ProfileRange.Any())
                            continue;

                        List<Point[]> pointsData = new List<Point[]>();

                        double[] range = record.ProfileRange.Select(r => Measurements.ProfileRange.ConvertToDisplayUnit(r)).ToArray();

                        // These fields are changed from the UI thread, so they are snapshotted to
                        // keep one iteration consistent.
                        bool isAveragingCached = _isAveraging;
                        int averagedNumberOfSamplesCached = _averagingNumberOfSamples;
                        var data = _data;

                        // This also runs when averaging is off, because the count stays zero then.
                        // The grid length therefore follows every sample until averaging starts.
                        if (averagedNumberOfSamplesCached == 0)
                            _averagingRange = Measurements.ProfileRange.ConvertToDisplayUnit(record.ProfileRange.Last());

                        for (int i = 0; i < record.Beams.Count; ++i)
                        {
                            var beamInfo = record.Beams[i];

                            if (beamInfo.Profile.Count < 2)
                                continue;

                            Point[] points;
                            if (isAveragingCached)
                            {
                                // The profile is resampled onto a fixed 200-point grid so that
                                // successive samples can be averaged point by point.
                                points = GridData(range, beamInfo.Profile);

                                // Point i of the stored data is indexed by beam index. All beams
                                // share one profile length, so a sample skips all of them or none,
                                // and a frame published from a sample that skipped them (or from a
                                // probe with fewer beams) has no entry i. A missing entry or a
                                // mismatched length restarts the average from the current sample.
                                if (averagedNumberOfSamplesCached > 0 && data != null && i < data.Points.Length && data.Points[i].Length == points.Length)
                                {
                                    Point[] prevData = data.Points[i];
                                    // Running mean: with 3 samples already averaged, a previous y
                                    // of 10 and a new y of 14 give (14 + 10·3) / 4 = 11.
                                    points = prevData.Select((p, ix) =>
                                            new Point(p.X, (points[ix].Y + p.Y * averagedNumberOfSamplesCached) / (averagedNumberOfSamplesCached + 1))).ToArray();
                                }
                            }
                            else
                                points = beamInfo.Profile.Select((snr, cellIndex) => new Point(range[cellIndex], snr)).ToArray();

                            if (!points.Any())
                                continue;

                            // The x extent is taken from the first and last point.
                            min = Math.Min(min, points.First().X);
                            max = Math.Max(max, points.Last().X);
                            minValue = Math.Min(minValue, points.Min(p => p.Y));
                            maxValue = Math.Max(maxValue, points.Max(p => p.Y));

                            pointsData.Add(points);
                        }

                        // No sample has produced any points since the thread started, so there is
                        // nothing to publish yet.
                        if (min == double.MaxValue || minValue == double.MaxValue)
                            continue;

                        Rect frame = new Rect(new Point(min, minValue), new Point(max, maxValue));
                        // The peak comes from the first nominal beam statistic, converted to
                        // display units. FirstOrDefault gives 0 when the list is empty.
                        var newData = new BeamCheckData(pointsData.ToArray(), Measurements.ProfileRange.ConvertToDisplayUnit(_probeInfo == null ? double.NaN : _probeInfo.NominalBeamStatistics.Select(bs => bs.PeakPosition).FirstOrDefault()), frame);

                        // Invoke blocks the worker until the UI thread has applied the data, so
                        // the next poll reads the updated _data and count.
                        AppContext.Dispatcher.Invoke(() =>
                        {
                            Data = newData;

                            if (isAveragingCached)
                                ++AveragingNumberOfSamples;

                            if (_isRecording)
                            {
                                foreach (DiagnosticsSample rec in queuedRecords)
                                    RecordedData.Add(rec);
                            }
                        });
                    }
                }
                catch (TaskCanceledException) { } //Dispatcher was shut down
                finally
                {
                    ProbeCommunicator.Driver.Mode = ProbeOperationMode.Off;
                }
            }) { IsBackground = true }.Start();
        }

        public string Title { get; private set; }

        public bool IsAutomatedBeamCheck { get; private set; }

        public LabAdvOperationStatusPanelModel AutomatedBeamCheckStatus { get; private set; }

        /// <summary>
        /// Set to 20 in automated mode and left at 0 otherwise.
        /// </summary>
        public int AutomatedBeamCheckNumberOfSamplesToCollect { get; private set; }

        public LabAdvProbeCommunicatorModel ProbeCommunicator { get; private set; }

        public BeamCheckData Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }

        public ObservableCollection<DiagnosticsSample> RecordedData { get; private set; }

        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // SetProperty reports no change when the value is the same, and then nothing else
                // runs.
                if (!SetProperty(ref _isRecording, value))
                    return;

                if (_isRecording)
                    _recordingFileName = LabAdvUtilities.GetLogFileName(_configuration.FileLoggingLocation, ".ft_beamcheck");
                else
                {
                    if (IsAutomatedBeamCheck)
                    {
                        // In automated mode, turning recording off discards the samples without
                        // saving, because the automated handler does its own save.
                        RecordedData.Clear();
                        return;
                    }

                    try
                    {
                        GlobalUtilities.CreateFolderForFileIfNeeded(_recordingFileName);
                        // A failure to create the folder or to save is sent as a system
                        // notification, and the samples are cleared either way.
                        StopRecordingAndSaveRecordedData(_recordingFileName);
                    }
                    catch (Exception ex)
                    {
                        ProbeCommunicator.Driver.PlatformDependencies.SendSystemNotification(Lang.SS_Common_Error + ": " + ex.Message);
                    }
                }

                RecordedData.Clear();
            }
        }

        public bool IsAveraging
        {
            get { return _isAveraging; }
            set
            {
                if (SetProperty(ref _isAveraging, value))
                    AveragingNumberOfSamples = 0;
            }
        }

        public int AveragingNumberOfSamples
        {
            get { return _averagingNumberOfSamples; }
            // Incremented only by the worker's dispatcher callback and reset through IsAveraging.
            private set { SetProperty(ref _averagingNumberOfSamples, value); }
        }

        public string HorizontalLabel
        {
            // The axis labels include the current display-unit abbreviation of each measurement.
            get { return Lang.SS_Common_Range + " (" + Measurements.ProfileRange.DisplayUnit.Abbreviation + ")"; }
        }

        public string VerticalLabel
        {
            get { return Lang.SS_Measurements_Snr + " (" + Measurements.Snr.DisplayUnit.Abbreviation + ")"; }
        }

        public bool IsAutomatedBeamCheckDone
        {
            get { return _isAutomatedBeamCheckDone; }
            private set { SetProperty(ref _isAutomatedBeamCheckDone, value); }
        }

        public bool AutomatedBeamCheckStartLoggingWhenDone { get; private set; }

        public TalteVan.Framework.Data.BeamCheck StopRecordingAndSaveRecordedData(string path)
        {
            var analysisResults = CalculationsHelper.AnalyzeBeamCheckData(10, RecordedData, _probeInfo);

            PropertyBag properties = new PropertyBag();
            // The local UTC offset at save time is stored with the file's handheld info.
            properties.SetTimeSpan("LocalTimeOffsetFromUtc", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));

            var beamCheckData = new TalteVan.Framework.Data.BeamCheck(Guid.NewGuid(),
                new HandheldInfo(String.Empty, String.Empty, "PC-LabADV", "2.0", Environment.OSVersion.VersionString, properties),
                _probeInfo, RecordedData, analysisResults);

            // If recording is still on (the automated path), this turns it off through the setter,
            // which in automated mode clears RecordedData. When called from the setter itself, the
            // flag is already off and this does nothing.
            IsRecording = false;

            // Exceptions from serializing or saving propagate; both callers catch them.
            beamCheckData.Serialize().Save(path);

            return beamCheckData;
        }

        /// <summary>
        /// Linearly interpolates the profile onto 200 evenly spaced x values from 0 up to, but not
        /// including, _averagingRange. For example, a range of 20 gives a step of 0.1 and x values
        /// 0, 0.1, …, 19.9. Between cells at 1.0 and 2.0 with values 4 and 8, x = 1.25 gives
        /// (0.25·8 + 0.75·4) / 1 = 5.
        /// </summary>
        private Point[] GridData(IList<double> range, IList<double> values)
        {
            double[] grid = new double[200];
            double cellSize = _averagingRange / grid.Length;

            int index = 0;
            for (int gridIndex = 0; gridIndex < grid.Length; gridIndex++)
            {
                double curCenter = gridIndex * cellSize;

                // Grid points before the first cell's range are set to zero.
                if (curCenter < range[index])
                {
                    grid[gridIndex] = 0.0;
                    continue;
                }

                // Grid x values only increase, so the cell index only moves forward and the
                // profile is walked once.
                while (index + 1 < range.Count && range[index + 1] < curCenter)
                    index++;

                // Past the last cell there is no pair of cells around the point, so it is set to
                // zero.
                if (index + 1 >= range.Count)
                    grid[gridIndex] = 0.0;
                else
                    grid[gridIndex] = ((curCenter - range[index]) * values[index + 1] + (range[index + 1] - curCenter) * values[index]) / (range[index + 1] - range[index]);
            }

            return grid.Select((r, ix) => new Point(ix * cellSize, r)).ToArray();
        }

        /// <summary>
        /// Fires on every add. Once the target count is reached, it saves, reports the warnings (or
        /// the error that kept it from saving) and disposes the model, which stops the polling thread.
        /// </summary>
        private void AutomatedBeamCheckRecordedDataOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Clear also raises this event, and with an empty collection it returns here.
            if (RecordedData.Count < AutomatedBeamCheckNumberOfSamplesToCollect)
                return;

            // The done flag is set before the save, so it stays set even if the save fails.
            IsAutomatedBeamCheckDone = true;

            TalteVan.Framework.Data.BeamCheck beamCheck;
            try
            {
                GlobalUtilities.CreateFolderForFileIfNeeded(_recordingFileName);
                beamCheck = StopRecordingAndSaveRecordedData(_recordingFileName);
            }
            catch (Exception ex)
            {
                AutomatedBeamCheckStatus.Message = Lang.SS_Common_Error + ": " + ex.Message;
                Dispose();
                return;
            }
            // Each quality-control warning is translated for display, one per line.
            string[] warnings = beamCheck.AutoQualityControlWarnings.ToList().Select(w => w.Translate()).ToArray();

            if (!warnings.Any())
                AutomatedBeamCheckStatus.Message = Lang.HH_AutomatedBeamCheck_AutomatedBeamCheckTestPassed;
            else
                AutomatedBeamCheckStatus.Message = Lang.SS_Common_Warnings + ":\r\n\r\n" + string.Join("\r\n", warnings);

            Dispose();
        }

        public void Dispose()
        {
            // A second call does nothing; the automated handler and the dialog can both end the
            // model.
            if (_isDisposed)
                return;
            // The flag is set first so the worker exits at its next loop check.
            _isDisposed = true;

            // In manual mode, this saves any samples still being recorded before the communicator
            // is disposed.
            IsRecording = false;

            if (ProbeCommunicator != null)
                ProbeCommunicator.Dispose();
        }
    }
}
